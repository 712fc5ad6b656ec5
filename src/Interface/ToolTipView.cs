/*
 * Forwards a tooltip click to the MenuManager singleton's HideStatusBarTooltip.
 */
using Core;
using UnityEngine;

namespace Interface
{
	public class ToolTipView : MonoBehaviour
	{
		private void Start()
		{

		}

		public void ToolTipViewClicked()
		{
			Singleton<MenuManager>.instance.HideStatusBarTooltip();
		}
	}
}
