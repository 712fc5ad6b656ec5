/*
 * Opens the training preview and the legacy timed events through their menus. It checks that each
 * preview fills in the opponent while its battle button leaves the Menu scene active. For event 1
 * it walks three states: closed, where the first click opens it with a Capsule2 crate; open, whose
 * opponent survives a reboot; and overdue, where a past timer in PlayerPrefs closes the event
 * again and pushes its timer into the future.
 */
using System.Linq;
using Data;
using Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The training preview and the legacy timed events show their previews, but their battle button starts nothing.</summary>
    public class LegacyModesTests : GameTest
    {
        static void AssertBattleButtonStartsNothing()
        {
            // One frame after the click is enough for a scene load to take effect, so still being
            // in Menu means no battle began.
            Find<MissionViewManager>().BtnBattleClicked();
            Engine.RunFrames(1);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheTrainingPreviewShowsTheCampaignOpponentAndStartsNoBattle()
        {
            Boot();
            MenuManager.instance.ShowTrainningPopUp();
            Find<TrainningPopUpView>().GoToTrainningMode();
            Assert.Equal(MenuType.TrainingPreview, MenuManager.instance.currentMenu);
            Assert.True(player.trainingBattle);
            Assert.Same(player.gameEvents[0], player.activeEvent);
            // Same reference: the preview's enemy deck is the campaign stage's own deck object.
            Assert.Same(player.activeCampaign.stageToBattle.deck, DataManager.Instance.enemyDeck);
            AssertBattleButtonStartsNothing();
        }

        [Fact]
        public void AClosedEventOpensWithACapsuleAnOpenOneShowsItsOpponentAcrossARelaunchAndAnOverdueOneCloses()
        {
            Boot();
            GameEventViewManager events = Find<GameEventViewManager>();
            // On a fresh player event 1 starts closed.
            Assert.True(player.gameEvents[1].eventClose);

            events.GameEventClicked(1);
            Assert.False(player.gameEvents[1].eventClose);
            Assert.Equal(MenuType.OpenFreeCrate, MenuManager.instance.currentMenu);
            Assert.Equal(CrateType.Capsule2, Engine.GetField<CrateType>(MenuManager.instance, "m_CrateToOpen"));

            // The second click on the now-open event goes to its preview instead of granting
            // another crate.
            events.GameEventClicked(1);
            Assert.Equal(MenuType.EventPreview, MenuManager.instance.currentMenu);
            Assert.Same(player.gameEvents[1], player.activeEvent);
            Assert.True(player.PlayingHardEvent());
            AssertBattleButtonStartsNothing();
            // The frigate id and card ids are kept to compare against the opponent shown after the
            // reboot.
            int frigate = MenuManager.instance.enemyFrigateData.frigateId;
            int[] cards = DataManager.Instance.enemyDeck.cards.Select(card => card.id).ToArray();

            // After a relaunch the open event shows the same opponent.
            Boot();
            Assert.False(player.gameEvents[1].eventClose);
            Find<GameEventViewManager>().GameEventClicked(1);
            Assert.Equal(MenuType.EventPreview, MenuManager.instance.currentMenu);
            Assert.Equal(frigate, MenuManager.instance.enemyFrigateData.frigateId);
            Assert.Equal(cards, DataManager.Instance.enemyDeck.cards.Select(card => card.id));
            AssertBattleButtonStartsNothing();

            // An event whose time ran out is closed again and its timer moved into the future.
            PlayerPrefs.SetString("event1Timer", UnbiasedTime.Instance.Now().AddSeconds(-1).ToBinary().ToString());
            Engine.RunFrames(1);
            Assert.True(player.gameEvents[1].eventClose);
            Assert.True(DataManager.Instance.GetEventTimer(1) > UnbiasedTime.Instance.Now());
        }
    }
}
