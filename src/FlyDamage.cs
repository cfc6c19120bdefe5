using UnityEngine;

/// <summary>A number or word that floats up over a pet (damage, heal, block, a buff's name) and goes.</summary>
public class FlyDamage : MonoBehaviour
{
    public UILabel label;
    public bool isTotal;
    public bool shouldDelay;
    public bool isCritical;
    public bool isBlocked;
    public bool isShieldStore;
    public Vector3 scaleBase = Vector3.one;
    public string Text { get; private set; }

    void Show(string text)
    {
        Text = text;
        if (label == null) label = NGUITools.AddMissingComponent<UILabel>(gameObject);
        label.text = text;
        Destroy(gameObject, 1.5f);
    }

    public void ShowDamage(int damage) { Show((isShieldStore ? "+" : "-") + damage); }
    public void ShowHeal(int heal) { Show("+" + heal); }
    public void ShowBuff(string text) { Show(text); }
    public void ShowBlock() { Show(Localization.Get("block")); }
}
