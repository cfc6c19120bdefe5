/*
 * Keeps the container sized to hold title and value side by side, e.g. widths 100 and 60 give 160
 * with the taller height. Update resizes only on mismatch, and resize then notifies
 * valueUIResized.
 */
using UnityEngine;

public class WidgetValueUI : MonoBehaviour
{
	public delegate void ResizeDelegate();
	public ResizeDelegate valueUIResized;

	public UIWidget container;

	[SerializeField] protected UIWidget title;
	[SerializeField] protected UIWidget value;

	void Start ()
	{
	}

	void Update ()
	{
		if(container.width != title.width + value.width || container.height != Mathf.Max(title.height, value.height))
		{
			resize();
		}
	}

	public void resize()
	{
		container.width = title.width + value.width;
		container.height = Mathf.Max(title.height, value.height);

		if(valueUIResized != null)
			valueUIResized();
	}
}
