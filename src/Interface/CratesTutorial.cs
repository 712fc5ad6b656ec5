/*
 * Runs a narrative panel that fades a CanvasGroup in, types a sequence of text pages with a
 * typewriter while a mouth animation plays, and moves through the pages on request. Show stops any
 * running tween, loads the pages and any forced-stop page indices, hides the four markers and
 * starts the fade-in. When the fade-in completes, InitTextAnimation resets the per-page state and
 * starts typing. Update notices when typing ends on its own. FinishCurrentSheet acts in two phases
 * per call: it completes an unfinished page, then advances, and after the last page it zeroes
 * alpha and sets hiding. Awake builds both tweens once, so it must run before Show.
 */
using UnityEngine;
using UnityEngine.UI;
using CustomTextFx;
using Data;
using Prime31.ZestKit;

namespace Interface
{
    public class CratesTutorial : MonoBehaviour
    {
        /// <summary>
        /// Both tweens drive this group's alpha, and the end-of-pages path in FinishCurrentSheet
        /// sets it to zero directly.
        /// </summary>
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
        [SerializeField]
        private Text m_NarrativeTitle;
        [SerializeField]
        private Typewriter m_Text;

        [Header("Character Animations")]
        [SerializeField]
        private SpriteAnimation m_EyesAnimation;
        [SerializeField]
        private SpriteAnimation m_MouthAnimation;

        [Header("Arrow")]
        [SerializeField]
        private GameObject m_Arrow;

        [Header("Crates Marker")]
        [SerializeField]
        private GameObject m_CrateMarker;
        [SerializeField]
        private GameObject m_CratesMarker;
        [SerializeField]
        private GameObject m_FreeCratesMarker;
        [SerializeField]
        private GameObject m_PvpCratesMarker;

        private bool m_Show;
        private bool m_Hiding;

        /// <summary>
        /// Set once Update sees that typing has ended; InitTextAnimation clears it for each new
        /// page.
        /// </summary>
        private bool m_ExtraTimeToRead;
        private float m_Time;
        /// <summary>
        /// Built once in Awake with recycling turned off, so the same instance outlives completion
        /// and is restarted with prepareForReuse; OnDestroy returns it to the pool.
        /// </summary>
        private ITween<float> m_TweenIn;
        private ITween<float> m_TweenOut;
        private string[] m_NarrativeTexts;
        private int m_NTexts;
        private int m_CurrentTextId;

        /// <summary>
        /// Page indices that count as forced stops; m_CurrentStop selects which entry applies to
        /// the page being shown.
        /// </summary>
        private int[] m_ForceStopAtPage;
        /// <summary>
        /// -1 means Show received no forced-stop pages, and every read of m_ForceStopAtPage is
        /// guarded by this check.
        /// </summary>
        private int m_NForcedStops;
        private int m_CurrentStop = -1;

        private float m_TimePage;
        private float m_ExtraTime;
        /// <summary>
        /// True once the current page counts as finished, whether Update or FinishCurrentSheet
        /// finished it; it decides whether the next FinishCurrentSheet call completes the page or
        /// advances.
        /// </summary>
        private bool m_CurrentSheetForced;

        public int currentTextId { get { return m_CurrentTextId; } }
        public bool hiding { get { return m_Hiding; } }

        void Awake()
        {
            // Starting at alpha 0 keeps the panel invisible until Show, so the first fade-in runs
            // from 0 to 1.
            ResetAlpha();
            m_TweenIn = m_Group.ZKalphaTo(1, m_EaseInTime)
                .setRecycleTween( false );
            m_TweenOut = m_Group.ZKalphaTo(0, m_EaseOutTime)
                .setRecycleTween( false );
        }

        private void ResetAlpha()
        {
            m_Group.alpha = 0;
        }

