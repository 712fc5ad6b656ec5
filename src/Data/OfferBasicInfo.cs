using UnityEngine;
using Game;

namespace Data
{
    [System.Serializable]
    public class OfferBasicInfo
    {
        /// <summary>
        /// Private fields without SerializeField, which Unity's serializer does not store.
        /// </summary>
        private int m_CardId;
        private int m_CardUnits;
        private int m_OfferPrice;
        private bool m_Purchased;

        // C O N S T R U C T O R
        private OfferBasicInfo() { }

        // P U B L I C   M E T H O D S

        public int cardId
        {
            get { return m_CardId; }
        }

        public int cardUnits
        {
            get { return m_CardUnits; }
        }

        public int offerPrice
        {
            get { return m_OfferPrice; }
        }

        public bool purchased
        {
            get { return m_Purchased; }
            set { m_Purchased = value; }
        }

        /// <summary>
        /// New offers always start unpurchased.
        /// </summary>
        public static OfferBasicInfo Create(int cardId, int units, int price)
        {
            return new OfferBasicInfo() { m_CardId = cardId, m_CardUnits = units, m_OfferPrice = price, m_Purchased = false};
        }

        /// <summary>
        /// Copies every field from the OfferData, including whether it was purchased.
        /// </summary>
        public static OfferBasicInfo Create(OfferData anOffer)
        {
            return new OfferBasicInfo() { m_CardId = anOffer.m_CardId, m_CardUnits = anOffer.m_CardUnits, m_OfferPrice = anOffer.m_OfferPrice, m_Purchased = anOffer.m_Purchased };
        }
    }
}
