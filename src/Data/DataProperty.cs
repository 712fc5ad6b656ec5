using System.Globalization;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A named value of a PropertyProvider, kept as text and read as int or float.
    /// </summary>
    [System.Serializable]
    public class DataProperty
    {
        [SerializeField] private string m_Name;
        [SerializeField] private PropertyValueType m_Type;
        [SerializeField] private string m_Value = "";

        public DataProperty(string name)
        {
            m_Name = name;
        }

        public DataProperty(PropertyDefinition definition) : this(definition.name)
        {
            m_Type = definition.valueType;
        }

        public string name { get { return m_Name; } }
        public PropertyValueType type { get { return m_Type; } }
        public string value { get { return m_Value; } }

        /// <summary>
        /// A decimal text is truncated, e.g. "2.7" reads as 2; text that is no number reads as 0.
        /// </summary>
        public int intValue
        {
            get
            {
                int i;
                if (int.TryParse(m_Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                return (int)floatValue;
            }
            set { m_Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float floatValue
        {
            get
            {
                float f;
                return float.TryParse(m_Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
            set { m_Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public void TransferValues(DataProperty other)
        {
            m_Value = other.m_Value;
        }

        public void UpdateType(PropertyDefinition definition)
        {
            m_Type = definition.valueType;
        }
    }
}
