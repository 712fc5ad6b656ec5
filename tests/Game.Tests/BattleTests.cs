using System.Linq;
using Data;
using Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>J4 and J29: a battle in the "Game" scene against the CPU, from the menu's start to the result the menu applies.</summary>
    public class BattleTests : GameTest
    {
        /// <summary>Starts a battle as the menu's buttons do and runs its intro.</summary>
        static void StartBattle(GameMode mode)
        {
            player.inTutorial = false;
            player.SetActiveActMission(0, 0);
            player.playingGameType = GameType.FakeOnLine;
            player.playingCampaign = true;
            player.friendBattle = false;
            player.gameMode = mode;
            MenuManager.instance.GoToBattle();
            Engine.RunSeconds(6);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }

        static Card[] HumanCards()
        {
            return BattleManager.instance.GetPlayer(PlayerType.Human).deck.cards.ToArray();
        }

        /// <summary>The screen point of a lane's deploy zone, as a card dropped there gives it.</summary>
        static Vector2 Lane(int lane)
        {
            return new Vector2(180 + 360 * lane, 500);
        }

        static int Units(PlayerType side)
        {
            return GameArea.instance.GetEntities(side).Count(entity => entity.definition is CardDefinition);
        }

        static int Stars(string field)
        {
            return Engine.GetField<int>(GameManager.instance, field);
        }

        [Fact]
        public void APlayerWhoKeepsDeployingWinsByStarsAndTheMenuAppliesTheWin()
        {
            Boot();
            StartBattle(GameMode.OfflineCampaign);

            int deploys = 0, cpuUnits = 0, playerStars = 0, cpuStars = 0;
            for (int second = 0; second < 300 && SceneManager.GetActiveScene().name == "Game"; second++)
            {
                if (!GameManager.instance.IsGameOver())
                    foreach (Card card in HumanCards().Where(card => card.ready))
                        Assert.True(GameArea.instance.Deploy(card, PlayerType.Human, Lane(deploys++ % 3)));
                Engine.RunSeconds(1);
                if (SceneManager.GetActiveScene().name != "Game")
                    break;
                cpuUnits = Mathf.Max(cpuUnits, Units(PlayerType.Cpu));
                (playerStars, cpuStars) = (Stars("m_CurrentGamePlayerStars"), Stars("m_CurrentGameEnemyStars"));
            }

            Assert.True(deploys > 0);
            Assert.True(cpuUnits > 0);
            Assert.True(playerStars > cpuStars);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(MenuType.BattleResultWin, MenuManager.instance.currentMenu);
            Assert.Equal(1, player.totalWonBattles);
            Assert.Equal(0, PlayerPrefs.GetInt("PlayingOnlineGame", 0));
        }

        [Fact]
        public void WithNobodyDeployingTheBoostsTheTimerAndASuddenDeathEndTheRoundInADraw()
        {
            Boot();
            StartBattle(GameMode.OfflineCampaign);
            AI.CpuController.instance.enabled = false;
            int[] periods = database.onLineBoostTimes;
            Engine.RunSeconds(periods.Sum() + 30);
            Assert.Equal(System.Math.Pow(database.timerBoost, periods.Length - 1), player.cooldownBoost, 3);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);

            Engine.RunSeconds(60);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(MenuType.BattleResultDraw, MenuManager.instance.currentMenu);
            Assert.Equal(1, player.totalTiedBattles);
        }

        [Fact]
        public void ACardIsRefusedUntilItsCooldownIsNearlyOverAndANearlyReadyOneSpawnsWhenItEnds()
        {
            Boot();
            StartBattle(GameMode.OfflineCampaign);
            Card card = HumanCards().First(c => !c.ready);
            Assert.True(card.normalizedTime < 0.9f);
            Assert.False(GameArea.instance.Deploy(card, PlayerType.Human, Lane(1)));
            Assert.Equal(0, Units(PlayerType.Human));

            // Within the card views' threshold of ready: deployed, its unit spawns when the cooldown would have ended.
            while (card.normalizedTime < 0.9f)
                Engine.Step();
            float left = card.buffedTime - card.currentTime;
            Assert.True(left > 0f);
            Assert.True(GameArea.instance.Deploy(card, PlayerType.Human, Lane(1)));
            Assert.NotNull(Find<SpawnClock>());
            Assert.Equal(0, Units(PlayerType.Human));
            Engine.RunSeconds(left + 0.1f);
            Assert.Equal(1, Units(PlayerType.Human));

            // Its cooldown starts over: dropped again at once, it is refused.
            Assert.False(GameArea.instance.Deploy(card, PlayerType.Human, Lane(1)));
        }

        [Fact]
        public void TauntsShowTheMissionsTauntAndInAnArenaBattleThePlayersMessage()
        {
            Boot();
            StartBattle(GameMode.OfflineCampaign);
            string taunt = Engine.GetField<Text>(Engine.GetField<TauntMessageView>(GameArea.instance, "m_CpuTauntMessage"), "m_TauntMessage").text;
            Assert.Equal(Language.Get("ENEMY_TAUNT_" + player.activeActMission.tauntMessageId), taunt);

            GameManager.instance.GoToMainMenu();
            Engine.RunSeconds(3);
            StartBattle(GameMode.OnlineCampaign);
            Assert.Equal(1, PlayerPrefs.GetInt("PlayingOnlineGame"));
            GameArea.instance.ChatButtonClicked();
            GameArea.instance.SendTauntMessage(1);
            Engine.RunSeconds(1);
            TauntMessageView mine = Engine.GetField<TauntMessageView>(GameArea.instance, "m_PlayerTauntMessage");
            Assert.Equal(Language.Get("TAUNT_MESSAGE_1"), Engine.GetField<Text>(mine, "m_TauntMessage").text);
            Assert.True(mine.TauntMenuVisible());
        }
    }
}
