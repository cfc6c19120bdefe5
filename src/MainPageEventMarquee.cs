/*
 * Runs a rotating banner carousel. Add creates one banner and one indicator dot per setting.
 * Show(int), or the scroll view's centering callback, marks one banner as current. FixedUpdate
 * advances the carousel every loopSec seconds while at least two banners exist and none is held
 * down. timeShow is the shared timestamp that each advance, release and enable resets, so the
 * countdown restarts after any interaction. Add only appends, so Clear must run before a fresh set
 * is added.
 */
using LitJson;
using UnityEngine;
using System.Collections;			//ArrayList
using System.Collections.Generic;	//List<T>

public class MainPageEventMarquee : MonoBehaviour {
	#region Attribute

	[Header("- Prefab -")]
	public GameObject prefab;
	public GameObject prefabPoint;
	
	[Header("- Transform -")]
	public Transform bannerTrans;
	public Transform pointsTrans;
	public UIGrid pointsGrid;
	public UIWrapContent bannerWrap;
	public UICenterOnChild wrapUiCenter;
	public UIScrollView bannerScrollView;
	public UISprite pointsBlack;

	[Header("- Config -")] 
	public float loopSec = 5.0f;
	/// <summary>
	/// marquees and points stay in step: index i in one matches index i in the other, because Add
	/// appends to both together.
	/// </summary>
	public List<EventMarquee> marquees = new List<EventMarquee>();
	public List<UISprite> points = new List<UISprite>();

	private float timeShow;
	private bool isPress;
	/// <summary>
	/// -1 means no banner has been shown yet, which keeps Show from playing an exit move for a
	/// previous banner on the first call.
	/// </summary>
	private int marqueeShow = -1;

	#endregion

	#region Default Function

	void Awake()
	{
		// Whenever the scroll view centers a child, whether by drag or by ScrollToNext, UiSetup
		// updates the dots and the current index.
		wrapUiCenter.onCenter = UiSetup;
		timeShow = Time.time;
		isPress = false;
	}
	
	void FixedUpdate() {
		//Timer
		if (!isPress && marquees.Count >= 2) {
			// For example, with loopSec 5 and timeShow 12.0, the advance fires at the first fixed
			// step where Time.time reaches 17.0. Show(bool) then resets timeShow.
			if (Time.time - timeShow >= loopSec) {
				//播放下一組
				Show(true);
			}
		}
	}

	#endregion

	#region Public Function

	public void Clear() {
		//Destroy
		foreach (var it in marquees) {
			it.gameObject.SetActive(false);
			// Destroy only takes effect at the end of the frame, so detaching first takes the
			// object out of its parent for the rest of this frame.
			it.transform.parent = null;
			Destroy(it.gameObject);
		}
		
		//Destroy
		foreach (var it in points) {
			it.gameObject.SetActive(false);
			it.transform.parent = null;
			Destroy(it.gameObject);
		}
		
		//Clear
		marquees.Clear();
		points.Clear();
	}

	public void Add(BattleBannerSetting item) {
		var go = Instantiate(prefab) as GameObject;
		go.SetActive(true);
		go.transform.parent = bannerWrap.transform;
		go.transform.Reset();
		var em = go.GetComponent<EventMarquee>();
		em.data = item;
		em.loader.LoadTex(item.imgPath);
		// While a banner is pressed, the FixedUpdate timer is paused. Release restarts the full
		// loopSec countdown.
		em.onPress = () => {
			isPress = true;
		};
		em.onRelease = () => {
			isPress = false;
			timeShow = Time.time;
		};
		//add
		marquees.Add(em);
		// Appends the running count, so the third banner's name ends in 3.
		go.name = go.name + marquees.Count;
		
		//点❶回合事件
		var point = Instantiate(prefabPoint) as GameObject;
		point.SetActive(true);
		point.transform.parent = pointsTrans;
		point.transform.Reset();
		var sp = point.GetComponent<UISprite>();
		sp.spriteName = "Dot_Off";
		points.Add(sp);
		isPress = false;
	}

	public void Show(int i, bool withTween=true) {
		//Found
		if (marquees.Count > 0) {
			//Check
			if (i < 0 || i >= marquees.Count) {
				i = 0;
			}
			
			//Wrap全setup
			foreach (var it in marquees) {
				it.enabled = false;
				it.gameObject.SetActive(false);
			}
			
			//設定cursor
			foreach (var it in points) {
				it.spriteName = "Dot_Off";
			}
			
			//隱藏上一回合
			if (withTween && marqueeShow >= 0 && marqueeShow < marquees.Count) {
				var prev = marquees[marqueeShow];
				prev.gameObject.SetActive(true);
				prev.MoveOut();
			}
			
			//顯示出當前回合項目
			var next = marquees[i];
			next.transform.Reset();
			next.gameObject.SetActive(true);
			next.image.depth = 10;
			next.image.alpha = 1.0f;
			next.box.enabled = next.enabled = true;
			next.UpdateTimer();
			
			//設定cursor
			points[i].spriteName = "Dot_On";
			
			//ok
			marqueeShow = i;
			timeShow = Time.time;
		}
	}
	
	public void Show(bool isLeft) {
		bannerScrollView.ScrollToNext(true);

		timeShow = Time.time;
	}

	/// <summary>
	/// Unlike Show(int), this leaves active state and transforms alone, because the scroll view has
	/// already placed the centered child. An object not found in marquees falls back to index 0.
	/// </summary>
	public void UiSetup(GameObject centeredObject) {
		if (marquees.Count > 0) {			
			//Search
			int i = 0;
			for (var idx = 0; idx < marquees.Count; idx++) {
				if (centeredObject == marquees[idx].gameObject) {
					i = idx;
					break;
				}
			}
			
			//重複檢查
			if (marqueeShow == i) return;
			
			//Check
			if (i < 0 || i >= marquees.Count) {
				i = 0;
			}

			//Wrap全setup
			foreach (var it in marquees) {
				it.enabled = false;
			}
			
			//設定cursor
			foreach (var it in points) {
				it.spriteName = "Dot_Off";
			}
			
			//顯示出當前回合項目
			var next = marquees[i];
			next.image.depth = 10;
			next.image.alpha = 1.0f;
			next.box.enabled = next.enabled = true;
			next.UpdateTimer();
			
			//設定cursor
			points[i].spriteName = "Dot_On";
			
			//ok
			marqueeShow = i;
			timeShow = Time.time;
		}
	}
	
	#endregion

	#region Unity Callback

	public void OnEnable() {
		timeShow = Time.time;
	}
	
	#endregion
}
