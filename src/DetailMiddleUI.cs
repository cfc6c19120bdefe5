/*
 * Moves two widgets apart and back together horizontally, with left mirroring right around x=0.
 * ShowUI centres both, and HideUI pushes them 320 units outward. Move sets the distance endpoints
 * and the base coroutine drives Lerp, which places left at -x and right at +x.
 */
using UnityEngine;
using System.Collections;

public abstract class DetailMiddleUI : DetailUI
{
	public UIWidget					left;
	public UIWidget					right;

	public override void ShowUI(){base.ShowUI(); left.transform.localPosition = Vector3.zero; right.transform.localPosition = Vector3.zero;}
	public override void HideUI(){base.HideUI();left.transform.localPosition = new Vector3(-320F, 0F, 0F);right.transform.localPosition = new Vector3( 320F, 0F, 0F);}

	private float					fromX;
	private float					toX;
	protected override IEnumerator Move	(bool forward, float dur = 0.3F, float delay = 0)
	{
		// These are distances, not positions: forward goes from 320 (apart) to 0 (together), e.g.
		// t=0.5 puts left at -160 and right at 160.
		this.fromX = forward ? 320F       : 0F;
		this.toX   = forward ? 0F         : 320F;
		return base.Move(forward, dur, delay);
		//基類別提供了curve 的設置
		//所以這邊可以直接使用增加了curve 的Move 方法
		//不需要自已另外用for 函式去模擬curve
	}

	protected override void Lerp(bool forward, float t)
	{
		base.Lerp(forward, t);
		//base class has animation curve
		float x = Mathf.LerpUnclamped(this.fromX, this.toX, t);
		//move image
		this.left	.transform.localPosition = new Vector3(-x, 0F, 0F);
		this.right	.transform.localPosition = new Vector3( x, 0F, 0F);
	}
}
