/*
 * Serializable, read-only store entry for a crate purchase: a localisation key, a default credit
 * amount, a default price with its ISO currency code, and the in-app product id. Values come only
 * from serialized data, since no setters exist.
 */
using UnityEngine;

namespace Data {
    [System.Serializable]
    public class StoreCrateProduct {

        #region Attributes and Properties

        [SerializeField]
        private string m_LocKey;
        [SerializeField]
        private int m_DefaultCredits;
        [SerializeField]
        private float m_DefaultPrice;
        [SerializeField]
        private string m_IsoCurrency;
        [SerializeField]
        private string m_InAppId;

        public string locKey { get { return m_LocKey; } }
        public int defaultCredits { get { return m_DefaultCredits; } }
        public float defaultPrice { get { return m_DefaultPrice; } }
        public string isoCurrency { get { return m_IsoCurrency; } }
        public string inAppId { get { return m_InAppId; } }

        #endregion
    }
}
