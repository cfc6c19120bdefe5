// Stand-in for SimpleJSON's JSONArray: an ordered list of nodes.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> m_List = new List<JSONNode>();

		/// <summary>Set when this array was handed out for a missing key: the first change puts it there.</summary>
		internal JSONLazyNode pendingOwner;

		private void Attach()
		{
			if (pendingOwner is null) return;
			var owner = pendingOwner;
			pendingOwner = null;
			owner.Fill(this);
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_List.Count) return new JSONLazyNode(this, null);
				return m_List[aIndex];
			}
			set
			{
				Attach();
				if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value ?? new JSONData(null));
				else m_List[aIndex] = value ?? new JSONData(null);
			}
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			Attach();
			m_List.Add(aItem ?? new JSONData(null));
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count) return null;
			JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return tmp;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			m_List.Remove(aNode);
			return aNode;
		}

		/// <summary>
		/// A snapshot, so the array can be changed while looping over it; SimpleJSON yields
		/// straight from its list, where such a change throws.
		/// </summary>
		public override IEnumerable<JSONNode> Childs { get { return m_List.ToArray(); } }

		internal override void Write(JsonWriter writer)
		{
			writer.WriteStartArray();
			foreach (JSONNode n in m_List) n.Write(writer);
			writer.WriteEndArray();
		}
	}
}
