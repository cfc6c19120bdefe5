using UnityEngine;

/// <summary>A team or pet number with its icon: speed or battle power.</summary>
public class TeamPropertyIcon : MonoBehaviour
{
    public UISprite icon;
    public UILabel lb_value;

    public TeamPropertyType Type { get; private set; }

    public void Show(TeamPropertyType type, int value)
    {
        Type = type;
        icon.spriteName = "team_property_" + type;
        lb_value.text = value.ToString();
    }

    public void Show(TeamPropertyType type, float value)
    {
        Show(type, Mathf.CeilToInt(value));
    }
}
