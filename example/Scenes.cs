// The host's scene registry: what each scene holds. Scene files are not rebuilt; each scene is the code that
// creates its root objects (their missing references get blank placeholders, see Engine.CreateObject).
using UnityEngine;

static class Scenes
{
	// The scene the program starts with.
	public const string First = "Login";

	public static void Register()
	{
		// Login scene. The game's LoginManager does not compile yet; when it does, the scene is created as:
		//   Engine.CreateObject("LoginManager", typeof(LoginManager));
		Engine.RegisterScene("Login", () =>
		{
			new GameObject("UI Root");
		});

		// Further scenes (the main scene, the battle scene, "RegisterScene" that BattleMode_Guide loads, ...)
		// are registered here by name as their controllers compile.
	}
}
