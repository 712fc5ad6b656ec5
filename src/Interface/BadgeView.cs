/*
 * Shows or hides a count badge and its background.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface {

    public class BadgeView : MonoBehaviour {
        [SerializeField]
        private Text m_LblBadge;
        [SerializeField]
        private Image m_BadgeBck;

        public void InitBadge(int number, bool newBadge = false) {
            // The NEW flag wins over the number; otherwise only positive numbers are shown, and
            // zero or a negative number hides both the label and its background.
            if (newBadge) {
                m_LblBadge.gameObject.SetActive(true);
                m_BadgeBck.gameObject.SetActive(true);
                m_LblBadge.text = Language.Get("NEW");
            }
            else if (number > 0) {
                m_LblBadge.gameObject.SetActive(true);
                m_BadgeBck.gameObject.SetActive(true);
                m_LblBadge.text = number.ToString();
            }
            else {
                m_LblBadge.gameObject.SetActive(false);
                m_BadgeBck.gameObject.SetActive(false);
            }
        }
    }
}
