// The host's scene registry: what each scene holds. Scene files are not rebuilt; each scene is the code that
// creates its root objects (their missing references get blank placeholders, see Engine.CreateObject).
using System;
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
}
