/*
 * Drives whole battles in the "Game" scene through the entry points the menu and touch input use,
 * then checks the menu and the player record the result leaves. StartBattle sets the player's
 * mission and mode fields before MenuManager.GoToBattle and waits out the intro. Drag feeds a
 * synthetic pointer sequence to one card view. PlayToTheEnd advances one engine second at a time,
 * deploying ready cards across Lane(0..2) in turn and sampling CPU units and both star counters
 * until the scene is back at "Menu". The helpers read the static player and database and the
 * singleton managers, so every test calls Boot before using them.
 */
using System.Linq;
using Data;
using Interface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A battle in the "Game" scene against the CPU, from the menu's start to the result the menu applies.</summary>
    public class BattleTests : GameTest
    {
        /// <summary>Starts a battle as the menu's buttons do and runs its intro.</summary>
        static void StartBattle(GameMode mode)
        {
            // The player's fields are set before GoToBattle, as the menu's buttons set them; the
            // taunt test's two battles differ only in the mode passed here.
            player.inTutorial = false;
            player.SetActiveActMission(0, 0);
            player.playingGameType = GameType.FakeOnLine;
            player.playingCampaign = true;
            player.friendBattle = false;
            player.gameMode = mode;
            MenuManager.instance.GoToBattle();
            // Six engine seconds must cover the scene load and the intro, or the scene assertion
            // below fails.
            Engine.RunSeconds(6);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Only views active in the hierarchy count as the hand, so hidden slots of cardViews are
        /// left out; the tutorial test compares this to the single view at index 3.
        /// </summary>
        static CardView[] Hand()
        {
            return BattleManager.instance.cardViews.Where(view => view.gameObject.activeInHierarchy).ToArray();
        }

        /// <summary>Presses a card of the hand, drags it and lets it go at the given screen point, as a finger does.</summary>
        static void Drag(CardView view, Vector2 to)
        {
            // The drag starts at the card's own position, used as both current and press position,
            // so the handlers see a press that began on the card.
            Vector2 from = view.transform.position;
            PointerEventData data = new PointerEventData(null) { position = from, pressPosition = from };
            // Down and begin-drag go out in one frame, then Engine.Step lets the view react before
            // the pointer moves.
            ExecuteEvents.Execute<IPointerDownHandler>(view.gameObject, data, (handler, d) => handler.OnPointerDown(data));
            ExecuteEvents.Execute<IBeginDragHandler>(view.gameObject, data, (handler, d) => handler.OnBeginDrag(data));
            Engine.Step();
            // Only position moves to the target; pressPosition stays on the card, so the drag
            // spans from the card to the drop point.
            data.position = to;
            ExecuteEvents.Execute<IDragHandler>(view.gameObject, data, (handler, d) => handler.OnDrag(data));
            // A second step before end-drag and pointer-up, which are sent together, so the drop
            // lands at the target point.
            Engine.Step();
            ExecuteEvents.Execute<IEndDragHandler>(view.gameObject, data, (handler, d) => handler.OnEndDrag(data));
            ExecuteEvents.Execute<IPointerUpHandler>(view.gameObject, data, (handler, d) => handler.OnPointerUp(data));
        }

        /// <summary>The screen point at the front of the player's half in a lane, as a card dropped there gives it.</summary>
        static Vector2 Lane(int lane)
        {
            // Lane 0 gives (180, 900), lane 1 (540, 900) and lane 2 (900, 900); PlayToTheEnd
            // cycles through them with deploys % 3.
            return new Vector2(180 + 360 * lane, 900);
        }

        static int Units(PlayerType side)
        {
            // Entities whose definition is not a CardDefinition are left out of the count.
            return GameArea.instance.GetEntities(side).Count(entity => entity.definition is CardDefinition);
        }

        static int Stars(string field)
        {
            // Reads a private int of GameManager by field name; the callers pass the per-game
            // player and enemy star fields.
            return Engine.GetField<int>(GameManager.instance, field);
        }

        static bool Shown(Component button, string field)
        {
            // activeSelf reflects the button object's own flag, not whether its parents are
            // active.
            return Engine.GetField<GameObject>(button, field).activeSelf;
        }

        /// <summary>Drags each ready card of the hand to the next lane until the battle is over and the menu shows its result.</summary>
        static (int deploys, int cpuUnits, int playerStars, int cpuStars) PlayToTheEnd()
        {
            int deploys = 0, cpuUnits = 0, playerStars = 0, cpuStars = 0;
            // Each pass runs one engine second, so 300 passes cap a battle at 300 seconds; hitting
            // the cap leaves the scene in "Game" and the "Menu" assertion below fails.
            for (int second = 0; second < 300 && SceneManager.GetActiveScene().name == "Game"; second++)
            {
                // No card is dragged once the game is over, while the loop keeps running seconds
                // until the menu loads.
                if (!GameManager.instance.IsGameOver())
                    foreach (CardView view in Hand().Where(view => view.card.ready))
                    {
                        // deploys++ % 3 sends the first card to lane 0, the second to lane 1, the
                        // third to lane 2 and the fourth back to lane 0, counting across passes.
                        Drag(view, Lane(deploys++ % 3));
                        // A ready card must lose its ready state right after the drop, which shows
                        // the deploy was taken.
                        Assert.False(view.card.ready);
                    }
                Engine.RunSeconds(1);
                // Once the scene has left "Game", sampling stops, so the returned stars are those
                // of the last second spent in battle.
                if (SceneManager.GetActiveScene().name != "Game")
                    break;
                // CPU units keep the highest count seen at any sampled second, while the stars are
                // overwritten every pass.
                cpuUnits = Mathf.Max(cpuUnits, Units(PlayerType.Cpu));
                (playerStars, cpuStars) = (Stars("m_CurrentGamePlayerStars"), Stars("m_CurrentGameEnemyStars"));
            }
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            // Any exception line logged during the battle fails the run.
            Assert.False(Logged("[Exception]"));
            return (deploys, cpuUnits, playerStars, cpuStars);
        }

        [Fact]
        public void APlayerWhoKeepsDeployingWinsByStarsAndTheMenuAppliesTheWin()
        {
            Boot();
            StartBattle(GameMode.OfflineCampaign);
            // In an offline campaign battle the pause button shows and the taunt button is hidden;
            // the taunt test checks the reverse for an online battle.
            Assert.True(Shown(Find<InGameMenuBtn>(), "m_PauseBtn"));
            Assert.False(Shown(Find<TauntMenuButton>(), "m_TauntBtn"));

            var (deploys, cpuUnits, playerStars, cpuStars) = PlayToTheEnd();
            Assert.True(deploys > 0);
            // A non-zero CPU count shows the win came against an opponent that deployed too.
            Assert.True(cpuUnits > 0);
            Assert.True(playerStars > cpuStars);
            Assert.Equal(MenuType.BattleResultWin, MenuManager.instance.currentMenu);
            Assert.Equal(1, player.totalWonBattles);
            // The preference reads 0, or its default of 0 when unset, after an offline battle; the
            // taunt test sees 1 after starting an online one.
            Assert.Equal(0, PlayerPrefs.GetInt("PlayingOnlineGame", 0));
        }

        [Fact]
        public void ANewPlayerWhoKeepsTheTutorialIsTalkedThroughTheFirstMissionAndWinsItWithTheCardItPointsAt()
        {
            Boot(5);
            // With the tutorial not skipped, the splash leads into the Game scene instead of the
            // menu.
            Find<SplashView>().SplashImageClicked();
            Engine.RunSeconds(8);
            Assert.False(player.skipTutorial);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // The pause button stays hidden in this tutorial battle.
            Assert.False(Shown(Find<InGameMenuBtn>(), "m_PauseBtn"));

            // Until the instructor's last page is read, the clock stands still and no card can be dragged.
            NarrativeMessage narrative = Find<NarrativeMessage>();
            // Up to 30 taps, one engine second apart; the loop ends as soon as the narrative
            // object is hidden.
            for (int tap = 0; tap < 30 && narrative.gameObject.activeSelf; tap++)
            {
                Assert.False(GameManager.instance.PlayerCanDragCard());
                narrative.FinishCurrentSheet();
                Engine.RunSeconds(1);
            }
            // Fails if 30 taps did not get through every page.
            Assert.False(narrative.gameObject.activeSelf);
            // After the narrative the hand is exactly one visible card, the view at index 3.
            Assert.Equal(new[] { BattleManager.instance.cardViews[3] }, Hand());

            PlayToTheEnd();
            Assert.Equal(MenuType.BattleResultWin, MenuManager.instance.currentMenu);
            // The tutorial battle counter reads 1 after the win.
            Assert.Equal(1, player.tutorialBattle);
            TapThrough(Find<BattleResultAndRewardView>());

            // The next launch's splash no longer sends the player back to the first mission.
            Boot(5);
            Find<SplashView>().SplashImageClicked();
            // Two frames reach the menu, on EventSelection rather than a battle.
            Engine.RunFrames(2);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(MenuType.EventSelection, MenuManager.instance.currentMenu);
        }

        [Fact]
        public void WithNobodyDeployingTheBoostsTheTimerAndASuddenDeathEndTheRoundInADraw()
        {
            Boot();
            StartBattle(GameMode.OfflineCampaign);
            // With the CPU controller disabled and no drags, neither side deploys.
            AI.CpuController.instance.enabled = false;
            // onLineBoostTimes holds one length in seconds per boost period; running their sum
            // plus 30 goes past the last one.
            int[] periods = database.onLineBoostTimes;
            Engine.RunSeconds(periods.Sum() + 30);
            // After n periods cooldownBoost equals timerBoost to the power n - 1, to three places:
            // with 3 periods and timerBoost 1.5 that is 2.25.
            Assert.Equal(System.Math.Pow(database.timerBoost, periods.Length - 1), player.cooldownBoost, 3);
            // The boosts alone do not end the battle.
            Assert.Equal("Game", SceneManager.GetActiveScene().name);

            // Sixty more seconds let the sudden death run out with neither side ahead, and the
            // menu records a draw.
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
            // The first hand card that is not ready yet.
            CardView view = Hand().First(v => !v.card.ready);
            Card card = view.card;
            // Below 0.9 normalized time the drop must be refused.
            Assert.True(card.normalizedTime < 0.9f);
            float time = card.currentTime;
            Drag(view, Lane(1));
            Assert.Equal(0, Units(PlayerType.Human));
            // currentTime advanced during the two steps inside Drag, so the refused drop left the
            // cooldown running.
            Assert.True(card.currentTime > time);

            // Within the card views' threshold of ready: deployed, its unit spawns when the cooldown would have ended.
            while (card.normalizedTime < 0.9f)
                Engine.Step();
            // The cooldown still left: with buffedTime 5 and currentTime 4.6 this is 0.4 seconds.
            float left = card.buffedTime - card.currentTime;
            // Still above zero, so this drop takes the nearly-ready path, not the ready one.
            Assert.True(left > 0f);
            Drag(view, Lane(1));
            // A SpawnClock appears for the pending deploy while no unit exists yet.
            Assert.NotNull(Find<SpawnClock>());
            Assert.Equal(0, Units(PlayerType.Human));
            // A 0.1 second margin past the remaining cooldown is enough for the unit to spawn.
            Engine.RunSeconds(left + 0.1f);
            Assert.Equal(1, Units(PlayerType.Human));

            // Its cooldown starts over: dropped again at once, it is refused.
            Drag(view, Lane(1));
            // Waiting the same span again brings no second unit, so the refused drop queued no
            // spawn.
            Engine.RunSeconds(left + 0.1f);
            Assert.Equal(1, Units(PlayerType.Human));
        }

        [Fact]
        public void TauntsShowTheMissionsTauntAndInAnArenaBattleThePlayersMessage()
        {
            Boot();
            StartBattle(GameMode.OfflineCampaign);
            // Reads the CPU taunt text through two private fields: the view on GameArea, then its
            // Text.
            string taunt = Engine.GetField<Text>(Engine.GetField<TauntMessageView>(GameArea.instance, "m_CpuTauntMessage"), "m_TauntMessage").text;
            // The expected text is the localized string for ENEMY_TAUNT_ followed by the active
            // mission's tauntMessageId.
            Assert.Equal(Language.Get("ENEMY_TAUNT_" + player.activeActMission.tauntMessageId), taunt);

            // Returning to the main menu and waiting three seconds lets the second battle start
            // from the menu like the first.
            GameManager.instance.GoToMainMenu();
            Engine.RunSeconds(3);
            StartBattle(GameMode.OnlineCampaign);
            // Starting an online campaign battle stores 1 in PlayingOnlineGame.
            Assert.Equal(1, PlayerPrefs.GetInt("PlayingOnlineGame"));
            // The chat button opens the taunt menu before message 1 is sent.
            GameArea.instance.ChatButtonClicked();
            GameArea.instance.SendTauntMessage(1);
            Engine.RunSeconds(1);
            TauntMessageView mine = Engine.GetField<TauntMessageView>(GameArea.instance, "m_PlayerTauntMessage");
            Assert.Equal(Language.Get("TAUNT_MESSAGE_1"), Engine.GetField<Text>(mine, "m_TauntMessage").text);
            // In an online battle the taunt menu and button show and the pause button is hidden,
            // the reverse of the offline battle.
            Assert.True(mine.TauntMenuVisible());
            Assert.True(Shown(Find<TauntMenuButton>(), "m_TauntBtn"));
            Assert.False(Shown(Find<InGameMenuBtn>(), "m_PauseBtn"));
        }
    }
}
