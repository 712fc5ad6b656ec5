using Data;
using Game;
using Game.AI;
using Interface;
using Metrics;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The builders of the scenes the code loads: the root objects a scene file would hold, made from the
    /// project's classes, with the values the code reads. The engine stand-in fills the rest.
    /// </summary>
    public static class Scenes
    {
        public const string DatabaseName = "Database";

        public static void Register()
        {
            Engine.RegisterScene(0, "Menu", BuildMenu);
            Engine.RegisterScene(1, "Game", BuildGame);
            Engine.RegisterScene(2, "Starter", BuildStarter);
            Engine.RegisterScene(3, "Loader", BuildLoader);
        }

        /// <summary>
        /// Starts the program as Unity does: scene 0, with its own data folder and random seed.
        /// </summary>
        public static void Boot(string persistentDataPath, int seed = 0)
        {
            Register();
            Engine.Reset(persistentDataPath, seed);
            SceneManager.LoadScene(0);
        }

        static T Root<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }

        static void Analytics()
        {
            AnalyticsHelper analytics = Root<AnalyticsHelper>();
            Engine.SetField(analytics, "m_GoogleAnalytics", analytics.gameObject.AddComponent<GoogleAnalyticsV4>());
        }

        static void BuildMenu()
        {
            Root<DataManager>();
            Root<PlayerManager>();
            Analytics();
            Root<AudioController>();
            Root<UnbiasedTime>();
            Root<Purchaser>();
            Root<MenuManager>();
            Root<NetworkManager>().gameObject.AddComponent<PhotonView>();
            Root<SplashView>();
        }

        static void BuildGame()
        {
            GameManager gameManager = Root<GameManager>();
            Engine.SetField(gameManager, "m_DatabaseName", DatabaseName);
            Root<BattleManager>();
            Root<GameArea>().gameObject.AddComponent<PhotonView>();
            Root<CpuController>();
            Root<GameCamera>();
            Root<CardViewManager>();
            Root<InGameNetworkManager>();
        }

        static void BuildStarter()
        {
            Analytics();
            Loader loader = Root<Loader>();
            Engine.SetField(loader, "m_StarterScreen", true);
            Root<Starter>();
        }

        static void BuildLoader()
        {
            Analytics();
            Loader loader = Root<Loader>();
            Engine.SetField(loader, "m_Database", Resources.Load<Database>(DatabaseName));
        }
    }
}
