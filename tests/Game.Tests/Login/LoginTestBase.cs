// The login tests share one engine and one server stand-in, so they run one after the other (the "Login"
// collection); each starts from an empty data folder, the server's seed and a reset engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[CollectionDefinition("Login", DisableParallelization = true)]
public class LoginCollection : ICollectionFixture<LoginHost> { }

public class LoginHost
{
	public readonly GameServer Server;

	public LoginHost()
	{
		Server = ServerHost.Start();
		Scenes.Register();
	}
}

[Collection("Login")]
public abstract class LoginTestBase : IDisposable
{
	protected readonly GameServer Server;
	protected readonly string DataDir;

	protected LoginTestBase(LoginHost host)
	{
		Server = host.Server;
		DataDir = Path.Combine(Path.GetTempPath(), "login-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Engine.Reset();
		Server.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}

	protected static LoginManager Lm { get { return LoginManager.instance; } }

	protected static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

	/// <summary>Runs frames until the condition holds (fails after the game time given).</summary>
	protected static void Until(Func<bool> condition, float seconds = 10f)
	{
		for (float t = 0f; t < seconds; t += Engine.FrameTime)
		{
			if (condition()) return;
			Engine.Step();
		}
		Assert.True(condition(), "condition not met in " + seconds + " s");
	}

	protected static bool Shown(string name) { return GameObject.Find(name) != null; }

	/// <summary>A typed command of the host's device (tap, call, type, drag, back, wait, screen): what it answered.</summary>
	protected static string Do(string command) { return Device.Run(command); }

	/// <summary>A tap of the device on the object of that name (NGUI's OnClick), then a frame; fails when no finger reaches it.</summary>
	protected static void Tap(string name)
	{
		string said = Do("tap " + name);
		Assert.True(said.StartsWith("tapped"), said);
	}

	/// <summary>A tap on a button wired to that handler (Type.Method [args]); fails when it doesn't run.</summary>
	protected static void Call(string handler)
	{
		string said = Do("call " + handler);
		Assert.True(said.StartsWith("called"), said);
	}

	protected static void Type(string name, string text)
	{
		string said = Do("type " + name + " " + text);
		Assert.True(said.StartsWith("typed"), said);
	}

	/// <summary>What the engine logged of that type while the action ran.</summary>
	protected static List<string> Logged(LogType logType, Action action)
	{
		List<string> texts = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => { if (type == logType) texts.Add(text); };
		Application.logMessageReceived += onLog;
		try { action(); }
		finally { Application.logMessageReceived -= onLog; }
		return texts;
	}

	protected JArray Logs(string path, string e = null)
	{
		lock (Server.Lock)
			return new JArray(Server.State["logs"].Where(l => (string)l["path"] == path && (e == null || (string)l["e"] == e)));
	}

	protected int Count(string list)
	{
		lock (Server.Lock) return ((JArray)Server.State[list]).Count;
	}

	/// <summary>Starts the login scene and picks the language on the first start's picker.</summary>
	protected void StartAndChooseLanguage(string lang = "en")
	{
		Engine.LoadScene(LoginScenes.Login);
		Until(() => Shown("Lang_" + lang));
		Tap("Lang_" + lang);
	}

	/// <summary>
	/// From a first start to the quick-login button, signed in as a new guest; the character the quick login makes
	/// has finished the user guide (so it enters the main scene) unless told otherwise.
	/// </summary>
	protected void GuestToQuickLogin(bool guideFinished = true)
	{
		lock (Server.Lock) Server.State["new_user"]["meta"]["user_guide_finished"] = guideFinished;
		StartAndChooseLanguage();
		Until(() => Shown("TaptoStartObj"));
		Tap("TaptoStartObj");
		Tap("guestLoginButton");
		Until(() => Shown("QuickLoginObj"));
	}

	/// <summary>From a first start to the quick-login button, through the account form.</summary>
	protected void FormToQuickLogin(string user = "player1", string password = "secret1")
	{
		StartAndChooseLanguage();
		Until(() => Shown("TaptoStartObj"));
		Tap("TaptoStartObj");
		Call("LoginManager.AccLoginDidTap");
		Type("AccInput", user);
		Type("PwInput", password);
		Tap("LoginButton");
		Until(() => Shown("QuickLoginObj"));
	}

	protected void EnterGame()
	{
		Tap("QuickLoginObj");
		Until(() => ActiveScene == LoginScenes.Main);
	}
}
