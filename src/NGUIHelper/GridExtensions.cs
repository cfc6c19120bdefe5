using UnityEngine;

namespace NGUIHelper
{
	/// <summary>The game's helpers for NGUI grids.</summary>
	public static class GridExtensions
	{
		/// <summary>Destroys every child of the grid (at once, so that a refill starts from an empty grid).</summary>
		public static void RemoveAllChild(this UIGrid grid)
		{
			Transform t = grid.transform;
			for (int i = t.childCount - 1; i >= 0; i--)
			{
				GameObject child = t.GetChild(i).gameObject;
				child.transform.SetParent(null, false);
				Object.Destroy(child);
			}
		}
	}
}
