using UnityEngine;

/// <summary>
/// Empty behaviour with no logic.
/// </summary>
public class RedirectNode : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
