// Stands in for the localization script (Language/LanguageCode): there are no language tables, so a key reads as itself.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LanguageCode { EN, ES, FR, IT, DE, ZH, JA, KO }

public static class Language
{
	private static string s_CurrentLanguage = LanguageCode.EN.ToString();

	public static bool mustUpdateFont { get; set; }

	public static List<string> availableLanguages
	{
		get { return new List<string>(Enum.GetNames(typeof(LanguageCode))); }
	}

	public static string Get(string key)
	{
		return key;
	}

	public static bool ContainsKey(string key)
	{
		// Always false in this stub, though Get still returns the key as text; the real script
		// checks the loaded language table.
		return false;
	}

	public static void SwitchLanguage(string langCode)
	{
		s_CurrentLanguage = langCode;
		Debug.Log("[Language] SwitchLanguage " + langCode);
	}

	public static void FontRefresh()
	{
		Debug.Log("[Language] FontRefresh " + s_CurrentLanguage + (mustUpdateFont ? " (new font)" : string.Empty));
		mustUpdateFont = false;
	}

	public static LanguageCode LanguageNameToCode(SystemLanguage name)
	{
		switch (name.ToString())
		{
			case "Spanish": return LanguageCode.ES;
			case "French": return LanguageCode.FR;
			case "Italian": return LanguageCode.IT;
			case "German": return LanguageCode.DE;
			case "Chinese":
			case "ChineseSimplified":
			case "ChineseTraditional": return LanguageCode.ZH;
			case "Japanese": return LanguageCode.JA;
			case "Korean": return LanguageCode.KO;
			default: return LanguageCode.EN;
		}
	}
}
