using UnityEngine;

/// <summary>The voices a pet (a god) plays; StopAll silences them.</summary>
public partial class PetSoundManager : MonoBehaviour
{
    public void StopAll()
    {
        foreach (var a in GetComponentsInChildren<AudioSource>()) a.Stop();
    }

	/// <summary>Plays a pet's sound effect file (under Sounds/).</summary>
	public void SFX(string file)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null) source = gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(Resources.Load<AudioClip>("Sounds" + file), 1f);
	}
}
