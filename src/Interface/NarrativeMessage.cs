/*
 * Fades a canvas group in, then types a series of narrative pages with a typewriter while the
 * character's mouth animates, and lets the player step through the pages. Show loads the pages and
 * optional forced-stop pages, resets the tutorial markers, and starts the fade-in tween, whose
 * completion handler starts the typing. Update notices when a page finishes writing on its own;
 * FinishCurrentSheet, driven by a button, first completes the page and on the next press advances,
 * or after the last page sets alpha to zero and marks the view as hiding. Both fade tweens are
 * built once in Awake, restarted with prepareForReuse and handed back in OnDestroy. The remaining
 * public methods switch individual marker objects on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using CustomTextFx;
using Prime31.ZestKit;

namespace Interface
{
    /// <summary>
    /// Fake PVP view responsable to show a narrative message
    ///     Two text variables (title & body)
    /// </summary>
    public class NarrativeMessage : MonoBehaviour
    {

        //------------------------------------------
        //          Variables
        //------------------------------------------

        [SerializeField]
        private CanvasGroup m_Group;
        [SerializeField]
        private float m_EaseInTime;
        [SerializeField]
        private EaseType m_EaseIn;
        [SerializeField]
        private float m_EaseOutTime;
        [SerializeField]
        private EaseType m_EaseOut;

        [Header("Text stuff")]
        [SerializeField] private Text m_NarrativeTitle;
        [SerializeField] private Typewriter m_Text;

        [Header("Character Animations")]
        [SerializeField]
        private SpriteAnimation m_EyesAnimation;
        [SerializeField]
        private SpriteAnimation m_MouthAnimation;

        [Header("Arrow")]
        [SerializeField]
        private GameObject m_Arrow;

        [Header("Morphology")]
        [SerializeField]
        private Image m_CurrentType;
        [SerializeField]
        private Sprite[] m_ShipTypes;
        

        [Header("Lanes")]
        [SerializeField]
        private GameObject m_DeployAreas;

        [Header("Markers")]
        [SerializeField]
        private GameObject m_MarkerDestroy;
        [SerializeField]
        private GameObject m_MarkerDefend;

        [Header("Card Markers")]
        [SerializeField]
        private GameObject[] m_CardMarkers;

        [Header("Turret Markers")]
        [SerializeField]
        private GameObject m_TurretMarkers;

        [Header("Shield Marker")]
        [SerializeField]
        private GameObject m_ShieldMarker;

        [Header("Morphology Marker")]
        [SerializeField]
        private GameObject m_MorphologyMarker;

        [Header("Mid Lane")]
        [SerializeField]
        private GameObject m_MidLane;
        
        //------------------------------------------
        //          Variables
        //------------------------------------------

        private bool m_Show = false;
        /// <summary>
        /// Set false by Show and true once FinishCurrentSheet runs past the last page, so that
        /// end-of-pages step runs only once per Show; exposed through the hiding property.
        /// </summary>
        private bool m_Hiding;
        /// <summary>
        /// Set in Update when a page finishes writing by itself and cleared by InitTextAnimation,
        /// so the Update block fires once per page.
        /// </summary>
        private bool m_ExtraTimeToRead = false;
        private float m_Time;
        /// <summary>
        /// Fades the group to alpha 1; built in Awake and restarted by every Show, with its
        /// completion handler starting the text.
        /// </summary>
        private ITween<float> m_TweenIn;
        private ITween<float> m_TweenOut;

        private string[] m_NarrativeTexts;
        private int m_NTexts;
        /// <summary>
        /// Index of the page on screen, from 0 to m_NTexts - 1; only Show resets it, and only the
        /// two advance methods raise it.
        /// </summary>
        private int m_CurrentTextId;

        private int[] m_ForceStopAtPage;        // defines the text pages that the player is waiting for the clicking action
        private int m_NForcedStops;             // counter of new forces stop at page
        /// <summary>
        /// Index into m_ForceStopAtPage of the stop page currently awaited; Show sets it to 0 when
        /// stop pages are given and UpdateTextToShow advances it.
        /// </summary>
        private int m_CurrentStop = -1;

        
        private float m_TimePage;
        private float m_ExtraTime;
        /// <summary>
        /// True once the current page has been completed, by the button or by Update; the next
        /// button press then advances instead of completing.
        /// </summary>
        private bool m_CurrentSheetForced;

        //------------------------------------------
        //          Properties
        //------------------------------------------

        public int currentTextId
        {
            get { return m_CurrentTextId;  }
        }

        public bool hiding
        {
            get { return m_Hiding; }
        }

        //----------------------------------------------
        //          Methods
        //----------------------------------------------

        #region Methods

        private void Awake()
        {
            // The view starts invisible and only appears through the fade-in started by Show.
            ResetAlpha();

            // Recycling is off so ZestKit keeps the tween after it completes and the same instance
            // can be restarted with prepareForReuse on every Show.
            m_TweenIn = m_Group.ZKalphaTo(1f, m_EaseInTime).setRecycleTween(false);
            m_TweenOut = m_Group.ZKalphaTo(0f, m_EaseOutTime).setRecycleTween(false);
        }

        private void ResetAlpha()
        {
            m_Group.alpha = 0f;
        }

        /// <summary>
        /// Method to show up the narrative message
        /// </summary>
        public void Show(float time, float delay, string[] texts, string title, int[] forcedStopPages = null)
        {
            // Stops any fade still running so the in and out tweens never drive the alpha at the
            // same time.
            if (m_TweenIn != null)
                m_TweenIn.stop(true);

            if (m_TweenOut != null)
                m_TweenOut.stop(true);
            
            // this is to init the texts to be shown
            if (texts != null)
            {
                // Only a non-null array replaces the pages and restarts at page 0; passing null
                // keeps the previous pages and position.
                m_NarrativeTexts = texts;
                m_NTexts = texts.Length;

                m_CurrentTextId = 0;
                m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
            }
            
            // this is to init the pages where the player should stop and wait for the click to continue
            if (forcedStopPages != null)
            {
                // Example: forcedStopPages {2, 4} gives m_NForcedStops 2 and m_CurrentStop 0, so
                // page 2 is the first page that hides the arrow.
                m_ForceStopAtPage = forcedStopPages;
                m_NForcedStops = forcedStopPages.Length;
                m_CurrentStop = 0;
            }
            else
            {
                // -1 marks "no forced stops"; every read of m_ForceStopAtPage is guarded by this
                // value.
                m_NForcedStops = -1;
            }
            
            // Each Show starts with the morphology icon, card markers, morphology marker, mid
            // lane, turret and shield markers hidden; callers switch on the ones they need
            // afterwards. The destroy and defend markers and the deploy areas are not reset here.
            HideMorphologyIcon();
            DisableCardMarkers();
            DisabelMorphologyMarkers();
            DisableMidLane();
            
            m_TurretMarkers.SetActive(false);
            m_ShieldMarker.SetActive(false);

            m_Hiding = false;

            // Starting from the current alpha lets a Show issued mid-fade continue smoothly
            // instead of jumping back to 0.
            m_TweenIn.prepareForReuse(m_Group.alpha, 1f, m_EaseInTime);
            m_TweenIn.setDelay(delay);
            m_TweenIn.setEaseType(m_EaseIn);
            // Typing begins only after the delay plus m_EaseInTime have passed, once the group is
            // fully visible.
            m_TweenIn.setCompletionHandler(t =>
            {
                this.InitTextAnimation();
            });
            
            m_TweenIn.start();
        }

        public void DisableMidLane()
        {
            m_MidLane.SetActive(false);
        }

        public void EnableMidLane()
        {
            m_MidLane.SetActive(true);
        }

        public void DisabelMorphologyMarkers()
        {
            m_MorphologyMarker.SetActive(false);
        }

        public void ShowMorphologyMarkers()
        {
            m_MorphologyMarker.SetActive(true);
        }

        public void ShowShieldMarker()
        {
            m_ShieldMarker.SetActive(true);
        }

        public void HideShieldMarker()
        {
            m_ShieldMarker.SetActive(false);
        }

        public void SetCardMarker(int index, bool state)
        {
            // index must be a valid position in m_CardMarkers.
            m_CardMarkers[index].SetActive(state);
        }

        public void SetTurretMarkers(bool state)
        {
            m_TurretMarkers.SetActive(state);
        }

        private void DisableCardMarkers()
        {
            // Touches indices 0 to 3 only, so m_CardMarkers needs at least four entries.
            for (int i=0; i < 4; i++)
            {
                m_CardMarkers[i].SetActive(false);
            }
        }
        
        /// <summary>
        /// Resets the per-page flags so Update and FinishCurrentSheet treat the new page as
        /// unfinished, shows the arrow, and restarts the mouth and the typewriter; runs after the
        /// fade-in and after each page advance.
        /// </summary>
        private void InitTextAnimation()
        {
            m_TimePage = 0f;
            m_ExtraTime = 0f;

            m_CurrentSheetForced = false;
            m_ExtraTimeToRead = false;
            
            m_Arrow.SetActive(true);
            m_MouthAnimation.PlayAnimation();
            m_Text.PlayTextAnimation();
        }
        
        /// <summary>
        /// Method which is necessary to "autohide" the message
        /// </summary>
        /// <param name="delay"></param>
        private void Hide(float delay)
        {
            if (m_TweenIn != null)
                m_TweenIn.stop(true);

            if (m_TweenOut != null)
                m_TweenOut.stop(true);

            // Fades from the current alpha down to 0 after the given delay.
            m_TweenOut.prepareForReuse(m_Group.alpha, 0f, m_EaseOutTime);
            m_TweenOut.setDelay(delay);
            m_TweenIn.setEaseType(m_EaseOut);
            m_TweenOut.start();
        }

        public void ShowMorphologyIcon(int index)
        {
            // index selects an entry in m_ShipTypes and must be in range.
            m_CurrentType.sprite = m_ShipTypes[index];
            m_CurrentType.gameObject.SetActive(true); 
        }


        public void SetMarkerDestroy(bool enable)
        {
            m_MarkerDestroy.SetActive(enable);
        }

        public void SetMarkerDefend(bool enable)
        {
            m_MarkerDefend.SetActive(enable);
        }

        public void ShowBattlefieldLanes()
        {
            m_DeployAreas.SetActive(true);
        }

        public void HideBattefieldLanes()
        {
            m_DeployAreas.SetActive(false);
        }
        
        public void HideMorphologyIcon()
        {
            m_CurrentType.gameObject.SetActive(false);
        }

        /// <returns> false if already at the last text </returns>
        public bool ChangeTheNextText()
        {
            // With three pages the id goes 0 to 1 to 2, and at 2 the call returns false without
            // changing anything; m_CurrentStop is left as it is.
            if (m_CurrentTextId < m_NTexts - 1)
            {
                m_CurrentTextId++;
                m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
                InitTextAnimation();
                return true;
            }

            return false;
        }

        public void UpdateTextToShow()
        {
            // Same advance as ChangeTheNextText but also moves to the next forced stop, capped at
            // the last one: with two stops m_CurrentStop goes 0 to 1 and then stays at 1.
            if (m_CurrentTextId < m_NTexts - 1)
            {
                m_CurrentTextId++;
                m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
                InitTextAnimation();

                if (m_NForcedStops != -1 && m_CurrentStop < m_NForcedStops-1)
                {
                    m_CurrentStop++;
                }

            }
        }
        
        /// <summary>
        /// This function is called by the button to force the showing of the current sheet
        /// </summary>
        public void FinishCurrentSheet()
        {
            // First press on a page: jump the typewriter to the full text and stop the mouth.
            if (!m_CurrentSheetForced)
            {
                m_CurrentSheetForced = true;
                m_Text.ForceFinish();
                m_MouthAnimation.StopAnimation();

                // Prevents jumping the arrow of sheet: asks if the current page is the one that forces the stop
                if (m_NForcedStops != -1)
                {
                    // On the awaited stop page the arrow is hidden; on any other page it stays
                    // visible.
                    if (currentTextId == m_ForceStopAtPage[m_CurrentStop])
                    {
                        m_Arrow.SetActive(false);
                    }
                }
            }
            else
            {
                // Second press on a page: advance; when no page is left and the view is not
                // already hiding, the alpha is set to 0 at once rather than faded.
                if (m_NForcedStops != -1)       // clicking routine
                {
                    if (currentTextId != m_ForceStopAtPage[m_CurrentStop])
                    {
                        // ChangeTheNextText calls InitTextAnimation, which clears
                        // m_CurrentSheetForced, so the next press completes the new page before
                        // advancing again.
                        if (!ChangeTheNextText() && !m_Hiding)
                        {
                            m_Hiding = true;
                            m_Group.alpha = 0f;
                        }
                    }
                    else
                    {
                        if (!ChangeTheNextText() && !m_Hiding)
                        {
                            m_Hiding = true;
                            m_Group.alpha = 0f;
                        }
                    }
                }
                else
                {
                    if (!ChangeTheNextText() && !m_Hiding)
                    {
                        m_Hiding = true;
                        m_Group.alpha = 0f;
                    }
                }
            }
        }

        public bool CurrentSheetFinished()
        {
            return m_Text.FinishWriting();
        }

        /// <summary>
        /// Dispatcher routine
        /// </summary>
        private void OnDisable()
        {
            // Stops the fades while the object is inactive so they do not keep changing the
            // group's alpha.
            if (m_TweenIn != null)
                m_TweenIn.stop(true);

            if (m_TweenOut != null)
                m_TweenOut.stop(true);
        }

        private void OnDestroy()
        {
            // The tweens were built with recycling off. This hands them back to ZestKit when the
            // view is destroyed.
            m_TweenIn.recycleSelf();
            m_TweenOut.recycleSelf();
        }

        private void Update()
        {
            // Fires once per page, when the typewriter finishes by itself; after a button press
            // m_CurrentSheetForced is already true and this block is skipped.
            if (!m_CurrentSheetForced && m_Text.FinishWriting() && !m_ExtraTimeToRead)
            {
                m_CurrentSheetForced = true;
                m_MouthAnimation.StopAnimation();
                m_ExtraTimeToRead = true;
                
                // Prevents jumping the arrow of sheet: asks if the current page is the one that forces the stop
                if (m_NForcedStops != -1)
                {
                    if (currentTextId == m_ForceStopAtPage[m_CurrentStop])
                    {
                        m_Arrow.SetActive(false);
                    }
                }
            }
        }
        #endregion
    }
}
