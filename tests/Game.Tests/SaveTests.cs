/*
 * Exercises persistence: changes made through the player object are saved, and a later Boot must
 * load them back. The local test saves with SaveAll. The reset test deletes a reset marker key so
 * the next boot treats the save as old. The cloud test saves through the settings pop-ups, wipes
 * everything with DeleteAll, and restores through the load pop-up.
 */
using System.IO;
using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Local save and load; cloud save and load through the CloudOnce stand-in.</summary>
    public class SaveTests : GameTest
    {
        [Fact]
        public void SaveAllThenAFreshBootLoadsTheSameCardsDecksCratesAndStory()
        {
            Boot();
            // Uses the first locked card so that unlocking it is visible after reload. If no card
            // is locked, List.Find returns null.
            Card card = player.fieldCards.collection.Find(c => !c.unlocked);
            player.IncrementUnitsOfCard(card.id, 3);
            player.ModifySelectedDeck(2);
            // Deck 2 is made current first. After the reload the card is expected at index 0 of
            // deck 2.
            player.RefreshCurrentDeck(1, card.id);
            player.AddCrateToTheQueene(CrateType.Epic, 1);
            player.SetActiveActMission(0, 0);
            player.CompleteStoryMission();
            SaveLoadManager.SaveAll();

            Boot();
            Assert.True(player.GetCard(card.id).unlocked);
            Assert.Equal(card.unitsForLvlUp, player.GetCard(card.id).unitsForLvlUp);
            Assert.Equal(2, player.currentDeck);
            Assert.Equal(card.id, player.playerDecks[2].playerDeck[0]);
            Assert.Equal((int)CrateType.Epic, Assert.Single(player.pendingCrates).crateType);
            Assert.True(player.MissionCompleted(0, 0));
            // Completing mission 0 of act 0 is expected to raise maxUnlockedMission to 1.
            Assert.Equal(1, player.maxUnlockedMission);
        }

        [Fact]
        public void AnOldSaveIsWipedOnceKeepingNameAndAvatarsAndTheResetPopUpPaysGems()
        {
            Boot();
            player.UpdatePlayerName("Veteran");
            player.UnlockPortrait(0, 0);
            player.UpdatePlayerCoins(900);
            // Without this key the next Boot treats the save as predating the reset. Coins return
            // to their initial value, while the name and unlocked portraits survive.
            PlayerPrefs.DeleteKey("ResetBalancing_1.18.2");
            PlayerPrefs.Save();

            Boot();
            Assert.Equal(database.playerInitialCoins, player.playerCoins);
            Assert.Equal("Veteran", player.playerName);
            Assert.True(player.PortraitUnlocked(0, 0));
            MenuManager.instance.ShowEventMenu();
            Find<ResetPopupView>().CloseResetPopUp();
            // After two seconds of run time, closing the reset pop-up is expected to have added
            // 250 gems to the initial amount and marked the pop-up as shown.
            Engine.RunSeconds(2);
            Assert.Equal(database.playerInitialGems + 250, player.playerGems);
            Assert.True(player.resetPopUpShowed);
        }

        /// <summary>
        /// Reads a pop-up's private button object by field name and reports whether it is active.
        /// This is how the tests tell which state of a pop-up is on screen.
        /// </summary>
        static bool Shown(Object popup, string button)
        {
            return Engine.GetField<GameObject>(popup, button).activeSelf;
        }

        [Fact]
        public void CloudSaveThenRestoreOnAWipedDeviceBringsThePlayerBack()
        {
            Boot();
            Card card = player.fieldCards.collection.Find(c => !c.unlocked);
            player.IncrementUnitsOfCard(card.id, 3);
            FrigateData frigate = player.GetSelectableGameFrigates().Find(f => !f.unlocked);
            player.UnlockGameFrigate(frigate.frigateId);
            player.UpdatePlayerCoins(700);
            player.UpdatePlayerName("Cloudy");
            player.SetActiveActMission(0, 0);
            player.CompleteStoryMission();
            int coins = player.playerCoins;

            // Saving takes two steps. SaveProgress shows the Yes button, and BtnAccept writes the
            // cloud file and leaves the OK button showing. Two frames run after each step.
            OpenSettings().SaveProgress();
            Engine.RunFrames(2);
            SaveCloudPopUp save = Find<SaveCloudPopUp>();
            Assert.True(Shown(save, "m_BtnYes"));
            save.BtnAccept();
            Engine.RunFrames(2);
            Assert.True(Shown(save, "m_BtnOK"));
            Assert.True(File.Exists(Path.Combine(m_DataPath, "CloudOnceCloud.json")));

            // DeleteAll followed by Boot gives a wiped device, where the card and frigate are
            // locked again before the restore.
            SaveLoadManager.DeleteAll();
            Boot();
            Assert.False(player.GetCard(card.id).unlocked);
            Assert.False(player.FrigateUnlocked(frigate.frigateId));
            MenuManager.instance.ShowEventMenu();
            Engine.RunFrames(2);
            // On the event menu the wiped player is offered the load pop-up unprompted, and the
            // userAdviced key is set.
            Assert.True(PlayerPrefs.HasKey("userAdviced"));
            Assert.True(Shown(Find<LoadCloudPopUp>(), "m_BtnLoad"));
            OpenSettings().RestoreProgress();
            Engine.RunFrames(2);
            LoadCloudPopUp load = Find<LoadCloudPopUp>();
            Assert.True(Shown(load, "m_BtnLoad"));
            load.LoadButtonClicked();

            Assert.Equal(coins, player.playerCoins);
            Assert.Equal("Cloudy", player.playerName);
            Assert.Equal(3, player.GetCard(card.id).unitsForLvlUp);
            Assert.True(player.FrigateUnlocked(frigate.frigateId));
            Assert.True(player.MissionCompleted(0, 0));
            // A final Boot checks that the restored coins were also saved locally.
            Boot();
            Assert.Equal(coins, player.playerCoins);
        }
    }
}
