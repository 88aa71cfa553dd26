using UnityEngine;

/// <summary>
/// The prefs of one character, kept in PlayerPrefs with the character's name as prefix.
/// </summary>
public class CharPrefs
{
	const string DefaultCharacter = "Player";
	readonly string prefix;

	CharPrefs(string character)
	{
		prefix = character + " ";
	}

	/// <summary>
	/// The character named by PlayerPrefs' "Character", or the default one.
	/// </summary>
	public static CharPrefs Current()
	{
		return new CharPrefs(PlayerPrefs.HasKey("Character") ? PlayerPrefs.GetString("Character") : DefaultCharacter);
	}

	public int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(prefix + key, defaultValue);
	}

	public void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(prefix + key, value);
	}

	public string GetString(string key)
	{
		return PlayerPrefs.GetString(prefix + key);
	}

	public void SetString(string key, string value)
	{
		PlayerPrefs.SetString(prefix + key, value);
	}

	public bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(prefix + key);
	}
}
