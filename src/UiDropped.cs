using UnityEngine;

/// <summary>What a battle drops (coins, chests): each drop adds to the count shown.</summary>
public class UiDropped : MonoBehaviour
{
    public UIWidget widget;
    public UILabel change;
    public int Count { get; private set; }

    public virtual void Drop(Vector3 from, int amount)
    {
        Count += amount;
        if (change != null) change.text = Count.ToString();
    }
}
