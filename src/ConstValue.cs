using UnityEngine;

/// <summary>Values the screens share.</summary>
public static class ConstValue
{
	/// <summary>The colour of a bottom tab whose system is still locked.</summary>
	public static readonly Color defaultBlockSysColor = new Color(0.4f, 0.4f, 0.4f, 1f);
}
