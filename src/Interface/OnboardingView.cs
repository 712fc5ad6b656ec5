/*
 * Runs a three-step onboarding: a name field, an avatar choice, and a battle button, each in its
 * own CanvasGroup faded in and out by reusable tweens. InitOnBoarding fills in a random name,
 * stores it on PlayerManager and fades in the name group. Submitting the name fades that group
 * out, and its completion handler shows the avatars; submitting an avatar fades those out, and its
 * completion shows the battle group. Every show step activates only its own group and first stops
 * all six tweens. Name edits are checked for 3 to 10 characters, switching a mask and a shine on
 * the submit button, and the battle button sets up an offline campaign and asks MenuManager to
 * start the battle.
 */
using UnityEngine;
using UnityEngine.UI;
using CustomTextFx;
using Game;
using Core;
using Metrics;
using Prime31.ZestKit;


namespace Interface
{
    /// <summary>
    /// Onboarding view where the player picks a name and an avatar before the first battle
    /// </summary>
    public class OnboardingView : MonoBehaviour
    {

        //------------------------------------------
        //          Variables
        //------------------------------------------
        [Header("OnBoarding text")]
        [SerializeField]
        private Typewriter m_OnboardingText;
        [SerializeField]
        private GameObject m_BtnSubmitMask;     // if the name is valid, then disable this mask
        /// <summary>
        /// Switched on by InitOnBoarding and off only by HideHand.
        /// </summary>
        [SerializeField]
        private GameObject m_TapAnim;
        /// <summary>
        /// Always switched opposite to m_BtnSubmitMask: on when the name passes the length check,
        /// off otherwise.
        /// </summary>
        [SerializeField]
        private GameObject m_BtnShine;
        
        [Header("Character Animations")]
        [SerializeField]
        private SpriteAnimation m_EyesAnimation;
        [SerializeField]
        private SpriteAnimation m_MouthAnimation;

        [Header("Portraits")]
        [SerializeField]
        private PortraitView[] m_Portraits;

        [SerializeField]
        private InputField m_PlayerName;

        [Header("Input field group")]
        [SerializeField]
        private CanvasGroup m_NameGroup;
        [SerializeField]
        private float m_EaseInNameTime;
        [SerializeField]
        private float m_EaseOutNameTime;
        /// <summary>
        /// Delay before the name group fades in; the avatar and battle fades use no delay.
        /// </summary>
        [SerializeField]
        private float m_EaseInNameDelay;
        [SerializeField]
        private EaseType m_EaseInName;
        
        [Header("Avatar group")]
        [SerializeField]
        private CanvasGroup m_AvatarGroup;
        [SerializeField]
        private float m_EaseInAvatarTime;
        [SerializeField]
        private float m_EaseOutAvatarTime;
        [SerializeField]
        private float m_EaseInAvatarDelay;
        [SerializeField]
        private EaseType m_EaseInAvatar;

        [Header("Battle group")]
        [SerializeField]
        private CanvasGroup m_BattleGroup;
        [SerializeField]
        private float m_EaseInBattleTime;
        [SerializeField]
        private float m_EaseOutBattleTime;
        [SerializeField]
        private float m_EaseInBattleDelay;
        [SerializeField]
        private EaseType m_EaseInBattle;

        /// <summary>
        /// One fade-in and one fade-out per group, built in Awake with recycling off so
        /// prepareForReuse can restart the same instances.
        /// </summary>
        private ITween<float> m_TweenInName;
        private ITween<float> m_TweenOutName;
        private ITween<float> m_TweenInAvatars;
        private ITween<float> m_TweenOutAvatars;
        private ITween<float> m_TweenInBtn;
        private ITween<float> m_TweenOutBtn;

        /// <summary>
        /// Makes FinishCurrentSheet complete the intro text only once until InitTextAnimation
        /// clears it.
        /// </summary>
        private bool m_ForceFinish;

        private bool m_TextFinished;

        #region Methods


        private void Awake()
        {
            // All three groups start invisible and only appear through their fade-in tweens.
            ResetCardGroupAlpha();

            m_TweenInName = m_NameGroup.ZKalphaTo(1f, m_EaseInNameTime).setRecycleTween(false);
            m_TweenOutName = m_NameGroup.ZKalphaTo(0f, m_EaseOutNameTime).setRecycleTween(false);
            m_TweenInAvatars = m_AvatarGroup.ZKalphaTo(1f, m_EaseInAvatarTime).setRecycleTween(false);
            m_TweenOutAvatars = m_AvatarGroup.ZKalphaTo(0f, m_EaseOutAvatarTime).setRecycleTween(false);
            m_TweenInBtn = m_BattleGroup.ZKalphaTo(1f, m_EaseInBattleTime).setRecycleTween(false);
            m_TweenOutBtn = m_BattleGroup.ZKalphaTo(0f, m_EaseOutBattleTime).setRecycleTween(false);
        }

