/*
 * Maps a language code to its font entries, so text can swap the font in use for the one
 * configured for that language. The string lookups scan the list in order and return the first
 * entry whose id equals the requested one. They return null when the list is missing or nothing
 * matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
    [System.Serializable]
    public class LanguageDefinition
    {
        [SerializeField] private LanguageCode m_LanguageCode;
        [SerializeField] private List<LanguageFont> m_Fonts;        

        // C O N S T R U C T O R
        private LanguageDefinition() { }

        // P U B L I C   M E T H O D S
        public LanguageCode languageCode
        {
            get { return m_LanguageCode; }
        }

        public List<LanguageFont> fonts
        {
            get { return m_Fonts; }
        }

        public string GetFontEquivalence(string fontInUse)
        {
            if(m_Fonts != null){
                for(int i = 0, max = m_Fonts.Count; i<max; i++)
                {
                    if (m_Fonts[i].id.Equals(fontInUse))
                        return m_Fonts[i].fontName;
                }
            }
            return null;
        }

        public LanguageFont GetLanguageFontDef(string fontInUse)
        {
            if (m_Fonts != null)
            {
                for (int i = 0, max = m_Fonts.Count; i < max; i++)
                {
                    if (m_Fonts[i].id.Equals(fontInUse))
                        return m_Fonts[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads by position without a range check, so an index outside the list throws
        /// ArgumentOutOfRangeException. It returns null only when the list itself is null.
        /// </summary>
        public string GetFontEquivalence(int index)
        {
            if (m_Fonts != null)
            {
                return m_Fonts[index].fontName;                
            }
            return null;
        }
    }
}
