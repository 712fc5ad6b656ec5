/*
 * Shows one credits pack offer. InitCreditStore reads the pack's units and price from the game
 * database arrays by pack id and shows them. OfferClicked passes these cached values to the
 * exchange pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class CreditsStoreView : MonoBehaviour
    {
        [SerializeField]
        private Text m_LblCreditsPack;
        [SerializeField]
        private Text m_LblCreditsUnits;
        [SerializeField]
        private Text m_LblCreditsCost;

        private int m_CreditsPackId;
        private int m_CreditsUnits;
        private int m_CreditsPackPrice;

        public CreditsStoreView()
        {
        }

        /// <summary>
        /// Must run before OfferClicked, which sends only the values cached here.
        /// </summary>
        public void InitCreditStore(int packId)
        {
            m_CreditsPackId = packId;
            m_CreditsUnits = Game.DataManager.Instance.gameDatabase.creditsStoreUnits[m_CreditsPackId];
            m_CreditsPackPrice = Game.DataManager.Instance.gameDatabase.creditsStorePrice[m_CreditsPackId];

            // Pack ids start at 0 while the text keys start at 1, so pack 0 uses
            // CREDITS_STORE_PACK_1.
            m_LblCreditsPack.text = Language.Get("CREDITS_STORE_PACK_" + (m_CreditsPackId + 1));
            m_LblCreditsUnits.text = m_CreditsUnits.ToString();
            m_LblCreditsCost.text = m_CreditsPackPrice.ToString();
            m_LblCreditsCost.color = Color.white;
        }

        public void OfferClicked()
        {
            Core.Singleton<MenuManager>.instance.ShowExchangeGemsForCreditsPopUp(m_CreditsUnits, m_CreditsPackPrice, m_CreditsPackId);
        }
    }
}
