// The host's scene registry: what each scene holds. Scene files are not rebuilt; each scene is the code that
// creates its root objects (their missing references get blank placeholders, see Engine.CreateObject).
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

	// Wires a button of a prefab to its handler as the prefab holds it (NGUI's serialized EventDelegate on the button:
	// a copy of the prefab calls its own copy of the target).
	public static void Wire(Component button, MonoBehaviour target, string method)
	{
		EventDelegate.Add(button.gameObject.AddMissingComponent<UIButton>().onClick, new EventDelegate(target, method));
	}
}
