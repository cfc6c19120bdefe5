// Stand-in for SimpleJSON's JSONClass: a JSON object, keys to nodes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		/// <summary>Set when this object was handed out for a missing key: the first change puts it there.</summary>
		internal JSONLazyNode pendingOwner;

		private void Attach()
		{
			if (pendingOwner is null) return;
			var owner = pendingOwner;
			pendingOwner = null;
			owner.Fill(this);
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				// A null key gives a missing node here; in SimpleJSON the dictionary lookup throws
				// for it.
				if (aKey != null && m_Dict.TryGetValue(aKey, out n)) return n;
				return new JSONLazyNode(this, aKey);
			}
			set
			{
				Attach();
				m_Dict[aKey] = value ?? new JSONData(null);
			}
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				// An index out of range gives a missing node here, where SimpleJSON returns null.
				if (aIndex < 0 || aIndex >= m_Dict.Count) return new JSONLazyNode(null, null);
				return m_Dict.ElementAt(aIndex).Value;
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_Dict.Count) return;
				this[m_Dict.ElementAt(aIndex).Key] = value;
			}
		}

		public override int Count { get { return m_Dict.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			this[string.IsNullOrEmpty(aKey) ? Guid.NewGuid().ToString() : aKey] = aItem;
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode tmp;
			if (aKey == null || !m_Dict.TryGetValue(aKey, out tmp)) return null;
			m_Dict.Remove(aKey);
			return tmp;
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
			return Remove(m_Dict.ElementAt(aIndex).Key);
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			foreach (var kv in m_Dict)
			{
				if (ReferenceEquals(kv.Value, aNode)) { m_Dict.Remove(kv.Key); break; }
			}
			return aNode;
		}

		public override IEnumerable<JSONNode> Childs { get { return m_Dict.Values.ToArray(); } }

		public override IEnumerable<string> Keys { get { return m_Dict.Keys.ToArray(); } }

		public override IEnumerable<KeyValuePair<string, JSONNode>> JSONDict { get { return m_Dict.ToArray(); } }

		internal override void Write(JsonWriter writer)
		{
			writer.WriteStartObject();
			foreach (var kv in m_Dict)
			{
				writer.WritePropertyName(kv.Key);
				kv.Value.Write(writer);
			}
			writer.WriteEndObject();
		}
	}
}
