using UnityEngine;

/// <summary>The alert that asks to cast a pet's skill; cancel closes it.</summary>
public class SkillAlert : MonoBehaviour
{
    public void OnClick_Cancel()
    {
        Destroy(gameObject);
    }
}
