using UnityEngine;

/// <summary>A hit point bar with its "current/max" label (the numbers may be hidden), and where heals show.</summary>
public class HpBar : MonoBehaviour
{
	public UIProgressBar bar;
	public UILabel label;
	public Transform healPos;

	public int current;
	public int max;

	public int HP { get { return current; } }
	public int Max { get { return max; } }

	public void Set(int current, int max, bool showNumber)
	{
		this.current = current;
		this.max = max;
		if (bar != null) bar.value = max <= 0 ? 0f : Mathf.Clamp01((float)current / max);
		if (label != null) label.text = showNumber ? current + "/" + max : string.Empty;
	}

	/// <summary>Shows hp over max with the numbers.</summary>
	public void Set(int hp, int max)
	{
		Set(hp, max, true);
	}
}
