/*
 * Slides one widget vertically between editable hidden and shown y positions. ShowUI and HideUI
 * snap it instantly. Move stores the two endpoints for the chosen direction, and the base
 * coroutine then calls Lerp each frame with a curved t that places the widget.
 */
using UnityEngine;
using System.Collections;

public class DetailBottomUI : DetailUI
{
	public UIWidget					ui;

	public float					hidePosyY = -500F;
	public float					showPosyY =    0F;

	public override void ShowUI(){base.ShowUI();ui.transform.localPosition = new Vector3(0F, showPosyY, 0F);}
	public override void HideUI(){base.HideUI();ui.transform.localPosition = new Vector3(0F, hidePosyY, 0F);}

	private float		fromPosyY;
	private float		toPosyY;

	protected override IEnumerator Move(bool forward, float dur = 0.3F, float delay = 0F)
	{
		// forward=true runs from hidden to shown, false from shown to hidden, so toPosyY is the
		// other endpoint.
		this.fromPosyY =  forward ? hidePosyY : showPosyY;
		this.toPosyY   = !forward ? hidePosyY : showPosyY;
		//這邊先設置要移動的兩個<y position>
		return base.Move(forward, dur, delay);
		//基類別提供了curve 的設置
		//所以這邊可以直接使用增加了curve 的Move 方法
		//不需要自已另外用for 函式去模擬curve
	}

	protected override void Lerp(bool forward, float t)
	{
		base.Lerp(forward, t);
		//curve if any
		float posY = Mathf.LerpUnclamped(this.fromPosyY, this.toPosyY, t);
		//move bar
		this.ui.transform.localPosition = new Vector3(0F, posY, 0F);
	}
}
