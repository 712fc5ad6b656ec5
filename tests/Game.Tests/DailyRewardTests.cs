/*
 * Drives the daily reward popup from the crates menu across two boots and a skipped reward day. It
 * checks the gem grant, the claimed flag, the day counter and whether the claim button is shown,
 * reading the player and database through the shared GameTest helpers.
 */
using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The daily reward calendar, claimed from its popup on the crates tab.</summary>
    public class DailyRewardTests : GameTest
    {
        /// <summary>
        /// Reads the popup's private claim button by its field name; the asserts below check its
        /// activeSelf to see whether a reward can be claimed.
        /// </summary>
        static GameObject ClaimButton() { return Engine.GetField<GameObject>(Find<DailyRewardPopup>(), "m_BtnClaim"); }

        [Fact]
        public void TodaysRewardIsGrantedOnceAndTheNextOneADayLater()
        {
            Boot();
            MenuManager.instance.ShowCratesMenu();
            int gems = player.playerGems, today = player.dailyRewards[0].amount;
            Find<CratesSectionView>().BtnDailyRewardPressed();
            Find<DailyRewardPopup>().ClaimBtnClicked();
            // Two seconds let the claim's effects settle before the gem balance is read.
            Engine.RunSeconds(2);
            Assert.Equal(gems + today, player.playerGems);
            Assert.True(player.dailyRewards[0].claimed);
            Assert.Equal(1, player.dailyRewardDay);
            Assert.False(ClaimButton().activeSelf);

            // Booting again in the same data folder reloads the saved state, so the claim and the
            // day counter must have been persisted.
            Boot();
            Assert.True(player.dailyRewards[0].claimed);
            Assert.Equal(1, player.dailyRewardDay);
            MenuManager.instance.ShowCratesMenu();
            Find<CratesSectionView>().BtnDailyRewardPressed();
            Assert.False(ClaimButton().activeSelf);

            // Skipping one more than the database's day length passes the next reward's start, so
            // the claim button returns for the second reward.
            Skip(database.dailyRewardDayDuration + 1);
            Find<CratesSectionView>().BtnDailyRewardPressed();
            Assert.True(ClaimButton().activeSelf);
            Find<DailyRewardPopup>().ClaimBtnClicked();
            Assert.True(player.dailyRewards[1].claimed);
            // Claiming the second reward switches to the OpenFreeCrate menu.
            Assert.Equal(MenuType.OpenFreeCrate, MenuManager.instance.currentMenu);
        }
    }
}
