using UnityEngine;

/// <summary>
/// The guild boss's co-op socket: it is there (Instance) only while a guild boss battle is being
/// prepared; the team page enables its battle button by it.
/// </summary>
public class CoopBossSocket : MonoBehaviour
{
	public static CoopBossSocket Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}
}
