using UnityEngine;

/// <summary>The prefabs the tutorial battle shows over the board: the finger that draws a link and the tap hint.</summary>
public static class Prefabs
{
	public static GameObject guideFinger { get { return Resources.Load<GameObject>("Prefabs/UserGuide/GuideFinger"); } }
	public static GameObject guideTap { get { return Resources.Load<GameObject>("Prefabs/UserGuide/GuideTap"); } }
}
