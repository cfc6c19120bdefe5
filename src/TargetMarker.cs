using UnityEngine;

/// <summary>The mark over a targeted enemy, with its order among the targets.</summary>
public class TargetMarker : MonoBehaviour
{
    public UILabel orderLabel;
    public bool IsOn { get; private set; }
    public int Order { get; private set; }

    public void On() { IsOn = true; if (orderLabel != null) orderLabel.gameObject.SetActive(true); }
    public void Off() { IsOn = false; if (orderLabel != null) orderLabel.gameObject.SetActive(false); }

    public void SetOrder(int order)
    {
        Order = order;
        if (orderLabel != null) orderLabel.text = (order + 1).ToString();
    }
}
