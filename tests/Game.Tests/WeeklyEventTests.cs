/*
 * Plays the weekly event from locked to completed and checks that its timer resets it. Blocked
 * reads the mode selection view's private blocked overlay, and Promote brings a booted player to
 * the event's required arena. Battles start from the event menu and end through ShowResult and
 * TapThrough, which return the menu reached. Rewards are checked as coin gains within crate
 * ranges.
 */
using Data;
using Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The weekly event opens at its arena, runs three battles with a capsule each and a container at the end, and resets when its week is over.</summary>
    public class WeeklyEventTests : GameTest
    {
        static bool Blocked()
        {
            return Engine.GetField<GameObject>(Find<ModeSelectionView>(), "m_WeeklyEventBlocked").activeSelf;
        }

        /// <summary>Finishes the tutorial missions and wins the trophies of the first arena, as a player reaching the event has.</summary>
        static void Promote()
        {
            FinishTutorial();
            // Adding the sector's maximum influence is expected to bring campaignSector to
            // minArenaNeeded, as the first test asserts.
            player.ModifySectorInfluence(database.GetMaxPointsOfSector((SectorType)player.campaignSector));
            MenuManager.instance.ShowEventMenu();
        }

        [Fact]
        public void OpensAtItsArenaAndPaysACapsulePerWinAndAContainerAfterTheThird()
        {
            Boot();
            MenuManager.instance.ShowEventMenu();
            Assert.True(Blocked());
            Find<ModeSelectionView>().WeeklyEventClosedBtnClicked();
            // While the event is locked, the closed button logs the reason WeeklyEventNotUnlocked.
            Assert.Contains(Engine.log, line => line.EndsWith("WeeklyEventClosedBtnClicked WeeklyEventNotUnlocked 0"));

            Promote();
            Assert.Equal(database.minArenaNeeded, player.campaignSector);
            Assert.False(Blocked());
            Assert.Equal(1, PlayerPrefs.GetInt("weeklyModeUnlocked"));

            for (int battle = 0; battle < 3; battle++)
            {
                Find<ModeSelectionView>().WeeklyEventBtnClicked();
                Assert.Equal(GameMode.WeeklyEvent, player.gameMode);
                // Starting the event sets the enemy deck to the current battle's own deck object,
                // which is checked by reference.
                Assert.Same(player.weeklyEvent.battles[battle].deck, DataManager.Instance.enemyDeck);
                Find<MissionViewManager>().BtnBattleClicked();
                Engine.RunFrames(1);
                Assert.Equal("Game", SceneManager.GetActiveScene().name);

                if (battle == 1)
                {
                    // A loss leaves the battle to be fought again.
                    Assert.Equal(MenuType.EventSelection, TapThrough(ShowResult(MenuType.BattleResultDefeat, GameMode.WeeklyEvent, GameType.OffLine)));
                    // The loss leaves wins at 1, so the retry below replays battle 1 and the win
                    // that follows counts.
                    Assert.Equal(1, player.weeklyEvent.wins);
                    Find<ModeSelectionView>().WeeklyEventBtnClicked();
                    Find<MissionViewManager>().BtnBattleClicked();
                    Engine.RunFrames(1);
                }

                int coins = player.playerCoins;
                CrateDefinition capsule = database.weeklyRewardCapsules[battle];
                Assert.Equal(MenuType.EventSelection, TapThrough(ShowResult(MenuType.BattleResultWin, GameMode.WeeklyEvent, GameType.OffLine)));
                Assert.Equal(battle + 1, player.weeklyEvent.wins);
                // Battles 0 and 1 pay one capsule, and battle 2 also opens the container. With
                // each max exclusive, the two ranges sum to a top of both maxes minus 2: a capsule
                // of 10 to 20 and a container of 50 to 100 allow a gain of 60 to 118.
                if (battle < 2)
                    Assert.InRange(player.playerCoins - coins, capsule.minCredits, capsule.maxCredits - 1);
                else
                {
                    CrateDefinition container = database.weeklyEventBigReward;
                    Assert.InRange(player.playerCoins - coins, capsule.minCredits + container.minCredits, capsule.maxCredits + container.maxCredits - 2);
                }
            }
            Assert.True(player.weeklyEvent.eventCompleted);
            Assert.True(player.weeklyEvent.containerOpened);
            // After the third win the event is blocked again.
            Assert.True(Blocked());
        }

        [Fact]
        public void AnEventWhoseWeekIsOverStartsAgainWithNewBattles()
        {
            Boot();
            Promote();
            player.CompleteWeeklyEventBattle();
            SaveLoadManager.SaveWeeklyEvent();
            Boot();
            WeeklyEvent running = player.weeklyEvent;
            Assert.Equal(1, running.wins);

            // A timer one second in the past, stored as DateTime.ToBinary text, makes the next
            // frame end the week and replace the event.
            PlayerPrefs.SetString("weeklyEventTimer", UnbiasedTime.Instance.Now().AddSeconds(-1).ToBinary().ToString());
            Engine.RunFrames(1);
            WeeklyEvent fresh = player.weeklyEvent;
            Assert.NotSame(running, fresh);
            Assert.Equal(0, fresh.wins);
            Assert.Equal(3, fresh.battles.Count);
            // The new event's end is set between 6.9 and 7 days ahead.
            Assert.InRange((DataManager.Instance.weeklyEventTime - UnbiasedTime.Instance.Now()).TotalDays, 6.9, 7);
            // A final Boot checks that the fresh event was saved.
            Boot();
            Assert.Equal(0, player.weeklyEvent.wins);
        }
    }
}
