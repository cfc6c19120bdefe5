using UnityEngine;

/// <summary>A small label that pops up at a position on a panel and goes.</summary>
public class DamageLabel : MonoBehaviour
{
    public void Pop(string text, GameObject panel, Vector3 from)
    {
        var label = NGUITools.AddMissingComponent<UILabel>(gameObject);
        label.text = text;
        transform.localPosition = from;
        Destroy(gameObject, 1.5f);
    }
}