        /// <summary>
        /// Shows the narrative panel with an optional delay
        /// </summary>
        public void Show(float time, float delay, string[] texts, string title, int[] forcedStopPages = null)
        {
            // Stopping both tweens first keeps a pending fade-out from running over the new
            // fade-in.
            if (m_TweenIn != null)
            {
                m_TweenIn.stop(true, false);
            }
            if (m_TweenOut != null)
            {
                m_TweenOut.stop(true, false);
            }

            // With null texts the previous page list and the current page index are kept, and the
            // typewriter text is left as it was.
            if(texts != null)
            {
                m_NarrativeTexts = texts;
                m_NTexts = texts.Length;
                m_CurrentTextId = 0;
                // Only the first page is loaded here; typing starts in the fade-in's completion
                // handler.
                m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
            }
                
            if(forcedStopPages != null)
            {
                m_ForceStopAtPage = forcedStopPages;
                m_NForcedStops = forcedStopPages.Length;
                m_CurrentStop = 0;
            }
            else
            {
                // m_CurrentStop and the old array keep their values but are not read while this is
                // -1.
                m_NForcedStops = -1;
            }

            HideCratesMarker();
            HideCrateMarker();
            HideFreeCratesMarker();
            HideShipmentMarker();

            m_Hiding = false;

            // The fade starts from the current alpha, so calling Show during a fade does not jump;
            // for example, alpha 0.4 goes from 0.4 to 1 over m_EaseInTime.
            m_TweenIn.prepareForReuse(m_Group.alpha, 1, m_EaseInTime);
            m_TweenIn.setDelay(delay);
            m_TweenIn.setEaseType(m_EaseIn);
            // Typing starts only after the delay and the whole fade-in, when the panel is fully
            // visible.
            m_TweenIn.setCompletionHandler(
                t =>
                {
                    InitTextAnimation();
                });
            m_TweenIn.start();
        }

        public void ShowCrateMarker()
        {
            m_CrateMarker.SetActive(true);
        }
        public void HideCrateMarker()
        {
            m_CrateMarker.SetActive(false);
        }

        public void ShowCratesMarker()
        {
            m_CratesMarker.SetActive(true);
        }
        public void HideCratesMarker()
        {
            m_CratesMarker.SetActive(false);
        }

        public void ShowFreeCratesMarker()
        {
            m_FreeCratesMarker.SetActive(true);
        }
        public void HideFreeCratesMarker()
        {
            m_FreeCratesMarker.SetActive(false);
        }

        public void ShowShipmentMarker()
        {
            m_PvpCratesMarker.SetActive(true);
        }
        public void HideShipmentMarker()
        {
            m_PvpCratesMarker.SetActive(false);
        }

        /// <summary>
        /// Resets the per-page flags so that Update can detect the end of the new page, and shows
        /// the arrow again.
        /// </summary>
        private void InitTextAnimation()
        {
            m_TimePage = 0.0f;
            m_ExtraTime = 0.0f;
            m_CurrentSheetForced = false;
            m_ExtraTimeToRead = false;
            m_Arrow.SetActive(true);

            // Start the mouth animation
            m_MouthAnimation.PlayAnimation();

            // Start text animation
            m_Text.PlayTextAnimation();
        }

        /// <summary>
        /// Fades the group to 0 over m_EaseOutTime after the delay. Unlike the end-of-pages path in
        /// FinishCurrentSheet, it does not set m_Hiding.
        /// </summary>
        private void Hide(float delay)
        {
            if (m_TweenIn != null)
            {
                m_TweenIn.stop(true, false);
            }
            if (m_TweenOut != null)
            {
                m_TweenOut.stop(true, false);
            }

            m_TweenOut.prepareForReuse(m_Group.alpha, 0, m_EaseOutTime);
            m_TweenOut.setDelay(delay);
            m_TweenOut.setEaseType(m_EaseOut);
            m_TweenOut.start();
        }