        void Start()
        {
           
        }

        private void ResetCardGroupAlpha()
        {
            m_NameGroup.alpha = 0f;
            m_AvatarGroup.alpha = 0f;
            m_BattleGroup.alpha = 0f;
        }

        
        public void InitOnBoarding()
        {
            AnalyticsHelper.instance.LogScreen("OnboardingScreen");

            // The submit button starts masked, without shine, until a name check passes.
            m_BtnSubmitMask.SetActive(true);
            m_BtnShine.SetActive(false);

            m_TapAnim.SetActive(true);
            

            m_MouthAnimation.StopAnimation();
            
            // The random name is stored on PlayerManager right away, so a name is set even if the
            // player never edits the field.
            m_PlayerName.text = Utils.RandomPlayerName();
            PlayerManager.Instance.UpdatePlayerName(m_PlayerName.text);

            ShowNameInputField();

            // Each of the four portraits gets a fixed pair of arguments; m_Portraits needs at
            // least four entries.
            m_Portraits[0].InitPortraitView(4, 4);
            m_Portraits[1].InitPortraitView(3, 7);
            m_Portraits[2].InitPortraitView(2, 7);
            m_Portraits[3].InitPortraitView(5, 1);
        }

        /// <summary>
        /// This function is called by the button to force the showing of the current sheet
        /// </summary>
        public void FinishCurrentSheet()
        {
            if (!m_ForceFinish)
            {
                m_ForceFinish = true;
                m_OnboardingText.ForceFinish();
                m_MouthAnimation.StopAnimation();
            }

        }

        private void InitTextAnimation()
        {
            m_ForceFinish = false;
            m_TextFinished = false;
            
            m_MouthAnimation.PlayAnimation();
            // The intro text comes from the localization table, so it follows the current
            // language.
            m_OnboardingText.SetTypeWriterText(Language.Get("ONBOARDING_INTRO_TEXT"));
            m_OnboardingText.PlayTextAnimation();
        }

        public void UpdatePlayerName()
        {
            // Null or empty is checked first so the Length checks below never run on a null
            // string.
            if (string.IsNullOrEmpty(m_PlayerName.text))
            {
                AnalyticsHelper.instance.LogEvent("OnboardingView", "EmptyName", "", 0);
                MenuManager.instance.ShowWarningMessage(Language.Get("NAME_CANNOT_BE_EMPTY"), 0f);
                m_BtnSubmitMask.SetActive(true);
                m_BtnShine.SetActive(false);
            }
            else if (m_PlayerName.text.Length < 3 || m_PlayerName.text.Length > 10)
            {
                AnalyticsHelper.instance.LogEvent("OnboardingView", "InvalidNameSize", "", 0);
                MenuManager.instance.ShowWarningMessage(Language.Get("NAME_INVALID_SIZE"), 0f);
                m_BtnSubmitMask.SetActive(true);
                m_BtnShine.SetActive(false);
            }
            else
            {
                // Only a valid name sets the "nameSet" PlayerPrefs flag and updates PlayerManager;
                // invalid input leaves the previously stored name unchanged.
                PlayerPrefs.SetInt("nameSet", 1);
                PlayerManager.Instance.UpdatePlayerName(m_PlayerName.text);

                m_BtnSubmitMask.SetActive(false);
                m_BtnShine.SetActive(true);
            }
        }
        
        /// <summary>
        /// Stores the flag and the current text without checking length again, then starts the fade
        /// that leads to the avatar step.
        /// </summary>
        public void SubmitNameClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            PlayerPrefs.SetInt("nameSet", 1);
            PlayerManager.Instance.UpdatePlayerName(m_PlayerName.text);
            AnalyticsHelper.instance.LogEvent("OnboardingView", "SubmitNameClicked", "", 0);

            HideNameInputField();
        }
        
        public void SubmitMaskNameClicked()
        {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();

            MenuManager.instance.ShowWarningMessage(Language.Get("NAME_INVALID"), 0f);
        }

        public void SubmitAvatar()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            AnalyticsHelper.instance.LogEvent("OnboardingView", "SubmitAvatar", "", 0);

