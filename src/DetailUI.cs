using UnityEngine;
using System.Collections;

/// <summary>
/// 用來控制pet detail v2 中各個方塊
/// pet detail的整體 ui 使用<see cref="DetailBottomUI"/> 來控制
/// 左右兩側的頭像區塊及background 則使用 <see cref="DetailMiddleUI"/> 來控制
/// </summary>
public abstract class DetailUI:MonoBehaviour
{
	public AnimationCurve curve;

	private Coroutine coUiMove;

	/// <summary>
	/// 停止目前進行中的UI移動
	/// </summary>
	public void StopMove()
	{
		if(!ReferenceEquals(coUiMove, null))
		{
			StopCoroutine(coUiMove);
		}//檢查是否要停止上一次的移動
		coUiMove = null;
	}
	
	/// <summary>
	/// 將UI顯示出來
	/// </summary>
	public virtual void ShowUI(){StopMove();}
	
	/// <summary>
	/// 將UI隱藏起來
	/// </summary>
	public virtual void HideUI(){StopMove();}
	
	/// <summary>
	/// 將UI移動到顯示的位置
	/// </summary>
	public void SlideIn(){StopMove();coUiMove = StartCoroutine(this.Move(true));}
	
	/// <summary>
	/// 將UI移動到隱藏的位置
	/// </summary>
	public void SlideOut(){StopMove();coUiMove = StartCoroutine(this.Move(false));}
	
	/// <summary>
	/// Starts at t=0 so the first frame is already in place, then eases over dur seconds through
	/// the curve, and ends exactly at t=1.
	/// </summary>
	protected virtual IEnumerator Move(bool forward, float dur = 0.3F, float delay = 0F)
	{
		this.Lerp(forward, 0F);
		//show/hide 第一個frame要先顯示正確的位置
		//否則會看到跳一下的畫面
		
		
		if(delay.CompareTo(0F) > 0){yield return new WaitForSeconds(delay);}
		
		float startTime		= Time.time;
		float endTime		= startTime + dur;
		WaitForEndOfFrame eof	= new WaitForEndOfFrame();
		// If dur is zero the loop never runs and only the final t=1 position is applied.
		while(Time.time.CompareTo(endTime) < 0)
		{
			float t = Mathf.InverseLerp(startTime, endTime, Time.time);
			t = curve.Evaluate(t);
			//check time
			this.Lerp(forward, t);
			//move background
			yield return eof;
		}
		
		this.Lerp(forward, 1F);
		//要確保值要為1 或是0 才行
	}

	protected virtual void Lerp(bool forward, float t){}//可以讓子類別override 的方法	
}
