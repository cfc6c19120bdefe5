using UnityEngine;

/// <summary>The menu's navigation bar (the login scene holds one; the main scene's pages fill it in).</summary>
public partial class NavBar : MonoBehaviour
{

	/// <summary>The menu's navigation bar now on screen (null when none is).</summary>
	public static NavBar shardedNavBar;

	/// <summary>A full-screen cover that swallows taps while something must not be interrupted.</summary>
	public GameObject blocker;

	int blockCount;

	void Awake()
	{
		shardedNavBar = this;
	}

	void OnDestroy()
	{
		if (shardedNavBar == this) shardedNavBar = null;
	}

	/// <summary>Covers the screen; each call needs its DisableBlocker.</summary>
	public void EnableBlocker()
	{
		blockCount++;
		if (blocker != null) blocker.SetActive(true);
	}

	/// <summary>Takes one cover away; the screen is free again once every EnableBlocker is matched.</summary>
	public void DisableBlocker()
	{
		if (blockCount > 0) blockCount--;
		if (blockCount == 0 && blocker != null) blocker.SetActive(false);
	}

	public bool isBlocking { get { return blockCount > 0; } }
}
