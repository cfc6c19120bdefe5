// Stand-in for Unity's PlayerPrefs: keys and values kept in memory and written to playerprefs.json in the data
// folder (GAME_DATA_DIR) on Save and when the application quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.DataFolder, "playerprefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values != null && loadedFrom == path) return values;
				values = new Dictionary<string, object>();
				loadedFrom = path;
				if (File.Exists(path))
				{
					JObject o = JObject.Parse(File.ReadAllText(path));
					foreach (KeyValuePair<string, JToken> p in o)
					{
						switch (p.Value.Type)
						{
							case JTokenType.Integer: values[p.Key] = (int)(long)p.Value; break;
							case JTokenType.Float: values[p.Key] = (float)(double)p.Value; break;
							default: values[p.Key] = (string)p.Value; break;
						}
					}
				}
				return values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			JObject o = new JObject();
			foreach (KeyValuePair<string, object> p in Values)
			{
				if (p.Value is int) o[p.Key] = (int)p.Value;
				else if (p.Value is float) o[p.Key] = (double)(float)p.Value;
				else o[p.Key] = (string)p.Value;
			}
			File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
		}
	}
}
