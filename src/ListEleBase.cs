using UnityEngine;

/// <summary>The base of a list's row: its place in the list.</summary>
public class ListEleBase : MonoBehaviour
{
	public int EleIndex;
}
