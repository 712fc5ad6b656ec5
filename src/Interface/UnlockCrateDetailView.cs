/*
 * Fills the crate popup from the game database, chooses which buttons show, and then carries out
 * the player's choice through PlayerManager and MenuManager. One of the two Init methods must run
 * before any button handler, because the handlers read the crate, crate type and gem cost that
 * Init stores. The store path leaves the crate null and shows only Buy, whose handler does not
 * read the crate. The gem skip works out its price again on each click, because the timer keeps
 * running while the popup is open, while Buy charges the price fixed at Init. Each path that
 * changes a slot crate ends in CloseAndRefreshSlots, so the slot row and the badges show the new
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Data;
using Game;

namespace Interface
{
    /// <summary>
    /// Detail popup of a crate. A slot crate can start opening (one crate opens at a time), or
    /// skip its timer for gems at the slot's price or with a rewarded video. A store cargo crate
    /// is bought for gems and opened at once.
    /// </summary>
    public class UnlockCrateDetailView : MonoBehaviour
    {
        [Header("Crate info")]
        [SerializeField] private Text m_LblTitle;
        [SerializeField] private Text m_LblArena;
        [SerializeField] private Text m_LblTime;
        [SerializeField] private Text m_LblCredits;
        [SerializeField] private Text m_LblCards;
        [SerializeField] private Text m_LblGemCost;

        [Header("Buttons")]
        [SerializeField] private GameObject m_BtnStartOpening;
        [SerializeField] private GameObject m_BtnOpenWithGems;
        [SerializeField] private GameObject m_BtnVideo;
        [SerializeField] private GameObject m_BtnBuy;

        /// <summary>
        /// Null for a store crate. For a slot crate it is the object that the skip and
        /// start-opening handlers change.
        /// </summary>
        private CrateBasicInfo m_Crate;
        private CrateType m_CrateType;
        /// <summary>
        /// The gem price shown on the label. The gem skip works it out again on click, and Buy uses
        /// it as set at Init.
        /// </summary>
        private int m_Cost;

        public void InitCrateDetailedView(CrateBasicInfo crate)
        {
            m_Crate = crate;
            FillCrateInfo((CrateType)crate.crateType, crate.crateSector);

            // Only a crate in Processing has a running timer, and this flag decides between
            // start-opening and the video offer.
            bool opening = m_Crate.crateState == (int)CrateState.Processing;
            m_Cost = CalculateUnlockCostInGems();
            m_LblGemCost.text = m_Cost.ToString();

            // A processingSlot of -1 is read as no crate opening, so Start shows only when this
            // crate is idle and no other slot is opening.
            m_BtnStartOpening.SetActive(!opening && PlayerManager.Instance.processingSlot == -1);
            // The gem skip is offered for every slot crate, started or not, at the proportional
            // price from CalculateUnlockCostInGems.
            m_BtnOpenWithGems.SetActive(true);
            // The video can only skip a timer that is already running, and it shows only when the
            // rewardedVideo placement has an ad ready.
            m_BtnVideo.SetActive(opening && Advertisement.IsReady("rewardedVideo"));
            m_BtnBuy.SetActive(false);
        }

        public void InitStoreCrateDetailedView(CrateType type, int sector)
        {
            m_Crate = null;
            FillCrateInfo(type, sector);

            // Cargo tiles start at crate type 2, so type 2 costs crateCostInGems[0].
            m_Cost = DataManager.Instance.gameDatabase.crateCostInGems[(int)type - 2];
            m_LblGemCost.text = m_Cost.ToString();

            m_BtnStartOpening.SetActive(false);
            m_BtnOpenWithGems.SetActive(false);
            m_BtnVideo.SetActive(false);
            m_BtnBuy.SetActive(true);
        }

        private void FillCrateInfo(CrateType type, int sector)
        {
            Database database = DataManager.Instance.gameDatabase;
            m_CrateType = type;
            // Limited crates are indexed by sector in specialArenaCrates. Every other type is
            // indexed by its type number inside that sector's crate list.
            CrateDefinition definition = type == CrateType.Limited ? database.specialArenaCrates[sector] : database.sectors[sector].crates[(int)type];

            m_LblTitle.text = Language.Get("CRATE_TYPE_" + (int)type);
            // Sectors are zero-based and shown one-based with two digits, so sector 0 reads as
            // "ARENA 01".
            m_LblArena.text = Language.Get("ARENA") + " " + (sector + 1).ToString("00");
            m_LblTime.text = Utils.TimeCostAsString(database.cratesOpeningTimeCost[(int)type]);
            m_LblCredits.text = definition.minCredits + "-" + definition.maxCredits;
            m_LblCards.text = "x" + definition.numberOfCards;
        }

        /// <summary>
        /// Same price as the slot shows: the crate's gem cost in proportion to the time left,
        /// rounded up. A crate that has not started costs the full price.
        /// </summary>
        private int CalculateUnlockCostInGems()
        {
            float unlockGems = DataManager.Instance.gameDatabase.cratesOpeningGemsCost[m_Crate.crateType];
            float unlockTime = DataManager.Instance.gameDatabase.cratesOpeningTimeCost[m_Crate.crateType];
            float seconds = unlockTime;
            if (m_Crate.crateState == (int)CrateState.Processing)
            {
                // slotCrateTime is taken as the moment the opening crate finishes. Once that
                // moment has passed, seconds turns negative and the Max below gives 0.
                seconds = (float)(DataManager.Instance.slotCrateTime - UnbiasedTime.Instance.Now()).TotalSeconds;
            }
            // For example, a gem cost of 30, a time of 3600 and 1500 seconds left give 30 × 1500 /
            // 3600 = 12.5, which rounds up to 13. A crate that has not started gives 30.
            return Mathf.Max(0, Mathf.CeilToInt(unlockGems * seconds / unlockTime));
        }

        #region Buttons

        public void StartOpeningBtnClicked()
        {
            MenuManager.instance.CameraArtifact();
            AudioController.Play("soundbeep");
            // This starts the single slot timer. The Start button is shown only when
            // processingSlot is -1, so no other timer is running at that point.
            PlayerManager.Instance.OpenningCrateAtSlot(m_Crate.crateSlot);
            CloseAndRefreshSlots();
        }

        public void OpenWithGemsBtnClicked()
        {
            MenuManager.instance.CameraArtifact();
            // The price is worked out again because time has passed since Init. A timer that has
            // finished costs 0, which passes the check below.
            m_Cost = CalculateUnlockCostInGems();
            if (PlayerManager.Instance.playerGems >= m_Cost)
            {
                AudioController.Play("soundbeep");
                MenuManager.instance.GemsAnimation(-m_Cost);
                SkipTimer();
            }
            else
            {
                NotEnoughGems();
            }
        }

        public void VideoBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            ShowOptions options = new ShowOptions();
            // Skipping happens only through this callback once the ad service reports back. The
            // popup stays open until then.
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
        }

        private void HandleShowResult(ShowResult result)
        {
            // Only a finished video skips the timer.
            if (result == ShowResult.Finished)
            {
                SkipTimer();
            }
        }

        public void BuyBtnClicked()
        {
            MenuManager.instance.CameraArtifact();
            // Charges the store price set in InitStoreCrateDetailedView and never works it out
            // again.
            if (PlayerManager.Instance.playerGems >= m_Cost)
            {
                AudioController.Play("soundbeep");
                MenuManager.instance.GemsAnimation(-m_Cost);
                // The popup is hidden before the crate-opening view is shown.
                MenuManager.instance.HideCrateDetailPopUp();
                MenuManager.instance.ShowOpenCrate(m_CrateType, true);
            }
            else
            {
                NotEnoughGems();
            }
        }

        public void CloseBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.HideCrateDetailPopUp();
        }

        #endregion

        /// <summary>
        /// The opening crate owns the single slot timer, so it goes through ReadyToOpen. A crate
        /// that has not started is marked ready directly, leaving another opening crate alone.
        /// </summary>
        private void SkipTimer()
        {
            if (m_Crate.crateState == (int)CrateState.Processing)
            {
                PlayerManager.Instance.ReadyToOpen(m_Crate.crateSlot);
            }
            else
            {
                // A crate that has not started is marked ready here without going through
                // PlayerManager, so it is saved here.
                m_Crate.crateState = (int)CrateState.ReadyToCollect;
                SaveLoadManager.SaveCrates();
            }
            CloseAndRefreshSlots();
        }

        private void CloseAndRefreshSlots()
        {
            // The slots and badges are refreshed before the popup closes, so the menu behind it
            // already shows the new crate state.
            MenuManager.instance.RefreshSlotCrates();
            MenuManager.instance.RefreshCrateBadges();
            MenuManager.instance.HideCrateDetailPopUp();
        }

        private void NotEnoughGems()
        {
            AudioController.Play("errorBeep");
            MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_GEMS"), 0f);
        }
    }
}
