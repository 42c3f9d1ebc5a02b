// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// Localization: the game's texts by key and language, read from the text asset "Localization"
// (through loadFunction when it is set, else Resources): a CSV whose first row is
// KEY,<language>,<language>... and then one row per key. Cells may be quoted; a quoted cell may
// hold commas, line breaks and doubled quotes.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	public delegate byte[] LoadFunction(string path);

	/// <summary>
	/// When set, the asset's bytes are read through this instead of Resources.
	/// </summary>
	public static LoadFunction loadFunction;

	/// <summary>
	/// False until the texts are read; clearing it makes the next use read them again.
	/// </summary>
	public static bool localizationHasBeenSet = false;

	private const string AssetName = "Localization";
	private const string LanguagePref = "Language";

	private static string[] mLanguages = new string[0];
	private static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	private static int mLanguageIndex = -1;
	private static string mLanguage;

	/// <summary>
	/// The language shown. It starts as the one last chosen (kept in PlayerPrefs) or else the
	/// first of the file; choosing another re-localizes every UILocalize.
	/// </summary>
	public static string language
	{
		get
		{
			EnsureLoaded();
			return mLanguage;
		}
		set
		{
			EnsureLoaded();
			if (mLanguage == value) return;
			SelectLanguage(value);
			PlayerPrefs.SetString(LanguagePref, mLanguage);
			UILocalize.LocalizeAll();
		}
	}

	private static void EnsureLoaded()
	{
		if (localizationHasBeenSet) return;
		byte[] bytes = null;
		if (loadFunction != null) bytes = loadFunction(AssetName);
		else
		{
			var asset = Resources.Load(AssetName) as TextAsset;
			if (asset != null) bytes = asset.bytes;
		}
		// Marked as read even without a file, so the search is not repeated on every call.
		localizationHasBeenSet = true;
		if (bytes != null) LoadCSV(bytes);
		else SelectLanguage(PlayerPrefs.GetString(LanguagePref, mLanguage));
	}

	/// <summary>
	/// Reads the texts from this asset in place of the ones read before.
	/// </summary>
	public static void Load(TextAsset asset)
	{
		if (asset == null) return;
		localizationHasBeenSet = true;
		LoadCSV(asset.bytes);
		UILocalize.LocalizeAll();
	}

	private static void LoadCSV(byte[] bytes)
	{
		List<List<string>> rows = ReadCSV(DecodeText(bytes));
		mDictionary = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		if (rows.Count > 0)
		{
			List<string> header = rows[0];
			mLanguages = header.GetRange(1, header.Count - 1).ToArray();
			for (int r = 1; r < rows.Count; ++r)
			{
				List<string> row = rows[r];
				if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
				var values = new string[mLanguages.Length];
				for (int i = 0; i < values.Length; ++i)
					values[i] = i + 1 < row.Count ? row[i + 1].Replace("\\n", "\n") : "";
				mDictionary[row[0]] = values;
			}
		}
		string wanted = mLanguage ?? PlayerPrefs.GetString(LanguagePref, null);
		SelectLanguage(wanted);
	}

	private static string DecodeText(byte[] bytes)
	{
		string text = Encoding.UTF8.GetString(bytes);
		return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
	}

	/// <summary>
	/// Picks the language by name; an unknown name falls back to the first language of the file.
	/// </summary>
	private static void SelectLanguage(string name)
	{
		mLanguageIndex = System.Array.IndexOf(mLanguages, name);
		if (mLanguageIndex < 0 && mLanguages.Length > 0) mLanguageIndex = 0;
		mLanguage = mLanguageIndex >= 0 ? mLanguages[mLanguageIndex] : name;
	}

	/// <summary>
	/// Splits CSV text into rows of cells. Line ends may be \n or \r\n.
	/// </summary>
	private static List<List<string>> ReadCSV(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false;
		bool rowHasData = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') cell.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					cell.Append('"');
					++i;
				}
				else quoted = false;
			}
			else if (c == '"')
			{
				quoted = true;
				rowHasData = true;
			}
			else if (c == ',')
			{
				row.Add(cell.ToString());
				cell.Length = 0;
				rowHasData = true;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				if (rowHasData || cell.Length > 0)
				{
					row.Add(cell.ToString());
					rows.Add(row);
				}
				row = new List<string>();
				cell.Length = 0;
				rowHasData = false;
			}
			else
			{
				cell.Append(c);
				rowHasData = true;
			}
		}
		if (rowHasData || cell.Length > 0)
		{
			row.Add(cell.ToString());
			rows.Add(row);
		}
		return rows;
	}

	public static bool Exists(string key)
	{
		EnsureLoaded();
		return key != null && mDictionary.ContainsKey(key);
	}

	/// <summary>
	/// The text of the key in the current language; an empty cell falls back to the first
	/// language, and a missing key gives the key itself.
	/// </summary>
	public static string Get(string key)
	{
		EnsureLoaded();
		string[] values;
		if (key == null || !mDictionary.TryGetValue(key, out values)) return key;
		if (mLanguageIndex >= 0 && mLanguageIndex < values.Length && !string.IsNullOrEmpty(values[mLanguageIndex]))
			return values[mLanguageIndex];
		return values.Length > 0 ? values[0] : key;
	}

	public static string Format(string key, params object[] parameters)
	{
		return string.Format(Get(key), parameters);
	}
}
