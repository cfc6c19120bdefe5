using System.Collections;
using UnityEngine;

/// <summary>Effects played over the menus' widgets.</summary>
public static class AnimationManager
{
	/// <summary>
	/// The level-up (unlock) effect: an effect object under the target at the offset, drawn at the
	/// depth given, that scales in over the duration and is then taken away.
	/// </summary>
	public static IEnumerator PlayLevelUpAnimation(Transform target, float duration, Vector3 offset, int depth)
	{
		if (target == null) yield break;
		GameObject prefab = Resources.Load("Prefabs/Effects/LevelUpEffect") as GameObject;
		GameObject effect = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject("LevelUpEffect");
		effect.name = "LevelUpEffect";
		effect.transform.SetParent(target, false);
		effect.transform.localPosition = offset;
		UIPanel panel = effect.GetComponent<UIPanel>();
		if (panel != null) panel.depth = depth;
		effect.transform.localScale = Vector3.zero;
		TweenScale.Begin(effect, duration, Vector3.one);
		yield return new WaitForSeconds(duration);
		Object.Destroy(effect);
	}
}
