// Stand-in for SimpleJSON's JSON.Parse: reads JSON text with Newtonsoft.Json's reader into
// JSONClass / JSONArray / JSONData nodes. Numbers keep their text; empty text gives null.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			using (var reader = new JsonTextReader(new StringReader(aJSON)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Decimal;
				if (!Next(reader)) return null;
				return Read(reader);
			}
		}

		private static bool Next(JsonReader reader)
		{
			while (reader.Read())
			{
				if (reader.TokenType != JsonToken.Comment) return true;
			}
			return false;
		}

		private static JSONNode Read(JsonReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
				{
					var obj = new JSONClass();
					while (Next(reader) && reader.TokenType == JsonToken.PropertyName)
					{
						string key = (string)reader.Value;
						Next(reader);
						obj[key] = Read(reader);
					}
					return obj;
				}
				case JsonToken.StartArray:
				{
					var arr = new JSONArray();
					while (Next(reader) && reader.TokenType != JsonToken.EndArray)
					{
						arr.Add(Read(reader));
					}
					return arr;
				}
				case JsonToken.Integer:
				case JsonToken.Float:
					// The number's text is rebuilt from the parsed decimal, so an exponent is
					// expanded (1e5 becomes "100000"), whereas SimpleJSON keeps the token exactly
					// as written.
					return new JSONData(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), JSONData.Kind.Number);
				case JsonToken.Boolean:
					return new JSONData((bool)reader.Value);
				case JsonToken.Null:
				case JsonToken.Undefined:
					return new JSONData(null);
				default:
					return new JSONData(Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
			}
		}
	}
}
