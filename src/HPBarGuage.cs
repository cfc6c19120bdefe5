/*
 * Keeps an HP fraction clamped to the range 0 to 1 and shows it as the gauge sprite's fill amount.
 */
using UnityEngine;

/// <summary>An enemy's own HP gauge.</summary>
public class HPBarGuage : MonoBehaviour
{
    public UISprite GuageSprite;
    public UISprite MidSprite;
    public UISprite MidSprite2;
    public float Progress { get; private set; } = 1f;

    public void setProgress(float value, float duration)
    {
        // Example: 1.4 becomes 1 and -0.2 becomes 0.
        Progress = Mathf.Clamp01(value);
        if (GuageSprite != null) GuageSprite.fillAmount = Progress;
    }
}
