using UnityEngine;

/// <summary>A drag area that scrolls the scroll view it targets; its box follows the view's panel.</summary>
public class SymeniaDragScrollView : MonoBehaviour
{
    public UIScrollView TargetScrollView;

    /// <summary>Sizes the drag box to the target view's panel.</summary>
    public void resizeCollisionBox()
    {
        if (TargetScrollView == null) return;
        UIPanel panel = TargetScrollView.GetComponent<UIPanel>();
        BoxCollider box = GetComponent<BoxCollider>();
        if (panel != null && box != null) box.size = new Vector3(panel.width, panel.height, 0f);
    }
}
