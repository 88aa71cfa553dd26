using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translated texts, read once per sheet from Resources "Languages/English/&lt;sheet&gt;", one
/// "key=value" a line.
/// </summary>
public static class Language
{
	const string DefaultSheet = "Default";
	static Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

	public static string Get(string key)
	{
		return Get(key, DefaultSheet, null);
	}

	public static string Get(string key, string sheet)
	{
		return Get(key, sheet, null);
	}

	public static string Get(string key, Object context)
	{
		return Get(key, DefaultSheet, context);
	}

	/// <summary>
	/// Null for a missing key, with a warning that names the context object.
	/// </summary>
	public static string Get(string key, string sheet, Object context)
	{
		Dictionary<string, string> texts;
		if (!sheets.TryGetValue(sheet, out texts))
		{
			texts = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Languages/English/" + sheet) as TextAsset;
			foreach (string line in asset.text.Split('\n'))
			{
				int split = line.IndexOf('=');
				if (split > 0)
				{
					texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
				}
			}
			sheets[sheet] = texts;
		}
		string text;
		if (key != null && texts.TryGetValue(key, out text))
		{
			return text;
		}
		Debug.LogWarning(string.Format("No text for {0} in {1}", key, sheet), context);
		return null;
	}
}
