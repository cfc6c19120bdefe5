// Stand-in for UnityEngine.SceneManagement: scenes are built from the registry the host fills (Engine.RegisterScene);
// a load happens at the start of the next frame, replacing every root object not kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene : IEquatable<Scene>
	{
		readonly string sceneName;

		internal Scene(string name) { sceneName = name; }

		public string name { get { return sceneName; } }
		public int buildIndex { get { return sceneName == null ? -1 : Engine.SceneIndex(sceneName); } }
		public bool isLoaded { get { return sceneName != null && sceneName == SceneManager.activeName; } }
		public bool IsValid() { return sceneName != null; }

		public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
		public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
		public bool Equals(Scene other) { return sceneName == other.sceneName; }
		public override bool Equals(object obj) { return obj is Scene && Equals((Scene)obj); }
		public override int GetHashCode() { return sceneName == null ? 0 : sceneName.GetHashCode(); }
	}

	public static class SceneManager
	{
		internal static string activeName;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>
		/// At most one scene counts here, and isLoaded holds only for the active scene. Unity also
		/// counts and loads scenes added with Additive mode.
		/// </summary>
		public static int sceneCount { get { return activeName == null ? 0 : 1; } }

		public static Scene GetActiveScene() { return new Scene(activeName); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		/// <summary>
		/// The mode is ignored, so every load replaces the current scene and sceneLoaded always
		/// reports Single. Unity's Additive mode keeps the current scene loaded beside the new one.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName, null); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(Engine.SceneName(sceneBuildIndex) ?? ("#" + sceneBuildIndex), mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Engine.HasScene(sceneName))
			{
				Engine.RequestScene(sceneName, null);
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			Engine.RequestScene(sceneName, op);
			return op;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(Engine.SceneName(sceneBuildIndex) ?? ("#" + sceneBuildIndex), mode); }

		internal static void RaiseLoaded(Scene old, Scene now)
		{
			try
			{
				if (sceneLoaded != null) sceneLoaded(now, LoadSceneMode.Single);
			}
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
