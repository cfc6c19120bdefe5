// The host's part (what Unity and the device do): sets the data folder, fills the scene registry, loads the first
// scene (or the scene named as the first argument), runs the player loop and reads typed commands from standard input, one a line:
//   tap NAME | call Type.Method [args] | type NAME TEXT | drag A B C.. | back | wait SECONDS | screen | quit
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Directory.GetCurrentDirectory(), "example-data"));
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		ServerHost.Start();
		Scenes.Register();
		// the first scene, or the one named on the command line
		Engine.LoadScene(args.Length > 0 ? args[0] : Scenes.First);

		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try
			{
				if (!Run(line)) break;
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Application.Quit();
		return 0;
	}

	// Runs one command; false to end.
	static bool Run(string line)
	{
		string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string command = parts[0].ToLowerInvariant();
		string rest = parts.Length > 1 ? parts[1].Trim() : "";
		switch (command)
		{
			case "tap": Tap(rest); break;
			case "call": Call(rest); break;
			case "type": TypeText(rest); break;
			case "back":
				Engine.PressBack();
				Engine.Step();
				Engine.Step();
				Console.WriteLine("pressed back");
				break;
			case "wait":
				float seconds;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
				{
					Console.WriteLine("usage: wait SECONDS");
					break;
				}
				Engine.Run(seconds);
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "waited {0} s (frame {1}, time {2:0.###})", seconds, Time.frameCount, Time.time));
				break;
			case "drag": Drag(rest); break;
			case "screen": PrintScreen(); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command: " + command); break;
		}
		return true;
	}

	// ----- finding objects -----

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	static void ActiveObjects(Transform t, List<GameObject> into)
	{
		if (!t.gameObject.activeSelf) return;
		into.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++) ActiveObjects(t.GetChild(i), into);
	}

	static List<GameObject> AllActive()
	{
		List<GameObject> all = new List<GameObject>();
		foreach (GameObject root in Engine.Roots()) ActiveObjects(root.transform, all);
		return all;
	}

	// The active object whose name, or path, ends with NAME; of several, the last in the tree (the one on top).
	static GameObject FindObject(string name)
	{
		GameObject found = null;
		foreach (GameObject go in AllActive())
		{
			string path = PathOf(go);
			if (path == name || path.EndsWith("/" + name)) found = go;
		}
		return found;
	}

	// ----- commands -----

	static void Tap(string name)
	{
		GameObject go = FindObject(name);
		if (go == null)
		{
			Console.WriteLine("no such object: " + name);
			return;
		}
		foreach (Collider c in go.GetComponents<Collider>())
		{
			if (!c.enabled)
			{
				Console.WriteLine("not tappable (collider off): " + PathOf(go));
				return;
			}
		}
		Console.WriteLine("tapped " + PathOf(go));
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Step();
	}

	// A finger pressed on A, drawn over B, C, .. and lifted (NGUI's OnPress, OnDragOver, OnPress(false)).
	static void Drag(string rest)
	{
		string[] names = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (names.Length == 0)
		{
			Console.WriteLine("usage: drag A B C ..");
			return;
		}
		GameObject[] path = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			path[i] = FindObject(names[i]);
			if (path[i] == null)
			{
				Console.WriteLine("no such object: " + names[i]);
				return;
			}
		}
		path[0].SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		for (int i = 1; i < path.Length; i++) path[i].SendMessage("OnDragOver", path[0], SendMessageOptions.DontRequireReceiver);
		path[0].SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		Console.WriteLine("dragged " + string.Join(" > ", Array.ConvertAll(path, PathOf)));
		Engine.Step();
	}

	static void TypeText(string rest)
	{
		string[] parts = rest.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
		{
			Console.WriteLine("usage: type NAME TEXT");
			return;
		}
		GameObject go = FindObject(parts[0]);
		if (go == null)
		{
			Console.WriteLine("no such object: " + parts[0]);
			return;
		}
		string text = parts.Length > 1 ? parts[1] : "";
		if (Widgets.Type(go, text)) Console.WriteLine("typed into " + PathOf(go));
		else Console.WriteLine("no input on " + PathOf(go));
		Engine.Step();
	}

	static void Call(string rest)
	{
		string[] words = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		int dot = words.Length == 0 ? -1 : words[0].LastIndexOf('.');
		if (dot <= 0)
		{
			Console.WriteLine("usage: call Type.Method [args]");
			return;
		}
		string typeName = words[0].Substring(0, dot);
		string methodName = words[0].Substring(dot + 1);
		string[] args = new string[words.Length - 1];
		Array.Copy(words, 1, args, 0, args.Length);

		Component target = null;
		foreach (GameObject go in AllActive())
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				Type t = c.GetType();
				if (t.Name != typeName && t.FullName != typeName) continue;
				Behaviour b = c as Behaviour;
				if (b != null && !b.enabled) continue;
				target = c;
				break;
			}
			if (target != null) break;
		}
		if (target == null)
		{
			Console.WriteLine("no active " + typeName);
			return;
		}

		object[] values = null;
		MethodInfo method = null;
		for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
				values = Arguments(m.GetParameters(), args, target.gameObject);
				if (values != null) { method = m; break; }
			}
		}
		if (method == null)
		{
			Console.WriteLine("no method " + typeName + "." + methodName + " taking " + args.Length + " argument(s)");
			return;
		}
		object result;
		try
		{
			result = method.Invoke(method.IsStatic ? null : target, values);
		}
		catch (TargetInvocationException e)
		{
			Exception inner = e.InnerException ?? e;
			Console.WriteLine("called " + typeName + "." + methodName + ": " + inner.GetType().Name + ": " + inner.Message);
			Engine.Step();
			return;
		}
		if (result is IEnumerator && target is MonoBehaviour)
		{
			((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			Console.WriteLine("called " + typeName + "." + methodName + " (coroutine started)");
		}
		else if (method.ReturnType == typeof(void)) Console.WriteLine("called " + typeName + "." + methodName);
		else Console.WriteLine("called " + typeName + "." + methodName + " -> " + (result == null ? "null" : result.ToString()));
		Engine.Step();
	}

	// The values for the parameters from the typed words (a GameObject parameter takes the component's object),
	// or null when they do not fit.
	static object[] Arguments(ParameterInfo[] ps, string[] words, GameObject self)
	{
		object[] values = new object[ps.Length];
		int w = 0;
		for (int i = 0; i < ps.Length; i++)
		{
			Type pt = ps[i].ParameterType;
			if (pt == typeof(GameObject)) { values[i] = self; continue; }
			if (w >= words.Length)
			{
				if (!ps[i].IsOptional) return null;
				values[i] = ps[i].DefaultValue;
				continue;
			}
			object v;
			if (!ConvertWord(words[w++], pt, out v)) return null;
			values[i] = v;
		}
		return w == words.Length ? values : null;
	}

	static bool ConvertWord(string word, Type type, out object value)
	{
		value = null;
		try
		{
			Type t = Nullable.GetUnderlyingType(type) ?? type;
			if (t == typeof(string)) value = word;
			else if (t.IsEnum) value = Enum.Parse(t, word, true);
			else if (t == typeof(bool)) value = bool.Parse(word);
			else if (t.IsPrimitive || t == typeof(decimal)) value = System.Convert.ChangeType(word, t, CultureInfo.InvariantCulture);
			else return false;
			return true;
		}
		catch (Exception) { return false; }
	}

	// ----- screen -----

	static void PrintScreen()
	{
		foreach (GameObject root in Engine.Roots()) Print(root.transform, 0);
	}

	static void Print(Transform t, int depth)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf) return;
		string line = new string(' ', depth * 2) + go.name;
		string description = Widgets.Describe(go);
		if (description != null) line += "  " + description;
		if (Tappable(go)) line += "  [tap]";
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
	}

	static readonly Dictionary<Type, bool> hasOnClick = new Dictionary<Type, bool>();

	static bool Tappable(GameObject go)
	{
		bool any = false;
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is Collider && !((Collider)c).enabled) return false;
			if (c is MonoBehaviour && HasOnClick(c.GetType())) any = true;
		}
		return any;
	}

	static bool HasOnClick(Type type)
	{
		bool has;
		if (hasOnClick.TryGetValue(type, out has)) return has;
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && !has; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == "OnClick" && m.GetParameters().Length == 0) { has = true; break; }
		hasOnClick[type] = has;
		return has;
	}
}
