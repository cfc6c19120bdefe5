/*
 * Plays sound files on throwaway AudioSource components added to this GameObject, one per call. A
 * coroutine loads each clip through SoundManger and keeps the source in the sources list if it
 * starts within a second; otherwise the source is destroyed. Update reaps finished or clipless
 * sources every frame unless a pause is in effect, and the stop, pause and resume methods act on
 * every kept source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PlaySFX : MonoBehaviour
{
    /// <summary>
    /// Set by PauseAll and cleared by StopAll and ResumeAll. While it is true, Update keeps stopped
    /// sources so that paused ones are not reaped.
    /// </summary>
    private bool isPause;
    public List<AudioSource> sources = new List<AudioSource>();
    public AudioSource Play(string file, bool cache = false)
    {
        if (file != null) {
            // Line breaks are trimmed before the empty check, so a name made only of line breaks
            // returns null without adding a component.
            file = file.Trim(new char[] { '\r', '\n' });
        }
        if (string.IsNullOrEmpty(file)) return null;
        AudioSource source = gameObject.AddComponent<AudioSource>();
        if (source != null)
        {
            StartCoroutine(Play(source, file, cache));
        }
        return source;
    }
    /// <summary>
    /// SFX asks for clip caching while Voice does not, and each sets the volume from its own local
    /// setting.
    /// </summary>
    public void SFX(string file)
    {
        AudioSource source = Play(file, true);
        if (source != null)
        {
            source.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
        }
    }
    public void Voice(string file)
    {
        AudioSource source = Play(file);
        if (source != null)
        {
            source.volume = Config.CurrentSetting[ConfigKey.kLocalSettingVoice].AsFloat;
        }
    }
    IEnumerator Play(AudioSource source, string file, bool cache = false)
    {
        yield return StartCoroutine(SoundManger.SharedInstance.PlayClip(source, file, cache));
        float tm = Time.time;
        while (!source.isPlaying && (Time.time - tm).CompareTo(1) < 0) yield return null;
        if (source.isPlaying)
        {
            sources.Add(source);
        }
        else
        {
            Destroy(source);
        }
    }
    private int iDel = 0;
    void Update()
    {
        iDel = 0;
        // The index advances only when nothing is removed, because RemoveAt shifts the next entry
        // into the current slot.
        while (iDel < sources.Count)
        {
            if (sources[iDel] == null)
            {
                sources.RemoveAt(iDel); continue;
            }
            if (sources[iDel].clip == null || (!sources[iDel].isPlaying && !isPause))
            {
                sources[iDel].Stop();
                sources[iDel].clip = null;
                Destroy(sources[iDel]);
                sources.RemoveAt(iDel);
            }
            else
            {
                iDel++;
            }
        }
    }
    public void StopAll() 
    { 
        isPause = false;
        foreach (AudioSource s in sources)
            s.Stop();
    }
    public void PauseAll() 
    {
        isPause = true;
        foreach (AudioSource s in sources)
            s.Pause();
    }
    public void ResumeAll() 
    {
        isPause = false;
        foreach (AudioSource s in sources)
            s.UnPause();
    }
}
