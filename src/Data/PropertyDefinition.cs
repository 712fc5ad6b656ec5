using UnityEngine;

namespace Data
{
    /// <summary>
    /// A property's name and value type, fixed at construction with no setters.
    /// </summary>
    [System.Serializable]
    public class PropertyDefinition
    {
        [SerializeField] private string m_Name;
        [SerializeField] private PropertyValueType m_ValueType;        

        // C O N S T R U C T O R
        public PropertyDefinition(string name, PropertyValueType valueType)
        {
            m_Name = name;
            m_ValueType = valueType;
        }

        // P U B L I C   M E T H O D S
        public string name {
            get { return m_Name; }
        }

		public PropertyValueType valueType{
			get { return m_ValueType; }
		}
    }
}
