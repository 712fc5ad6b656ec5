/*
 * Holds one daily deal in private fields. The constructor is private, so deals come only from the
 * three factories: a free credits gift, a priced card pack, or a copy of saved DailyDealData. Only
 * consumed can change after creation.
 */
namespace Data
{
    /// <summary>
    /// One of the day's deals: a free gift (credits or gems) or a pack of card units for a price.
    /// </summary>
    [System.Serializable]
    public class DailyDealBasicInfo
    {
        private int m_DealId;
        private DailyDealType m_Type;
        /// <summary>
        /// A deal that carries no gift keeps NoGift, as the card pack factory leaves it.
        /// </summary>
        private DailyDealGiftType m_GiftType = DailyDealGiftType.NoGift;
        private bool m_Consumed;
        private int m_CreditsGift;
        private int m_GemsGift;
        private int m_CrateGift;
        private int m_CardIdGift;
        private int m_CardUnitsGift;
        private int m_CardId;
        private int m_CardUnits;
        private int m_OfferPrice;

        private DailyDealBasicInfo() { }

        public int dealId { get { return m_DealId; } }
        public DailyDealType type { get { return m_Type; } }
        public DailyDealGiftType giftType { get { return m_GiftType; } }
        public bool consumed { get { return m_Consumed; } set { m_Consumed = value; } }
        public int creditsGift { get { return m_CreditsGift; } }
        public int gemsGift { get { return m_GemsGift; } }
        public int crateGift { get { return m_CrateGift; } }
        public int cardIdGift { get { return m_CardIdGift; } }
        public int cardUnitsGift { get { return m_CardUnitsGift; } }
        public int cardId { get { return m_CardId; } }
        public int cardUnits { get { return m_CardUnits; } }
        public int offerPrice { get { return m_OfferPrice; } }

        /// <summary>
        /// The free gift is 50 credits per sector reached, e.g. 150 in sector index 2.
        /// </summary>
        public static DailyDealBasicInfo CreateDailyDealFreeItem(int dealId, int sector)
        {
            // Sector index 0 gives 50 credits. The gems, crate and card gift fields stay 0.
            return new DailyDealBasicInfo() { m_DealId = dealId, m_Type = DailyDealType.FreeStuff, m_GiftType = DailyDealGiftType.Credits, m_CreditsGift = 50 * (sector + 1) };
        }

        public static DailyDealBasicInfo CreateDailyDealCardPack(int dealId, int cardId, int units, int price)
        {
            // A card pack has no gift: giftType stays NoGift and the gift fields stay 0.
            return new DailyDealBasicInfo() { m_DealId = dealId, m_Type = DailyDealType.CardPack, m_CardId = cardId, m_CardUnits = units, m_OfferPrice = price };
        }

        public static DailyDealBasicInfo Create(DailyDealData saved)
        {
            // Copies every saved field and casts the stored ints back to the deal and gift enums.
            // C# enum casts do not check range, so an int outside the enums is kept as is.
            return new DailyDealBasicInfo() {
                m_DealId = saved.m_DealId, m_Type = (DailyDealType)saved.m_Type, m_GiftType = (DailyDealGiftType)saved.m_GiftType,
                m_Consumed = saved.m_Consumed, m_CreditsGift = saved.m_CreditsGift, m_GemsGift = saved.m_GemsGift,
                m_CrateGift = saved.m_CrateGift, m_CardIdGift = saved.m_CardIdGift, m_CardUnitsGift = saved.m_CardUnitsGift,
                m_CardId = saved.m_CardId, m_CardUnits = saved.m_CardUnits, m_OfferPrice = saved.m_OfferPrice
            };
        }
    }
}
