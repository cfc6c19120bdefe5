// Stand-in for SimpleJSON's JSONData: one value (string, number, bool, or a JSON null).
// Value is its text; a number keeps the text it was written with.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		internal enum Kind { String, Number, Bool, Null }

		private string m_Data;
		private Kind m_Kind;

		public JSONData(string aData) { m_Data = aData ?? ""; m_Kind = aData == null ? Kind.Null : Kind.String; }
		public JSONData(float aData) { AsFloat = aData; }
		public JSONData(double aData) { AsDouble = aData; }
		public JSONData(bool aData) { AsBool = aData; }
		public JSONData(int aData) { AsInt = aData; }
		public JSONData(long aData) { AsLong = aData; }

		internal JSONData(string text, Kind kind) { m_Data = text; m_Kind = kind; }

		internal override bool IsNullNode { get { return m_Kind == Kind.Null; } }

		public override string Value
		{
			get { return m_Data; }
			set
			{
				// A number or bool keeps its kind while the new text still fits it.
				m_Data = value ?? "";
				if (m_Kind == Kind.Number && IsNumberText(m_Data)) return;
				if (m_Kind == Kind.Bool && (m_Data == "true" || m_Data == "false")) return;
				m_Kind = Kind.String;
			}
		}

		private static bool IsNumberText(string s)
		{
			double d;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d);
		}

		public override int AsInt { get { return base.AsInt; } set { SetTyped(value.ToString(CultureInfo.InvariantCulture), Kind.Number); } }
		public override long AsLong { get { return base.AsLong; } set { SetTyped(value.ToString(CultureInfo.InvariantCulture), Kind.Number); } }
		public override float AsFloat { get { return base.AsFloat; } set { SetTyped(value.ToString("R", CultureInfo.InvariantCulture), Kind.Number); } }
		public override double AsDouble { get { return base.AsDouble; } set { SetTyped(value.ToString("R", CultureInfo.InvariantCulture), Kind.Number); } }
		public override bool AsBool { get { return base.AsBool; } set { SetTyped(value ? "true" : "false", Kind.Bool); } }

		private void SetTyped(string text, Kind kind)
		{
			m_Data = text;
			m_Kind = kind == Kind.Number && !IsNumberText(text) ? Kind.String : kind;
		}

		/// <summary>A JSON null reads as an empty array, as a missing key does; any other value is not an array.</summary>
		public override JSONArray AsArray { get { return m_Kind == Kind.Null ? new JSONArray() : null; } }

		internal override void Write(JsonWriter writer)
		{
			switch (m_Kind)
			{
				case Kind.Null: writer.WriteNull(); break;
				case Kind.Bool: writer.WriteValue(m_Data == "true"); break;
				case Kind.Number: WriteNumber(writer); break;
				default: writer.WriteValue(m_Data); break;
			}
		}

		private void WriteNumber(JsonWriter writer)
		{
			long l;
			decimal m;
			if (long.TryParse(m_Data, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) writer.WriteValue(l);
			else if (decimal.TryParse(m_Data, NumberStyles.Float, CultureInfo.InvariantCulture, out m)) writer.WriteValue(m);
			else writer.WriteValue(double.Parse(m_Data, NumberStyles.Float, CultureInfo.InvariantCulture));
		}
	}
}
