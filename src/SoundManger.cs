using System.Collections;
using UnityEngine;

/// <summary>The game's sound: background music, sound effects and voices, each on its own source.</summary>
public partial class SoundManger : MonoBehaviour
{
    public enum SoundEffectType
    {
        btn_confirm,
        btn_cancel,
        btn_back,
        btn_nonFooter,
        btn_blocked,
        btn_valueChange,
    }

    public AudioSource _bgmAudioSource;
    public AudioSource _sfxAudioSource;
    public AudioSource voiceSource;

    static SoundManger instance;

    public static SoundManger SharedInstance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SoundManger");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundManger>();
                instance._bgmAudioSource = go.AddComponent<AudioSource>();
                instance._bgmAudioSource.loop = true;
                instance._sfxAudioSource = go.AddComponent<AudioSource>();
                instance.voiceSource = go.AddComponent<AudioSource>();
            }
            return instance;
        }
    }

    public static void PlaySound(SoundEffectType type)
    {
        AudioSource sfx = SharedInstance._sfxAudioSource;
        sfx.PlayOneShot(Resources.Load<AudioClip>("Sounds/SFX/" + type), sfx.volume);
    }

    public static void StopBackgroundMusic()
    {
        SharedInstance._bgmAudioSource.Stop();
    }

    /// <summary>Lowers the music to silence over the duration, then stops it at its set volume.</summary>
    public static void BGM_FadeOut(float duration)
    {
        SharedInstance.StartCoroutine(SharedInstance.FadeOut(duration));
    }

    IEnumerator FadeOut(float duration)
    {
        float volume = _bgmAudioSource.volume;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            _bgmAudioSource.volume = volume * (1f - t / duration);
            yield return null;
        }
        _bgmAudioSource.Stop();
        _bgmAudioSource.volume = volume;
    }
}
