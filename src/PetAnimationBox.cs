using UnityEngine;

/// <summary>A box on the summon page that shows a pet's animation (PetSpine, null when none is loaded).</summary>
public class PetAnimationBox : MonoBehaviour
{
    public Pet PetSpine;
}
