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
    /// <summary>J7 and J8: online arena and friend battles over the local-only Photon stand-in.</summary>
    public class OnlineTests : GameTest
    {
        static PlayerManager Player { get { return PlayerManager.Instance; } }

        static bool Logged(string line)
        {
            return Engine.log.Any(l => l.StartsWith(line));
        }

        static string Warning()
        {
            FloatingText floating = Engine.GetField<FloatingText>(MenuManager.instance, "m_FloatingText");
            return Engine.GetField<Text>(floating, "m_FloatingText").text;
        }

        /// <summary>A player past the tutorial with seven story missions won: the arena and friend battles are open.</summary>
        void BootArenaPlayer(int seed = 1)
        {
            Boot();
            PlayerPrefs.SetInt("TutorialBattles", DataManager.Instance.gameDatabase.trainingBattles);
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
            Assert.Equal(Player.GetSelectedCardsIds(), PhotonNetwork.player.customProperties["cids"]);
            Assert.Equal(Player.playerName, PhotonNetwork.player.NickName);
            Assert.Equal(Player.playerLvl, PhotonNetwork.room.CustomProperties["C0"]);
            Assert.True(Logged("[Photon] JoinRandomRoom C0 = " + Player.playerLvl));

            float wait = Engine.GetField<float>(NetworkManager.instance, "m_Wait") - Engine.GetField<float>(NetworkManager.instance, "m_TimeSearching");
            Engine.RunSeconds(wait - 0.5f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(GameType.OnLine, Player.playingGameType);

            Engine.RunSeconds(1f);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(GameType.FakeOnLine, Player.playingGameType);
            Assert.False(Player.onlineBattle);
            Assert.Null(PhotonNetwork.room);
            Engine.RunSeconds(5f);
            string rival = Engine.GetField<Text>(Find<GameManager>(), "m_CpuName").text;
            Assert.Contains(rival, Enumerable.Range(0, 48).Select(i => Utils.GetFakePlayerName(i, Player.campaignSector)));
            Assert.Equal(1, PlayerPrefs.GetInt("PlayingOnlineGame"));
        }

        [Fact]
        public void CancelStopsTheSearch()
        {
            BootArenaPlayer();
            Find<OnlineArenaView>().OnlineBattleClicked();
            Engine.RunFrames(3);
            NetworkManager.instance.BtnCancelSearchClicked();
            Assert.Null(PhotonNetwork.room);
            Assert.True(Logged("[Photon] Disconnect"));
            Engine.RunSeconds(20f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(GameType.OnLine, Player.playingGameType);
        }

        [Fact]
        public void WithNoFreeSlotThePopUpAsksBeforeTheSearch()
        {
            BootArenaPlayer();
            for (int i = 0; i < 4; i++)
                Player.AddCrateToTheQueene(CrateType.Common, 0);
            Find<OnlineArenaView>().OnlineBattleClicked();
            Engine.RunFrames(3);
            Assert.False(Logged("[Photon] ConnectUsingSettings"));

            Find<NoEmptySpacePopup>().GoToBattle();
            Engine.RunFrames(3);
            Assert.Equal(GameMode.OnlineCampaign, Player.gameMode);
            Assert.NotNull(PhotonNetwork.room);
        }

        void ReturnFromBattle(MenuType result)
        {
            DataManager.Instance.SetReturningMenu(result);
            SceneManager.LoadScene(0);
            Engine.RunSeconds(3f);
        }

        [Fact]
        public void TrophiesAndSectorMoveWithTheResult()
        {
            BootArenaPlayer();
            Player.gameMode = GameMode.OnlineCampaign;
            Player.playingCampaign = true;
            Player.UpdateCampaignPoints(395);
            ReturnFromBattle(MenuType.BattleResultWin);
            int won = Player.campaignPoints - 395;
            Assert.InRange(won, 10, 30);
            Assert.Equal("+" + won, Engine.GetField<Text>(Find<BattleResultAndRewardView>(), "m_LblTrophies").text);
            Assert.Equal(1, Player.campaignSector);
            Assert.Equal(1, Player.AvailableSlot());
            Assert.Equal(1, PlayerPrefs.GetInt("firstTimeWE"));
            Assert.Equal(2, PlayerPrefs.GetInt("PlayingOnlineGame"));

            int before = Player.campaignPoints;
            ReturnFromBattle(MenuType.BattleResultDefeat);
            Assert.InRange(Player.campaignPoints, before - 30, before - 10);
            Assert.Equal(0, Player.campaignSector);
        }

        /// <summary>The app dies during a fake-online battle and starts again with that seed.</summary>
        void RelaunchAfterLeavingABattle(int seed)
        {
            BootArenaPlayer();
            Player.UpdateCampaignPoints(100 - Player.campaignPoints);
            SaveLoadManager.SavePlayerData();
            Find<OnlineArenaView>().OnlineBattleClicked();
            Engine.RunSeconds(25f);
            Engine.log.Clear();
            Boot(seed);
            Find<SplashView>().SplashImageClicked();
            Engine.RunFrames(2);
        }

        /// <summary>Seed 3 draws above one half at the EventSelection check, seed 1 at or below it.</summary>
        [Fact]
        public void RageQuitCostsThirtyTrophiesWhenThePopUpShowsAtTheNextStart()
        {
            RelaunchAfterLeavingABattle(3);
            Assert.False(Logged("[GA] LogScreen RageQuitPopUp"));
            Assert.Equal(100, Player.campaignPoints);
            Assert.False(Player.rageQuit);

            RelaunchAfterLeavingABattle(1);
            Assert.True(Logged("[GA] LogScreen RageQuitPopUp"));
            Assert.False(PlayerPrefs.HasKey("PlayingOnlineGame"));
            Find<RageQuitPopUpView>().CloseRageQuitPopUp();
            Assert.Equal(70, Player.campaignPoints);
            Boot();
            Assert.Equal(70, Player.campaignPoints);
            Assert.False(Player.rageQuit);
        }

        [Fact]
        public void CrownShipmentAfterEnoughWins()
        {
            BootArenaPlayer();
            MenuManager.instance.ShowCratesMenu();
            Engine.RunFrames(1);
            CratesSectionView crates = Find<CratesSectionView>();
            int wins = DataManager.Instance.gameDatabase.winsToShipment;
            Player.IncrementCrownVictories(wins - 1);
            crates.CrownCrateClicked();
            Assert.Equal("SHIPMENT_ERROR_2", Warning());
            Assert.False(Player.crownCoolDown);

            Player.IncrementCrownVictories(3);
            Assert.Equal(wins, Player.crownVictories);
            crates.CrownCrateClicked();
            Engine.RunFrames(2);
            Assert.True(Player.crownCoolDown);
            Assert.True(PlayerPrefsX.GetBool("crownCooldown"));
            int coins = Player.playerCoins;
            int gems = Player.playerGems;
            for (int i = 0; i < 12 && Find<BattleResultAndRewardView>() != null; i++)
            {
                Find<BattleResultAndRewardView>().ProcessTap();
                Engine.RunSeconds(2f);
            }
            Assert.True(Player.playerCoins > coins);
            Assert.True(Player.playerGems > gems);

            crates.CrownCrateClicked();
            Assert.Equal("SHIPMENT_ERROR_1", Warning());
            try
            {
                Engine.deltaTime = 3600f;
                Engine.RunFrames(25);
            }
            finally
            {
                Engine.deltaTime = 1f / 30f;
            }
            Assert.False(Player.crownCoolDown);
            Assert.Equal(0, Player.crownVictories);
        }

        [Fact]
        public void FriendBattleChecksThePasswordAndWaitsInThePrivateRoom()
        {
            BootArenaPlayer();
            Find<ModeSelectionView>().FriendBtnClicked();
            MissionViewManager preview = Find<MissionViewManager>();
            InputField password = Engine.GetField<InputField>(preview, "m_Password");
            foreach (string refused in new[] { "", "abc", "abcdefghi" })
            {
                password.text = refused;
                preview.BtnBattleClicked();
                Assert.Equal("PASSWORD_INVALID", Warning());
            }
            Assert.False(Logged("[Photon] ConnectUsingSettings"));
            preview.UpdateRoomPassword();
            Assert.Equal("PASSWORD_INVALID_SIZE", Warning());
            Assert.Equal("", PlayerPrefs.GetString("RoomKey"));

            password.text = "Room1";
            preview.UpdateRoomPassword();
            Assert.Equal("ROOM1", PlayerPrefs.GetString("RoomKey"));
            preview.BtnBattleClicked();
            Engine.RunFrames(3);
            Assert.True(Logged("[Photon] CreateRoom ROOM1"));
            Assert.Equal(2, PhotonNetwork.room.MaxPlayers);
            Engine.RunSeconds(30f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            NetworkManager.instance.BtnCancelSearchClicked();
            Assert.Null(PhotonNetwork.room);
        }
    }
}