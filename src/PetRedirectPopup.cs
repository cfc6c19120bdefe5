using UnityEngine;

/// <summary>Beside the redirect popup of a pet: when the player comes back from where the pet's fragments are earned, the detail page redraws.</summary>
public class PetRedirectPopup : MonoBehaviour
{
    public delegate void updateDetailDelegate(bool isForcedUpdate);
    public updateDetailDelegate updateDetail;

    void OnDestroy()
    {
        if (updateDetail != null) updateDetail(true);
    }
}
