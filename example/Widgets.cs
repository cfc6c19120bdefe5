// The device's view of NGUI widgets for the typed commands: what a widget shows, and typing into an input.
using UnityEngine;

static class Widgets
{
	// Extra text that `screen` prints beside an object: a label's text, a sprite's name.
	public static string Describe(GameObject go) { return null; }

	// Sets the UIInput on the object to the text and submits it; false when it holds none.
	public static bool Type(GameObject go, string text) { return false; }
}
