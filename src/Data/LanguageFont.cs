using UnityEngine;

namespace Data
{
    /// <summary>
    /// One font mapping: the id that LanguageDefinition matches against, the font name to use and a
    /// desired size. Only a private constructor exists.
    /// </summary>
    [System.Serializable]
    public class LanguageFont
    {
        [SerializeField] private string m_Id;
        [SerializeField] private string m_FontName;
        [SerializeField] private int m_DesireSize;

        // C O N S T R U C T O R
        private LanguageFont() { }

        // P U B L I C   M E T H O D S

        public string id
        {
            get { return m_Id; }
        }

        public string fontName
        {
            get { return m_FontName; }
        }

        public int desireSize
        {
            get { return m_DesireSize; }
        }
    }
}
