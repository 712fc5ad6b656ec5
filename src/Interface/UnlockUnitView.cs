using UnityEngine;
using UnityEngine.UI;
using Data;

namespace Interface
{
    /// <summary>
    /// Full-screen view of a newly unlocked card (MenuType.UnlockUnit). Continue goes back to the
    /// collection, where the card now shows.
    /// </summary>
    public class UnlockUnitView : MonoBehaviour
    {
        [SerializeField] private Text m_LblCardName;
        [SerializeField] private Text m_LblRarity;
        [SerializeField] private Text m_LblLevel;

        public void InitUnlockView(Card card)
        {
            m_LblCardName.text = Language.Get("CARD_TITLE_" + card.id).ToUpper();
            m_LblRarity.text = Language.Get("RARITY_" + (int)card.definition.rarity);
            m_LblRarity.color = BattlePreviewManager.instance.GetRarityColour(card.definition.rarity);
            // Levels are zero-based and shown one-based with two digits.
            m_LblLevel.text = (card.level + 1).ToString("00");
        }

        public void ContinueBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.ShowCollectionMenu();
        }
    }
}
