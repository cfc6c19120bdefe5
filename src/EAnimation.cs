using UnityEngine;

/// <summary>The sizes and times of the menus' small animations.</summary>
public static class EAnimation
{
	/// <summary>The "New" badge of a battle not played yet pulses up to this scale and back.</summary>
	public static readonly Vector3 BATTLE_SELECTION_NEW_ICON_SCALE = new Vector3(1.2f, 1.2f, 1f);
	public const float BATTLE_SELECTION_NEW_ICON_SCALE_TWEEN_DURATION = 0.5f;
}
