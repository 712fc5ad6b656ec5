using UnityEngine;
using UnityEngine.UI;
using Data;

namespace Interface
{
    /// <summary>
    /// One upgradeable attribute of a card: its value at the card's level and what the next level
    /// adds. The value is the base plus the per-level amount times the zero-based level, as the
    /// card stats show it.
    /// </summary>
    public class UpgradeAttributeView : MonoBehaviour
    {
        [SerializeField] private Text m_LblAttribute;
        [SerializeField] private Text m_LblValue;
        [SerializeField] private Text m_LblIncrement;

        public void Init(UpgradeAttribute attribute, float baseValue, int level)
        {
            m_LblAttribute.text = Language.Get(attribute.property).ToUpper();
            m_LblValue.text = (baseValue + level * attribute.amount).ToString();
            m_LblIncrement.text = (attribute.amount < 0 ? "" : "+") + attribute.amount;
        }
    }
}
