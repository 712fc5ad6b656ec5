using UnityEngine;

namespace Data
{
    /// <summary>
    /// Holds a single property name. There is no setter, so the value comes only from serialized
    /// data.
    /// </summary>
    [System.Serializable]
    public class MainAttribute
    {
        [SerializeField] private string m_Property;        
                        
        // C O N S T R U C T O R        
        public MainAttribute () { }

        // P U B L I C   M E T H O D S
        /// <summary>
        /// Property linked
        /// </summary>
        public string property {
            get { return m_Property; }
        }        
    }
}
