using UnityEngine;
using System.Collections;

public class load : MonoBehaviour {



	// Use this for initialization

	IEnumerator Start () {
		WWW www = new WWW("file:///C://Users/Admin/Downloads/08dea831f7c8ec51911d2d5eabb604189cec462f.unity3d");
		yield return www;
		// On failure the error is logged and the coroutine ends before assetBundle is read.
		if(www.error != null) {
			Debug.LogError(www.error);
			yield break;
		}
		Instantiate (www.assetBundle.mainAsset);
		Debug.Log("Loaded");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