        /// <summary>
        /// Changes the text to the next one in the list of texts
        /// </summary>
        /// <returns><c>true</c>, If the text was changed <c>false</c> if there are no more texts.</returns>
        public bool ChangeTheNextText()
        {
            // With 3 pages, ids 0 and 1 move on to the next page and return true; at id 2 nothing
            // changes and it returns false.
            if (m_CurrentTextId < m_NTexts - 1)
            {
                m_CurrentTextId++;
                m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
                InitTextAnimation();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Advances like ChangeTheNextText, but also moves m_CurrentStop forward and caps it at the
        /// last stop: with 2 stops it goes from 0 to 1 and then stays at 1.
        /// </summary>
        public void UpdateTextToShow()
        {
            if (m_CurrentTextId < m_NTexts - 1)
            {
                m_CurrentTextId++;
                m_Text.SetTypeWriterText(m_NarrativeTexts[m_CurrentTextId]);
                InitTextAnimation();

                if(m_NForcedStops != -1)
                {
                    if (m_CurrentStop < m_NForcedStops - 1)
                    {
                        m_CurrentStop++;
                    }
                }
            }
        }

        /// <summary>
        /// The first call on a page finishes it at once: the full text shows, the mouth stops, and
        /// the arrow is hidden if this page is the current forced stop. The next call advances, or
        /// ends the panel when no page is left.
        /// </summary>
        public void FinishCurrentSheet()
        {
            if (!m_CurrentSheetForced)
            {
                m_CurrentSheetForced = true;
                m_Text.ForceFinish();
                m_MouthAnimation.StopAnimation();
                if(m_NForcedStops != -1)
                {
                    // The arrow is hidden only when the current page equals the page of the
                    // current forced stop.
                    if(currentTextId == m_ForceStopAtPage[m_CurrentStop])
                        m_Arrow.SetActive(false);
                }
            }
            else
            {
                // Determine if the current tooltip can only show one step at a time.
                if (m_NForcedStops != -1)
                {
                    // Determine the current step.
                    if (currentTextId != m_ForceStopAtPage[m_CurrentStop])
                    {
                        // Changes the text to be shown
                        // Returns false if the text cannot be changed anymore
                        if (!ChangeTheNextText())
                        {
                            // After the last page the panel disappears at once, and m_Hiding lets
                            // callers see that it has ended; the guard keeps repeated calls from
                            // redoing this.
                            if (!m_Hiding)
                            {
                                m_Hiding = true;
                                m_Group.alpha = 0;
                            }
                        }
                    }
                    else
                    {
                        if (!ChangeTheNextText())
                        {
                            if (!m_Hiding)
                            {
                                m_Hiding = true;
                                m_Group.alpha = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Changes the text to be shown
                    // Returns false if the text cannot be changed anymore
                    if (!ChangeTheNextText())
                    {
                        if (!m_Hiding)
                        {
                            m_Hiding = true;
                            m_Group.alpha = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes on the typewriter's FinishWriting result, which Update also polls.
        /// </summary>
        public bool CurrentSheetFinished()
        {
            return m_Text.FinishWriting();
        }

        /// <summary>
        /// Tweens are stopped on disable so a running tween does not keep writing to the group;
        /// they are recycled only when the panel is destroyed.
        /// </summary>
        private void OnDisable()
        {
            if (m_TweenIn != null)
            {
                m_TweenIn.stop(true, false);
            }
            if (m_TweenOut != null)
            {
                m_TweenOut.stop(true, false);
            }
        }

        /// <summary>
        /// The tweens were kept out of automatic recycling in Awake, so they are returned to the
        /// pool only here.
        /// </summary>
        private void OnDestroy()
        {
            m_TweenIn.recycleSelf();
            m_TweenOut.recycleSelf();
        }

        #region MonoBehaviour Methods

        /// <summary>
        /// Each frame, catches a page that finished typing without a call to FinishCurrentSheet and
        /// applies the same end-of-page steps, except ForceFinish.
        /// </summary>
        private void Update()
        {
            if (!m_CurrentSheetForced)
            {
                // m_ExtraTimeToRead keeps this from firing a second time for the same page until
                // InitTextAnimation clears it.
                if (m_Text.FinishWriting() == true && m_ExtraTimeToRead == false)
                {
                    m_CurrentSheetForced = true;
                    m_MouthAnimation.StopAnimation();
                    m_ExtraTimeToRead = true;
                    if (m_NForcedStops != -1)
                    {
                        if (currentTextId == m_ForceStopAtPage[m_CurrentStop])
                            m_Arrow.SetActive(false);
                    }
                }
            }
            
        }
        #endregion
    }
}
