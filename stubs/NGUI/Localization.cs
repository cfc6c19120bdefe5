// Stand-in for NGUI's Localization (as the game uses it, through the shared table `Share`): loads a CSV whose
// first row is "KEY,<language>,<language>,..." and each next row a key and its texts, and answers Get and
// Format in the chosen language; a key it does not hold is answered with the key itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Localization
{
	static readonly Localization share = new Localization();
	static string mLanguage;

	// Language name (the CSV's column) to its key-to-text table, in the CSV's column order.
	readonly List<string> mLanguages = new List<string>();
	readonly Dictionary<string, Dictionary<string, string>> mTables = new Dictionary<string, Dictionary<string, string>>();

	static public Localization Share { get { return share; } }

	// The chosen language; choosing one refreshes the UILocalize labels.
	static public string language
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			UILocalize.RelocalizeAll();
		}
	}

	// The table of the chosen language (the first column's when that language has none); null before any
	// table is loaded.
	public Dictionary<string, string> Current
	{
		get
		{
			if (mLanguages.Count == 0) return null;
			if (!string.IsNullOrEmpty(mLanguage))
			{
				foreach (string l in mLanguages)
					if (string.Equals(l, mLanguage, StringComparison.OrdinalIgnoreCase)) return mTables[l];
			}
			return mTables[mLanguages[0]];
		}
	}

	public void Clear()
	{
		mLanguages.Clear();
		mTables.Clear();
	}

	// Loads the CSV file at path; with merge, its rows are added to (and replace) those already loaded.
	public bool LoadCSV(string path, bool merge)
	{
		if (string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
		return LoadText(File.ReadAllText(path, Encoding.UTF8), merge);
	}

	public bool LoadCSV(TextAsset asset) { return LoadCSV(asset, false); }

	public bool LoadCSV(TextAsset asset, bool merge)
	{
		if (asset == null) return false;
		return LoadText(asset.text, merge);
	}

	bool LoadText(string text, bool merge)
	{
		List<List<string>> rows = ParseCSV(text ?? "");
		if (rows.Count == 0 || rows[0].Count < 2) return false;
		if (!merge) Clear();

		List<string> header = rows[0];
		for (int c = 1; c < header.Count; c++)
		{
			string l = header[c].Trim();
			if (l.Length == 0 || mTables.ContainsKey(l)) continue;
			mLanguages.Add(l);
			mTables[l] = new Dictionary<string, string>();
		}
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (row.Count == 0) continue;
			string key = row[0].Trim();
			if (key.Length == 0) continue;
			for (int c = 1; c < header.Count; c++)
			{
				string l = header[c].Trim();
				if (l.Length == 0) continue;
				string value = c < row.Count ? row[c] : "";
				mTables[l][key] = value.Replace("\\n", "\n");
			}
		}
		return true;
	}

	// Splits CSV text into rows of fields; a quoted field may hold commas, line breaks and doubled quotes.
	static List<List<string>> ParseCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false, any = false;
		int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
		for (; i < text.Length; i++)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = false;
				}
				else field.Append(ch);
				continue;
			}
			if (ch == '"') { quoted = true; any = true; }
			else if (ch == ',') { row.Add(field.ToString()); field.Length = 0; any = true; }
			else if (ch == '\r' || ch == '\n')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				if (any || field.Length > 0) row.Add(field.ToString());
				if (row.Count > 0) rows.Add(row);
				row = new List<string>();
				field.Length = 0;
				any = false;
			}
			else { field.Append(ch); any = true; }
		}
		if (any || field.Length > 0) row.Add(field.ToString());
		if (row.Count > 0) rows.Add(row);
		return rows;
	}

	static public string Get(string key)
	{
		if (key == null) return null;
		Dictionary<string, string> table = share.Current;
		string value;
		if (table != null && table.TryGetValue(key, out value)) return value;
		return key;
	}

	static public string Format(string key, params object[] parameters)
	{
		string format = Get(key);
		if (format == null) return null;
		try { return string.Format(format, parameters); }
		catch (FormatException) { return format; }
	}
}
