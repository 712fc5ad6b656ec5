// Stands in for CloudOnce (cloud save plugin): the cloud is a local JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace CloudOnce
{
	public static class Cloud
	{
		public static event Action<bool> OnCloudLoadComplete;
		public static event Action<bool> OnCloudSaveComplete;

		public static class Storage
		{
			/// <summary>
			/// Writes the cloud variables to the cloud file; OnCloudSaveComplete follows next frame.
			/// </summary>
			public static void Save()
			{
				CloudVariables.Write();
				Debug.Log("[CloudOnce] Save");
				// The completion flag is always true in this stub, while CloudOnce passes false
				// when the cloud save fails.
				Internal.CloudCallback.Raise(() => { if (OnCloudSaveComplete != null) OnCloudSaveComplete(true); });
			}

			/// <summary>
			/// Reads the cloud variables back from the cloud file; OnCloudLoadComplete follows next
			/// frame. A cloud that was never saved to loads as empty.
			/// </summary>
			public static void Load()
			{
				CloudVariables.Read();
				Debug.Log("[CloudOnce] Load");
				// Load also always reports true here, even when no cloud file exists. CloudOnce
				// reports false when the cloud load fails.
				Internal.CloudCallback.Raise(() => { if (OnCloudLoadComplete != null) OnCloudLoadComplete(true); });
			}
		}
	}

	/// <summary>
	/// The cloud variables of this game (CloudOnce generates this class from its settings). Values
	/// start from the cloud file of the current persistentDataPath, if any.
	/// </summary>
	public static class CloudVariables
	{
		private static string s_Path;
		private static Dictionary<string, string> s_Values;

		public static int playerLvl { get { return GetInt("playerLvl"); } set { Set("playerLvl", value); } }
		public static int levelPoints { get { return GetInt("levelPoints"); } set { Set("levelPoints", value); } }
		public static int playerCredits { get { return GetInt("playerCredits"); } set { Set("playerCredits", value); } }
		public static int playerGems { get { return GetInt("playerGems"); } set { Set("playerGems", value); } }
		public static int trophies { get { return GetInt("trophies"); } set { Set("trophies", value); } }
		public static int stars { get { return GetInt("stars"); } set { Set("stars", value); } }
		public static int maxActUnlocked { get { return GetInt("maxActUnlocked"); } set { Set("maxActUnlocked", value); } }
		public static int maxMissionUnlocked { get { return GetInt("maxMissionUnlocked"); } set { Set("maxMissionUnlocked", value); } }
		public static int pvpArena { get { return GetInt("pvpArena"); } set { Set("pvpArena", value); } }
		public static int wonBattles { get { return GetInt("wonBattles"); } set { Set("wonBattles", value); } }
		public static int lostBattles { get { return GetInt("lostBattles"); } set { Set("lostBattles", value); } }
		public static int tiedBattles { get { return GetInt("tiedBattles"); } set { Set("tiedBattles", value); } }
		public static int maxTrophies { get { return GetInt("maxTrophies"); } set { Set("maxTrophies", value); } }
		public static int shipsUnlocked { get { return GetInt("shipsUnlocked"); } set { Set("shipsUnlocked", value); } }
		public static bool tutorialCompleted { get { return Values.ContainsKey("tutorialCompleted") && bool.Parse(Values["tutorialCompleted"]); } set { Set("tutorialCompleted", value); } }
		public static string playerName { get { return GetString("playerName"); } set { Set("playerName", value); } }
		public static string fleet { get { return GetString("fleet"); } set { Set("fleet", value); } }
		public static string frigates { get { return GetString("frigates"); } set { Set("frigates", value); } }

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "CloudOnceCloud.json"); }
		}

		private static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null || s_Path != Application.persistentDataPath)
				{
					s_Path = Application.persistentDataPath;
					s_Values = new Dictionary<string, string>();
					Read();
				}
				return s_Values;
			}
		}

		private static int GetInt(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? int.Parse(value) : 0;
		}

		private static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : string.Empty;
		}

		private static void Set(string key, object value)
		{
			Values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static void Write()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}

		internal static void Read()
		{
			var values = Values;
			if (!File.Exists(FilePath))
				return;
			var read = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath));
			values.Clear();
			foreach (var pair in read)
				values[pair.Key] = pair.Value;
		}
	}

	public static class Leaderboards
	{
		private static readonly UnifiedLeaderboard s_TopCommanders = new UnifiedLeaderboard("TopCommanders");

		public static UnifiedLeaderboard TopCommanders { get { return s_TopCommanders; } }
	}

	public class UnifiedLeaderboard
	{
		private readonly string m_Id;

		public UnifiedLeaderboard(string id)
		{
			m_Id = id;
		}

		/// <summary>
		/// This stub ignores onComplete and sends no score, while CloudOnce submits to the platform
		/// leaderboard and reports the result through onComplete.
		/// </summary>
		public void SubmitScore(long score, Action<CloudRequestResult<bool>> onComplete = null)
		{
			Debug.Log("[CloudOnce] SubmitScore " + m_Id + " " + score);
		}
	}

	public class CloudRequestResult<T>
	{
	}
}

namespace CloudOnce.Internal
{
	public class JSONObject
	{
	}

	/// <summary>
	/// Raises a cloud completion on the next frame, as the platform answers asynchronously.
	/// </summary>
	public class CloudCallback : MonoBehaviour
	{
		private Action m_Callback;

		internal static void Raise(Action callback)
		{
			var go = new GameObject("CloudOnce");
			DontDestroyOnLoad(go);
			go.AddComponent<CloudCallback>().m_Callback = callback;
		}

		private void Update()
		{
			Destroy(gameObject);
			m_Callback();
		}
	}
}
