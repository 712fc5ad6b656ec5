using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Data;
using Interface;

namespace Game
{
	/// <summary>
	/// Shared helpers: text and time formatting, names, shuffling, card descriptions and the
	/// render prefabs loaded from Resources.
	/// </summary>
	public static class Utils
	{
		static readonly string[] s_NamePrefixes = { "Pilot", "Ace", "Rogue", "Nova", "Vortex", "Comet", "Raider", "Falcon" };
		static readonly Regex s_Placeholder = new Regex("\\%\\((?:(\\w*)\\:)?(\\w*)(?:\\:(.))?\\)");

		#region Text
		public static string Base64Encode(string plainText)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
		}

		public static string Base64Decode(string base64EncodedData)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64EncodedData));
		}

		/// <summary>
		/// Countdown as total hours, minutes and seconds, e.g. 1 day 2 h 5 min 9 s gives "26:05:09".
		/// </summary>
		public static string FormatTimeString(TimeSpan time)
		{
			return string.Format("{0}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}

		/// <summary>
		/// Short duration label: 10800 gives "3h", 5400 "1h 30m", 900 "15m", 30 "30s".
		/// </summary>
		public static string TimeCostAsString(float seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(Mathf.Max(0f, seconds));
			if (time.TotalHours >= 1)
				return time.Minutes > 0 ? string.Format("{0}h {1}m", (int)time.TotalHours, time.Minutes) : string.Format("{0}h", (int)time.TotalHours);
			if (time.TotalMinutes >= 1)
				return string.Format("{0}m", (int)time.TotalMinutes);
			return string.Format("{0}s", time.Seconds);
		}

		/// <summary>
		/// Expands "%(param)", "%(target:param)" and "%(target:param:f)" with the provider's
		/// properties, the same rules as the in-battle card description.
		/// </summary>
		public static string Parse(string text, PropertyProvider provider)
		{
			return s_Placeholder.Replace(text, match => Evaluate(match, provider));
		}

		static string Evaluate(Match match, PropertyProvider provider)
		{
			Database database = DataManager.Instance.gameDatabase;
			string target = match.Groups[1].Value;
			string param = match.Groups[2].Value;
			string flags = match.Groups[3].Value;

			int targetKey;
			DataProperty prop = provider.GetProperty(target);
			if (int.TryParse(target, out targetKey))
				provider = database.GetCardDefinition(targetKey);
			else if (prop != null && prop.type == PropertyValueType.Int)
				provider = database.GetCardDefinition(prop.intValue);

			DataProperty targetProperty = provider != null ? provider.GetProperty(param) : null;
			if (targetProperty == null)
				return "<" + param + ">";

			float temp;
			if (flags == "%" && float.TryParse(targetProperty.value, out temp))
				return (temp * 100).ToString();
			if (flags == "t")
				return Language.Get("TARGET_TYPE_" + param);
			return targetProperty.value;
		}
		#endregion

		#region Names
		/// <summary>
		/// A prefix and four digits, e.g. "Nova4821"; always within the 3 to 10 characters a name may have.
		/// </summary>
		public static string RandomPlayerName()
		{
			return s_NamePrefixes[UnityEngine.Random.Range(0, s_NamePrefixes.Length)] + UnityEngine.Random.Range(1000, 10000);
		}

		/// <summary>
		/// An enemy index faction * 8 + portrait among the six factions, stepping past sector bosses
		/// and the player's own character.
		/// </summary>
		public static int RandomNameIndex(int sector)
		{
			int index = UnityEngine.Random.Range(0, 48);
			for (int i = 0; i < 48 && (DataManager.Instance.gameDatabase.IsAFinalBoss(index) || PlayerManager.Instance.SameCharacterAsPlayer(index)); i++)
				index = (index + 1) % 48;
			return index;
		}

		/// <summary>
		/// The same index and sector always give the same name, e.g. "Ace219".
		/// </summary>
		public static string GetFakePlayerName(int nameIndex, int sector)
		{
			int number = (nameIndex * 37 + sector * 101) % 900 + 100;
			return s_NamePrefixes[nameIndex % s_NamePrefixes.Length] + number;
		}
		#endregion

		public static void Shuffle<T>(IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--) {
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}

		#region Renders
		public static CardRenderer LoadCapsuleRender(int id) { return Resources.Load<CardRenderer>("Entities/Capsules/Renders/" + id); }
		public static CardRenderer LoadCreditsRender(int id) { return Resources.Load<CardRenderer>("Entities/Credits/Renders/" + id); }
		public static CardRenderer LoadGemsRender(int id) { return Resources.Load<CardRenderer>("Entities/Gems/Renders/" + id); }
		public static CardRenderer LoadNoAnimContainerRender(int id) { return Resources.Load<CardRenderer>("Entities/Containers/Renders/" + id); }
		public static CardRenderer LoadNoAnimCratesRender(int id) { return Resources.Load<CardRenderer>("Entities/Crates/Renders/" + id); }
		public static CardRenderer LoadFrigateRender(int id) { return DataManager.Instance.gameDatabase.GetFrigateDefinition(id).LoadRender(); }

		public static CrateBoxRenderer LoadCapsuleRenderAnim(int id) { return Resources.Load<CrateBoxRenderer>("Entities/Capsules/CapsuleAnim/" + id); }
		public static CrateBoxRenderer LoadContainerRender(int id) { return Resources.Load<CrateBoxRenderer>("Entities/Containers/ContainerAnim/" + id); }
		public static CrateBoxRenderer LoadCrateRender(int id) { return Resources.Load<CrateBoxRenderer>("Entities/Crates/Renders/" + id); }
		public static CrateBoxRenderer LoadSpiceRender() { return Resources.Load<CrateBoxRenderer>("Entities/Spice/Renders/0"); }

		public static GameObject LoadArenaDecorations(int id) { return Resources.Load<GameObject>("Arenas/Decorations/" + id); }
		#endregion
	}
}
