using System;
using System.IO;
using Host;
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

        public void Dispose()
        {
            Engine.Reset(m_DataPath);
            Directory.Delete(m_DataPath, true);
        }
    }
}
