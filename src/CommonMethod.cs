using UnityEngine;

/// <summary>Page helpers the screens share.</summary>
public static partial class CommonMethod
{
    /// <summary>Opens a popup page: a copy of the prefab on top of the UI root (or at the top when there is none).</summary>
    public static GameObject ShowPopUpPage(GameObject prefab)
    {
        GameObject root = GameObject.Find("UI Root");
        GameObject page = Object.Instantiate(prefab);
        page.name = prefab.name;
        if (root != null) page.transform.SetParent(root.transform, false);
        page.SetActive(true);
        return page;
    }

    /// <summary>Moves the object to the local position pos over the duration (after delay seconds).</summary>
    public static TweenPosition moveTo(GameObject go, Vector3 pos, float duration, float delay = 0f, UITweener.Style style = UITweener.Style.Once, UITweener.Method method = UITweener.Method.Linear)
    {
        TweenPosition tween = TweenPosition.Begin(go, duration, pos);
        tween.delay = delay;
        tween.style = style;
        tween.method = method;
        return tween;
    }

    /// <summary>Fades the object's widgets to alpha over the duration (after delay seconds); onFinished runs at the end.</summary>
    public static TweenAlpha faldInOut(GameObject go, float alpha, float duration = 0.3f, float delay = 0f, UITweener.Style style = UITweener.Style.Once, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback onFinished = null)
    {
        TweenAlpha tween = TweenAlpha.Begin(go, duration, alpha);
        tween.delay = delay;
        tween.style = style;
        tween.method = method;
        if (onFinished != null) tween.SetOnFinished(onFinished);
        return tween;
    }

	/// <summary>Shows the popup prefab over the screen (as ShowPopUpPage(prefab)); with animation it scales in.</summary>
	public static GameObject ShowPopUpPage(GameObject prefab, bool withAnimation)
	{
		GameObject page = ShowPopUpPage(prefab);
		if (withAnimation)
		{
			Vector3 scale = page.transform.localScale;
			page.transform.localScale = scale * 0.8f;
			TweenScale.Begin(page, 0.15f, scale);
		}
		return page;
	}

    /// <summary>Scales the object to the scale over the duration (after the delay).</summary>
    public static TweenScale scaleTo(GameObject go, Vector3 scale, float duration, float delay = 0f, UITweener.Style style = UITweener.Style.Once, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback onFinished = null)
    {
        TweenScale tween = TweenScale.Begin(go, duration, scale);
        tween.delay = delay;
        tween.style = style;
        tween.method = method;
        if (onFinished != null) EventDelegate.Add(tween.onFinished, onFinished);
        return tween;
    }
}
