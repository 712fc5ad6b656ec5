/*
 * Fills one slot of the battle-result reward row with a reward and draws it. Each
 * InitRewardItemAs… method records the slot and reward type, chooses which of the amount label,
 * icon, render view, ad button and reward image are visible, and for 3D rewards calls a Render…
 * method. That method replaces this slot's off-screen CardRenderer and RenderTexture and hands the
 * texture to the RawImage. A video-reward slot shows an ad button instead: Update keeps its mask
 * in step with ad readiness until an ad finishes, and HandleShowResult then turns the slot into a
 * random credits, gems or ship reward and grants it to the player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Data;
using Game;
using System;

namespace Interface
{
    public class BattleResultRewardView : MonoBehaviour
    {
        [SerializeField] private Text m_LblAmount;
        [SerializeField] private RawImage m_Render;
        [SerializeField] private Image m_ImgIcon;
        [Header("VideoAds")]
        [SerializeField] private GameObject m_VideoAds;
        [SerializeField] private GameObject m_VideoAdsMask;

        [Header("Portraits and Game Modes")]
        [SerializeField] private Image m_RewardImage;

        /// <summary>
        /// Slot index; it identifies the slot and also gives each slot's renderer its own world
        /// position in the Render… methods.
        /// </summary>
        private int m_SlotId;
        /// <summary>
        /// Amount rolled for a video reward; only the video-reward methods set it.
        /// </summary>
        private int m_RewardAmount;
        private Card m_Card;
        /// <summary>
        /// UpdateMorphologySprite, GetRenderTextureIndex and RenderCardUnit all read this, so it
        /// must be set before any of them runs.
        /// </summary>
        private CardDefinition m_Definition;
        /// <summary>
        /// Current reward kind; Update checks it to decide whether to poll ad readiness.
        /// </summary>
        private BattleResultRewardType m_RewardType;

        /// <summary>
        /// Private copy of the RawImage material, so setting _GrayscaleAmount here does not change
        /// other graphics that share the original.
        /// </summary>
        private Material m_RenderMaterial;
        /// <summary>
        /// Renderer instance and target texture owned by this view; each Render… method destroys
        /// the previous pair before making new ones.
        /// </summary>
        private CardRenderer m_CardRenderer;
        private RenderTexture m_RenderTexture;
        /// <summary>
        /// True while an ad is on screen; ShowAd does nothing while it is set, and HandleShowResult
        /// clears it.
        /// </summary>
        private bool m_ShowingAds = false;
        /// <summary>
        /// Set once an ad finishes, which stops Update from toggling the mask; only
        /// InitRewardItemAsVideoReward resets it.
        /// </summary>
        private bool m_AdConsumed = false;

        /// <summary>
        /// Ad placement passed to both Advertisement.Show and Advertisement.IsReady.
        /// </summary>
        private string m_PlacementId = "rewardedVideo";

        private void Awake()
        {
            // Copied in Awake, before any Init… call, so the Render… methods always have
            // m_RenderMaterial to set _GrayscaleAmount on.
            m_RenderMaterial = Instantiate(m_Render.material) as Material;
            m_Render.material = m_RenderMaterial;
        }

        /// <summary>
        /// Picks the white morphology sprite for the card's type through GetRenderTextureIndex;
        /// m_Definition must already be set.
        /// </summary>
        void UpdateMorphologySprite()
        {
            BattlePreviewManager previewManager = BattlePreviewManager.instance;
            int morphology = m_Definition.GetProperty("type").intValue;
            m_ImgIcon.sprite = previewManager.GetMorphologyWhiteSprite(GetRenderTextureIndex()); //get image for icon
        }

        /// <summary>
        /// Maps the definition's "type" property to a sprite index by swapping pairs: 0→1, 1→0,
        /// 2→3, 3→2. Any other value gives -1, which is passed to the sprite lookup unchanged.
        /// </summary>
        int GetRenderTextureIndex()
        {
            switch (m_Definition.GetProperty("type").intValue)
            {
                case 0:
                    return 1;
                case 1:
                    return 0;
                case 2:
                    return 3;
                case 3:
                    return 2;
                default:
                    return -1;
            }
        }

        #region Card
        /// <summary>
        /// Shows a ship card reward: it looks up the definition, labels "+amount", shows both the
        /// morphology icon and the 3D render, then draws the icon and the model. For example,
        /// anAmount 4 shows "+4". It only displays the reward and makes no PlayerManager call.
        /// </summary>
        public void InitRewardItemAsCard(Card aCard, int anAmount, int slot)
        {
            m_Card = aCard;
            m_Definition = DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);

            m_SlotId = slot;
            m_RewardType = BattleResultRewardType.SpaceShip;

            m_LblAmount.text = "+" + anAmount;

            //Canvas views
            m_ImgIcon.gameObject.SetActive(true); 
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);

            UpdateMorphologySprite();
            
            RenderCardUnit();
        }

        /// <summary>
        /// Builds the 3D ship preview. It takes a fresh material copy, replaces any earlier
        /// renderer and texture, and points the new renderer at a 50×50 texture that m_Render
        /// displays.
        /// </summary>
        private void RenderCardUnit()
        {
            m_RenderMaterial = Instantiate(m_Render.material) as Material;
            m_Render.material = m_RenderMaterial;

            // Destroying the previous renderer and texture first keeps a slot that is initialised
            // again from leaving old ones behind.
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            // 50×50 with a 16-bit depth buffer; Create allocates it now, and Point filtering keeps
            // pixels hard-edged when the RawImage scales it.
            RenderTexture rTexture = new RenderTexture(50, 50, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_Render.texture = rTexture;
            m_CardRenderer = Instantiate(m_Definition.LoadRender()) as CardRenderer;
            // Keeps each slot's renderer apart from the others: x = 20·slot + 100·slot, y = 5000,
            // z = 100·(slot+1). Slot 0 gives (0, 5000, 100) and slot 2 gives (240, 5000, 300).
            m_CardRenderer.transform.position = Vector3.right * 20f * (float)m_SlotId + new Vector3(((m_SlotId)*100), 5000, ((100) * (m_SlotId+1)));
            // All preview renderers are grouped under MenuManager's renders object.
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rTexture);

            // A grayscale amount of 0 draws the render in full colour.
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rTexture);
        }
        #endregion

        #region Credits
        /// <summary>
        /// Shows a credits reward as "+amount" with a credits model; the morphology icon is hidden
        /// because only ships use it.
        /// </summary>
        public void InitRewardItemAsCredits(int anAmount, int slot)
        {
            m_SlotId = slot;
            m_LblAmount.text = "+" + anAmount;
            m_RewardType = BattleResultRewardType.Credits;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);

            RenderCredits();
        }

        /// <summary>
        /// Follows the same texture and placement steps as RenderCardUnit, but loads the credits
        /// model at index 0 and sets a camera FOV of 35. It reuses the material copied in Awake
        /// instead of making a new copy.
        /// </summary>
        private void RenderCredits()
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rTexture = new RenderTexture(50, 50, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_Render.texture = rTexture;
            m_CardRenderer = Instantiate(Utils.LoadCreditsRender(0)) as CardRenderer;
            m_CardRenderer.transform.position = Vector3.right * 20f * (float)m_SlotId + new Vector3(((m_SlotId) * 100), 5000, ((100) * (m_SlotId + 1)));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rTexture);
            m_CardRenderer.ModifyCameraFOV(35);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rTexture);
        }
        #endregion

        #region Gems
        /// <summary>
        /// Shows a gems reward, laid out the same way as credits.
        /// </summary>
        public void InitRewardItemAsGems(int anAmount, int slot)
        {
            m_SlotId = slot;
            m_LblAmount.text = "+" + anAmount;
            m_RewardType = BattleResultRewardType.Gems;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);

            RenderGems();
        }

        /// <summary>
        /// Same steps as RenderCredits, but with the gems model; FOV is also 35.
        /// </summary>
        private void RenderGems()
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rTexture = new RenderTexture(50, 50, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_Render.texture = rTexture;
            m_CardRenderer = Instantiate(Utils.LoadGemsRender(0)) as CardRenderer;
            m_CardRenderer.transform.position = Vector3.right * 20f * (float)m_SlotId + new Vector3(((m_SlotId) * 100), 5000, ((100) * (m_SlotId + 1)));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rTexture);
            m_CardRenderer.ModifyCameraFOV(35);
            
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rTexture);
        }
        #endregion

        #region Capsule
        /// <summary>
        /// A capsule reward has no amount, so the label is cleared.
        /// </summary>
        public void InitRewardItemAsCapsule(int slot)
        {
            m_SlotId = slot;
            m_LblAmount.text = string.Empty;
            m_RewardType = BattleResultRewardType.Capsule;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);

            RenderCapsule();
        }

        /// <summary>
        /// Draws the capsule model at FOV 35, using the same texture and placement steps as the
        /// other Render… methods.
        /// </summary>
        public void RenderCapsule()
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rTexture = new RenderTexture(50, 50, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_Render.texture = rTexture;
            m_CardRenderer = Instantiate(Utils.LoadCapsuleRender(0)) as CardRenderer;
            m_CardRenderer.transform.position = Vector3.right * 20f * (float)m_SlotId + new Vector3(((m_SlotId) * 100), 5000, ((100) * (m_SlotId + 1)));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rTexture);
            m_CardRenderer.ModifyCameraFOV(35);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rTexture);
        }
        #endregion

        #region Crate
        /// <summary>
        /// Crate reward; crateType is passed through to choose which crate model to load.
        /// </summary>
        public void InitRewardItemAsCrate(int crateType, int slot)
        {
            m_SlotId = slot;
            m_LblAmount.text = string.Empty;
            m_RewardType = BattleResultRewardType.Crate;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);

            RenderCrate(crateType);
        }

        /// <summary>
        /// Loads the non-animated crate model for crateType and widens the camera FOV to 45.
        /// </summary>
        public void RenderCrate(int crateType)
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rTexture = new RenderTexture(50, 50, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_Render.texture = rTexture;
            m_CardRenderer = Instantiate(Utils.LoadNoAnimCratesRender(crateType)) as CardRenderer;
            m_CardRenderer.transform.position = Vector3.right * 20f * (float)m_SlotId + new Vector3(((m_SlotId) * 100), 5000, ((100) * (m_SlotId + 1)));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rTexture);
            m_CardRenderer.ModifyCameraFOV(45);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rTexture);
        }
        #endregion

        #region Frigate
        /// <summary>
        /// Frigate reward. Unlike the other Init… methods, this one also unlocks the frigate for
        /// the player and saves frigates right away, so calling it again repeats the unlock and the
        /// save.
        /// </summary>
        public void InitRewardItemAsFrigate(int frigateId, int slot)
        {
            m_SlotId = slot;
            m_LblAmount.text = string.Empty;
            m_RewardType = BattleResultRewardType.Frigate;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);

            PlayerManager.Instance.UnlockGameFrigate(frigateId);
            SaveLoadManager.SaveFrigates();

            RenderFrigateReward(frigateId);
        }

        /// <summary>
        /// Draws the frigate model for frigateId at FOV 65, the widest used here.
        /// </summary>
        public void RenderFrigateReward(int frigateId)
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rTexture = new RenderTexture(50, 50, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_Render.texture = rTexture;
            m_CardRenderer = Instantiate(Utils.LoadFrigateRender(frigateId)) as CardRenderer;
            m_CardRenderer.transform.position = Vector3.right * 20f * (float)m_SlotId + new Vector3(((m_SlotId) * 100), 5000, ((100) * (m_SlotId + 1)));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rTexture);
            m_CardRenderer.ModifyCameraFOV(65f);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rTexture);
        }
        #endregion

        #region Video Reward
        /// <summary>
        /// Turns the slot into an ad button. It hides the render and image, resets both ad flags so
        /// a new ad can be offered, and leaves the label empty until an ad pays out.
        /// </summary>
        public void InitRewardItemAsVideoReward(int slot)
        {
            m_SlotId = slot;
            m_LblAmount.text = string.Empty;
            m_RewardType = BattleResultRewardType.VideoReward;
            m_AdConsumed = false;
            m_ShowingAds = false;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(false);
            m_VideoAds.gameObject.SetActive(true);
            m_RewardImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Starts a rewarded ad unless one is already showing; the outcome arrives later in
        /// HandleShowResult.
        /// </summary>
        public void ShowAd()
        {
            if (!m_ShowingAds)
            {
                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();

                // Set before Show so that taps made while the ad is playing are ignored.
                m_ShowingAds = true;

                var options = new ShowOptions();
                options.resultCallback = HandleShowResult;

                Advertisement.Show(m_PlacementId, options);
            }
        }

        /// <summary>
        /// Grants credits after a finished ad: 30–49 (Range's int max is exclusive) plus 20 per
        /// campaign sector, so sector 3 gives 90–109. The amount is added to the player's coins,
        /// and the slot then switches to a credits reward and is redrawn.
        /// </summary>
        void CreditsAsVideoRewad()
        {
            int sector = PlayerManager.Instance.campaignSector * 20;
            m_RewardAmount = UnityEngine.Random.Range(30, 50) + sector;
            m_LblAmount.text = "+" + m_RewardAmount;
            m_RewardType = BattleResultRewardType.Credits;
            PlayerManager.Instance.UpdatePlayerCoins(m_RewardAmount);

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);

            RenderCredits();
        }

        /// <summary>
        /// Grants gems: 3–5 plus the campaign sector, so sector 2 gives 5–7. The amount is added to
        /// the player's gems and the gems model is drawn.
        /// </summary>
        void GemsAsVideoRewad()
        {
            int sector = PlayerManager.Instance.campaignSector;
            m_RewardAmount = UnityEngine.Random.Range(3, 6) + sector;
            m_LblAmount.text = "+" + m_RewardAmount;
            m_RewardType = BattleResultRewardType.Gems;

            PlayerManager.Instance.UpdatePlayerGems(m_RewardAmount);

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);

            RenderGems();
        }

        /// <summary>
        /// Grants a random common ship card from the player's field cards for the current sector.
        /// It gives 1–2 units plus twice the sector (sector 3 gives 7–8), then displays the card
        /// like InitRewardItemAsCard.
        /// </summary>
        void SpaceshipAsVideoReward()
        {
            m_Card = PlayerManager.Instance.fieldCards.GetRandomCards(PlayerManager.Instance.campaignSector, RarityType.Common);
            // m_Definition has to be replaced before UpdateMorphologySprite and RenderCardUnit
            // read it.
            m_Definition = DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);

            m_RewardType = BattleResultRewardType.SpaceShip;

            int sector = PlayerManager.Instance.campaignSector * 2;
            m_RewardAmount = UnityEngine.Random.Range(1, 3) + sector;
            m_LblAmount.text = "+" + m_RewardAmount;

            //Canvas views
            m_ImgIcon.gameObject.SetActive(true);
            m_Render.gameObject.SetActive(true);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);
            UpdateMorphologySprite();
            
            // The label always shows the full amount, but a card that is not yet unlocked gets one
            // unit fewer through IncrementUnitsOfCard; for example, an amount of 7 adds 6.
            if (PlayerManager.Instance.AlreadyUnlocked(m_Card.id))
            {
                PlayerManager.Instance.IncrementUnitsOfCard(m_Card.id, m_RewardAmount);
            }
            else
            {
                PlayerManager.Instance.IncrementUnitsOfCard(m_Card.id, m_RewardAmount-1);
            }

            RenderCardUnit();
        }


        /// <summary>
        /// Handles the ad outcome. Only Finished pays out: it marks the ad as consumed and uses one
        /// random value in [0,1) to pick the reward. Below 0.33 gives credits, 0.33 up to 0.66
        /// gives gems, and anything higher gives a ship. Skipped and Failed only clear
        /// m_ShowingAds, so the button can be used again.
        /// </summary>
        void HandleShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                Debug.Log("Video completed - Offer a reward to the player");
                m_ShowingAds = false;
                m_AdConsumed = true;

                // For example, 0.5 falls in the gems band and 0.7 gives a ship.
                float rng = UnityEngine.Random.value;

                if (rng < 0.33f) 
                {
                    CreditsAsVideoRewad();
                }
                else if (rng >= 0.33f && rng < 0.66f) //gems
                {
                    GemsAsVideoRewad();
                }
                else
                {
                    SpaceshipAsVideoReward();
                }
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.LogWarning("Video was skipped - Do NOT reward the player");
                m_ShowingAds = false;
            }
            else if (result == ShowResult.Failed)
            {
                Debug.LogError("Video failed to show");
                m_ShowingAds = false;
            }
        }

        /// <summary>
        /// Plays an error beep and warns that no video is available.
        /// </summary>
        public void VideoAdsMaskClicked() //callback on mask click
        {
            MenuManager.instance.CameraArtifact();
            AudioController.Play("errorBeep");
            MenuManager.instance.ShowWarningMessage(Language.Get("NO_VIDEO_AVAILABLE"), 0f);
        }

        /// <summary>
        /// Shows the mask over the ad button whenever the placement is not ready, and hides it once
        /// the placement is ready.
        /// </summary>
        private void SetStateButtonVideoAds() //called from Update()
        {
            m_VideoAdsMask.SetActive(!Advertisement.IsReady(m_PlacementId));
        }
        #endregion

        #region PORTRAIT
        /// <summary>
        /// Portrait reward: unlocks the commander portrait for this faction and id, then shows its
        /// sprite in m_RewardImage instead of a 3D render. No save call is made here.
        /// </summary>
        public void InitRewardItemAsPortrait(int slot, int portraitFaction, int portraitId)
        {
            m_SlotId = slot;
            m_LblAmount.text = string.Empty;
            m_RewardType = BattleResultRewardType.Portrait;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(false);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(true);

            //Unlock new commander portrait
            PlayerManager.Instance.UnlockPortrait(portraitFaction, portraitId);

            //Get commander portrait
            m_RewardImage.sprite = DataManager.Instance.GetCommanderPortrait(portraitFaction, portraitId);
        }
        #endregion
        #region GAME MODE
        /// <summary>
        /// Game-mode reward: shows the gameModesImg entry at index gameMode. Nothing is unlocked
        /// here.
        /// </summary>
        public void InitRewardItemAsGameMode(int slot, int gameMode)
        {
            m_SlotId = slot;
            m_LblAmount.text = string.Empty;
            m_RewardType = BattleResultRewardType.GameMode;

            m_ImgIcon.gameObject.SetActive(false);
            m_Render.gameObject.SetActive(false);
            m_VideoAds.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(true);

            //Show image
            m_RewardImage.sprite = Core.Singleton<BattlePreviewManager>.instance.gameModesImg[gameMode];
        }
        #endregion

        /// <summary>
        /// Polls ad readiness every frame, but only while this slot is an unused video reward. Once
        /// an ad finishes, or the slot becomes another reward type, the mask keeps its last state.
        /// </summary>
        private void Update()
        {
            if (m_RewardType == BattleResultRewardType.VideoReward && !m_AdConsumed)
            {
                SetStateButtonVideoAds();
            }
        }
    }
}
