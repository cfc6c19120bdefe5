// Part of the engine stand-in: Instantiate. Copies an object with its children and components. As Unity's
// serializer does, a copy of a game component gets its serialized fields (others keep their initial values);
// a stand-in component gets all its fields; delegates are not copied. Arrays, lists and [Serializable] objects are
// copied, and references to objects inside the copied hierarchy point to the copies. A copy of a placeholder's
// component gets placeholders only when the original had none yet: a field the host left null stays null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Copier
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engineAssembly = typeof(Object).Assembly;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, KeyValuePair<Vector3, Quaternion>? placement)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.CloneShallow();
				copy.instanceId = Object.NewId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

			Engine.Suspend();
			GameObject root;
			try
			{
				root = CopyTree(source, map, pairs);
				root.name = source.name + "(Clone)";
				foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
				if (placement.HasValue)
				{
					root.transform.SetParent(parent, false);
					root.transform.position = placement.Value.Key;
					root.transform.rotation = placement.Value.Value;
				}
				else if (parent != null)
				{
					if (worldStays)
					{
						root.transform.localPosition = source.transform.position;
						root.transform.localRotation = source.transform.rotation;
						root.transform.localScale = source.transform.lossyScale;
						root.transform.SetParent(parent, true);
					}
					else root.transform.SetParent(parent, false);
				}
				foreach (KeyValuePair<Component, Component> p in pairs)
					if (p.Value.gameObject.isPlaceholder && !p.Key.filled) Placeholders.Fill(p.Value);
				foreach (KeyValuePair<Component, Component> p in pairs) Engine.Activate(p.Value);
			}
			finally { Engine.Resume(); }

			if (go != null) return root;
			Object mapped;
			return map.TryGetValue(comp, out mapped) ? mapped : null;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.activeSelfFlag = source.activeSelfFlag;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.isPlaceholder = source.isPlaceholder;
			copy.hideFlags = source.hideFlags;
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			map[source] = copy;
			map[st] = ct;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.owner = copy;
				nc.filled = c.filled;
				copy.components.Add(nc);
				if (nc is MonoBehaviour) Engine.AddBehaviour((MonoBehaviour)nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in source.transform.children)
			{
				if (child.gameObject.destroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map, pairs);
				cc.transform.parentTransform = ct;
				ct.children.Add(cc.transform);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Behaviour fb = from as Behaviour;
			if (fb != null) ((Behaviour)to).enabledFlag = fb.enabledFlag;
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool standIn = t.Assembly == engineAssembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsStatic || f.IsLiteral) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!standIn && !Placeholders.IsSerialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			// A value nested more than four levels deep is returned as is, so the copy shares it
			// with the original; Unity's serializer would copy it.
			if (value is Delegate || value is string || depth > 4) return value;
			Type t = value.GetType();
			Array array = value as Array;
			if (array != null)
			{
				// A multidimensional array is shared with the copy. Unity does not serialize such
				// arrays, so its copy leaves the field at its initial value.
				if (array.Rank != 1) return value;
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (t.IsClass && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = memberwiseClone.Invoke(value, null);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(Fields))
					{
						if (f.IsStatic || f.IsLiteral) continue;
						object v = f.GetValue(copy);
						if (v is Delegate) continue;
						f.SetValue(copy, CopyValue(v, map, depth + 1));
					}
				}
				return copy;
			}
			// Other values, such as dictionaries, are shared with the copy. Unity does not
			// serialize them and would leave the field at its initial value.
			return value;
		}
	}
}
