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
        btn_changeTeam,
        func_buy_success,
        reward_getAll,
        btn_footer,
        popup_close,
        battle_success,
        battle_fail_01,
        battle_fail_02,
        battle_boss_wave,
        battle_turn_end,
        battle_acc_rank_up,
        func_guild_buildingLevelUp,
        btn_battle,
        func_pet_starUp,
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

	/// <summary>Loads the sound file (under Sounds/) onto the source and plays it.</summary>
	public IEnumerator PlayClip(AudioSource source, string file, bool cache = false)
	{
		AudioClip clip = Resources.Load<AudioClip>("Sounds/" + file);
		yield return null;
		if (source == null) yield break;
		source.clip = clip;
		source.Play();
	}

	/// <summary>The main scene's music (under Sounds/).</summary>
	public const string MainSceneBackgroundMusicName = "BGM/MainScene";

	/// <summary>Sets the three sources' volumes from the stored settings (music, effects, voice).</summary>
	public void ResetVolumn()
	{
		_bgmAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingBGM].AsFloat;
		_sfxAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
		voiceSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingVoice].AsFloat;
	}

	/// <summary>The music is paused (PauseBackgroundMusic) until ResumeBackgroundMusic.</summary>
	public bool isBGMPause;

	/// <summary>Plays the music file (under Sounds/) in a loop on the music source, in place of what played.</summary>
	public static void PlayBackgroundMusic(string file)
	{
		SoundManger s = SharedInstance;
		s.isBGMPause = false;
		s._bgmAudioSource.Stop();
		s._bgmAudioSource.loop = true;
		s.StartCoroutine(s.PlayClip(s._bgmAudioSource, file));
	}

	/// <summary>Plays a jingle (a sound effect, under Sounds/SFX/) once on the music source, in place of the music.</summary>
	public static void PlayBackgroundMusic(SoundEffectType type)
	{
		SoundManger s = SharedInstance;
		s.isBGMPause = false;
		s._bgmAudioSource.Stop();
		s._bgmAudioSource.loop = false;
		s.StartCoroutine(s.PlayClip(s._bgmAudioSource, "SFX/" + type));
	}

	public static void PauseBackgroundMusic()
	{
		SoundManger s = SharedInstance;
		s._bgmAudioSource.Pause();
		s.isBGMPause = true;
	}

	/// <summary>Plays on from where PauseBackgroundMusic left the music.</summary>
	public static void ResumeBackgroundMusic()
	{
		SoundManger s = SharedInstance;
		if (!s.isBGMPause) return;
		s.isBGMPause = false;
		s._bgmAudioSource.Play();
	}

	/// <summary>Plays a voice file (under Sounds/) on the voice source; stopOthers first stops the sound effects.</summary>
	public void PlayVoice(string file, bool stopOthers)
	{
		if (stopOthers) StopSource();
		voiceSource.Stop();
		StartCoroutine(PlayClip(voiceSource, file.TrimStart('/')));
	}

	public void StopVoice()
	{
		voiceSource.Stop();
	}

	/// <summary>Stops the sound effects that play.</summary>
	public void StopSource()
	{
		_sfxAudioSource.Stop();
	}

	/// <summary>Stops the music and lets its clip go (the next scene loads its own).</summary>
	public void UnloadBGM()
	{
		_bgmAudioSource.Stop();
		_bgmAudioSource.clip = null;
		isBGMPause = false;
	}

	/// <summary>Stops the music now playing (its clip stays for a later resume).</summary>
	public void StopCurrentBackgroundMusic()
	{
		_bgmAudioSource.Stop();
	}

	/// <summary>Stops the sound effects and lets their clip go.</summary>
	public void UnloadSFX()
	{
		_sfxAudioSource.Stop();
		_sfxAudioSource.clip = null;
	}
}
