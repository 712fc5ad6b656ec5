// Stands in for DOTween: src imports DG.Tweening but uses nothing from it; one type makes the namespace exist.
namespace DG.Tweening
{
	public enum Ease { Linear }
}