            HideAvatars();
        }

        public void BtnRandomNameClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            AnalyticsHelper.instance.LogEvent("OnboardingView", "BtnRandomNameClicked", "", 0);

            m_PlayerName.text = Utils.RandomPlayerName();
        }
        
        /// <summary>
        /// Puts PlayerManager into the same offline campaign setup that NoEmptySpacePopup uses,
        /// with the active act and mission set to 0, 0.
        /// </summary>
        public void BattleBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            AnalyticsHelper.instance.LogEvent("OnboardingView", "Battle", "", 0);

            PlayerManager.Instance.SetActiveActMission(0, 0);
            PlayerManager.Instance.playingGameType = Data.GameType.FakeOnLine;
            PlayerManager.Instance.playingCampaign = true;
            PlayerManager.Instance.friendBattle = false;
            PlayerManager.Instance.gameMode = Data.GameMode.OfflineCampaign;

            MenuManager.instance.GoToBattle(false);
        }

        
        /// <summary>
        /// Stopping every tween before starting a new one keeps two fades from driving the same
        /// group, or an old completion handler from jumping to another step.
        /// </summary>
        private void ForceTweenStops()
        {
            if (m_TweenInName != null)
                m_TweenInName.stop(true);

            if (m_TweenInAvatars != null)
                m_TweenInAvatars.stop(true);

            if (m_TweenInBtn != null)
                m_TweenInBtn.stop(true);

            if (m_TweenOutName != null)
                m_TweenOutName.stop(true);

            if (m_TweenOutAvatars != null)
                m_TweenOutAvatars.stop(true);

            if (m_TweenOutBtn != null)
                m_TweenOutBtn.stop(true);
        }

        /// <summary>
        /// Activating only the name group hides the other two at once; the fade then starts from
        /// the group's current alpha after m_EaseInNameDelay.
        /// </summary>
        public void ShowNameInputField()
        {
            m_NameGroup.gameObject.SetActive(true);
            m_AvatarGroup.gameObject.SetActive(false);
            m_BattleGroup.gameObject.SetActive(false);

            ForceTweenStops();

            m_TweenInName.prepareForReuse(m_NameGroup.alpha, 1f, m_EaseInNameTime);
            m_TweenInName.setDelay(m_EaseInNameDelay);
            m_TweenInName.setEaseType(m_EaseInName);
            
            m_TweenInName.start();


        }
        public void HideNameInputField()
        {
            ForceTweenStops();
            
            m_TweenOutName.prepareForReuse(m_NameGroup.alpha, 0f, m_EaseOutNameTime);
            m_TweenOutName.setDelay(0f);
            m_TweenOutName.setEaseType(m_EaseInName);
            // The avatar group is activated only when this fade-out completes, so the two steps
            // never show together.
            m_TweenOutName.setCompletionHandler(t =>
            {
                this.ShowAvatars();
            });

            m_TweenOutName.start();
        }

        public void ShowAvatars()
        {
            m_NameGroup.gameObject.SetActive(false);
            m_AvatarGroup.gameObject.SetActive(true);
            m_BattleGroup.gameObject.SetActive(false);

            ForceTweenStops();

            // Starts from the current alpha with no delay; this method sets no ease type of its
            // own.
            m_TweenInAvatars.prepareForReuse(m_AvatarGroup.alpha, 1f, m_EaseInAvatarTime);
            m_TweenInAvatars.setDelay(0f);

            m_TweenInAvatars.start();
            
        }
        public void HideAvatars()
        {
            ForceTweenStops();

            m_TweenOutAvatars.prepareForReuse(m_AvatarGroup.alpha, 0f, m_EaseOutAvatarTime);
            m_TweenOutAvatars.setDelay(0f);
            // Chains to the battle step once the avatars have faded out.
            m_TweenOutAvatars.setCompletionHandler(t =>
            {
                this.ShowButtons();
            });

            m_TweenOutAvatars.start();
        }

        public void ShowButtons()
        {
            m_NameGroup.gameObject.SetActive(false);
            m_AvatarGroup.gameObject.SetActive(false);
            m_BattleGroup.gameObject.SetActive(true);

            ForceTweenStops();

            m_TweenInBtn.prepareForReuse(m_BattleGroup.alpha, 1f, m_EaseInBattleTime);
            m_TweenInBtn.setDelay(0f);
            m_TweenInBtn.setEaseType(m_EaseInBattle);

            m_TweenInBtn.start();
        }

        /// <summary>
        /// Applies the same 3 to 10 character rule as UpdatePlayerName but only switches the mask
        /// and shine: no warning, no analytics, nothing stored.
        /// </summary>
        public void CheckName()
        {
            if (string.IsNullOrEmpty(m_PlayerName.text))
            {
                m_BtnSubmitMask.SetActive(true);
                m_BtnShine.SetActive(false);
            }
            else if (m_PlayerName.text.Length < 3 || m_PlayerName.text.Length > 10)
            {
                m_BtnSubmitMask.SetActive(true);
                m_BtnShine.SetActive(false);
            }
            else
            {
                m_BtnSubmitMask.SetActive(false);
                m_BtnShine.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the tap hint that InitOnBoarding switched on.
        /// </summary>
        public void HideHand()
        {
            m_TapAnim.SetActive(false);
        }

        #endregion
    }
}
