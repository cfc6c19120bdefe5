using UnityEngine;

/// <summary>A number label that runs to its target number.</summary>
public class RollingNumber : MonoBehaviour
{
    public UILabel label;
    public int Target { get; private set; }

    public void SetTargetNumber(int target, float duration)
    {
        Target = target;
        if (label != null) label.text = target.ToString();
    }
}
