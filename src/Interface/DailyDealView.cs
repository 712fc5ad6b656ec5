/*
 * Shows one daily-deal slot in the store as one of three views, chosen by the deal's type: card
 * pack, rewarded video or free gift. InitStoreDailyDeal first decides whether the slot is locked
 * by comparing the deal id with the player's campaign sector, then fetches the deal from
 * PlayerManager and fills the matching view. OfferClicked routes taps: a locked slot shows a
 * warning, and otherwise ConsumeOffer acts by type. A free gift is granted, marked consumed and
 * saved at once, a card pack opens a buy pop-up, and a video reward plays a Unity Ads rewarded
 * video whose callback grants and saves the gift.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Data;
using Game;

namespace Interface
{
    public class DailyDealView : MonoBehaviour
    {
        [Header("Card Pack Stuff")]
        [SerializeField]
        private GameObject m_CardPackView;

        [SerializeField]
        private Text m_LblCardName;
        [SerializeField]
        private Text m_LblCardUnits;
        [SerializeField]
        private Text m_LblCardCost;

        [SerializeField]
        private Image m_CardFrame;
        [SerializeField]
        private RawImage m_CardRender;

        [SerializeField]
        private GameObject m_BuyBtn;

        [SerializeField]
        private GameObject m_CardBar;
        [SerializeField]
        private GameObject m_Purchased;

        [SerializeField]
        private Image m_LvlBar;
        [SerializeField]
        private Text m_UnitsForLvlUp;
        [SerializeField]
        private GameObject m_LvlBackground;
        [SerializeField]
        private GameObject m_PurchasedObject;

        [Header("Video Reward")]
        [SerializeField]
        private GameObject m_VideoRewardView;

        [SerializeField]
        private GameObject m_ImgGems;
        [SerializeField]
        private GameObject m_ImgCredits;
        [SerializeField]
        private GameObject m_ImgDisable;

        [SerializeField]
        private Text m_LblUnits;
        [SerializeField]
        private Text m_LblVideo;
        [SerializeField]
        private Text m_LblUpper;

        [SerializeField]
        private Color m_GemsColor;
        [SerializeField]
        private Color m_CreditsColor;

        [Header("Free Stuff")]
        [SerializeField]
        private GameObject m_FreeStuffView;

        [SerializeField]
        private GameObject m_ImgFreeGems;
        [SerializeField]
        private GameObject m_ImgFreeCredits;
        [SerializeField]
        private GameObject m_ImgFreeDisable;

        [SerializeField]
        private Text m_LblFreeUnits;
        [SerializeField]
        private Text m_LblFreeUpper;

        [Header("Disable Mask")]
        [SerializeField]
        private GameObject m_DisableMask;

        private int m_DealId;
        private Card m_Card;
        private CardDefinition m_Definition;
        private DailyDealBasicInfo m_DailyDeal;
        private Material m_Material;
        /// <summary>
        /// This slot's own copy of the render material, made in Awake, so setting grayscale here
        /// affects no other slot.
        /// </summary>
        private Material m_RenderMaterial;
        /// <summary>
        /// The card model instance that draws into this slot's render texture; RenderCard replaces
        /// it on each call.
        /// </summary>
        private CardRenderer m_CardRenderer;
        /// <summary>
        /// Set while an ad is on screen and cleared in HandleShowResult, so a second tap cannot
        /// start another ad.
        /// </summary>
        private bool m_ShowingAd;

        /// <summary>
        /// Set by DetermineMaskVisibility; while it is true, the deal is not loaded and taps only
        /// show the locked warning.
        /// </summary>
        private bool m_DailyDealBlocked;

        public DailyDealView()
        {
        }

        private void Awake()
        {
            // Instantiate copies the material, so SetFloat in RenderCard changes only this
            // RawImage.
            m_RenderMaterial = Instantiate(m_CardRender.material);
            m_CardRender.material = m_RenderMaterial;
        }

        /// <summary>
        /// Deal ids 0 to 2 are always open; a higher id opens once campaignSector reaches it. For
        /// example, id 4 is locked at sector 3 and open at sector 4.
        /// </summary>
        private void DetermineMaskVisibility()
        {
            if (m_DealId <= 2)
            {
                m_DailyDealBlocked = false;
            }
            else if (m_DealId <= Game.PlayerManager.Instance.campaignSector)
            {
                m_DailyDealBlocked = false;
            }
            else
            {
                m_DailyDealBlocked = true;
            }

            m_DisableMask.SetActive(m_DailyDealBlocked);
        }

        public void InitStoreDailyDeal(int id)
        {
            m_DealId = id;

            // Runs before the deal is read, because a locked slot skips loading and keeps whatever
            // view state it had.
            DetermineMaskVisibility();

            if (!m_DailyDealBlocked)
            {
                // A null deal is only logged, and the views stay as they were.
                m_DailyDeal = Game.PlayerManager.Instance.GetDailyDeal(m_DealId);

                if (m_DailyDeal != null)
                {
                    // Determine type
                    switch (m_DailyDeal.type)
                    {
                        case DailyDealType.VideoReward:
                            InitDailyDealAsVideoReward();
                            break;
                        case DailyDealType.FreeStuff:
                            InitDailyDealAsFreeStuff();
                            break;
                        case DailyDealType.CardPack:
                            InitDailyDealAsCardPack();
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    Debug.Log("Invalid Deal");
                }
            }
        }

        /// <summary>
        /// Init the daily deal as a card.
        /// </summary>
        private void InitDailyDealAsCardPack()
        {
            // Enable view
            m_CardPackView.SetActive(true);
            m_VideoRewardView.SetActive(false);
            m_FreeStuffView.SetActive(false);

            // Set values
            m_LblCardUnits.text = "X" + m_DailyDeal.cardUnits;
            m_LblCardCost.text = m_DailyDeal.offerPrice.ToString();

            // The consumed flag swaps the buy button and level bar for the purchased markers.
            m_Purchased.SetActive(m_DailyDeal.consumed);
            m_BuyBtn.SetActive(!m_DailyDeal.consumed);

            m_LvlBar.gameObject.SetActive(!m_DailyDeal.consumed);
            m_UnitsForLvlUp.gameObject.SetActive(!m_DailyDeal.consumed);
            m_LvlBackground.SetActive(!m_DailyDeal.consumed);
            m_PurchasedObject.SetActive(m_DailyDeal.consumed);

            m_LblCardCost.color = Color.white;

            m_Definition = Game.DataManager.Instance.gameDatabase.GetCardDefinition(m_DailyDeal.cardId);
            m_CardFrame.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            m_LblCardName.text = Language.Get("CARD_TITLE_" + m_DailyDeal.cardId).ToUpper();
            // The card comes from the player's own field cards, so the level bar and progression
            // text show the player's progress on that card.
            m_Card = Game.PlayerManager.Instance.fieldCards.GetCard(m_DailyDeal.cardId);
            m_LvlBar.fillAmount = m_Card.GetCardLvlCoef();
            m_UnitsForLvlUp.text = m_Card.GetCardLvlProgression();

            RenderCard();
        }

        /// <summary>
        /// Renders the card.
        /// </summary>
        public void RenderCard()
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }

            RenderTexture render = new RenderTexture(70, 72, 16, RenderTextureFormat.ARGB32);
            render.Create();
            render.filterMode = FilterMode.Point;
            m_CardRender.texture = render;
            m_CardRenderer = Instantiate(m_Definition.LoadRender());
            // The position is offset by card id so renderers of different cards sit apart; for
            // card id 3 it is (60, 1000, 800), since 20×3 = 60 and (3+1)×200 = 800.
            m_CardRenderer.transform.position = Vector3.right * 20 * (float)m_Card.id + new Vector3(0, 1000, (m_Card.id + 1) * 200);
            m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(render);

            // A grayscale amount of 0 draws the card in full colour on this slot's material copy.
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);
            m_CardRenderer.UpdateRenderer(render);
        }

        /// <summary>
        /// Init the daily deal as video reward.
        /// </summary>
        private void InitDailyDealAsVideoReward()
        {
            // Enable view
            m_CardPackView.SetActive(false);
            m_VideoRewardView.SetActive(true);
            m_FreeStuffView.SetActive(false);

            // Each init clears the ad guard, so the slot can start an ad again.
            m_ShowingAd = false;

            m_ImgDisable.SetActive(m_DailyDeal.consumed);

            if (m_DailyDeal.consumed)
            {
                m_LblUpper.text = Language.Get("CONSUMED");
            }
            else
            {
                m_LblUpper.text = string.Empty;
            }

            // Determine gift type
            switch (m_DailyDeal.giftType)
            {
                case DailyDealGiftType.Credits:
                    m_ImgGems.SetActive(false);
                    m_ImgCredits.SetActive(true);
                    m_LblUnits.color = m_CreditsColor;
                    m_LblUnits.text = m_DailyDeal.creditsGift.ToString();
                    break;
                case DailyDealGiftType.Gems:
                    m_ImgGems.SetActive(true);
                    m_ImgCredits.SetActive(false);
                    m_LblUnits.color = m_GemsColor;
                    m_LblUnits.text = m_DailyDeal.gemsGift.ToString();
                    break;
                default:
                    break;
            }
        }

        private void InitDailyDealAsFreeStuff()
        {
            // Enable view
            m_CardPackView.SetActive(false);
            m_VideoRewardView.SetActive(false);
            m_FreeStuffView.SetActive(true);

            // Free gifts use the same consumed display and gift-type switch as video rewards, on
            // this view's own objects.
            m_ImgFreeDisable.SetActive(m_DailyDeal.consumed);

            if (m_DailyDeal.consumed)
            {
                m_LblFreeUpper.text = Language.Get("CONSUMED");
            }
            else
            {
                m_LblFreeUpper.text = string.Empty;
            }

            // Determine gift type
            switch (m_DailyDeal.giftType)
            {
                case DailyDealGiftType.Credits:
                    m_ImgFreeGems.SetActive(false);
                    m_ImgFreeCredits.SetActive(true);
                    m_LblFreeUnits.color = m_CreditsColor;
                    m_LblFreeUnits.text = m_DailyDeal.creditsGift.ToString();
                    break;
                case DailyDealGiftType.Gems:
                    m_ImgFreeGems.SetActive(true);
                    m_ImgFreeCredits.SetActive(false);
                    m_LblFreeUnits.color = m_GemsColor;
                    m_LblFreeUnits.text = m_DailyDeal.gemsGift.ToString();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A locked slot plays an error beep and names the arena needed, with a 1-based key: deal 3
        /// shows NEED_TO_REACK_ARENA_4.
        /// </summary>
        public void OfferClicked()
        {
            if (m_DailyDealBlocked)
            {
                AudioController.Play("errorBeep");
                Core.Singleton<MenuManager>.instance.CameraArtifact();
                Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("NEED_TO_REACK_ARENA_" + (m_DealId + 1)), 0);
            }
            else
            {
                ConsumeOffer();
            }
        }

        /// <summary>
        /// Acts by deal type: a consumed deal shows a warning instead, a free gift is granted here,
        /// a card pack opens the buy pop-up, and a video reward starts an ad if one is ready.
        /// </summary>
        private void ConsumeOffer()
        {
            switch (m_DailyDeal.type)
            {
                case DailyDealType.VideoReward:
                {
                    // Check if already consumed
                    if (m_DailyDeal.consumed)
                    {
                        AudioController.Play("errorBeep");
                        Core.Singleton<MenuManager>.instance.CameraArtifact();
                        Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("ALREADY_CONSUMED"), 2);
                    }
                    // Try to play ad
                    else if (CheckVideoRewardStatus())
                    {
                        // m_ShowingAd stops a second tap from starting another ad while one is
                        // showing. It is cleared in HandleShowResult.
                        if (!m_ShowingAd)
                        {
                            AudioController.Play("soundbeep");
                            Core.Singleton<MenuManager>.instance.CameraArtifact();
                            m_ShowingAd = true;
                            ShowAd();
                        }
                    }
                    // No video available
                    else
                    {
                        AudioController.Play("errorBeep");
                        Core.Singleton<MenuManager>.instance.CameraArtifact();
                        Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("NO_VIDEO_AVAILABLE"), 2);
                    }
                }
                break;
                case DailyDealType.FreeStuff:
                {
                    // Check if already consumed
                    if (m_DailyDeal.consumed)
                    {
                        AudioController.Play("errorBeep");
                        Core.Singleton<MenuManager>.instance.CameraArtifact();
                        Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("ALREADY_CONSUMED"), 2);
                    }
                    else
                    {
                        switch (m_DailyDeal.giftType)
                        {
                            case DailyDealGiftType.Credits:
                                Core.Singleton<Interface.MenuManager>.instance.CreditsAnimation(m_DailyDeal.creditsGift);
                                break;
                            case DailyDealGiftType.Gems:
                                Core.Singleton<Interface.MenuManager>.instance.GemsAnimation(m_DailyDeal.gemsGift);
                                break;
                            default:
                                break;
                        }
                        // The slot is marked consumed on screen right away, then PlayerManager
                        // records the consumption and SaveAll saves it.
                        m_ImgFreeDisable.SetActive(true);
                        m_LblFreeUpper.text = Language.Get("CONSUMED");
                        Game.PlayerManager.Instance.ConsumeDeal(m_DailyDeal.dealId);
                        SaveLoadManager.SaveAll();
                    }
                }
                break;
                case DailyDealType.CardPack:
                {
                    // Check if already purchased
                    if (m_DailyDeal.consumed)
                    {
                        AudioController.Play("errorBeep");
                        Core.Singleton<MenuManager>.instance.CameraArtifact();
                        Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("ALREADY_PURCHASED"), 2);
                    }
                    // buy pop up card
                    else
                    {
                        AudioController.Play("soundbeep");
                        Core.Singleton<MenuManager>.instance.CameraArtifact();
                        // The pop-up receives the player's card with the deal's units and price.
                        Core.Singleton<MenuManager>.instance.ShowBuyCardPopUp(m_Card, m_DailyDeal.cardUnits, m_DailyDeal.offerPrice);
                    }
                }
                break;
                default:
                    break;
            }
        }

        #region Show Rewarded Video
        /// <summary>
        /// Shows the ad.
        /// </summary>
        public void ShowAd()
        {
            // Plays the "rewardedVideo" placement, the same one CheckVideoRewardStatus checks, and
            // HandleShowResult receives the outcome.
            ShowOptions o = new ShowOptions();
            o.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", o);
        }

        /// <summary>
        /// Handles the show result of the ad.
        /// </summary>
        /// <param name="result">Result.</param>
        private void HandleShowResult(ShowResult result)
        {
            // The guard is cleared on every result, so after a skip or a failure the player can
            // tap again; only Finished grants the gift and saves.
            m_ShowingAd = false;
            if (result == ShowResult.Finished)
            {
                Debug.Log("Video completed - Offer a reward to the player");
                switch (m_DailyDeal.giftType)
                {
                    case DailyDealGiftType.Credits:
                        Core.Singleton<Interface.MenuManager>.instance.CreditsAnimation(m_DailyDeal.creditsGift);
                        break;
                    case DailyDealGiftType.Gems:
                        Core.Singleton<Interface.MenuManager>.instance.GemsAnimation(m_DailyDeal.gemsGift);
                        break;
                    default:
                        break;
                }
                m_ImgDisable.SetActive(true);
                m_LblUpper.text = Language.Get("CONSUMED");
                Game.PlayerManager.Instance.ConsumeDeal(m_DailyDeal.dealId);
                SaveLoadManager.SaveAll();
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.LogWarning("Video was skipped - Do NOT reward the player");
            }
            else if (result == ShowResult.Failed)
            {
                Debug.LogError("Video failed to show");
            }
        }

        private bool CheckVideoRewardStatus()
        {
            // Reports whether Unity Ads has the rewarded placement ready; when it does not,
            // ConsumeOffer shows the no-video warning.
            return Advertisement.IsReady("rewardedVideo");
        }
        #endregion
    }
}
