/*
 * A clickable portrait tile that shows one commander portrait and greys it out when the player has
 * not unlocked it. What a click does depends on the current menu: in the profile it opens portrait
 * selection, in the selection menu it saves an unlocked portrait, and during onboarding it saves
 * the choice and logs it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Game;
using Core;
using Metrics;

namespace Interface
{
    public class PortraitView : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Image m_PortraitImg;
        
        private int m_FactionId;
        private int m_PortraitId;

        private bool m_Unlocked;

        private Material m_RenderMaterial;

        /// <summary>
        /// Each tile gets its own material copy, so the grayscale value applies only to this tile.
        /// </summary>
        private void Awake()
        {
            m_RenderMaterial = (Material)Material.Instantiate(m_PortraitImg.material);
            m_PortraitImg.material = m_RenderMaterial;
        }
        public void InitPortraitView(int factionId, int portraitId)
        {
            m_FactionId = factionId;
            m_PortraitId = portraitId;

            m_Unlocked = PlayerManager.Instance.PortraitUnlocked(factionId, portraitId);
            
            m_PortraitImg.sprite = DataManager.Instance.GetCommanderPortrait(factionId, portraitId);

            // After Awake, the image's material is this tile's own copy.
            m_RenderMaterial = m_PortraitImg.material;
            // A value of 1 shows a locked portrait fully grey, and 0 shows an unlocked one in
            // colour.
            float isGreyscale = m_Unlocked? 0 : 1;
            m_RenderMaterial.SetFloat("_GrayscaleAmount", isGreyscale);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            // In any other menu, a click only plays the sound and calls CameraArtifact.
            switch( Core.Singleton<MenuManager>.instance.currentMenu )
            {
                case Data.MenuType.PlayerProfile:
                    MenuManager.instance.ShowPortraitSelectionMenu();
                    break;
                case Data.MenuType.PortraitSelection:
                    // The unlock check happens only here. Onboarding saves whichever portrait is
                    // clicked.
                    if (!m_Unlocked)
                    {
                        MenuManager.instance.ShowWarningMessage(Language.Get("LOCKED_AVATAR"), 0f);
                        return;
                    }

                    PlayerManager.Instance.UpdatePortrait(m_FactionId, m_PortraitId);
                    break;
                case Data.MenuType.Onboarding:
					AnalyticsHelper.instance.LogEvent("OnboardingView", "SelectPortrait", "FactionID_" + m_FactionId + "_PortraitID_" + m_PortraitId, 0);
					PlayerManager.Instance.UpdatePortrait(m_FactionId, m_PortraitId);
                    break;
            }
        }
    }
}
