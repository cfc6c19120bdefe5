/*
 * Builds a label-only object under "UI Root" on each call, tints it from a hex string, optionally
 * plays a sound, and schedules its own destruction after the given duration.
 */
using UnityEngine;

/// <summary>A short message that shows on top of the screen and goes away by itself.</summary>
public partial class PopupAlert : MonoBehaviour
{
    public UILabel label;

    public static PopupAlert ShowAlertMessage(string message, float duration = 2f, string colorHex = "ffffff", int depth = 10002, bool playSound = true)
    {
        GameObject root = GameObject.Find("UI Root");
        GameObject go = new GameObject("PopupAlert");
        if (root != null) go.transform.SetParent(root.transform, false);
        PopupAlert popup = go.AddComponent<PopupAlert>();
        popup.label = go.AddComponent<UILabel>();
        popup.label.text = message;
        // "rrggbb", or "rrggbbaa" with its alpha
        uint rgb = System.Convert.ToUInt32(colorHex, 16);
        float alpha = 1f;
        // With eight digits the low byte is alpha and is shifted off: "ff000080" gives alpha
        // 128/255 and leaves 0xff0000, pure red.
        if (colorHex.Length == 8) { alpha = (rgb & 255) / 255f; rgb >>= 8; }
        popup.label.color = new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, alpha);
        popup.label.depth = depth;
        if (playSound) SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        // The returned popup is destroyed after duration seconds.
        Destroy(go, duration);
        return popup;
    }
}
