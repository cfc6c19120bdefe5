/*
 * Shows welfare events above a horizontally scrolling catalog bar with one button per available
 * WelfareSub. willAppear builds the buttons and clones them when there are few. didAppear lays out
 * the bar and picks a page, and the drag and click handlers move the bar. ShowCatalog starts a
 * coroutine that runs PageOut on the old sub and PageIn on the new one. The shared state is
 * showing (the button index, -1 before the first page), which (the current sub), coChangeSubPage
 * (at most one switch at a time) and processingClick, which debounces the arrow buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class WelfarePage : PageControllerBase {
	public ImageFromFile bgLoader;
	[Header("- Page Content -")]
	public UIScrollView contentView;
	public UIBetterGrid contentGrid;
	public UIWidget contentWidget;
	[Header("- Bottom Bar -")]
	public UIWidget bottom;
	public BoxCollider catalogBox;
	public UIScrollView catalogView;
	public Transform catalogGrid;
	public UIWrapContent catalogWrap;
	public UIPanel catalogUpper;
	public float scrollAmount = 1f;
	[Header("- Prefabs -")]
	public GameObject prefabCatalogBtn;
	
	/// <summary>
	/// catalogs may hold nulls, which are skipped. catalogButtons also holds clones, so its count
	/// can exceed catalogActive's.
	/// </summary>
	public List<WelfareSub> catalogs = new List<WelfareSub>();
	public List<WelfareSub> catalogActive = new List<WelfareSub>();
	public List<WelfareCatalog> catalogButtons = new List<WelfareCatalog>();
	public int showing = -1;
	
	// welfare sub datas
	[Header("- Runtime -")]
	public WelfareSub which;
	public ImageFromFile topLoader;
	public UISprite bannerMask;
	public UILabel timeSlotLabel;
	public UILabel timeLeftLabel;
	
	// methods
	public override void pageSignature ()
	{
		this.signature = PageSignature.WelfarePage;
	}
	
	public override IEnumerator willAppear ()
	{
		Utility.showLoadingIndicator(false, 0.5f);
		
		this.title = "福利活動";
		
		this.StartupUIMode = NavBar.NavBarMode.ShowTopBarOtherHide;
		
		this.bgLoader.LoadTex();
		NavBar.shardedNavBar.ShowChatButton(false, true);
		this.bottom.gameObject.SetActive(false);
		
		// 重設主按鈕序號
		Utility.ResetRenderOrder(prefabCatalogBtn, 11, true);
		
		// create catalog buttons
		int btnIndex = 0;
		// Each sub's CheckAvail finishes before IsAvailable is read, so the subs are checked one
		// after another.
		foreach (WelfareSub cat in catalogs) {
			if (cat == null) continue;
			
			yield return StartCoroutine(cat.CheckAvail());
			
			bool textureFileExist = cat.FileExist();
			
			if (cat.IsAvailable()) {
				GameObject 	go = GameObject.Instantiate(prefabCatalogBtn) as GameObject;
				// Names run "ABtn", "BBtn" and so on in creation order, which SortAlphabetically
				// in didAppear relies on to keep the bar in that order.
				go.name = string.Format("{0}Btn", (char)('A' + btnIndex));
				go.transform.parent = catalogGrid;
				go.transform.Reset();
				
				ImageFromFile loader = go.GetComponent<ImageFromFile>();
				
				// Downloaded banners load from their own path, and the others load from the
				// bundled menu folder.
				if (cat.isDLBanner)
					loader.LoadTex(cat.FileCatalog);
				else
					loader.LoadTex("/menu/Welfare/Catalog/" + cat.FileCatalog);
				
				cat.catalog = go.GetComponent<WelfareCatalog>();
				cat.catalog.which = cat;
				cat.catalog.btnIndex = btnIndex++;
				
				catalogButtons.Add(cat.catalog);
				catalogActive.Add(cat);
			}
		}
		
		// 目錄不夠的時候，插入clone
		if (catalogButtons.Count > 1) {
			int clone = 0;
			while(btnIndex < 5) {
				clone++;
				
				List<WelfareCatalog> buttons = new List<WelfareCatalog>(catalogButtons);
				
				foreach(WelfareCatalog cat in buttons) {
					GameObject 	go = GameObject.Instantiate(cat.gameObject, catalogGrid.transform) as GameObject;
					go.name = string.Format("{0}Btn", (char)('A' + btnIndex));
					
					WelfareCatalog wc = go.GetComponent<WelfareCatalog>();
					wc.btnIndex = btnIndex++;
					
					catalogButtons.Add(wc);
					
					go.transform.Reset();
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		// check if having notification
		foreach(WelfareSub cat in catalogs) {
			if (cat == null) continue;
			
			cat.UpdateNotification();
		}

		// 更新可以點選的部份
		catalogView.onDragStarted = OnDragStart;
		catalogView.onMomentumMove = OnDrag_Catalog;
		catalogView.onDragFinished = OnDrag_Catalog;
		catalogView.onStoppedMoving = OnDrag_Catalog;
		
		yield return StartCoroutine(NavBar.shardedNavBar.navBottomBar.MoveOut());
		
		yield return StartCoroutine(base.willAppear());
	}
	
	/// <summary>
	/// Reloads the textures that didDisappear unloaded.
	/// </summary>
	public override void WillBeBack ()
	{
		base.WillBeBack ();
		
		this.bgLoader.LoadTex();
		topLoader.LoadTex();
	}
	
	
	/// <summary>
	/// processingClick blocks further arrow clicks for 0.3 seconds. After that delay,
	/// OnDrag_Catalog reads the newly centered button. A left click moves the content by
	/// +scrollAmount.
	/// </summary>
	public void OnClickCatLeft() {
		if (this.processingClick) return;
		this.processingClick = true;
		
		this.catalogView.DisableSpring();
		
		this.catalogView.MoveAbsolute(new Vector3(scrollAmount, 0f));
		StartCoroutine(ClickDelayCall(0.3f, OnDrag_Catalog));			
	}
	
	public void OnClickCatRight() {
		if (this.processingClick) return;
		this.processingClick = true;
		
		this.catalogView.DisableSpring();
		
		this.catalogView.MoveAbsolute(new Vector3(-scrollAmount, 0f));
		StartCoroutine(ClickDelayCall(0.3f, OnDrag_Catalog));
	}
	
	private IEnumerator ClickDelayCall(float seconds, Action action) {
		yield return new WaitForSeconds(seconds);
		
		action();
		
		this.processingClick = false;
	}
	
	/// <summary>
	/// Taps wrap around the bar: the last button counts as the neighbour on the left of the first,
	/// and the first as the neighbour on the right of the last. A tap on the button already shown
	/// does not move the bar. This method only scrolls and leaves the page as it is.
	/// </summary>
	public void OnClickCatalog(GameObject btn) {
		WelfareCatalog catalog = btn.GetComponent<WelfareCatalog>();
		
		this.catalogView.DisableSpring();
		if (showing == 0 && catalog.btnIndex == catalogButtons.Count - 1) {
			this.catalogView.MoveAbsolute(new Vector3(scrollAmount, 0f));
		} else if (showing == catalogButtons.Count - 1 && catalog.btnIndex == 0) {
			this.catalogView.MoveAbsolute(new Vector3(-scrollAmount, 0f));
		} else if(catalog.btnIndex < showing) {
			this.catalogView.MoveAbsolute(new Vector3(scrollAmount, 0f));
		} else if(catalog.btnIndex > showing) {
			this.catalogView.MoveAbsolute(new Vector3(-scrollAmount, 0f));
		}
	}
	
	public override void didAppear ()
	{
		base.didAppear();
		
		NavBar.shardedNavBar.navBackButton.SetDock(false);
		
		base.StartCoroutine(NavBar.shardedNavBar.navBackButton.MoveIn());
		
		// First-time setup runs only while nothing has been shown. The bar slides from y -665 to
		// -515 over 0.2 seconds, and the order 11 for catalogUpper puts it over the bar's panel at
		// 10.
		if (showing == -1) {
			int catCount = catalogButtons.Count;
			
			catalogGrid.localPosition = Vector3.zero;
			
			catalogWrap.SortAlphabetically();
			catalogWrap.WrapContent();
			
			Vector3 pos0 = new Vector3(0,-665,0);
			Vector3 pos1 = new Vector3(0,-515,0);
			
			bottom.transform.localPosition = pos0;
			bottom.gameObject.SetActive(true);
			
			StartCoroutine(Utility.Timer(0.2f, delegate(float t) {
				bottom.transform.localPosition = Vector3.Lerp(pos0, pos1, t);
			}, true));
			
			catalogView.panel.sortingOrder = 10;
			
			catalogUpper.sortingOrder = 11;
		}
		
		// A new event takes priority, then a pending notification. If neither is found, page 0 is
		// used on the first show only. Both searches include the clones, and the first match wins.
		int showIndex = -1;
		
		for(int i=0; i<catalogButtons.Count; i++) {
			WelfareCatalog catalog = catalogButtons[i];
		
			if (catalog.which.IsNewEvent()) {
				showIndex = i;
				break;
			}
		}
		
		if (showIndex == -1) {
			for(int i=0; i<catalogButtons.Count; i++) {
				WelfareCatalog catalog = catalogButtons[i];
				
				if (catalog.which.HadNewNotification()) {
					showIndex = i;
					break;
				}
			}
		}
		
		// show default catalog
		if (showIndex == -1 && showing == -1) {
			StartCoroutine(showPage(0));
		} else if (showIndex != -1) {
			// On a return with nothing new the bar stays on the page it shows.
			StartCoroutine(showPage(showIndex));
		}

		
	}
	
	/// <summary>
	/// The index points into catalogButtons, clones included. The button is centered first and the
	/// page switches after another fixed update.
	/// </summary>
	private IEnumerator showPage(int index) {
		yield return new WaitForFixedUpdate();
		
		UICenterOnChild UC = catalogGrid.GetComponent<UICenterOnChild>();
		if (UC != null) {
			UC.CenterOn(catalogButtons[index].transform);
		}
		
		yield return new WaitForFixedUpdate();
		
		ShowCatalog(index);
	}

	public override void didDisappear ()
	{
		base.didDisappear ();
		
		this.bgLoader.Unload();
		this.topLoader.Unload();
		
		this.catalogView.transform.localPosition = Vector3.zero;
		this.catalogView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
		
		StartCoroutine(NavBar.shardedNavBar.navBottomBar.MoveIn());
	}
	
	/// <summary>
	/// With UICenterOnChild, the centered button's index and its sub are used. Because
	/// ShowCatalog(sub) skips an unchanged sub, moving to a clone of the current sub does not
	/// reload it. Without UICenterOnChild, the index comes from x with 200-unit spacing. For
	/// example, x = -350 gives left 350 and off 150, which rounds up to 400, which is button 2.
	/// With x = +150 and 4 buttons, left becomes 650, which rounds to 600, which is button 3, so it
	/// wraps to the last button.
	/// </summary>
	public void OnDrag_Catalog() {
		this.catalogUpper.gameObject.SetActive(true);
		
		UICenterOnChild UC = catalogGrid.GetComponent<UICenterOnChild>();
		
		if (UC != null) {
			showing = UC.centeredObject.GetComponent<WelfareCatalog>().btnIndex;
			ShowCatalog(UC.centeredObject.GetComponent<WelfareCatalog>().which);
		} else {
			int count = catalogButtons.Count;
			// 超出範圍的部分，歸位到可以使用的範圍
			int left = -Mathf.RoundToInt(this.catalogView.transform.localPosition.x);
			while(left < 0) left += 200*count;
			
			int off = left%200;
			left -= off;
			if (off >= 100) left += 200;
			
			int catalog = left / 200;
			catalog %= count;
			
			ShowCatalog(catalog, false);
		}
	}
	
	
	
	/// <summary>
	/// Runs only for a different sub, and it cancels any switch already running. showing is not
	/// changed here, so callers set it themselves.
	/// </summary>
	public void ShowCatalog(WelfareSub sub) {
		if (this.which != sub) {
			if (coChangeSubPage != null) {
				StopCoroutine(coChangeSubPage);
				coChangeSubPage = null;
			}
			
			catalogBox.enabled = false;
			coChangeSubPage = StartCoroutine(ChangeSubPage(sub));
		}
	}
	
	Coroutine	coChangeSubPage = null;
	bool		processingClick = false;
	
	/// <summary>
	/// The steps run in order: PageOut, assign which, reset the view, hide the time-slot row,
	/// PageIn, then reset again with restriction on. catalogBox stays disabled for the whole switch
	/// so that catalog taps cannot start another one.
	/// </summary>
	IEnumerator ChangeSubPage(WelfareSub sub) {
		
		Utility.showLoadingIndicator(false, 0.5f);
		
		if (this.which != null) {
			yield return StartCoroutine(this.which.PageOut());
		}
		
		this.which = sub;
		yield return StartCoroutine(this.contentView.reset());
		
		timeSlotLabel.transform.parent.gameObject.SetActive(false);
		
		if (this.which != null) {
			yield return StartCoroutine(this.which.PageIn());
		}
		
		contentView.restrictWithinPanel = true;
		yield return StartCoroutine(this.contentView.reset());
		
		coChangeSubPage = null;
		catalogBox.enabled = true;
		
		Utility.hideHalfLoadingIndicator();
	}
	
	
	
	/////////////////////////////////////////////////////////////
	
	public void ShowCatalog(int i, bool force = false) {
		// Without force, a request for the index already shown is ignored, and so is a request
		// made while a switch is running. With force, any running switch is stopped and replaced.
		if (force || (i != this.showing && coChangeSubPage == null)) {
			if (coChangeSubPage != null) {
				StopCoroutine(coChangeSubPage);
				coChangeSubPage = null;
			}
			
			catalogBox.enabled = false;
			coChangeSubPage = StartCoroutine(ChangeSubPage(i));
		}
	}
	
	/// <summary>
	/// An index out of range switches nothing, but it still clears the coroutine, re-enables
	/// catalogBox and hides the indicator.
	/// </summary>
	IEnumerator ChangeSubPage(int i) {
		
		if (i >= 0 && i < catalogButtons.Count) {
			Utility.showLoadingIndicator(false, 0.5f);
			
			if (this.which != null) {
				yield return StartCoroutine(this.which.PageOut());
			}
			
			this.which = catalogButtons[i].which;
			this.showing = i;
			
			yield return StartCoroutine(this.contentView.reset());
			
			timeSlotLabel.transform.parent.gameObject.SetActive(false);
			
			if (this.which != null) {
				yield return StartCoroutine(this.which.PageIn());
			}
			
			contentView.restrictWithinPanel = true;
			yield return StartCoroutine(this.contentView.reset());
		}
		
		coChangeSubPage = null;
		catalogBox.enabled = true;
		
		Utility.hideHalfLoadingIndicator();
	}
	
	public void TimeSlotLabelUpdate(DateTime startTime, DateTime endTime) {

		timeSlotLabel.text = Utility.TimeSlotString(startTime) + "-" + Utility.TimeSlotString(endTime);
	}
	
	public void TimeLeftLabelUpdate(TimeSpan remainTime) {
		
		// Only a span of exactly zero shows the "Timeup" text. The seconds are truncated, so 90.7
		// seconds is shown as 90.
		if (remainTime == TimeSpan.Zero) {
			timeLeftLabel.text = Localization.Get("Timeup");
		} else {
			timeLeftLabel.text = Localization.Get("battleBeforeEndTime") + Utility.TimeLeftString((long)remainTime.TotalSeconds);
		}
	}
	
	/// <summary>
	/// catalogUpper stays hidden for the drag, and OnDrag_Catalog turns it back on.
	/// </summary>
	private void OnDragStart() {
		catalogUpper.gameObject.SetActive(false);
	}
}
