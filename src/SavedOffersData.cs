/*
 * Serializable save records for the shop and daily rewards. The wrapper classes pull the current
 * offers, daily deals and daily reward state from PlayerManager when constructed. OfferData,
 * DailyDealData and DailyRewardSavedData each flatten one runtime record into public fields.
 */
using System;
using Game;

    [Serializable]
    public class SavedOffersData
    {
		public OfferData[] offers;

		public SavedOffersData()
		{
			offers = PlayerManager.Instance.GetCurrentOffers();
		}
	}

	[Serializable]
    public class SavedDealsData
    {
		public DailyDealData[] deals;

		public SavedDealsData()
		{
			deals = PlayerManager.Instance.GetCurrentDeals();
		}

	}

    /// <summary>
    /// Unlike the other wrappers, this one also stores the current reward day and the week streak
    /// alongside the per-reward records.
    /// </summary>
    [Serializable]
    public class SavedDailyRewardData
    {
		public int m_DailyRewardDay;
        public int m_WeekStreak;
		public DailyRewardSavedData[] dailyRewards;
	
		public SavedDailyRewardData()
		{
			m_DailyRewardDay = PlayerManager.Instance.dailyRewardDay;
			m_WeekStreak = PlayerManager.Instance.consecutiveWeeks;
			dailyRewards = PlayerManager.Instance.GetCurrentDRToSave();
		}
    }

    [Serializable]
    public class OfferData
    {
		public int m_CardId;
		public int m_CardUnits;
		public int m_OfferPrice;
		public bool m_Purchased;

		public OfferData(Data.OfferBasicInfo anOffer)
		{
			m_CardId = anOffer.cardId;
			m_CardUnits = anOffer.cardUnits;
			m_OfferPrice = anOffer.offerPrice;
			m_Purchased = anOffer.purchased;
			
		}

	}

	[Serializable]
	public class DailyDealData
	{
		public int m_DealId;
		public int m_Type;
		public int m_GiftType;
		public bool m_Consumed;
		public int m_CreditsGift;
		public int m_GemsGift;
		public int m_CrateGift;
		public int m_CardIdGift;
		public int m_CardUnitsGift;
		public int m_CardId;
		public int m_CardUnits;
		public int m_OfferPrice;

		public DailyDealData(Data.DailyDealBasicInfo aDailyDeal)
		{
			m_DealId = aDailyDeal.dealId;
			m_Consumed = aDailyDeal.consumed;
			// Enum values are saved as their integers, so the enum members' values must stay
			// stable for old saves to read back as the same type and gift type.
			m_Type = (int)aDailyDeal.type;
			m_GiftType = (int)aDailyDeal.giftType;
			m_CreditsGift = aDailyDeal.creditsGift;
			m_GemsGift = aDailyDeal.gemsGift;
			m_CrateGift = aDailyDeal.crateGift;
			m_CardIdGift = aDailyDeal.cardIdGift;
			m_CardUnitsGift = aDailyDeal.cardUnitsGift;
			m_CardId = aDailyDeal.cardId;
			m_CardUnits = aDailyDeal.cardUnits;
			m_OfferPrice = aDailyDeal.offerPrice;
		}
	}

	[Serializable]
    public class DailyRewardSavedData
    {
		public int m_DailyRewardId;
        public int m_Type;
        public int m_Amount;
        public bool m_Collected;
		public int m_FrigateId;
		public int m_CrateId;
		public int m_ContainerId;
		public int m_CapsuleId;

		public DailyRewardSavedData(Data.DailyReward aDailyReward)
		{
			m_DailyRewardId = aDailyReward.dailyRewardId;
			// As with deals, the reward type is stored as its integer value.
			m_Type = (int)aDailyReward.type;
			m_Amount = aDailyReward.amount;
			// The saved m_Collected field takes the reward's claimed flag.
			m_Collected = aDailyReward.claimed;
			m_FrigateId = aDailyReward.frigateId;
			m_CrateId = aDailyReward.crateId;
			m_ContainerId = aDailyReward.containerId;
			m_CapsuleId = aDailyReward.capsuleId;
		}
    }
