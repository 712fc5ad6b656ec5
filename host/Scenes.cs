using System;
using System.Reflection;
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

        /// <summary>
        /// Gives each array field of a scene's table (sprites, renders, colours) the given number of blank entries.
        /// </summary>
        static T Sized<T>(T target, int count) where T : Component
        {
            for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.FieldType.IsArray)
                    {
                        Type element = field.FieldType.GetElementType();
                        Array array = Array.CreateInstance(element, count);
                        for (int i = 0; i < count; i++)
                            array.SetValue(typeof(Component).IsAssignableFrom(element) ? new GameObject(element.Name).AddComponent(element) : Activator.CreateInstance(element, true), i);
                        field.SetValue(target, array);
                    }
            return target;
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
            Sized(Root<BattlePreviewManager>(), 10);
            Root<MenuManager>();
            Root<StatusViewManager>();
            Root<GameModeView>();
            Root<ModeSelectionView>();
            Root<ActsViewManager>();
            Root<OnlineArenaView>();
            Root<MissionViewManager>();
            Root<ShopViewManager>();
            Root<CratesSectionView>();
            Root<CollectionViewManager>();
            Sized(Root<GameEventViewManager>(), 2);
            Sized(Root<SpriteAnimation>(), 2);
            Root<FortuneWheelManager>();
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
