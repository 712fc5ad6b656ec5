// Stands in for More Effective Coroutines: src imports MEC but uses nothing from it; one type makes the namespace exist.
namespace MEC
{
	public enum Segment { Update }
}
