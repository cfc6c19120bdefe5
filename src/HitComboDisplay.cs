/*
 * Counts an attack's hits, showing the running total on a label; Hide resets the count and hides
 * the display.
 */
using UnityEngine;

/// <summary>The count of hits of an attack.</summary>
public class HitComboDisplay : MonoBehaviour
{
    public UILabel label;
    public int Hits { get; private set; }

    public void Add()
    {
        Hits++;
        // Without a label, hits are still counted.
        if (label != null) label.text = Hits.ToString();
    }

    public void Hide()
    {
        Hits = 0;
        gameObject.SetActive(false);
    }
}
