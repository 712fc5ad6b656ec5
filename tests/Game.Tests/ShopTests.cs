/*
 * Drives the shop and the fortune wheel through their view and menu methods, then checks
 * currencies, deal state and purchase logs. Views reads a private view array from the shop manager
 * by field name. SetCurrencies lets a test place the player exactly at or just under a price.
 * In-app purchases are declined while UnityPurchasing.testPurchasesPay is false, so the tests set
 * it inside try and reset it in finally to keep a paying state from reaching later tests.
 * Engine.RunSeconds lets delayed purchase handling finish before the asserts run.
 */
using System.Linq;
using Data;
using Interface;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>The shop (daily deals, card packs, gem exchange, in-app products), the fortune wheel and its rewarded ad.</summary>
    public class ShopTests : GameTest
    {
        static T[] Views<T>(string field) { return Engine.GetField<T[]>(Find<ShopViewManager>(), field); }

        static void SetCurrencies(int coins, int gems)
        {
            // Adds the difference, which is negative when lowering: with 1000 coins and a target
            // of 300, this calls UpdatePlayerCoins(-700).
            player.UpdatePlayerCoins(coins - player.playerCoins);
            player.UpdatePlayerGems(gems - player.playerGems);
        }

        [Fact]
        public void ACardPackIsBoughtWithCreditsWhenTheyReachAndTheDealsAreRefreshedForGems()
        {
            Boot();
            MenuManager.instance.ShowShopMenu();
            DailyDealBasicInfo deal = player.GetDailyDeal(1);
            Assert.Equal(DailyDealType.CardPack, deal.type);
            Card card = player.GetCard(deal.cardId);
            int units = card.unitsForLvlUp;
            // The player is one credit short of the deal and has exactly the first refresh cost in
            // gems, so both balances reach zero if both actions succeed.
            SetCurrencies(deal.offerPrice - 1, database.refreshDailyDealsCost[0]);

            Views<DailyDealView>("m_DailyDeal")[1].OfferClicked();
            // This first buy lacks one credit and must leave the deal unconsumed. After that
            // credit is added, the same pop-up completes the purchase.
            Find<BuyCardPopUp>().BuyBtnClicked();
            Engine.RunSeconds(2);
            Assert.False(deal.consumed);
            player.UpdatePlayerCoins(1);
            Find<BuyCardPopUp>().BuyBtnClicked();
            Engine.RunSeconds(2);
            Assert.True(deal.consumed);
            Assert.Equal(0, player.playerCoins);
            Assert.Equal(units + deal.cardUnits, card.unitsForLvlUp);
            Assert.True(card.unlocked);

            Find<ShopViewManager>().RefreshStoreBtnClicked();
            Engine.RunSeconds(2);
            Assert.Equal(0, player.playerGems);
            // The refresh spends refreshDailyDealsCost[0] and leaves deal 1 unconsumed again.
            Assert.False(player.GetDailyDeal(1).consumed);
        }

        [Fact]
        public void TheFirstDailyDealIsAGiftGrantedOnce()
        {
            Boot();
            MenuManager.instance.ShowShopMenu();
            DailyDealBasicInfo deal = player.GetDailyDeal(0);
            int coins = player.playerCoins, gems = player.playerGems;
            Views<DailyDealView>("m_DailyDeal")[0].OfferClicked();
            // The second click checks that the gift is granted only once. giftType decides whether
            // it lands in credits or gems.
            Views<DailyDealView>("m_DailyDeal")[0].OfferClicked();
            Engine.RunSeconds(2);
            Assert.True(deal.consumed);
            Assert.Equal(coins + (deal.giftType == DailyDealGiftType.Credits ? deal.creditsGift : 0), player.playerCoins);
            Assert.Equal(gems + (deal.giftType == DailyDealGiftType.Gems ? deal.gemsGift : 0), player.playerGems);
            Assert.True(player.playerCoins > coins || player.playerGems > gems);
        }

        [Fact]
        public void GemsAreExchangedForCreditsAndRefusedWhenShort()
        {
            Boot();
            MenuManager.instance.ShowShopMenu();
            int price = database.creditsStorePrice[0], units = database.creditsStoreUnits[0];
            // The player has zero coins and gems one under the first exchange price, so the first
            // buy must change nothing.
            SetCurrencies(0, price - 1);
            Views<CreditsStoreView>("m_CreditsPack")[0].OfferClicked();
            Find<ExchangeGemsPopUp>().BuyBtnClicked();
            Engine.RunSeconds(2);
            Assert.Equal(0, player.playerCoins);

            player.UpdatePlayerGems(1);
            Find<ExchangeGemsPopUp>().BuyBtnClicked();
            Engine.RunSeconds(2);
            Assert.Equal(0, player.playerGems);
            Assert.Equal(units, player.playerCoins);
        }

        [Fact]
        public void AnInAppProductIsRefusedUnpaidAndGrantedOnceWhenPaid()
        {
            Boot();
            MenuManager.instance.ShowShopMenu();
            int coins = player.playerCoins;
            // testPurchasesPay is still false here, so the purchase is declined and its log line
            // ends with (declined).
            Find<ShopViewManager>().InAppProductClicked(0);
            MenuManager.instance.ContinueWithThePurchase();
            Engine.RunSeconds(2);
            Assert.Equal(coins, player.playerCoins);
            Assert.Contains(Engine.log, line => line.StartsWith("[Billing] InitiatePurchase") && line.EndsWith("(declined)"));

            UnityPurchasing.testPurchasesPay = true;
            try
            {
                Find<ShopViewManager>().InAppProductClicked(0);
                MenuManager.instance.ContinueWithThePurchase();
                // ContinueWithThePurchase is called twice while paying, and the credits must still
                // be granted only once.
                MenuManager.instance.ContinueWithThePurchase();
                Engine.RunSeconds(2);
            }
            finally { UnityPurchasing.testPurchasesPay = false; }
            Assert.Equal(coins + database.defaultInAppProducts[0].defaultCredits, player.playerCoins);
        }

        [Fact]
        public void APaidLimitedArenaCrateOpensItsCrateAndRetiresTheOffer()
        {
            Boot();
            MenuManager.instance.ShowShopMenu();
            int coins = player.playerCoins;
            UnityPurchasing.testPurchasesPay = true;
            try
            {
                Find<ShopViewManager>().LimitedArenaCrateClicked();
                MenuManager.instance.ContinueWithThePurchase();
            }
            finally { UnityPurchasing.testPurchasesPay = false; }
            Assert.Equal(MenuType.OpenFreeCrate, MenuManager.instance.currentMenu);
            // The purchase is expected to set the first LimitedCrates entry to 1 and set
            // crateOfferExpired.
            Assert.Equal(new[] { 1 }, PlayerPrefsX.GetIntArray("LimitedCrates").Take(1));
            Assert.True(PlayerPrefsX.GetBool("crateOfferExpired"));

            TapThroughRewards();
            Assert.Equal(MenuType.Shop, MenuManager.instance.currentMenu);
            // The test accepts gains from minCredits up to maxCredits - 1 inclusive, so maxCredits
            // is treated as exclusive.
            Assert.InRange(player.playerCoins - coins, database.specialArenaCrates[0].minCredits, database.specialArenaCrates[0].maxCredits - 1);
        }

        [Fact]
        public void TheWheelGivesAFreeSpinThenASpinPaidByAFinishedAd()
        {
            Boot();
            int coins = player.playerCoins, gems = player.playerGems;
            // The first spin is free. After five seconds it reaches the crate screen, stores
            // firstSpin and moves freeSpinTime into the future.
            Find<FortuneWheelManager>().TurnWheel();
            Engine.RunSeconds(5);
            Assert.Equal(MenuType.OpenFreeCrate, MenuManager.instance.currentMenu);
            Assert.True(PlayerPrefs.HasKey("firstSpin"));
            Assert.True(DataManager.Instance.freeSpinTime > UnbiasedTime.Instance.Now());

            // With the free spin used, the next turn shows a rewarded ad. Seven seconds let the ad
            // finish and the spin pay out, and VideoSpins counts it.
            Find<FortuneWheelManager>().TurnWheel();
            Engine.RunSeconds(7);
            Assert.Contains("[GA] LogEvent Lootmatic SpinWithVideo  0", Engine.log);
            Assert.Contains("Advertisement.Show(rewardedVideo)", Engine.log);
            Assert.Equal(1, PlayerPrefs.GetInt("VideoSpins"));
            Assert.True(player.playerCoins > coins || player.playerGems > gems);
        }
    }
}
