using UnityEngine;

/// <summary>The popup of a pet's details shown on a long press in battle.</summary>
public class PetBattleDetailPopup : MonoBehaviour
{
}
