// Stand-in for NGUI's TweenColor: changes the colour of its object's widget (or of the first one under it)
// from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	UIWidget target
	{
		get
		{
			if (mWidget == null) mWidget = NGUITools.FindHereOrBelow<UIWidget>(gameObject);
			return mWidget;
		}
	}

	public Color value
	{
		get { UIWidget w = target; return w != null ? w.color : Color.white; }
		set { UIWidget w = target; if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	static public TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp.BeginDone();
		return comp;
	}
}
