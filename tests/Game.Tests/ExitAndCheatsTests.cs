/*
 * Covers two MenuManager paths. The first is the exit pop-up raised by Escape: its no button
 * closes it, and its exit button requests quitting and logs an analytics line. The second is the
 * cheat buttons, which add 20 of each currency and wipe the save so that the next boot starts a
 * fresh player.
 */
using System.IO;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Exit through the exit pop-up; the developer hooks on MenuManager.</summary>
    public class ExitAndCheatsTests : GameTest
    {
        /// <summary>
        /// Escape is released first because that raises the pop-up, so Find returns null if none
        /// appeared.
        /// </summary>
        static ExitPopUpView PressBack()
        {
            Engine.ReleaseKey(KeyCode.Escape);
            return Find<ExitPopUpView>();
        }

        [Fact]
        public void TheBackKeyAtTheEventMenuAsksAndNoKeepsTheAppRunningWhileExitQuits()
        {
            Boot();
            MenuManager.instance.ShowEventMenu();
            // One frame lets the event menu finish showing before Escape is handled.
            Engine.RunFrames(1);
            ExitPopUpView exit = PressBack();
            Assert.True(MenuManager.instance.showingModalPopUp);
            exit.DisableExitPopUp();
            Engine.RunSeconds(1);
            Assert.False(MenuManager.instance.showingModalPopUp);
            Assert.False(Application.quitRequested);
            // After the closing second the view is gone from the scene, so the next press has to
            // create a new pop-up.
            Assert.Null(Find<ExitPopUpView>());

            PressBack().ExitApp();
            Engine.RunFrames(1);
            Assert.True(Application.quitRequested);
            Assert.Contains("[GA] LogEvent ExitPopUpView ExitBtnConfirmed EventSelection 0", Engine.log);
        }

        [Fact]
        public void CheatButtonsAddTwentyAndDeleteFileStartsANewPlayer()
        {
            Boot();
            int gems = player.playerGems, elixir = player.playerElixir, chips = player.playerChips;
            MenuManager.instance.BtnCheetosGem();
            MenuManager.instance.BtnCheetosElixir();
            MenuManager.instance.BtnCheetosChips();
            Assert.Equal(gems + 20, player.playerGems);
            Assert.Equal(elixir + 20, player.playerElixir);
            Assert.Equal(chips + 20, player.playerChips);
            // The name is changed so that, after the delete, a different name shows the player was
            // recreated.
            player.UpdatePlayerName("Cheater");

            MenuManager.instance.BtnCheetosDeleteFile();
            Assert.False(File.Exists(Path.Combine(m_DataPath, "playerInfo.tsa")));
            Assert.False(PlayerPrefs.HasKey("PlayerName"));
            // The quit request and one step come before the reboot, which then loads from the
            // emptied data folder.
            Application.Quit();
            Engine.Step();
            Boot();
            // Gems back at their first-boot value show the cheat's +20 was not kept.
            Assert.Equal(gems, player.playerGems);
            Assert.NotEqual("Cheater", player.playerName);
        }
    }
}
