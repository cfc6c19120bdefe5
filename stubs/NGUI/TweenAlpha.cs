// Stand-in for NGUI's TweenAlpha: fades the alpha of its object's widget or panel (or of the first one under
// it) from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	UIRect mRect;

	UIRect target
	{
		get
		{
			if (mRect == null) mRect = NGUITools.FindHereOrBelow<UIRect>(gameObject);
			return mRect;
		}
	}

	public float value
	{
		get { UIRect r = target; return r != null ? r.alpha : 1f; }
		set { UIRect r = target; if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	static public TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.BeginDone();
		return comp;
	}
}
