/*
 * Serialized pairing of a font key string with a reference index, read-only once loaded.
 */
using UnityEngine;

namespace Data {
    [System.Serializable]
    public class FontPairDefinition {
        [SerializeField]
        private string m_FontKey;

        [SerializeField]
        private int m_RefIndex;

        private FontPairDefinition() { }

        public string fontKey => m_FontKey;

        public int refIndex => m_RefIndex;
    }
}
