using UnityEngine;

/// <summary>Game analytics: the session starts once the player reaches the menu (events go to the log).</summary>
public static partial class GA
{
    public static bool started;

    public static void Start()
    {
        started = true;
        Debug.Log("GA: session started");
    }
}
