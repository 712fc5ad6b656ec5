using System;
using System.IO;
using Data;
using Host;
using Interface;
using UnityEngine;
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

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Runs the loop for the given seconds in ten long frames, then one ordinary frame.</summary>
        protected static void Skip(float seconds)
        {
            float step = Engine.deltaTime;
            Engine.deltaTime = seconds / 10;
            try { Engine.RunFrames(10); } finally { Engine.deltaTime = step; }
            Engine.RunFrames(1);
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
