// The device's view of NGUI widgets for the typed commands: what a widget shows, and typing into an input.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Widgets
{
	// Extra text that `screen` prints beside an object: a label's text, a sprite's name, an input's value,
	// a toggle's state, a bar's value, a popup's choice; null when it shows none of these.
	public static string Describe(GameObject go)
	{
		if (go == null) return null;
		List<string> parts = new List<string>();
		foreach (Component c in go.GetComponents<Component>())
		{
			string part = DescribeOne(c);
			if (part != null) parts.Add(part);
		}
		return parts.Count == 0 ? null : string.Join(", ", parts);
	}

	static string DescribeOne(Component c)
	{
		if (c is UIInput) return "input " + Quote(((UIInput)c).value);
		if (c is UILabel)
		{
			// An input's own label shows its value already.
			if (c.GetComponents<UIInput>().Length > 0) return null;
			return "label " + Quote(((UILabel)c).text);
		}
		if (c is UISprite) return "sprite " + Name(((UISprite)c).spriteName);
		if (c is UITexture) return "texture " + Name(((UITexture)c).mainTexture);
		if (c is UI2DSprite) return "sprite " + Name(((UI2DSprite)c).sprite2D);
		if (c is UIToggle) return ((UIToggle)c).value ? "toggle on" : "toggle off";
		if (c is UISlider) return "slider " + Number(((UISlider)c).value);
		if (c is UIScrollBar) return null;
		if (c is UIProgressBar) return "bar " + Number(((UIProgressBar)c).value);
		if (c is UIPopupList) return "popup " + Quote(((UIPopupList)c).value);
		if (c is UIButton && !((UIButton)c).isEnabled) return "disabled";
		return null;
	}

	static string Quote(string s)
	{
		s = (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n");
		return "\"" + s + "\"";
	}

	static string Name(string s) { return string.IsNullOrEmpty(s) ? "-" : s; }
	static string Name(Object o) { return o == null ? "-" : Name(o.name); }
	static string Number(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

	// Sets the UIInput on the object (or, failing that, the first under it) to the text and submits it;
	// false when there is none.
	public static bool Type(GameObject go, string text)
	{
		if (go == null) return false;
		UIInput[] here = go.GetComponents<UIInput>();
		UIInput input = here.Length > 0 ? here[0] : null;
		if (input == null)
		{
			UIInput[] below = go.GetComponentsInChildren<UIInput>();
			if (below.Length == 0) return false;
			input = below[0];
		}
		input.value = text;
		input.Submit();
		return true;
	}
}
