/*
 * Named numeric upgrade values grouped in blocks identified by an id. UpgradeAttribute pairs a
 * property name with an amount, and UpgradeAttributeBlock looks amounts up by that name with a
 * linear scan.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Data
{
    [Serializable]
    public class UpgradeAttribute
    {
        #region Attributes
        [SerializeField]
        private string m_Property;
        public string property { get {return m_Property; } }

        [SerializeField]
        private float m_Amount;
        public float amount { get {return m_Amount; }  set { m_Amount = value; } }
        #endregion
    }



    [Serializable]
    public class UpgradeAttributeBlock
    {
        #region Attributes

        [SerializeField]
        private int m_Id;

        [SerializeField]
        private List<UpgradeAttribute> m_Attributes = new List<UpgradeAttribute>();
        #endregion

        #region Properties
        public int id { get {return m_Id; } }
        public List<UpgradeAttribute> attributes { get {return m_Attributes; } }
        #endregion

        #region Methods

        public UpgradeAttributeBlock(int id)
        {
            m_Id = id;
        }

        /// <summary>
        /// Returns the index of the first attribute whose name matches exactly, or -1 when none
        /// does; duplicate names after the first are never reached.
        /// </summary>
        public int GetAttributeIndexOf(string name)
        {
            for (int i = 0; i < m_Attributes.Count; i++)
            {
                if (m_Attributes[i].property == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// A missing attribute reads as 0, so callers cannot tell it apart from one stored with an
        /// amount of 0.
        /// </summary>
        public float GetAttribute(string name)
        {
            int index = GetAttributeIndexOf(name);
            return (index == -1) ? 0f : m_Attributes[index].amount;
        }
        #endregion
    }
}
