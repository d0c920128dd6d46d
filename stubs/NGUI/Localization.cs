// Stand-in for NGUI (a Unity UI library not available here): Localization, the current language and text lookup.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class Localization
{
	const string LanguageKey = "Language";
	const string DefaultLanguage = "English";

	static bool mLoaded;
	static Dictionary<string, Dictionary<string, string>> mTable;

	/// <summary>The current language, kept in PlayerPrefs "Language"; English until one is set.</summary>
	public static string language
	{
		get { return PlayerPrefs.HasKey(LanguageKey) ? PlayerPrefs.GetString(LanguageKey) : DefaultLanguage; }
		set { PlayerPrefs.SetString(LanguageKey, value); }
	}

	/// <summary>
	/// The key's text in the current language, from the Resources table "Localization"
	/// ({"English": {"key": "text"}, ...}) when that table ships; otherwise the key itself.
	/// </summary>
	public static string Get(string key)
	{
		if (!mLoaded)
		{
			mLoaded = true;
			TextAsset ta = Resources.Load<TextAsset>("Localization");
			if (ta != null)
				mTable = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(ta.text);
		}
		Dictionary<string, string> texts;
		string text;
		if (key != null && mTable != null && mTable.TryGetValue(language, out texts) && texts != null
			&& texts.TryGetValue(key, out text))
			return text;
		return key;
	}
}
