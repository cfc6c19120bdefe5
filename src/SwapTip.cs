using UnityEngine;

/// <summary>The tip shown while a skill asks for blocks: how many are left to pick.</summary>
public class SwapTip : MonoBehaviour
{
    public UILabel countLabel;
    public UILabel extraLabel;
    int limit;

    public int LimitCount
    {
        get { return limit; }
        set { limit = value; if (countLabel != null) countLabel.text = value.ToString(); }
    }
}
