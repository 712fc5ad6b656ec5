/*
 * Forwards a click on this screen element to the menu manager so it hides the status bar tooltip.
 */
using UnityEngine;
namespace Interface
{
    public class DisableScreenView : MonoBehaviour
    {
        private void Start()
        {
        }

        public void DisableScreenViewClicked() => Core.Singleton<MenuManager>.instance.HideStatusBarTooltip();
    }
}
