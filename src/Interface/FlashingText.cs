using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    /// <summary>
    /// Blinks a localized label on and off. It can also show a second text every few cycles.
    /// </summary>
    public class FlashingText : MonoBehaviour
    {

        #region VARIABLES
        #region SERIALIZED

        [SerializeField] private Text m_TextLbl;
        [SerializeField] private string m_LblToLocalize;

        [Header("Alternate Text Logic")]
        [SerializeField] private bool m_AlternateText = false;                  //If the label that is not the usual will be changed quit the blink in the zero numerator of division
        [SerializeField] private int m_RatioFirstText;                          //Ratio of the first text
        [SerializeField] private string m_OtherText;                            //Other text to alternated

        [SerializeField] private float m_BlinkTime;                             //Blink time.
        [SerializeField] private float m_BlinkTimeWait;                         //Wait time.

        [SerializeField] private float m_BlinkTimeFinish;                       //Blink time for finish
        [SerializeField] private float m_BlinkTimeStop;                         //The time that the text blinks before stopping

        #endregion

        #region OTHER VARIABLES
        //Other
        private int m_Counter;
        private bool m_IsBlinking;
        #endregion
        #endregion

        #region BASIC_METHODS

        private void OnEnable()
        {
            m_IsBlinking = true;
            m_Counter = 0;
            // Keeps the ratio at 1 or more so the modulo below never divides by zero.
            m_RatioFirstText = Mathf.Clamp(m_RatioFirstText, 1, int.MaxValue);
            //Start Blinking Routine.
            StartCoroutine(BlinkText());
        }

        /// <summary>
        /// The loop ends at its next check. OnEnable starts a new one from a reset counter.
        /// </summary>
        private void OnDisable()
        {
            //Stop blinking.
            m_IsBlinking = false;
        }


        #endregion

        #region OTHER_METHODS
        /// <summary>
        /// Each cycle shows a blank for the wait time, then the label for the blink time. With
        /// alternation on and a ratio of 3, every third cycle then shows a blank and the other text
        /// for the finish time.
        /// </summary>
        public IEnumerator BlinkText()
        {
            while (m_IsBlinking)
            {
                m_TextLbl.text = string.Empty;
                yield return new WaitForSeconds(m_BlinkTimeWait);
                m_TextLbl.text = Language.Get(m_LblToLocalize);
                yield return new WaitForSeconds(m_BlinkTime);
                if (m_AlternateText)
                {
                    m_Counter++;
                    if (m_Counter % m_RatioFirstText == 0)
                    {
                        m_TextLbl.text = string.Empty;
                        yield return new WaitForSeconds(m_BlinkTimeWait);
                        m_TextLbl.text = Language.Get(m_OtherText);
                        m_Counter = 0;
                        //The time of the alterned text
                        yield return new WaitForSeconds(m_BlinkTimeFinish);
                    }
                }
            }
        }

        /// <summary>
        /// After the stop time, this ends the loop and leaves the main label shown.
        /// </summary>
        private IEnumerator StopBlinking()
        {
            yield return new WaitForSeconds(m_BlinkTimeStop);
            m_IsBlinking = false;
            m_TextLbl.text = Language.Get(m_LblToLocalize);
        }
        #endregion
    }
}
