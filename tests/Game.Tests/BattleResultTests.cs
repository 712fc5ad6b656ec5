/*
 * Tests the screen shown after a battle ends, then checks the player's saved state. Each test
 * boots the game, opens a result view with ShowResult for a given outcome and game mode, and
 * follows its taps with TapThrough to the menu that comes next. It then compares coins, gems, card
 * units, battle counters and PlayerPrefs keys against values captured beforehand. Rewards are
 * checked as ranges, and a second Boot shows which changes persist.
 */
using System.Linq;
using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Scene 0 opens the result a battle left, applies its rewards and counters, and the taps lead back to the menu.</summary>
    public class BattleResultTests : GameTest
    {
        /// <summary>
        /// The three outcomes other than a win; the loops below expect each of them to be counted
        /// but to pay no win reward.
        /// </summary>
        static readonly MenuType[] s_NotWon = { MenuType.BattleResultDefeat, MenuType.BattleResultDraw, MenuType.BattleResultSurrender };

        [Fact]
        public void AStoryWinOpensTheCapsuleGrantsTheMissionRewardAndMovesTheFrontierWhileOtherResultsOnlyCount()
        {
            Boot();
            CrateDefinition capsule = database.trainingCrates[0];
            int coins = player.playerCoins, gems = player.playerGems, units = CardUnits();
            // Mission 0 of act 0 is the one whose completion and unlock of the next mission are
            // checked below.
            player.SetActiveActMission(0, 0);

            Assert.Equal(MenuType.EventSelection, TapThrough(ShowResult(MenuType.BattleResultWin, GameMode.OfflineCampaign)));
            // The expected gain runs from minCredits up to but not including maxCredits, and
            // Assert.InRange includes both bounds, so the upper bound is one less.
            Assert.InRange(player.playerCoins - coins, capsule.minCredits, capsule.maxCredits - 1);
            Assert.InRange(player.playerGems - gems, 1, 3);
            Assert.True(CardUnits() > units);
            Assert.True(player.MissionCompleted(0, 0));
            // Winning mission 0 raises the highest unlocked mission to 1.
            Assert.Equal(1, player.maxUnlockedMission);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialBattles"));
            Assert.Equal(1, player.totalWonBattles);
            Assert.Equal(1, DataManager.Instance.GetConsecutiveWins());

            // A loss, a draw and a surrender on the next mission: counted, no reward, the frontier stays.
            coins = player.playerCoins;
            player.SetActiveActMission(0, 1);
            foreach (MenuType result in s_NotWon)
                Assert.Equal(MenuType.EventSelection, TapThrough(ShowResult(result, GameMode.OfflineCampaign)));
            Assert.Equal(coins, player.playerCoins);
            Assert.Equal(1, player.maxUnlockedMission);
            Assert.Equal(0, DataManager.Instance.GetConsecutiveWins());
            // One loss, one draw and one surrender, and four battles in all: the earlier win plus
            // these three.
            Assert.Equal((1, 1, 1, 4), (player.totalLostBattles, player.totalTiedBattles, player.GetSurrenderBattles(), player.GetBattlesPlayed()));

            // Its win unlocks the mission's avatar; all of it is saved for the next launch.
            Assert.False(player.PortraitUnlocked(0, 1));
            Assert.Equal(MenuType.EventSelection, TapThrough(ShowResult(MenuType.BattleResultWin, GameMode.OfflineCampaign)));
            Assert.True(player.PortraitUnlocked(0, 1));
            coins = player.playerCoins;
            // A second Boot reloads the saved state: the coins match, two wins have moved the
            // highest unlocked mission to 2, and the loss count is still 1.
            Boot();
            Assert.Equal((coins, 2, 1), (player.playerCoins, player.maxUnlockedMission, player.totalLostBattles));
        }

        [Fact]
        public void TheLossThatReachesTheThresholdReopensTheWelcomeOfferInTheShopOnce()
        {
            Boot();
            int losses = database.lostBattlesToActivate;
            // Runs one loss past the threshold: only the loss numbered lostBattlesToActivate ends
            // in the Shop, and the extra loss returns to EventSelection, which shows the offer
            // reopens once; since i starts at 1, a threshold of 0 would never reach the Shop
            // branch.
            for (int i = 1; i <= losses + 1; i++)
                Assert.Equal(i == losses ? MenuType.Shop : MenuType.EventSelection, TapThrough(ShowResult(MenuType.BattleResultDefeat, GameMode.OfflineCampaign)));
            Assert.Equal(1, PlayerPrefs.GetInt("reactiveWelcomeOffer"));
        }

        [Fact]
        public void AnArenaWinQueuesACrateOrPaysCreditsAndEveryResultMovesTheTrophies()
        {
            Boot();

            BattleResultAndRewardView view = ShowResult(MenuType.BattleResultWin, GameMode.OnlineCampaign);
            Assert.InRange(player.campaignPoints, 10, 30);
            Assert.Equal(2, PlayerPrefs.GetInt("PlayingOnlineGame"));
            Assert.True(player.firstCrate);
            // The first arena win queues exactly one crate, which must be Rare or Epic.
            CrateBasicInfo crate = Assert.Single(player.pendingCrates);
            Assert.Contains((CrateType)crate.crateType, new[] { CrateType.Rare, CrateType.Epic });
            // The video slot of the reward row pays credits, gems or card units once the ad has run.
            int coins = player.playerCoins, gems = player.playerGems, units = CardUnits();
            // The assertion right after reads the balances at once, so it relies on this slot
            // paying during the ShowAd call.
            Engine.GetField<BattleResultRewardView[]>(view, "m_BattleRewards")[1].ShowAd();
            // Exactly one of the three gains must fall in its range (credits 30 to 49, gems 3 to
            // 5, or 1 or 2 card units); Assert.Single with the identity predicate fails when none
            // or more than one is true.
            Assert.Single(new[] { player.playerCoins - coins is >= 30 and <= 49, player.playerGems - gems is >= 3 and <= 5, CardUnits() - units is 1 or 2 }, paid => paid);
            Assert.Equal(MenuType.Crates, TapThrough(view));

            // With every slot taken, a win pays 100..199 credits at once and queues nothing.
            while (player.AvailableSlot() >= 0)
                player.AddCrateToTheQueene(CrateType.Common, 0);
            coins = player.playerCoins;
            int points = player.campaignPoints;
            Assert.Equal(MenuType.EventSelection, TapThrough(ShowResult(MenuType.BattleResultWin, GameMode.OnlineCampaign)));
            Assert.InRange(player.playerCoins - coins, 100, 199);
            // Still four crates: the full queue took nothing from this win.
            Assert.Equal(4, player.pendingCrates.Count);
            Assert.InRange(player.campaignPoints - points, 10, 30);
            // Both arena wins are counted.
            Assert.Equal(2, player.onlineBattles);

            // A loss and a surrender take trophies; a draw takes none.
            player.ModifySectorInfluence(100);
            foreach (MenuType result in s_NotWon)
            {
                points = player.campaignPoints;
                Assert.Equal(MenuType.EventSelection, TapThrough(ShowResult(result, GameMode.OnlineCampaign)));
                if (result == MenuType.BattleResultDraw)
                    Assert.Equal(points, player.campaignPoints);
                else
                    Assert.InRange(player.campaignPoints - points, -30, -10);
            }
        }

        [Fact]
        public void AFriendBattleStopsAfterTheHeaderWithNoReward()
        {
            Boot();
            player.friendBattle = true;
            int coins = player.playerCoins, gems = player.playerGems, units = CardUnits();
            // Prepend puts the win first, so four results run: win, defeat, draw and surrender.
            foreach (MenuType result in s_NotWon.Prepend(MenuType.BattleResultWin))
            {
                BattleResultAndRewardView view = ShowResult(result, GameMode.Versus, GameType.OnLine);
                // The test takes a zero scale on the view's m_SymbolObj as the sign that the view
                // stopped after its header.
                Assert.Equal(Vector3.zero, Engine.GetField<GameObject>(view, "m_SymbolObj").transform.localScale);
                Assert.Equal(MenuType.EventSelection, TapThrough(view));
            }
            // No coins, gems or card units change, yet the counters still move: one win and four
            // battles played.
            Assert.Equal((coins, gems, units), (player.playerCoins, player.playerGems, CardUnits()));
            Assert.Equal(1, player.totalWonBattles);
            Assert.Equal(4, player.GetBattlesPlayed());
        }
    }
}
