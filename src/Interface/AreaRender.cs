/*
 * Styles a target-type badge: the int target picks a sprite, an active sprite and a text color
 * from parallel arrays, plus a localization key for the upper-cased label.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace Interface {

    public class AreaRender : MonoBehaviour {
        [SerializeField]
        private Image m_Image;
        [SerializeField]
        private Image m_ActiveImage;
        [SerializeField]
        private Sprite[] m_Sprites;
        [SerializeField]
        private Sprite[] m_ActiveSprites;
        [SerializeField]
        private Text m_Text;
        [SerializeField]
        private Color[] m_Colors;

        /// <summary>
        /// target indexes all three arrays, so each needs an entry for every value passed.
        /// </summary>
        public void UpdateRender(int target) {
            m_Image.sprite = m_Sprites[target];
            m_ActiveImage.sprite = m_ActiveSprites[target];
            m_Text.color = m_Colors[target];
            m_Text.text = Language.Get(GetText(target)).ToUpper();
        }

        private string GetText(int target)
        {
            switch(target)
            {
                case (int)TargetType.ALLY: return "PLAYER_TARGET_ALLY";
                case (int)TargetType.ENEMY: return "PLAYER_TARGET_ENEMY";
                case (int)TargetType.ALLY_AND_ENEMIES: return "PLAYER_TARGET_BOTH";
                // Any other value gives an empty key, which is still passed to Language.Get and
                // upper-cased.
                default: return string.Empty;
            }
        }
    }
}
