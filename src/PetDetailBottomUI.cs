using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 控制pet detail v2 中的所有object
/// v2將所有的border、image放在同一層
/// 控制整體移動的<see cref="PetDetailBottomUI"/> 將會與其它 <see cref="DetailUI"/> 一起移動
/// 而裡面的子方塊<see cref="DetailBox"/> 則是會由內部方法<see cref="PetDetailBottomUI.SlideTo"/> 進行移動
/// 內含 <see cref="UIScrollView"/> viewer、boxes 是物件的名字而不是variable 名
/// </summary>
public class PetDetailBottomUI : DetailBottomUI
{
	/// <summary>
	/// The enum order is also the page order: each page sits 640 pixels further along x.
	/// </summary>
	public enum					DetailBox{ Info, PVP, PVE, GlyphEffect }

	public PetDetailPage_v2		detail;						//內部包含了所有的小方塊
	public UIPanel				panel;						//裡面包含了背景與scroll view 的bar
	public DetailBox			showing;					//<enum> 記錄目前是哪一個被顯示出來
	public UIScrollView			viewer;						//用來製作換頁特效的 scroll view
	public UIWidget				group;						//scroll view 內部被移動的裝飾
	public UISprite				dotInfo;					//<dot> 讓使用者知道目前是哪一頁
	public UISprite				dotPVE;						//<dot> 讓使用者知道目前是哪一頁
	public UISprite				dotPVP;						//<dot> 讓使用者知道目前是哪一頁
	public UISprite				dotGlyph;					//<dot> 讓使用者知道目前是哪一頁
	public UIButton				arrowLeft;					//<button> 讓使用者知道自已可以往哪一邊滑
	public UIButton				arrowRight;					//<button> 讓使用者知道自已可以往哪一邊滑
	public UIWrapContent		wrap;						//由scroll view 取得，因應無限轉圈的方式進行換當操作

	private float		lastX;									//用來計算滑動方向的屬性	
	private float		viewX;									//用來計算滑動方向的屬性	
	private readonly Type typeBox = typeof(DetailBox);			//The type of DetailBox enum ,that can easily use Enum.IsDefined

	public void SetPage(DetailBox page)
	{
		// E.g. PVE (value 2) puts the group at x = 1280.
		float x		= (int)page * 640F;		//計算一頁移動幾個pixel
		this.showing = page;			//記錄目前顯示的頁面

		dotInfo.spriteName = dotPVP.spriteName = dotPVE.spriteName = dotGlyph.spriteName = "Dot_Off";
		GetDot(showing).spriteName = "Dot_On";//讓使用者知道目前頁面所在位置
		this.group.transform.localPosition = new Vector3(x, 285F, 0F);
		this.lastX = viewer.transform.localPosition.x;
		//更新頁面狀態
	}

	protected override IEnumerator Move(bool forward, float dur = 0.3F, float delay = 0F)
	{
		// After the slide the bars are set to 1, then a frame later to 0, so their tweens run
		// downward from 1.
		yield return StartCoroutine(base.Move(forward, dur, delay));
	
		detail.pve.bar.value = 1F;
		detail.pvp.bar.value = 1F;
		//讓內容vector tween 能夠從1 往下降
		yield return new WaitForSeconds(0F);
		
		detail.pve.bar.value = 0F;
		detail.pvp.bar.value = 0F;
		//恢復後讓location 都為0
	}
	
