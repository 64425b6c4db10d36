using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Looks keys up in the table of the selected language. A key the table lacks takes the text of
/// the default language's table; a key neither holds comes back as the key itself.
/// </summary>
public static class TextLocalization
{
	// LocalizationInitializer forces Chinese Traditional on every start.
	private const string DEFAULT_LANGUAGE = "tw";

	private static readonly Dictionary<string, Dictionary<string, string>> s_tables = new Dictionary<string, Dictionary<string, string>>();

	private static string s_currentLanguage;

	public static string CurrentLanguage
	{
		get { return s_currentLanguage ?? DEFAULT_LANGUAGE; }
	}

	public static void Init()
	{
		if (s_currentLanguage == null)
			SelectLanguage(DEFAULT_LANGUAGE);
	}

	public static void SelectLanguage(string p_language)
	{
		GetTable(p_language);
		s_currentLanguage = p_language;
	}

	public static string Localize(string p_key)
	{
		if (string.IsNullOrEmpty(p_key))
			return p_key;
		string text;
		if (GetTable(CurrentLanguage).TryGetValue(p_key, out text) || GetTable(DEFAULT_LANGUAGE).TryGetValue(p_key, out text))
			return text;
		HDebug.LogWarning("[TextLocalization] Missing key '" + p_key + "' for language " + CurrentLanguage);
		return p_key;
	}

	private static Dictionary<string, string> GetTable(string p_language)
	{
		Dictionary<string, string> table;
		if (!s_tables.TryGetValue(p_language, out table))
		{
			table = LoadTable(p_language);
			s_tables[p_language] = table;
		}
		return table;
	}

	// The texts of a language: Resources/Localization/<language>, a JSON object of key to text. A
	// language without a table gets an empty one, so its keys show the default language's texts.
	private static Dictionary<string, string> LoadTable(string p_language)
	{
		TextAsset asset = Resources.Load<TextAsset>("Localization/" + p_language);
		if (asset == null)
		{
			HDebug.LogWarning("[TextLocalization] No table for language " + p_language);
			return new Dictionary<string, string>();
		}
		return JsonReader.Deserialize<Dictionary<string, string>>(asset.text) ?? new Dictionary<string, string>();
	}
}
