using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    /// <summary>
    /// One stat row of a card overview; the overview writes the value already formatted.
    /// </summary>
    public class CardStat : MonoBehaviour
    {
        [SerializeField] private Text m_LblStatValue;

        public void SetStatValue(string value)
        {
            m_LblStatValue.text = value;
        }
    }
}
