// Stand-in for the Unity engine's runtime services: Time, Application, Debug, Random, PlayerPrefs, Resources, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_UnscaledTime, s_TimeScale = 1f;
        internal static int s_FrameCount;
        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return Engine.deltaTime * s_TimeScale; } }
        /// <summary>
        /// Unity smooths this value over recent frames; this stub returns the plain scaled
        /// deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get { return Engine.deltaTime; } }
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
    }

    public enum SystemLanguage { English = 10 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static string s_PersistentDataPath;
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; internal set; }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game");
                    Directory.CreateDirectory(p);
                    s_PersistentDataPath = p;
                }
                return s_PersistentDataPath;
            }
        }
        /// <summary>
        /// These give fixed values, where Unity reads the version, identifier, language,
        /// reachability and editor state from the build and the device.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.game.app"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// This only sets quitRequested, while Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        /// <summary>
        /// The link is recorded and printed instead of being opened, as Unity would open it.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); Console.WriteLine("OpenURL: " + url); }
    }

    public static class Debug
    {
        static void Write(string line) { Engine.log.Add(line); Console.WriteLine(line); }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("[Warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("[Error] " + message); }
        public static void LogException(Exception exception) { Write("[Exception] " + exception); }
    }

    // Xorshift128, seeded as Unity seeds it.
    public static class Random
    {
        static uint s_X, s_Y, s_Z, s_W;
        static Random() { InitState(0); }
        public static void InitState(int seed)
        {
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }
        static uint Next()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y; s_Y = s_Z; s_Z = s_W;
            return s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
        }
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min > max) return max + 1 + (int)(Next() % (uint)(min - max));
            return min + (int)(Next() % (uint)(max - min));
        }
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.x * v.x + v.y * v.y + v.z * v.z <= 1f) return v;
                }
            }
        }
    }

    /// <summary>
    /// Unlike Unity, this stub has no float keys, and values saved to the JSON file are read back
    /// only when Load is called.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static Store s_Store = new Store();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            s_Store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
        }

        public static bool HasKey(string key) { return s_Store.ints.ContainsKey(key) || s_Store.strings.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return s_Store.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { string v; return s_Store.strings.TryGetValue(key, out v) ? v : ""; }
        public static void SetInt(string key, int value) { DeleteKey(key); s_Store.ints[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); s_Store.strings[key] = value; }
        public static void DeleteKey(string key) { s_Store.ints.Remove(key); s_Store.strings.Remove(key); }
        public static void DeleteAll() { s_Store = new Store(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Store, Formatting.Indented)); }
    }

    public static class Resources
    {
        /// <summary>
        /// A path with no file gives a new blank object named after the path, where Unity's
        /// Resources.Load returns null.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return (T)Serializer.LoadAsset(path, typeof(T)); }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (string p in Serializer.ListAssets(path))
                if (Serializer.LoadAsset(p, typeof(T)) is T t) list.Add(t);
            return list.ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, -1); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(null, sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene(Engine.s_SceneName); }
    }
}
