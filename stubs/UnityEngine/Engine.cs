// The player loop and the host's handle on the engine (what the Unity player does): the scene registry,
// frames (Start, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy), activation messages,
// the device's back key, and host-created objects whose missing references get blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A web request that the player loop waits for (in real time, bounded) before the next frame.
	internal interface IPendingRequest
	{
		Task Task { get; }
		DateTime Started { get; }
		// Called on the loop's thread once the task has finished.
		void Finish();
	}

	public static class Engine
	{
		// Game time that one frame advances (seconds).
		public const float FrameTime = 1f / 30f;
		// Longest real time that frames wait for an outstanding web request (seconds).
		public static float RequestTimeout = 15f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<IPendingRequest> requests = new List<IPendingRequest>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<Component> deferred = new List<Component>();
		static int suspended;
		static string pendingScene;
		static AsyncOperation pendingSceneOp;
		static bool inFrame;

		class InvokeCall
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float rate;
		}

		// ----- the host's part -----

		// Registers the code that creates a scene's root objects; the order of registration is the build index.
		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		internal static string SceneName(int buildIndex) { return buildIndex >= 0 && buildIndex < sceneOrder.Count ? sceneOrder[buildIndex] : null; }
		internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
		internal static bool HasScene(string name) { return scenes.ContainsKey(name); }
		public static int SceneCount { get { return sceneOrder.Count; } }

		// Loads the named scene now and runs its first frame.
		public static void LoadScene(string name)
		{
			RequestScene(name, null);
			Step();
		}

		// Creates a root object holding the given components; null serialized references of the game's
		// components get blank placeholders, then the components wake (Awake, OnEnable) as in a loaded scene.
		public static GameObject CreateObject(string name, params Type[] components)
		{
			Suspend();
			try
			{
				GameObject go = new GameObject(name);
				foreach (Type t in components)
				{
					Component c = go.AddComponent(t);
					Placeholders.Fill(c);
				}
				return go;
			}
			finally { Resume(); }
		}

		public static T Create<T>(string name = null) where T : Component
		{
			return CreateObject(name ?? typeof(T).Name, typeof(T)).GetComponent<T>();
		}

		// Runs one frame.
		public static void Step()
		{
			if (inFrame) throw new InvalidOperationException("Engine.Step called inside a frame");
			inFrame = true;
			try { Frame(); }
			finally { inFrame = false; }
		}

		// Runs frames for that many seconds of game time (unscaled).
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
			for (int i = 0; i < frames; i++) Step();
		}

		// Presses the device's back key: Input.GetKeyDown(KeyCode.Escape) is true during the next frame.
		public static void PressBack() { Input.Press(KeyCode.Escape); }

		// The root objects of the scene, in order.
		public static GameObject[] Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in objects)
				if (!go.destroyed && go.transform.parent == null) roots.Add(go);
			return roots.ToArray();
		}

		// Destroys every object and forgets coroutines, invokes, pending loads and time (scenes stay registered).
		public static void Reset()
		{
			// an OnDestroy may make a new object (a singleton asked for again): it goes too, not kept past the reset
			for (int pass = 0; pass < 10 && Roots().Length > 0; pass++)
				foreach (GameObject go in Roots()) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			requests.Clear();
			deferred.Clear();
			suspended = 0;
			pendingScene = null;
			pendingSceneOp = null;
			SceneManagement.SceneManager.activeName = null;
			Time.Reset();
			Input.Reset();
			// The random generator gets the same fixed seed on every reset, so runs repeat; Unity
			// picks a different seed at each start of the player.
			Random.InitState(12345);
		}

		// ----- objects -----

		internal static void AddObject(GameObject go) { objects.Add(go); }
		internal static void AddBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> live = new List<GameObject>(objects.Count);
			foreach (GameObject go in objects)
				if (!go.destroyed) live.Add(go);
			return live;
		}


		// ----- activation -----

		internal static void Suspend() { suspended++; }

		internal static void Resume()
		{
			if (--suspended > 0) return;
			suspended = 0;
			while (deferred.Count > 0)
			{
				Component[] batch = deferred.ToArray();
				deferred.Clear();
				foreach (Component c in batch) Activate(c);
			}
		}

		// Awake (once) and OnEnable of a component whose object is active in the scene.
		internal static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || mb.owner == null || mb.owner.isAsset) return;
			if (suspended > 0) { deferred.Add(c); return; }
			if (!mb.owner.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.enabledFlag && !mb.onEnableCalled && !mb.destroyed && mb.owner.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static void ActiveChanged(GameObject go, bool before)
		{
			if (go.isAsset || go.destroyed) return;
			bool after = go.activeInHierarchy;
			if (before == after) return;
			if (after) ActivateTree(go);
			else DeactivateTree(go);
		}

		static void ActivateTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Activate(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				Deactivate(mb);
				StopCoroutines(mb, x => true);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.owner == null || mb.owner.isAsset || !mb.owner.activeInHierarchy) return;
			if (mb.enabledFlag) Activate(mb);
			else Deactivate(mb);
		}

		// ----- destroying -----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyTree(go);
				Transform p = go.transform.parentTransform;
				if (p != null) p.children.Remove(go.transform);
				go.transform.parentTransform = null;
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(c);
				if (c.owner != null) c.owner.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		// As in Unity, the whole hierarchy hears OnDestroy before any of it is gone: an OnDestroy still reaches
		// the parts of it told before.
		static void DestroyTree(GameObject go)
		{
			TellTree(go);
			GoneTree(go);
		}

		static void TellTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) WillDestroy(c);
			foreach (Transform child in go.transform.children.ToArray()) TellTree(child.gameObject);
		}

		static void GoneTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray()) GoneTree(child.gameObject);
			go.destroyed = true;
			go.transform.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			WillDestroy(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) behaviours.Remove(mb);
			c.destroyed = true;
		}

		// OnDisable and OnDestroy, once; its coroutines and invokes end
		static void WillDestroy(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroying) return;
			mb.destroying = true;
			Deactivate(mb);
			StopCoroutines(mb, x => true);
			CancelInvokes(mb, null);
			if (mb.awoken) Messages.Call(mb, "OnDestroy");
		}

		// ----- scenes -----

		internal static void RequestScene(string name, AsyncOperation op)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pendingScene = name;
			if (pendingSceneOp != null && pendingSceneOp != op) pendingSceneOp.Finish();
			pendingSceneOp = op;
			// An async load's progress jumps straight to 0.9 when it is requested, and the load
			// finishes at the start of the next frame (once activation is allowed); in Unity,
			// progress rises gradually while the scene loads over several frames.
			if (op != null) op.progressValue = 0.9f;
		}

		static void LoadPendingScene()
		{
			if (pendingScene == null) return;
			if (pendingSceneOp != null && !pendingSceneOp.allowSceneActivation) return;
			string name = pendingScene;
			AsyncOperation op = pendingSceneOp;
			pendingScene = null;
			pendingSceneOp = null;

			SceneManagement.Scene old = SceneManagement.SceneManager.GetActiveScene();
			foreach (GameObject root in Roots())
				if (!root.keptOnLoad) DestroyNow(root);
			for (int i = destroyQueue.Count - 1; i >= 0; i--)
				if (destroyQueue[i].Key.destroyed) destroyQueue.RemoveAt(i);

			SceneManagement.SceneManager.activeName = name;
			Time.levelLoadTime = Time.time;
			Suspend();
			try { scenes[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Resume(); }
			SceneManagement.SceneManager.RaiseLoaded(old, SceneManagement.SceneManager.GetActiveScene());
			if (op != null) op.Finish();
		}

		// ----- coroutines -----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.owner == null || owner.destroyed || owner.owner.isAsset || !owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.root = routine;
			co.methodName = methodName;
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner && !co.done && match(co)) End(co);
		}

		static void End(Coroutine co)
		{
			co.done = true;
			co.stack.Clear();
			coroutines.Remove(co);
		}

		// Runs the coroutine until it yields something to wait for, or ends.
		static void Advance(Coroutine co)
		{
			co.waitingFor = null;
			while (!co.done)
			{
				if (co.stack.Count == 0)
				{
					End(co);
					// A coroutine that waits for this one goes on in the same frame, as in Unity.
					foreach (Coroutine waiter in coroutines.ToArray())
						if (waiter.waitingFor == co && !waiter.done && !waiter.owner.destroyed) Advance(waiter);
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					End(co);
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitingFor = y;
				co.yieldFrame = Time.frameCount;
				co.yieldedAtEndOfFrame = phaseEndOfFrame;
				WaitForSeconds wfs = y as WaitForSeconds;
				if (wfs != null) co.resumeTime = Time.time + wfs.seconds;
				return;
			}
		}

		static bool phaseEndOfFrame;

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingFor;
			if (w is WaitForEndOfFrame)
				return endOfFrame && (co.yieldFrame < Time.frameCount || !co.yieldedAtEndOfFrame);
			if (endOfFrame) return false;
			if (co.yieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeTime - 1e-5f;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		static void StepCoroutines(bool endOfFrame)
		{
			phaseEndOfFrame = endOfFrame;
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed) continue;
				if (Ready(co, endOfFrame)) Advance(co);
			}
			phaseEndOfFrame = false;
		}

		// ----- invoke -----

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
		{
			invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + Math.Max(0f, time), rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Exists(i => i.target == (object)target && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeCall call in invokes.ToArray())
			{
				if (!invokes.Contains(call)) continue;
				if (call.target.destroyed) { invokes.Remove(call); continue; }
				if (Time.time < call.time - 1e-5f) continue;
				// A repeating invoke moves its time on by one rate per frame and calls the method
				// at most once per frame, so a rate shorter than FrameTime falls behind instead of
				// catching up.
				if (call.rate > 0f) call.time += call.rate;
				else invokes.Remove(call);
				Messages.CallByName(call.target, call.method, null, false);
			}
		}

		// ----- web requests -----

		internal static void TrackRequest(IPendingRequest request) { requests.Add(request); }

		static void FinishRequests()
		{
			foreach (IPendingRequest r in requests.ToArray())
			{
				if (!r.Task.IsCompleted)
				{
					double left = (r.Started.AddSeconds(RequestTimeout) - DateTime.UtcNow).TotalMilliseconds;
					if (left > 0)
					{
						try { r.Task.Wait(TimeSpan.FromMilliseconds(left)); }
						catch (Exception) { }
					}
				}
				if (r.Task.IsCompleted)
				{
					requests.Remove(r);
					try { r.Finish(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}

		// ----- the frame -----

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.awoken && mb.enabledFlag && mb.owner != null && !mb.owner.isAsset && mb.owner.activeInHierarchy;
		}

		static void Frame()
		{
			// The frame blocks here, for up to RequestTimeout seconds of real time per request,
			// until outstanding web requests complete, so their results are ready before the
			// frame's scripts run; in Unity, requests finish in the background and frames go on
			// without waiting.
			FinishRequests();
			// Each frame advances game time by exactly FrameTime (1/30 s), whatever real time has
			// passed; Unity measures the real time between frames instead.
			Time.Advance(FrameTime);
			Input.BeginFrame();
			LoadPendingScene();

			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
			{
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Messages.Call(mb, "Start");
				}
			}
			all = behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
				if (mb.started && Runs(mb)) Messages.Call(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in all)
				if (mb.started && Runs(mb)) Messages.Call(mb, "Update");
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Runs(mb)) Messages.Call(mb, "LateUpdate");
			StepCoroutines(true);

			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
			{
				if (d.Value > Time.time + 1e-5f) continue;
				destroyQueue.Remove(d);
				if (!d.Key.destroyed) DestroyNow(d.Key);
			}
			Input.EndFrame();
		}

		// Sends OnApplicationPause / OnApplicationFocus / OnApplicationQuit to every live behaviour.
		public static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.owner != null && mb.owner.activeInHierarchy && Messages.Has(mb.GetType(), message))
					Messages.CallByName(mb, message, value, value != null);
		}
	}
}
