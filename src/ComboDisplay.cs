/*
 * Shows the combo count in a label by activating this object, and hides it by deactivating the
 * object.
 */
using UnityEngine;

/// <summary>The combo count shown during a move.</summary>
public class ComboDisplay : MonoBehaviour
{
    public UILabel label;

    public void Show(int combo)
    {
        gameObject.SetActive(true);
        if (label != null) label.text = combo.ToString();
    }

    public void Hide(bool instant = false, float delay = 0f)
    {
        gameObject.SetActive(false);
    }
}
