using UnityEngine;

/// <summary>The battle's background: its red low-HP warning, the dimming during skills, and the wave transition.</summary>
public class Field : MonoBehaviour
{
    public bool IsRed { get; private set; }
    public bool IsDark { get; private set; }
    public bool InTransition { get; private set; }

    public void RedPlay() { IsRed = true; }
    public void StopRedPlay() { IsRed = false; }
    public void darkPlay() { IsDark = true; }
    public void resumeDarkPlay() { IsDark = false; }
    public void transitionOn(bool on) { InTransition = on; }
}
