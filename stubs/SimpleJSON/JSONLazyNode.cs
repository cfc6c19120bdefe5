// Stand-in for SimpleJSON's lazy creator: what a key (or index) that is not there reads as.
// It == null, its Value is "", AsInt 0, AsArray an empty array; assigning through it
// (node["a"]["b"] = 5, node["x"].Add(...), .Value = ...) creates the missing keys.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SimpleJSON
{
	internal class JSONLazyNode : JSONNode
	{
		private readonly JSONNode m_Parent;	// JSONClass, JSONArray, another missing node, or null
		private readonly string m_Key;		// null: the node goes at the end of an array
		private JSONNode m_Real;			// the node created in its place, once there is one

		internal JSONLazyNode(JSONNode parent, string key)
		{
			m_Parent = parent;
			m_Key = key;
		}

		/// <summary>Puts value where this missing node stands (creating its parents too).</summary>
		internal void Fill(JSONNode value)
		{
			m_Real = value;
			JSONNode parent = m_Parent;
			var lazyParent = parent as JSONLazyNode;
			if (lazyParent is not null) parent = lazyParent.Container(m_Key != null);
			if (parent is null) return;
			if (m_Key != null) parent[m_Key] = value;
			else parent.Add(value);
		}

		/// <summary>The node this one stands for, created as an object (or array) if still missing.</summary>
		private JSONNode Container(bool asObject)
		{
			if (m_Real is null || m_Real.IsNullNode) Fill(asObject ? (JSONNode)new JSONClass() : new JSONArray());
			return m_Real;
		}

		internal override bool IsNullNode { get { return m_Real is null || m_Real.IsNullNode; } }

		internal override JSONNode Real { get { return m_Real is not null ? m_Real.Real : this; } }

		public override JSONNode this[string aKey]
		{
			get { return m_Real is not null ? m_Real[aKey] : new JSONLazyNode(this, aKey); }
			set { Container(true)[aKey] = value; }
		}

		public override JSONNode this[int aIndex]
		{
			get { return m_Real is not null ? m_Real[aIndex] : new JSONLazyNode(this, null); }
			set { Container(false)[aIndex] = value; }
		}

		public override string Value
		{
			get { return m_Real is not null ? m_Real.Value : ""; }
			set
			{
				if (m_Real is JSONData && !m_Real.IsNullNode) m_Real.Value = value;
				else Fill(new JSONData(value ?? ""));
			}
		}

		public override int AsInt { get { return base.AsInt; } set { SetData(new JSONData(value)); } }
		public override long AsLong { get { return base.AsLong; } set { SetData(new JSONData(value)); } }
		public override float AsFloat { get { return base.AsFloat; } set { SetData(new JSONData(value)); } }
		public override double AsDouble { get { return base.AsDouble; } set { SetData(new JSONData(value)); } }
		public override bool AsBool { get { return base.AsBool; } set { SetData(new JSONData(value)); } }

		private void SetData(JSONData d)
		{
			if (m_Real is JSONData && !m_Real.IsNullNode) m_Real.Value = d.Value;
			else Fill(d);
		}

		public override JSONArray AsArray
		{
			get { return m_Real is not null && !m_Real.IsNullNode ? m_Real.AsArray : new JSONArray { pendingOwner = this }; }
		}

		public override JSONClass AsObject
		{
			get { return m_Real is not null && !m_Real.IsNullNode ? m_Real.AsObject : new JSONClass { pendingOwner = this }; }
		}

		public override int Count { get { return m_Real is not null ? m_Real.Count : 0; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (m_Real is not null && !m_Real.IsNullNode) m_Real.Add(aKey, aItem);
			else Container(!string.IsNullOrEmpty(aKey)).Add(aKey, aItem);
		}

		public override JSONNode Remove(string aKey) { return m_Real is not null ? m_Real.Remove(aKey) : null; }

		public override JSONNode Remove(int aIndex) { return m_Real is not null ? m_Real.Remove(aIndex) : null; }

		public override JSONNode Remove(JSONNode aNode) { return m_Real is not null ? m_Real.Remove(aNode) : aNode; }

		public override IEnumerable<JSONNode> Childs { get { return m_Real is not null ? m_Real.Childs : new JSONNode[0]; } }

		public override IEnumerable<string> Keys { get { return m_Real is not null ? m_Real.Keys : new string[0]; } }

		public override IEnumerable<KeyValuePair<string, JSONNode>> JSONDict
		{
			get { return m_Real is not null ? m_Real.JSONDict : new KeyValuePair<string, JSONNode>[0]; }
		}

		internal override void Write(JsonWriter writer)
		{
			if (m_Real is not null) m_Real.Write(writer);
			else writer.WriteNull();
		}

		public override string ToString() { return m_Real is not null ? m_Real.ToString() : ""; }
	}
}
