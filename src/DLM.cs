using UnityEngine;

/// <summary>Shared yield instructions, so coroutines do not make new ones each frame.</summary>
public static partial class DLM
{
    public static readonly WaitForEndOfFrame EOF = new WaitForEndOfFrame();
    public static readonly WaitForSeconds W01 = new WaitForSeconds(0.1f);
}
