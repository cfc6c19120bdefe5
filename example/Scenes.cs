// The host's scene registry: what each scene holds. Scene files are not rebuilt; each scene is the code that
// creates its root objects (their missing references get blank placeholders, see Engine.CreateObject).
using System;
using System.Reflection;
using UnityEngine;

static class Scenes
{
	// The scene the program starts with: the login scene.
	public const string First = LoginScenes.Login;

	// Each scene is registered by name with what it holds; further scenes join as their controllers compile.
	public static void Register()
	{
		LoginScenes.Register();
		BattleScenes.Register();
		ToolScenes.Register();
	}

	// A button: the object's own, or its new child of that name.
	public static UIButton Button(GameObject parent, string name = null)
	{
		GameObject go = parent;
		if (name != null)
		{
			go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
		}
		return go.AddMissingComponent<UIButton>();
	}

	// Wires a prefab's button to its handler as the prefab's serialized onClick is: a tap on the button of any copy
	// runs the handler on that copy's own part of type T (the button's own, or the nearest above it).
	public static void OnTap<T>(Component button, Action<T> handler) where T : Component
	{
		EventDelegate.Add(button.gameObject.AddMissingComponent<UIButton>().onClick, () => handler(UIButton.current.GetComponentInParent<T>(true)));
	}

	// Wires a prefab's input to its submit handler in the same way.
	public static void OnSubmit<T>(UIInput input, Action<T> handler) where T : Component
	{
		EventDelegate.Add(input.onSubmit, () => handler(UIInput.current.GetComponentInParent<T>(true)));
	}

	// ----- a prefab's parts, as its file would hold them -----

	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// The prefab of that path, holding the component T.
	public static GameObject PrefabOf<T>(string path) where T : Component
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		prefab.GetComponent<T>();
		return prefab;
	}

	// The prefab of that path in place of a placeholder one (which goes).
	public static GameObject Prefab(GameObject placeholder, string path)
	{
		if (placeholder != null) UnityEngine.Object.DestroyImmediate(placeholder);
		return Resources.Load<GameObject>(path);
	}

	// A field (or property) of the part, public or not.
	public static T Get<T>(object part, string name) where T : class
	{
		for (Type t = part.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, Any);
			if (f != null) return (T)f.GetValue(part);
			PropertyInfo p = t.GetProperty(name, Any);
			if (p != null) return (T)p.GetValue(part);
		}
		return null;
	}

	// Sets a field (or property) of the part; a placeholder the field held in the scene goes.
	public static void Set(object part, string name, object value)
	{
		for (Type t = part.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, Any);
			if (f != null)
			{
				Component old = f.GetValue(part) as Component;
				GameObject oldObject = old != null ? old.gameObject : f.GetValue(part) as GameObject;
				if (oldObject != null && oldObject != (object)value && oldObject.transform.parent != null) UnityEngine.Object.DestroyImmediate(oldObject);
				f.SetValue(part, value);
				return;
			}
			PropertyInfo p = t.GetProperty(name, Any);
			if (p != null && p.CanWrite) { p.SetValue(part, value); return; }
		}
	}
}
