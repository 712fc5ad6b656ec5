/*
 * Pop-up that offers one credits pack for gems. InitExchangePopUp sets the pack image and reads
 * the unit count and gem cost from the database tables at packId. It colours the cost and buy
 * labels red when the player's gems fall short. BuyBtnClicked checks the gems against that cost
 * and a credits cap, then either warns or runs the purchase animations, hides the pop-up and saves
 * locally and to the cloud. Each outcome is logged to analytics, and the Escape key also closes
 * the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game;
using Metrics;

namespace Interface
{
    public class ExchangeGemsPopUp : MonoBehaviour
    {
        [SerializeField]
        private Text m_PopUpTitle;
        [SerializeField]
        private Text m_LblCreditsUnits;
        [SerializeField]
        private Text m_LblGemCost;
        [SerializeField]
        private Text m_NewBtnLbl;
        [SerializeField]
        private Color m_DefaultTextColor;
        [SerializeField]
        private Image m_CreditsPack;


        private int m_Cost;
        private int m_CreditsUnits;
        private int m_PackId;

        public void InitExchangePopUp(int units, int price, int packId)
        {
            m_Cost = price;
            m_CreditsUnits = units;
            m_PackId = packId;

            m_CreditsPack.sprite = BattlePreviewManager.instance.exchangePacks[m_PackId];

            // These table values replace the units and price arguments stored above, so the pop-up
            // shows and charges the database entries for the pack.
            m_CreditsUnits = Game.DataManager.Instance.gameDatabase.creditsStoreUnits[m_PackId];
            m_Cost = Game.DataManager.Instance.gameDatabase.creditsStorePrice[m_PackId];

            // Colours are reset first, so a red label from an earlier init does not persist once
            // the player can afford the pack.
            m_LblGemCost.color = Color.white;
            m_NewBtnLbl.color = m_DefaultTextColor;

            if (PlayerManager.Instance.playerGems < m_Cost)
            {
                m_LblGemCost.color = Color.red;
                m_NewBtnLbl.color = Color.red;
            }


            // Pack names use one-based keys: packId 0 reads CREDITS_STORE_PACK_1.
            m_PopUpTitle.text = string.Format(Language.Get("EXCHANGE_POPUP_TITLE"), Language.Get("CREDITS_STORE_PACK_" + (m_PackId + 1)));
            m_LblCreditsUnits.text = m_CreditsUnits.ToString();
            m_NewBtnLbl.text = Language.Get("BUY") + " " + Language.Get("CREDITS_STORE_PACK_" + (m_PackId + 1));
            m_LblGemCost.text = m_Cost.ToString();

        }

        public void BuyBtnClicked()
        {
            // The check is repeated at click time against the same cost that the labels show.
            if (PlayerManager.Instance.playerGems < m_Cost)
            {
                AudioController.Play("errorBeep");
                MenuManager.instance.CameraArtifact();
                MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_GEMS"), 2f);

                AnalyticsHelper.instance.LogEvent("Shop", "ExchangeGemsForCredits", "NOT_ENOUGH_GEMS", m_Cost);
            }
            else if (PlayerManager.Instance.playerCoins >= 1000000)
            {
                // This branch is reached when the player already holds 1,000,000 or more credits.
                // The purchase is refused whatever the pack size.
                AudioController.Play("errorBeep");
                MenuManager.instance.CameraArtifact();
                MenuManager.instance.ShowWarningMessage(Language.Get("CAN_NOT_STORE_MORE_CREDITS"), 2f);

                AnalyticsHelper.instance.LogEvent("Shop", "ExchangeGemsForCredits", "CAN_NOT_STORE_MORE_CREDITS", m_Cost);
            }
            else
            {
                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();

                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();
                MenuManager.instance.GemsAnimation(-m_Cost);
                MenuManager.instance.CreditsAnimation(m_CreditsUnits);
                MenuManager.instance.HideExchangeGemsForCreditsPopUp();

                PlayerManager.Instance.SaveToCloud();
                SaveLoadManager.SaveAll();

                AnalyticsHelper.instance.LogEvent("Shop", "ExchangeGemsForCredits", "Credits_" + m_CreditsUnits, m_Cost);
            }
        }

        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideExchangeGemsForCreditsPopUp();
        }

        private void ProcessBackButtonAndroid()
        {
            // Unity reports the Android back button as the Escape key.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                MenuManager.instance.HideExchangeGemsForCreditsPopUp();
            }
        }

        private void Update()
        {
            ProcessBackButtonAndroid();
        }
    }
}
