using UnityEngine;

/// <summary>The detail page's voice box: plays the pet's voice line (Sounds/voice/pet_ID) on the sound manager's voice source.</summary>
public class PetDetailVoice : MonoBehaviour
{
    public string petId = string.Empty;

    public void Load(string id)
    {
        petId = id;
    }

    void OnClick()
    {
        AudioSource voice = SoundManger.SharedInstance.voiceSource;
        voice.clip = Resources.Load<AudioClip>("Sounds/voice/pet_" + petId);
        voice.Play();
    }
}
