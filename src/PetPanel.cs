using UnityEngine;

/// <summary>The holder of a pet in battle: it stands at its standby position.</summary>
public partial class PetPanel : MonoBehaviour
{
    public GameObject _petObject;

    /// <summary>The pet of the panel's model.</summary>
    public Pet PetObj { get { return _petObject != null ? _petObject.GetComponent<Pet>() : null; } }

    public void setStandByPostion(Vector3 position)
    {
        transform.localPosition = position;
        if (_petObject != null)
        {
            var pet = _petObject.GetComponent<Pet>();
            if (pet != null) pet._standbyPosition = position;
        }
    }

	public bool IsPlayer { get; private set; }

	/// <summary>Marks the holder as the player's side (its pet faces the enemies).</summary>
	public void setIsPlayer(bool isPlayer)
	{
		IsPlayer = isPlayer;
	}
}
