/*
 * Plays online arena and friend battles against the local Photon layer, reading its logged calls
 * and room properties. A search that finds no one becomes a fake online battle once the network
 * manager's wait runs out. A cancel or a full crate queue stops the search before it starts. Arena
 * results move trophies and sectors, and an app death during a fake online battle can cost
 * trophies through the rage-quit pop-up on the next start. A friend battle accepts only a valid
 * room password and then waits in a two-player room.
 */
using System.Linq;
using Data;
using Interface;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Online arena and friend battles over the local-only Photon stand-in (the crown shipment: CratesTests).</summary>
    public class OnlineTests : GameTest
    {
        /// <summary>A player past the tutorial with seven story missions won: the arena and friend battles are open.</summary>
        void BootArenaPlayer(int seed = 1)
        {
            Boot();
            // Prefs are written after a first boot and saved, so the second boot, with the chosen
            // seed, reads them as a player past the tutorial with seven story missions won.
            PlayerPrefs.SetInt("TutorialBattles", database.trainingBattles);
            PlayerPrefsX.SetIntArray("StoryMode", Enumerable.Repeat(1, 7).ToArray());
            PlayerPrefs.Save();
            Boot(seed);
        }

        [Fact]
        public void OnlineBattleSearchesThenStartsTheFakeOnlineBattleAfterTheSearchTime()
        {
            BootArenaPlayer();
            Find<OnlineArenaView>().OnlineBattleClicked();
            Engine.RunFrames(3);
            // The search publishes the selected card ids and the name on the local player and
            // matches rooms by player level under key C0.
            Assert.Equal(player.GetSelectedCardsIds(), PhotonNetwork.player.customProperties["cids"]);
            Assert.Equal(player.playerName, PhotonNetwork.player.NickName);
            Assert.Equal(player.playerLvl, PhotonNetwork.room.CustomProperties["C0"]);
            Assert.True(Logged("[Photon] JoinRandomRoom C0 = " + player.playerLvl));

            // The remaining search time is the private wait limit minus the time already spent
            // searching; half a second before it runs out, the game is still in Menu and still
            // online.
            float wait = Engine.GetField<float>(NetworkManager.instance, "m_Wait") - Engine.GetField<float>(NetworkManager.instance, "m_TimeSearching");
            Engine.RunSeconds(wait - 0.5f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(GameType.OnLine, player.playingGameType);

            // One more second crosses the limit, so the search falls back to a fake online battle
            // in the Game scene and leaves the room.
            Engine.RunSeconds(1f);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(GameType.FakeOnLine, player.playingGameType);
            Assert.False(player.onlineBattle);
            Assert.Null(PhotonNetwork.room);
            Engine.RunSeconds(5f);
            string rival = Engine.GetField<Text>(Find<GameManager>(), "m_CpuName").text;
            // The rival's name must be one of the 48 fake names generated for the current campaign
            // sector.
            Assert.Contains(rival, Enumerable.Range(0, 48).Select(i => Utils.GetFakePlayerName(i, player.campaignSector)));
            // This pref marks a battle in progress, and the rage-quit test depends on it still
            // being set when the app dies mid-battle.
            Assert.Equal(1, PlayerPrefs.GetInt("PlayingOnlineGame"));

            // Run to its end, the battle logs no fault and the menu shows its result.
            for (int second = 0; second < 300 && SceneManager.GetActiveScene().name == "Game"; second++)
                Engine.RunSeconds(1f);
            // The loop allows up to 300 simulated seconds for the battle to end and hand back to
            // the menu.
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Contains(MenuManager.instance.currentMenu, new[] { MenuType.BattleResultWin, MenuType.BattleResultDraw, MenuType.BattleResultDefeat });
            Assert.False(Logged("[Exception]"));
        }

        [Fact]
        public void CancelStopsTheSearchAndNoBattleStarts()
        {
            BootArenaPlayer();
            Find<OnlineArenaView>().OnlineBattleClicked();
            Engine.RunFrames(3);
            NetworkManager.instance.BtnCancelSearchClicked();
            Assert.Null(PhotonNetwork.room);
            // Cancel disconnects at once, and twenty seconds later no fallback battle has started.
            Assert.True(Logged("[Photon] Disconnect"));
            Engine.RunSeconds(20f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(GameType.OnLine, player.playingGameType);
        }

        [Fact]
        public void WithNoFreeSlotThePopUpAsksBeforeTheSearch()
        {
            BootArenaPlayer();
            // Four queued crates leave no free slot, so the arena asks through the pop-up and
            // never connects.
            for (int i = 0; i < 4; i++)
                player.AddCrateToTheQueene(CrateType.Common, 0);
            Find<OnlineArenaView>().OnlineBattleClicked();
            Engine.RunFrames(3);
            Assert.False(Logged("[Photon] ConnectUsingSettings"));

            // Choosing to battle anyway from the pop-up starts the search and joins a room.
            Find<NoEmptySpacePopup>().GoToBattle();
            Engine.RunFrames(3);
            Assert.Equal(GameMode.OnlineCampaign, player.gameMode);
            Assert.NotNull(PhotonNetwork.room);
        }

        [Fact]
        public void AnArenaWinPastTheSectorsTrophiesPromotesAndALossBelowThemDemotes()
        {
            Boot();
            player.playingCampaign = true;
            // From 395 trophies, a win of 10 to 30 crosses into sector 1, and a loss of the same
            // range takes the player back to sector 0.
            player.UpdateCampaignPoints(395);
            BattleResultAndRewardView view = ShowResult(MenuType.BattleResultWin, GameMode.OnlineCampaign);
            int won = player.campaignPoints - 395;
            Assert.InRange(won, 10, 30);
            Assert.Equal("+" + won, Engine.GetField<Text>(view, "m_LblTrophies").text);
            Assert.Equal(1, player.campaignSector);
            Assert.Equal(1, player.AvailableSlot());
            Assert.Equal(1, PlayerPrefs.GetInt("firstTimeWE"));

            int before = player.campaignPoints;
            ShowResult(MenuType.BattleResultDefeat, GameMode.OnlineCampaign);
            Assert.InRange(player.campaignPoints, before - 30, before - 10);
            Assert.Equal(0, player.campaignSector);
        }

        /// <summary>The app dies during a fake-online battle and starts again with that seed.</summary>
        void RelaunchAfterLeavingABattle(int seed)
        {
            BootArenaPlayer();
            // Adds the difference so the trophies are exactly 100, which makes the penalty show as
            // 100 to 70.
            player.UpdateCampaignPoints(100 - player.campaignPoints);
            SaveLoadManager.SavePlayerData();
            Find<OnlineArenaView>().OnlineBattleClicked();
            // The search runs into the battle before the reboot; the log is cleared so that only
            // the next start's lines are checked.
            Engine.RunSeconds(25f);
            Engine.log.Clear();
            Boot(seed);
            // Tapping the splash lets the start flow reach the rage-quit check.
            Find<SplashView>().SplashImageClicked();
            Engine.RunFrames(2);
        }

        /// <summary>Seed 3 draws above one half at the EventSelection check, seed 2 at or below it.</summary>
        [Fact]
        public void RageQuitCostsThirtyTrophiesWhenThePopUpShowsAtTheNextStart()
        {
            // Under seed 3 the pop-up is not shown and no trophies are lost.
            RelaunchAfterLeavingABattle(3);
            Assert.False(Logged("[GA] LogScreen RageQuitPopUp"));
            Assert.Equal(100, player.campaignPoints);
            Assert.False(player.rageQuit);

            // Under seed 2 the pop-up shows and the battle pref is cleared; closing the pop-up
            // takes 30 trophies, which stay lost after another boot.
            RelaunchAfterLeavingABattle(2);
            Assert.True(Logged("[GA] LogScreen RageQuitPopUp"));
            Assert.False(PlayerPrefs.HasKey("PlayingOnlineGame"));
            Find<RageQuitPopUpView>().CloseRageQuitPopUp();
            Assert.Equal(70, player.campaignPoints);
            Boot();
            Assert.Equal(70, player.campaignPoints);
            Assert.False(player.rageQuit);
        }

        [Fact]
        public void FriendBattleChecksThePasswordAndWaitsInThePrivateRoom()
        {
            BootArenaPlayer();
            Find<ModeSelectionView>().FriendBtnClicked();
            MissionViewManager preview = Find<MissionViewManager>();
            InputField password = Engine.GetField<InputField>(preview, "m_Password");
            // Empty, three-letter and nine-letter passwords are all refused with the same warning,
            // and none of them connects.
            foreach (string refused in new[] { "", "abc", "abcdefghi" })
            {
                password.text = refused;
                preview.BtnBattleClicked();
                Assert.Equal("PASSWORD_INVALID", Warning());
            }
            Assert.False(Logged("[Photon] ConnectUsingSettings"));
            // Updating with the last refused text warns about its size and stores an empty key.
            preview.UpdateRoomPassword();
            Assert.Equal("PASSWORD_INVALID_SIZE", Warning());
            Assert.Equal("", PlayerPrefs.GetString("RoomKey"));

            password.text = "Room1";
            preview.UpdateRoomPassword();
            // The stored key is upper-cased, so "Room1" becomes "ROOM1", which also names the
            // created room.
            Assert.Equal("ROOM1", PlayerPrefs.GetString("RoomKey"));
            preview.BtnBattleClicked();
            Engine.RunFrames(3);
            Assert.True(Logged("[Photon] CreateRoom ROOM1"));
            Assert.Equal(2, PhotonNetwork.room.MaxPlayers);
            // Thirty seconds with no friend joining still leaves the game waiting in Menu; unlike
            // the arena search, no fallback battle starts.
            Engine.RunSeconds(30f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            NetworkManager.instance.BtnCancelSearchClicked();
            Assert.Null(PhotonNetwork.room);
        }
    }
}
