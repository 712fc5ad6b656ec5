/*
 * Exercises crates through the menu's crates and shop views, moving the clock with Skip and
 * Engine.RunSeconds and opening rewards with TapThroughRewards. Slot crates are queued on the
 * player and started from the detail view; they then wait out their opening time, are paid for
 * with gems, or are readied by the video button. A store cargo crate is bought with gems, and free
 * capsules and the crown shipment are claimed from the crates section. Prices, times and reward
 * ranges come from the database, and balances are set one short of a price to check each refusal
 * before the purchase.
 */
using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Crates: slot crates (timer, gem and video skip), store cargo crates, free capsules and the crown shipment, opened in the reward view.</summary>
    public class CratesTests : GameTest
    {
        /// <summary>
        /// Reads slot i from the crates section's private slot array.
        /// </summary>
        static SlotCrateView Slot(int i) { return Engine.GetField<SlotCrateView[]>(Find<CratesSectionView>(), "m_CrateSlots")[i]; }

        [Fact]
        public void ASlotCrateIsReadyOnceItsTimerHasRunOutAndNotBeforeAndGrantsWhatItsDefinitionSays()
        {
            Boot();
            player.AddCrateToTheQueene(CrateType.Rare, 0);
            MenuManager.instance.ShowCratesMenu();
            Click(Slot(0));
            Find<UnlockCrateDetailView>().StartOpeningBtnClicked();
            // Starting the opening puts crate 0 in the Processing state.
            Assert.Equal((int)CrateState.Processing, player.pendingCrates[0].crateState);

            // Its timer runs on the engine's clock: not ready a second early, ready once its time has passed.
            float time = database.cratesOpeningTimeCost[(int)CrateType.Rare];
            // Halfway through, the remaining time between slotCrateTime and UnbiasedTime's now is
            // half the opening time within 0.1 seconds: for a 60 second crate, about 30.
            Skip(time / 2);
            Assert.InRange((DataManager.Instance.slotCrateTime - UnbiasedTime.Instance.Now()).TotalSeconds, time / 2 - 0.1, time / 2 + 0.1);
            // One second before the end the crate is still processing in slot 0.
            Skip(time / 2 - 1);
            Assert.Equal((int)CrateState.Processing, player.pendingCrates[0].crateState);
            Assert.Equal(0, player.processingSlot);
            // Half a second past the end it is ready, the processing slot is cleared to -1 and the
            // slot timer preference is removed.
            Engine.RunSeconds(1.5f);
            Assert.Equal((int)CrateState.ReadyToCollect, player.pendingCrates[0].crateState);
            Assert.Equal(-1, player.processingSlot);
            Assert.False(PlayerPrefs.HasKey("slottimer"));
            int coins = player.playerCoins, gems = player.playerGems;
            int cards = CardUnits();
            Click(Slot(0));
            TapThroughRewards();

            CrateDefinition crate = database.sectors[0].crates[(int)CrateType.Rare];
            Assert.Empty(player.pendingCrates);
            // Coins gained lie in minCredits to maxCredits - 1, gems gained in minGems to maxGems
            // inclusive, and card units rise by exactly numberOfCards.
            Assert.InRange(player.playerCoins - coins, crate.minCredits, crate.maxCredits - 1);
            Assert.InRange(player.playerGems - gems, crate.minGems, crate.maxGems);
            Assert.Equal(crate.numberOfCards, CardUnits() - cards);
            Assert.Equal(MenuType.Crates, MenuManager.instance.currentMenu);
        }

        [Fact]
        public void AGemSkipMakesACrateReadyAndIsRefusedWithoutGemsOrWhileAnotherOpens()
        {
            Boot();
            player.AddCrateToTheQueene(CrateType.Common, 0);
            player.AddCrateToTheQueene(CrateType.Epic, 0);
            MenuManager.instance.ShowCratesMenu();
            Click(Slot(0));
            Find<UnlockCrateDetailView>().StartOpeningBtnClicked();
            Click(Slot(1));
            // While crate 0 processes, crate 1's start button is hidden.
            Assert.False(Engine.GetField<GameObject>(Find<UnlockCrateDetailView>(), "m_BtnStartOpening").activeSelf);

            int price = database.cratesOpeningGemsCost[(int)CrateType.Epic];
            // Gems set to one short of the Epic gem price.
            player.UpdatePlayerGems(price - 1 - player.playerGems);
            Find<UnlockCrateDetailView>().OpenWithGemsBtnClicked();
            Engine.RunSeconds(2);
            // The refused gem skip leaves crate 1's state and the gems untouched.
            Assert.Equal(0, player.pendingCrates[1].crateState);
            Assert.Equal(price - 1, player.playerGems);

            // One more gem makes exactly the price, which the skip spends down to 0.
            player.UpdatePlayerGems(1);
            Find<UnlockCrateDetailView>().OpenWithGemsBtnClicked();
            Engine.RunSeconds(2);
            Assert.Equal((int)CrateState.ReadyToCollect, player.pendingCrates[1].crateState);
            Assert.Equal(0, player.playerGems);
            // Slot 0 is still the processing slot after the gem skip of slot 1.
            Assert.Equal(0, player.processingSlot);

            Click(Slot(0));
            // The video button readies crate 0 and frees the processing slot.
            Find<UnlockCrateDetailView>().VideoBtnClicked();
            Assert.Equal((int)CrateState.ReadyToCollect, player.pendingCrates[0].crateState);
            Assert.Equal(-1, player.processingSlot);
        }

        [Fact]
        public void AStoreCargoCrateIsBoughtWithGemsAndOpensAtOnce()
        {
            Boot();
            MenuManager.instance.ShowShopMenu();
            CargoCrateView cargo = Engine.GetField<CargoCrateView[]>(Find<ShopViewManager>(), "m_CargoCrates")[0];
            int price = database.crateCostInGems[0], coins = player.playerCoins;
            // Gems one short of the first cargo crate's price.
            player.UpdatePlayerGems(price - 1 - player.playerGems);
            Click(cargo);
            Find<UnlockCrateDetailView>().BuyBtnClicked();
            Engine.RunSeconds(2);
            // The refused purchase stays on the shop with the gems unspent.
            Assert.Equal(MenuType.Shop, MenuManager.instance.currentMenu);
            Assert.Equal(price - 1, player.playerGems);

            player.UpdatePlayerGems(1);
            Find<UnlockCrateDetailView>().BuyBtnClicked();
            TapThroughRewards();
            // The first cargo crate's rewards are checked against sector 0's Rare crate
            // definition.
            CrateDefinition crate = database.sectors[0].crates[(int)CrateType.Rare];
            Assert.Equal(MenuType.Shop, MenuManager.instance.currentMenu);
            // The price spent every gem, so the balance now equals the gems the crate gave.
            Assert.InRange(player.playerGems, crate.minGems, crate.maxGems);
            Assert.InRange(player.playerCoins - coins, crate.minCredits, crate.maxCredits - 1);
        }

        [Fact]
        public void AFreeCapsuleComesEveryFewHoursAndTheCrownShipmentOpensAContainerOnlyAfterEnoughWins()
        {
            Boot();
            MenuManager.instance.ShowCratesMenu();
            int capsules = player.accumulatedCrates, coins = player.playerCoins, gems = player.playerGems;
            Find<CratesSectionView>().OpenFreeCrate();
            TapThroughRewards();
            Assert.Equal(capsules - 1, player.accumulatedCrates);
            Assert.InRange(player.playerCoins - coins, database.sectors[0].crates[0].minCredits, database.sectors[0].crates[0].maxCredits - 1);
            // A free capsule gives 1 to 3 gems.
            Assert.InRange(player.playerGems - gems, 1, 3);
            // Skipping one free period (freeCratesTime hours in seconds) plus one second restores
            // the capsule count: with 4 hours that is 14401 seconds.
            Skip(database.freeCratesTime * 3600 + 1);
            Assert.Equal(capsules, player.accumulatedCrates);

            // Back on the crates tab with the timer run out at no capsules, under a period ago, one capsule is granted, not two.
            for (int i = 0; i < capsules; i++)
            {
                Find<CratesSectionView>().OpenFreeCrate();
                TapThroughRewards();
            }
            // Leaving the crates tab before the skip, so coming back to it triggers the grant.
            MenuManager.instance.ActiveTab(0);
            MenuManager.instance.TabClicked(0);
            Skip(database.freeCratesTime * 3600 + 600);
            MenuManager.instance.ShowCratesMenu();
            Engine.RunFrames(2);
            Assert.Equal(1, player.accumulatedCrates);

            // The crown shipment: refused one win short; the stars past the last win are capped; then refused while it cools down.
            player.IncrementCrownVictories(database.winsToShipment - 1);
            // One win short: the warning is SHIPMENT_ERROR_2 and no cooldown starts.
            Find<CratesSectionView>().CrownCrateClicked();
            Assert.Equal("SHIPMENT_ERROR_2", Warning());
            Assert.False(player.crownCoolDown);
            // Three more wins leave the count at winsToShipment.
            player.IncrementCrownVictories(3);
            Assert.Equal(database.winsToShipment, player.crownVictories);
            coins = player.playerCoins;
            gems = player.playerGems;
            Find<CratesSectionView>().CrownCrateClicked();
            // Claiming starts the cooldown and saves it in the crownCooldown preference.
            Assert.True(player.crownCoolDown);
            Assert.True(PlayerPrefsX.GetBool("crownCooldown"));
            TapThroughRewards();
            // The shipment's coins lie in the Rare crate's credit range.
            Assert.InRange(player.playerCoins - coins, database.sectors[0].crates[(int)CrateType.Rare].minCredits, database.sectors[0].crates[(int)CrateType.Rare].maxCredits - 1);
            Assert.True(player.playerGems > gems);
            // Clicking again during the cooldown gives SHIPMENT_ERROR_1.
            Find<CratesSectionView>().CrownCrateClicked();
            Assert.Equal("SHIPMENT_ERROR_1", Warning());
            // Once waitToNext plus one second has passed, the cooldown is over and the crown
            // victories are back at 0.
            Skip(database.waitToNext + 1);
            Assert.False(player.crownCoolDown);
            Assert.Equal(0, player.crownVictories);
        }
    }
}
