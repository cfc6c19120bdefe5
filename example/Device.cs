// The device's screen and touch for the typed commands of the host (example/Program.cs) and the tests: finds the
// active objects a finger reaches (not under a zero scale, no collider off, no disabled button), taps, drags, types,
// calls a wired handler, presses back, runs the player loop and prints the screen. Each command answers what it did.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Device
{
	// Runs one typed command and answers what it did (also written to the console); "quit" asks the host to end.
	public static string Run(string line)
	{
		said.Clear();
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return "";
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
				Say("pressed back");
				break;
			case "wait":
				float seconds;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
				{
					Say("usage: wait SECONDS");
					break;
				}
				Engine.Run(seconds);
				Say(string.Format(CultureInfo.InvariantCulture, "waited {0} s (frame {1}, time {2:0.###})", seconds, Time.frameCount, Time.time));
				break;
			case "drag": Drag(rest); break;
			case "screen": PrintScreen(); break;
			case "quit": Quit = true; break;
			default: Say("unknown command: " + command); break;
		}
		return said.ToString();
	}

	// True once "quit" is typed.
	public static bool Quit;

	static readonly StringBuilder said = new StringBuilder();

	static void Say(string text)
	{
		said.AppendLine(text);
		Console.WriteLine(text);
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

	// Whether the object's name, or path, ends with NAME.
	static bool Matches(GameObject go, string name)
	{
		string path = PathOf(go);
		return path == name || path.EndsWith("/" + name);
	}

	// Why a finger can't reach the object (null when it can): under a zero scale it has no size on the screen;
	// a collider that is off, or a disabled button (NGUI turns its collider off), takes no touch.
	static string Unreachable(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
			if (t.localScale.x == 0f || t.localScale.y == 0f) return "at zero scale";
		foreach (Collider c in go.GetComponents<Collider>())
			if (!c.enabled) return "its collider is off";
		foreach (UIButton b in go.GetComponents<UIButton>())
			if (b.enabled && !b.isEnabled) return "its button is disabled";
		return null;
	}

	// The object a finger reaches at NAME (its name or path ends with NAME): of several, the last in the tree (the one
	// on top) that takes a touch; null (and said why, unless quiet) when none.
	static GameObject FindTouchable(string name, bool quiet = false)
	{
		GameObject found = null, blocked = null;
		foreach (GameObject go in AllActive())
		{
			if (!Matches(go, name)) continue;
			if (Unreachable(go) == null) found = go;
			else blocked = go;
		}
		if (found != null || quiet) return found;
		if (blocked != null) Say("nothing to touch there: " + PathOf(blocked) + " (" + Unreachable(blocked) + ")");
		else Say("no such object: " + name);
		return null;
	}

	// ----- commands -----

	static void Tap(string name)
	{
		if (TapSlider(name)) return;
		GameObject go = FindTouchable(name);
		if (go == null) return;
		Say("tapped " + PathOf(go));
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Step();
	}

	// "tap NAME AT" on a slider: a finger pressed and lifted at AT (0 to 1) along it from its start, the point on the
	// screen along its foreground widget (NGUI's OnPress, OnPress(false), OnClick there); false when NAME is no slider.
	static bool TapSlider(string rest)
	{
		int space = rest.LastIndexOf(' ');
		float at;
		if (space < 0 || !float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out at) || at < 0f || at > 1f)
			return false;
		GameObject go = FindTouchable(rest.Substring(0, space), true);
		UISlider slider = go == null ? null : go.GetComponent<UISlider>();
		if (slider == null || slider.foregroundWidget == null) return false;
		UIWidget fg = slider.foregroundWidget;
		UICamera.lastEventPosition = fg.transform.TransformPoint(new Vector3((at - fg.pivotOffset.x) * fg.width, 0f, 0f));
		Say("tapped " + PathOf(go) + " at " + at.ToString(CultureInfo.InvariantCulture));
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Step();
		return true;
	}

	// A finger pressed on A, drawn over B, C, .. and lifted (NGUI's OnPress, OnDragOver, OnPress(false)).
	static void Drag(string rest)
	{
		string[] names = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (names.Length == 0)
		{
			Say("usage: drag A B C ..");
			return;
		}
		GameObject[] path = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			path[i] = FindTouchable(names[i]);
			if (path[i] == null) return;
		}
		path[0].SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		for (int i = 1; i < path.Length; i++) path[i].SendMessage("OnDragOver", path[0], SendMessageOptions.DontRequireReceiver);
		path[0].SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		Say("dragged " + string.Join(" > ", Array.ConvertAll(path, PathOf)));
		Engine.Step();
	}

	static void TypeText(string rest)
	{
		string[] parts = rest.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
		{
			Say("usage: type NAME TEXT");
			return;
		}
		GameObject go = FindTouchable(parts[0]);
		if (go == null) return;
		string text = parts.Length > 1 ? parts[1] : "";
		if (Widgets.Type(go, text)) Say("typed into " + PathOf(go));
		else Say("no input on " + PathOf(go));
		Engine.Step();
	}

	static void Call(string rest)
	{
		string[] words = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		int dot = words.Length == 0 ? -1 : words[0].LastIndexOf('.');
		if (dot <= 0)
		{
			Say("usage: call Type.Method [args]");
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
			Say("no active " + typeName);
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
			Say("no method " + typeName + "." + methodName + " taking " + args.Length + " argument(s)");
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
			Say("called " + typeName + "." + methodName + ": " + inner.GetType().Name + ": " + inner.Message);
			Engine.Step();
			return;
		}
		if (result is IEnumerator && target is MonoBehaviour)
		{
			((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			Say("called " + typeName + "." + methodName + " (coroutine started)");
		}
		else if (method.ReturnType == typeof(void)) Say("called " + typeName + "." + methodName);
		else Say("called " + typeName + "." + methodName + " -> " + (result == null ? "null" : result.ToString()));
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
		Say(line);
		for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
	}

	static readonly Dictionary<Type, bool> hasOnClick = new Dictionary<Type, bool>();

	static bool Tappable(GameObject go)
	{
		if (Unreachable(go) != null) return false;
		foreach (Component c in go.GetComponents<Component>())
			if (c is MonoBehaviour && HasOnClick(c.GetType())) return true;
		return false;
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
