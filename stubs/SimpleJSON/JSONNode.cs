// Stand-in for SimpleJSON's JSONNode: the base of every node. Parsing and writing go
// through Newtonsoft.Json (JSON.cs). A key that is not there reads as a "missing" node
// (JSONLazyNode) that == null, has Value "" and AsInt 0, and becomes real when assigned.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SimpleJSON
{
	public class JSONNode : IEnumerable<JSONNode>
	{
		public virtual JSONNode this[int aIndex]
		{
			// Both base indexers return a missing node that == null, where SimpleJSON's base
			// returns null itself, so chained indexing past a leaf does not throw here.
			get { return new JSONLazyNode(null, null); }
			set { }
		}

		public virtual JSONNode this[string aKey]
		{
			get { return new JSONLazyNode(null, null); }
			set { }
		}

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }

		public virtual void Add(JSONNode aItem) { Add("", aItem); }

		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual JSONNode Remove(int aIndex) { return null; }

		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual IEnumerable<string> Keys { get { yield break; } }

		/// <summary>The key/value pairs of an object node (empty for anything else).</summary>
		public virtual IEnumerable<KeyValuePair<string, JSONNode>> JSONDict { get { yield break; } }

		/// <summary>True for a missing key and for a JSON null: such a node == null.</summary>
		internal virtual bool IsNullNode { get { return false; } }

		public virtual int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
				return 0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual long AsLong
		{
			get
			{
				long l;
				if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (long)d;
				return 0L;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
			}
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public virtual double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
			}
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public virtual bool AsBool
		{
			get
			{
				string v = Value;
				bool b;
				if (bool.TryParse(v, out b)) return b;
				double d;
				// Numeric text counts here, so "0" is false; in SimpleJSON any non-empty text that
				// is not true or false, "0" included, reads as true.
				if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d != 0.0;
				return !string.IsNullOrEmpty(v);
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public IEnumerator<JSONNode> GetEnumerator() { return Childs.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>Writes this node as JSON text.</summary>
		internal virtual void Write(JsonWriter writer) { }

		public override string ToString()
		{
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(sw))
			{
				Write(writer);
			}
			return sw.ToString();
		}

		public static JSONNode Parse(string aJSON) { return JSON.Parse(aJSON); }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator JSONNode(int n) { return new JSONData(n); }
		public static implicit operator JSONNode(long n) { return new JSONData(n); }
		public static implicit operator JSONNode(float n) { return new JSONData(n); }
		public static implicit operator JSONNode(double n) { return new JSONData(n); }
		public static implicit operator JSONNode(bool b) { return new JSONData(b); }

		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.IsNullNode;
			JSONNode bNode = b as JSONNode;
			bool bNull = b == null || (bNode is not null && bNode.IsNullNode);
			if (aNull || bNull) return aNull && bNull;
			string s = b as string;
			// A string matches on Value here; SimpleJSON's == compares references, so this test is
			// false there.
			if (s != null) return a is JSONData && a.Value == s;
			return ReferenceEquals(a.Real, bNode is not null ? bNode.Real : b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		/// <summary>The node that holds the data (a missing node that was filled forwards to it).</summary>
		internal virtual JSONNode Real { get { return this; } }

		public override bool Equals(object obj) { return this == obj; }

		public override int GetHashCode() { return base.GetHashCode(); }
	}
}
