using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Texts shown to the player, looked up by key. They are read once from the JSON object in
/// Resources/Data/Language (key : text). A key without a text is shown as it is, so English keys
/// read well even when missing, and button texts compared with GetText("Retry") still match.
/// </summary>
public class LanguageManager
{
	const string LANGUAGE_FILE = "Data/Language";

	private static LanguageManager inst = null;

	private Dictionary<string, string> textDic = new Dictionary<string, string>();

	public static LanguageManager Inst
	{
		get
		{
			if (inst == null)
			{
				inst = new LanguageManager();
			}
			return inst;
		}
	}

	private LanguageManager()
	{
		LoadTexts();
	}

	private void LoadTexts()
	{
		TextAsset textAsset = Resources.Load(LANGUAGE_FILE, typeof(TextAsset)) as TextAsset;
		if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
		{
			Debug.LogError("Language file Resources/" + LANGUAGE_FILE + " not found, keys are shown instead of texts");
			return;
		}

		Hashtable hash = MiniJsonExtensions.hashtableFromJson(textAsset.text);
		if (hash == null)
		{
			Debug.LogError("Language file Resources/" + LANGUAGE_FILE + " is not a JSON object");
			return;
		}

		foreach (DictionaryEntry entry in hash)
		{
			if (entry.Value != null)
			{
				textDic[entry.Key.ToString()] = entry.Value.ToString();
			}
		}
	}

	public string GetText(string _key)
	{
		if (_key == null)
		{
			return string.Empty;
		}

		string text;
		if (!textDic.TryGetValue(_key, out text))
		{
			return _key;
		}
		return text;
	}

	/// <summary>
	/// The text with {0}, {1}, ... filled from the arguments, as string.Format does.
	/// </summary>
	public string GetText(string _key, params object[] _args)
	{
		string text = GetText(_key);
		if (_args == null || _args.Length == 0)
		{
			return text;
		}

		try
		{
			return string.Format(text, _args);
		}
		catch (FormatException)
		{
			Debug.LogError("Language text for " + _key + " does not fit its " + _args.Length + " argument(s): " + text);
			return text;
		}
	}
}
