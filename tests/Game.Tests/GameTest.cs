using System;
using System.IO;
using System.Linq;
using Data;
using Host;
using Interface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the program as the host does, each test with its own data folder and a fixed seed.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected void Boot(int seed = 1)
        {
            Scenes.Boot(m_DataPath, seed);
            Engine.RunFrames(2);
        }

        protected static PlayerManager player { get { return PlayerManager.Instance; } }
        protected static Database database { get { return DataManager.Instance.gameDatabase; } }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static void Click(Component view)
        {
            ((IPointerClickHandler)view).OnPointerClick(new PointerEventData(null));
        }

        protected static bool Logged(string text)
        {
            return Engine.log.Any(line => line.Contains(text));
        }

        /// <summary>The warning the menu's floating text shows.</summary>
        protected static string Warning()
        {
            return Engine.GetField<Text>(Engine.GetField<FloatingText>(MenuManager.instance, "m_FloatingText"), "m_FloatingText").text;
        }

        /// <summary>Units held over all cards; unlocking a card takes one of the units it is given.</summary>
        protected static int CardUnits()
        {
            return player.fieldCards.collection.Sum(card => card.unitsForLvlUp + (card.unlocked ? 1 : 0));
        }

        /// <summary>Wins the tutorial's story missions, as a player past the tutorial has.</summary>
        protected static void FinishTutorial()
        {
            for (int mission = 0; mission < database.trainingBattles; mission++)
            {
                player.SetActiveActMission(0, mission);
                player.CompleteStoryMission();
                player.IncrementTutorialBattles();
            }
        }

        protected static MenuSettingsView OpenSettings()
        {
            Find<GameEventViewManager>().SettingsBtnClicked();
            return Find<MenuSettingsView>();
        }

        /// <summary>Runs the loop for the given seconds in ten long frames, then one ordinary frame.</summary>
        protected static void Skip(float seconds)
        {
            float step = Engine.deltaTime;
            Engine.deltaTime = seconds / 10;
            try { Engine.RunFrames(10); } finally { Engine.deltaTime = step; }
            Engine.RunFrames(1);
        }

        /// <summary>Loads scene 0 as a battle's end does and lets the header, symbol, progress and reward row animate.</summary>
        protected static BattleResultAndRewardView ShowResult(MenuType result, GameMode mode, GameType type = GameType.FakeOnLine)
        {
            player.gameMode = mode;
            player.playingGameType = type;
            DataManager.Instance.SetReturningMenu(result);
            SceneManager.LoadScene(0);
            Engine.RunSeconds(5);
            Assert.Equal(result, MenuManager.instance.currentMenu);
            return Find<BattleResultAndRewardView>();
        }

        /// <summary>Taps through every screen of a battle's result until the view hands back to a menu; returns that menu.</summary>
        protected static MenuType TapThrough(BattleResultAndRewardView view)
        {
            MenuType result = MenuManager.instance.currentMenu;
            view.OkButtonPressed();
            for (int i = 0; i < 20 && MenuManager.instance.currentMenu == result; i++)
            {
                Engine.RunSeconds(3);
                view.ProcessTap();
            }
            Engine.RunFrames(1);
            return MenuManager.instance.currentMenu;
        }

        /// <summary>Taps through the reward view, each tap once its screen has appeared, until it returns to the menu it came from.</summary>
        protected static void TapThroughRewards()
        {
            BattleResultAndRewardView view = Find<BattleResultAndRewardView>();
            for (int i = 0; i < 40 && MenuManager.instance.currentMenu == MenuType.OpenFreeCrate; i++)
            {
                for (int f = 0; f < 150 && !Engine.GetField<bool>(view, "m_AllowInteraction"); f++)
                    Engine.Step();
                view.ProcessTap();
            }
            Engine.RunSeconds(2);
        }

        public void Dispose()
        {
            Engine.Reset(m_DataPath);
            Directory.Delete(m_DataPath, true);
        }
    }
}
