// Part of the engine stand-in: blank placeholders for what scene files and prefabs would have held.
// A serialized field of the game's components (public or [SerializeField]) that is null gets a placeholder named
// after the field: a child GameObject (holding the field's component type), or a blank asset; strings, arrays and
// lists get empty values, as Unity's serializer gives them. A field of a game type that the object or one above it
// holds points at that part instead; a field named as a prefab gets a placeholder prefab (an asset, out of the
// scene). A placeholder GameObject adds the component asked of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const int MaxDepth = 2;
		static int depth;

		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		// Is the field one that Unity serializes?
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return IsSerializableType(f.FieldType);
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType) return false;
			if (t.Assembly == engineAssembly && t.IsValueType) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
		}

		// The fields of the game's own types in the component's class chain (stand-ins keep their own defaults).
		static IEnumerable<FieldInfo> GameFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				if (t.Assembly == engineAssembly) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
			}
		}

		// Fills the component's null serialized fields (to a small depth of placeholders within placeholders).
		internal static void Fill(Component c)
		{
			if (depth >= MaxDepth || c == null) return;
			depth++;
			try
			{
				foreach (FieldInfo f in GameFields(c.GetType()))
				{
					if (!IsSerialized(f)) continue;
					if (f.GetValue(c) != null) continue;
					object value = Blank(f.FieldType, f.Name, c.gameObject);
					if (value != null) f.SetValue(c, value);
				}
				c.filled = true;
			}
			catch (Exception e) { Debug.LogException(e); }
			finally { depth--; }
		}

		static object Blank(Type t, string name, GameObject owner)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(GameObject)) return IsPrefab(name) ? Prefab(name) : NewChild(name, owner);
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract || t.IsGenericTypeDefinition) return null;
				if (IsPrefab(name)) return Asset(t, name);
				Component held = Held(t, owner);
				if (held != null) return held;
				GameObject child = NewChild(name, owner);
				return child.GetComponent(t);
			}
			if (typeof(Object).IsAssignableFrom(t)) return Asset(t, name);
			if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			{
				try { return Activator.CreateInstance(t); }
				catch (Exception) { return null; }
			}
			return null;
		}

		// A field named as a prefab holds an asset, not a part of the scene.
		static bool IsPrefab(string name)
		{
			return name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		// A part of the game's own type that the object or one above it already holds (the prefab's page, the part
		// a sub-part belongs to): the field points at it, as the prefab's serialized reference would.
		static Component Held(Type t, GameObject owner)
		{
			if (t.Assembly == engineAssembly) return null;
			for (Transform p = owner.transform; p != null; p = p.parent)
				foreach (Component c in p.gameObject.components)
					if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		static GameObject NewChild(string name, GameObject owner)
		{
			GameObject go = new GameObject(name, owner.isAsset);
			go.isPlaceholder = true;
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		// A blank asset of the type (a Texture, Sprite, AudioClip, ...), or null when it cannot be made.
		internal static Object Asset(Type t, string name)
		{
			if (t.IsAbstract || t == typeof(Object)) return null;
			if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
			{
				GameObject prefab = Prefab(name);
				return t == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(t);
			}
			try
			{
				Object o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			catch (Exception) { return null; }
		}

		// A placeholder prefab (not in the scene).
		internal static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name, true);
			go.isPlaceholder = true;
			return go;
		}

		// GetComponent of a placeholder that holds no such component: adds one of the asked type when it can.
		internal static Component AddFor(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			return go.AddComponent(type);
		}
	}
}
