// Stand-in for Unity's Application: the data folder (GAME_DATA_DIR), log callbacks, quitting, opening URLs,
// and the old LoadLevel calls that go to the scene registry.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		// The folder of PlayerPrefs and persistentDataPath: GAME_DATA_DIR, else "data" under the current directory.
		internal static string DataFolder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "data");
				dir = Path.GetFullPath(dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string persistentDataPath { get { return DataFolder; } }

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string identifier { get; set; } = "com.example.game";
		public static int targetFrameRate { get; set; } = -1;

		// True once Quit was called; the host ends then.
		public static bool quitRequested { get; private set; }

		public static void Quit()
		{
			if (quitRequested) return;
			quitRequested = true;
			Engine.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		// The URLs opened, in order (the device would show them in a browser).
		public static readonly System.Collections.Generic.List<string> openedURLs = new System.Collections.Generic.List<string>();

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		[Obsolete] public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		[Obsolete] public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
		[Obsolete] public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManagement.SceneManager.LoadSceneAsync(levelName); }
		[Obsolete] public static AsyncOperation LoadLevelAsync(int index) { return SceneManagement.SceneManager.LoadSceneAsync(index); }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback a = logMessageReceived;
			if (a == null || raising) return;
			raising = true;
			try
			{
				a(condition, stackTrace, type);
			}
			catch (Exception e) { Console.Out.WriteLine("Exception: in a log callback: " + e.Message); }
			finally { raising = false; }
		}

		[ThreadStatic] static bool raising;
	}
}