	public void OnClick_Left()
	{
		// Left moves to the next higher page; the arrows are disabled when no page exists beyond
		// the new one.
		int idx = (int)showing + 1;
		if(Enum.IsDefined(this.typeBox, idx))
		{
			this.StartCoroutine(this.SlideTo((DetailBox)idx));//進行slide 動作
			//確認是否要disabled tween
			this.arrowLeft .SetState(Enum.IsDefined(this.typeBox, idx + 1) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
			this.arrowRight.SetState(Enum.IsDefined(this.typeBox, idx - 1) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}
	}
	
	public void OnClick_Right()
	{
		// Right moves to the previous page, mirroring OnClick_Left.
		int idx = (int)showing - 1;
		if(Enum.IsDefined(this.typeBox, idx))
		{
			this.StartCoroutine(this.SlideTo((DetailBox)idx));//進行slide 動作
			//確認是否要disabled tween
			this.arrowLeft .SetState(Enum.IsDefined(this.typeBox, idx + 1) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
			this.arrowRight.SetState(Enum.IsDefined(this.typeBox, idx - 1) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}
	}
	
	public IEnumerator SlideTo(DetailBox to)
	{
		if(showing == to){yield break;}//當目前的頁面與要移動的頁面相同時
		//則不動作

		float startTime	= Time.time;					//for animation curve
		float endTime	= startTime + 0.2F;		//for animation curve
		WaitForEndOfFrame	eof			= new WaitForEndOfFrame();		//重複使用eof 取代new 出新物件
		Vector3		posVec			= this.group.transform.localPosition;
		float		fromX			= posVec.x;										//used from and to
		float		toX				= (int)to * 640F;								//used from and to
		//record
		showing = to;
		dotInfo.spriteName = dotPVP.spriteName = dotPVE.spriteName = dotGlyph.spriteName = "Dot_Off";
		GetDot(showing).spriteName = "Dot_On";
		//讓使用者知道目前顯示哪一頁

		viewer.panel.sortingOrder = 8;
		//換面的時候，讓scroll 狀態能夠被點到
		//否則會被border object 的子object 攔掉
		
		while(Time.time.CompareTo(endTime) < 0)
		{
			float t					= Mathf.InverseLerp				(startTime, endTime, Time.time);
			t						= curve							.Evaluate(t);
			float x					= Mathf.LerpUnclamped(fromX, toX, t);
			this.group.transform.localPosition = new Vector3(x, 285F, 0F);
			yield return eof;
		}
		
		this.group.transform.localPosition = new Vector3(toX, 285F, 0F);
	}
	
	/// <summary>
	/// Unknown values fall back to the Info dot.
	/// </summary>
	private UISprite GetDot(DetailBox which)
	{
		switch (which)
		{
		case DetailBox	.Info	: return dotInfo;
		case DetailBox	.PVE	: return dotPVE;
		case DetailBox	.PVP	: return dotPVP;
		case DetailBox	.GlyphEffect	: return dotGlyph;
		default					: return dotInfo;
		}
	}

	/// <summary>
	/// Works out the page from the scroll view's x only when it moves, lighting the matching dot.
	/// </summary>
	private void Update()//for changed ,then diabled arrow button
	{
		viewX = viewer.transform.localPosition.x;
		if(lastX.CompareTo(viewX) != 0)//只有有移動時進行計算
		{
			dotInfo.spriteName = dotPVP.spriteName = dotPVE.spriteName = dotGlyph.spriteName = "Dot_Off";
			//關閉所有的dot
			int nn = Mathf.RoundToInt(Mathf.Round(this.viewX) / 640F % 4);
			//取得目前的有列到第幾頁
			if(nn.CompareTo(0) > 0) 	{nn = 4 - nn;}
			for(;nn < 0; 				nn *= -1);//禁止nn < 0 當nn < 0 則將nn乘上-1
			nn %= 4;
			switch (nn) //將nn除以4取出值，再取出正向值進行判斷
			{
			case 0: GetDot(DetailBox.Info)			.spriteName = "Dot_On"; break;
			case 1: GetDot(DetailBox.PVP)			.spriteName = "Dot_On"; break;
			case 2: GetDot(DetailBox.PVE)			.spriteName = "Dot_On"; break;
			case 3: GetDot(DetailBox.GlyphEffect)	.spriteName = "Dot_On"; break;
			default: break;
			}
			lastX = viewX;//紀錄上次座標
		}
	}
}
