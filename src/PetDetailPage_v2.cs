/*
 * Shows one pet's details on an NGUI page: a Spine model loaded from an asset bundle, a big image,
 * stats, PvE and PvP skill lists, a rarity badge, and buttons for bond, quality up, level up and
 * star up. Assigning MyPetData or calling importData runs setupPetData, which rebuilds the visuals
 * and, for some pets, calls changeMode to choose which buttons show and whether editing is
 * allowed. The page lifecycle then runs loading, which builds the model from myPet, and didAppear,
 * which starts DetailEnter or the summoning sequence, so myPet must be set before loading runs.
 * Growth popups report back through petGrowingFinished, and star up goes through a server request
 * into the starUp coroutine. The methods share myPet, petID, mode, canEdit, isAnimation,
 * isFullView and backButtonHandler.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Event = Spine.Event;

public class PetDetailPage_v2 : PageControllerBase
{
	/// <summary>
	/// Raised from willDisappear with the pet as it stands when the page leaves and whether any
	/// growth action changed it while open.
	/// </summary>
	public delegate void ClosePetDetailPageDelegate(GameEngine_Pet.CharacterBaseInfo_v2 petData, bool hadUpdate);

	/// <summary>
	/// Raised by closeCardView in Summoning mode when the user taps, and cleared right after, so
	/// each assignment fires at most once.
	/// </summary>
	public delegate void SkipToNextPetDetail();

	/// <summary>
	/// setupPetData itself only switches to OtherPlayersPet or NonSummonPet; the other modes come
	/// from outside callers of changeMode.
	/// </summary>
	public enum DisplayMode
	{
		SummonedPet,
		NonSummonPet,
		OtherPlayersPet,
		Summoning,
		Explore
	}

	/// <summary>
	/// Id of the pet whose model, story and voice are currently loaded; empty means nothing is
	/// loaded. setupPetData compares it with myPet.pet_id to decide whether to tear down and
	/// rebuild.
	/// </summary>
	public string petID = string.Empty;

	protected GameEngine_Pet.CharacterBaseInfo_v2 myPet;

	public PetDetailPage_v2.ClosePetDetailPageDelegate onPetDetailClose;

	public PetDetailPage_v2.SkipToNextPetDetail onSkipToNext;

	/// <summary>
	/// Starts as SummonedPet, the first enum member, until changeMode sets it.
	/// </summary>
	protected PetDetailPage_v2.DisplayMode mode;

	public TeamPropertyIcon battlePower;

	public UIWidget cover;

	public UIScrollView bottomScrollView;

	public PetDetailBottomUI bottomUI;

	public PetDetailMiddleUI middleUI;

	public UIPanel nameUI;

	public UILabel nameLabel;

	public UIButton btnL;

	public UIButton btnM;

	public UIButton btnR;

	public UIButton btn_getWay;

	public UIButton btn_starUp;

	public UIButton btn_cardView;

	public UIButton btn_glyph;

	protected bool canPlayAnimate = true;

	public ImageFromFile petLoader;

	public UITexture petBigSprite;

	public UISprite rankingSprite;

	public UIGrid right_btn_group;

	[SerializeField]
	protected UIWidget _animationContainer;

	public PetPanel petShowing;

	public Pet PetSpine;

	/// <summary>
	/// True from the Attack animation's start until its AttackEnd event, so taps during an attack
	/// don't restart it; didAppear and opening the story also clear it.
	/// </summary>
	protected bool _petAttackingAnimation;

	/// <summary>
	/// Decides whether a newly created Pet object starts active in CreatePetPanel; only
	/// onAnimationEnd sets it.
	/// </summary>
	protected bool _isAnimationEnded;

	public PetPotentialPopup popupPotential;

	public PetQualityPage popupQuality;

	public LevelUpPageController_v2 popupLevelUp;

	protected GameObject _fingerObj;

	protected BlockSysGuide levelupBlocker;

	protected BlockSysGuide qualityupBlocker;

	protected BlockSysGuide starupBlocker;

	protected BlockSysGuide kizunaBlocker;

	private GameObject wordObj;

	public GameObject bocker;

	/// <summary>
	/// Fragment count kept from ImportSummonPetData; forced to zero for multi-draws or pets with no
	/// star soul.
	/// </summary>
	public int _addedFragments;

	/// <summary>
	/// Reset by every changeMode call; false hides the growth buttons and makes tutorialCheck
	/// return early.
	/// </summary>
	private bool canEdit = true;

	public bool isFullView;

	/// <summary>
	/// Set while DetailEnter or the card view animation runs; showCardView, closeCardView and
	/// OnClick_PetStory ignore input while it is true.
	/// </summary>
	public bool isAnimation;

	/// <summary>
	/// Set by changeMode when the mode differs from the previous one, which makes setupPetData
	/// rebuild even for the same pet.
	/// </summary>
	public bool modeChanged;

	/// <summary>
	/// Once true it stays true until didAppear resets it, so the close callback reports any update
	/// made during the visit.
	/// </summary>
	public bool hadUpdate;

	public bool isMultiDraw;

	/// <summary>
	/// Saved positions of the four bottom panels, taken when the card view opens. Zero means
	/// nothing was saved, and DetailEnter then keeps its default layout; willDisappear resets all
	/// four.
	/// </summary>
	public Vector3 infoPos = Vector3.zero;

	public Vector3 pvePos = Vector3.zero;

	public Vector3 pvpPos = Vector3.zero;

	public Vector3 glyphPos = Vector3.zero;

	public PetDetailInfo info;

	public PetDetailPveSkill pve;

	public PetDetailPvpSkill pvp;

	public PetDetailGlyphEffect glyphEffect;

	[Header("- Prompt -")]
	public PromptRoot prompt_qualityUp;

	public PromptRoot prompt_starUp;

	[Header("- Pet Story -")]
	public PetDetailStory story;

	[Header("- Pet Voice -")]
	public PetDetailVoice voice;

	private GameObject popUpObj;

	[Header("- 羈絆 -")]
	public GameObject prefabKizunaPopup;

	public KizunaPopup kizuna;

	[Header("- Prefabs -")]
	public GameObject prefabIcon;

	/// <summary>
	/// Set after a star up finishes on this page, so tutorialCheck counts the star-up step as done
	/// even before the tutorial flag is saved.
	/// </summary>
	private bool isStarUpFinish;

	/// <summary>
	/// The setter calls setupPetData(false). A different pet triggers a full teardown and rebuild;
	/// the same pet with a loaded id and an unchanged mode only refreshes the star-up button, big
	/// image and prompts.
	/// </summary>
	public GameEngine_Pet.CharacterBaseInfo_v2 MyPetData
	{
		get
		{
			return this.myPet;
		}
		set
		{
			this.myPet = value;
			this.setupPetData(false);
		}
	}

	public override void pageSignature()
	{
		base.signature = PageSignature.PetDetailPage_v2;
	}

	/// <summary>
	/// Removes popups left under this page, then sets sorting orders (page 5, PvE and PvP panels 7,
	/// Spine mesh 9), hides the name and bottom and middle UI, and makes the cover opaque. After
	/// one frame it builds the pet model if none exists, waiting on the coroutine, and then loads
	/// the story and voice for that id.
	/// </summary>
	protected override IEnumerator loading()
	{
		foreach (PopupPageContainer popup in base.transform.GetComponentsInChildren<PopupPageContainer>())
		{
			MainGameController.RunningGame.pageManager.removePopupPage(popup);
		}
		base.GetComponent<UIPanel>().sortingOrder = 5;
		this.pve.view.panel.sortingOrder = 7;
		this.pvp.view.panel.sortingOrder = 7;
		this.nameUI.gameObject.SetActive(false);
		this.bottomUI.HideUI();
		this.middleUI.HideUI();
		this.cover.alpha = 1f;
		// Waits one frame so the hidden UI settles before the label lookup and the model load.
		yield return null;
		UILabel label = this.btnL.transform.FindHiddenComponent<UILabel>("Label");
		UILocalize.Set(label, "pet_buddy", new object[0]);
		if (this.petShowing == null)
		{
			// Waited on, so PetSpine exists before its sorting order is raised below.
			yield return this.StartCoroutine(this.CreatePetPanel(this.myPet.pet_id));
			this.petID = this.myPet.pet_id;
			this.story.Load(this.petID);
			this.voice.Load(this.petID);
		}
		// Lifts the Spine mesh from the order 6 that CreatePetPanel gave it to 9, above the panels
		// set to 7.
		if (this.PetSpine != null && this.PetSpine.SkeletonAnim != null)
		{
			this.PetSpine.SkeletonAnim.gameObject.GetComponent<MeshRenderer>().sortingOrder = 9;
		}
		if (this.right_btn_group != null)
		{
			this.right_btn_group.Reposition();
		}
		yield break;
	}

	/// <summary>
	/// Only changes appearance: a single color is used for the normal, disabled, hover and pressed
	/// states so the tint never changes on interaction. Sprites under onWhenPress turn fully
	/// transparent when disabled. The click handlers still run and do their own checks through
	/// ClickCheck.
	/// </summary>
	public void ButtonEnable(UIButton btn, bool isEnable)
	{
		if (btn != null)
		{
			Color color = (!isEnable) ? Color.gray : Color.white;
			btn.defaultColor = (btn.disabledColor = (btn.hover = (btn.pressed = color)));
			if (btn.onWhenPress != null)
			{
				foreach (GameObject item in btn.onWhenPress)
				{
					UISprite component = item.GetComponent<UISprite>();
					if (component != null)
					{
						if (isEnable)
						{
							component.color = Color.white;
						}
						else
						{
							// White with zero alpha hides the sprite while it stays active.
							component.color = new Color(1f, 1f, 1f, 0f);
						}
					}
				}
			}
			if (isEnable)
			{
				btn.SetState(UIButtonColor.State.Normal, false);
			}
			else
			{
				btn.SetState(UIButtonColor.State.Disabled, false);
			}
		}
	}

	/// <summary>
	/// Springs the bottom viewer back to its origin with strength 8 before the base appear logic
	/// runs.
	/// </summary>
	public override IEnumerator willAppear()
	{
		SpringPanel.Begin(this.bottomUI.viewer.gameObject, Vector3.zero, 8f);
		return base.willAppear();
	}

	/// <summary>
	/// Summoning mode starts the summon text sequence; every other mode plays the normal slide-in.
	/// </summary>
	public override void didAppear()
	{
		base.didAppear();
		this.hadUpdate = false;
		this._petAttackingAnimation = false;
		if (this.mode == PetDetailPage_v2.DisplayMode.Summoning)
		{
			base.StartCoroutine(this.startSummoningProcedure());
		}
		else
		{
			base.StartCoroutine(this.DetailEnter());
		}
		NavBar.shardedNavBar.ShowChatButton(false, true);
	}

	/// <summary>
	/// Restores the star-up button's default color to white after willDisappear set it to clear,
	/// and frees the big pet texture.
	/// </summary>
	public override void didDisappear()
	{
		base.didDisappear();
		this.btn_starUp.defaultColor = Color.white;
		this.btn_starUp.UpdateColor(true);
		this.petLoader.Unload();
		SoundManger.SharedInstance.StopVoice();
	}

	public override void TitleBarBeforeIn()
	{
		base.TitleBarBeforeIn();
		NavTitleBar navTitleBar = NavBar.shardedNavBar.navTitleBar;
		navTitleBar.leftBtn.button.gameObject.SetActive(false);
		navTitleBar.sortBtn.button.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs only in Summoning mode. TweenPosition.BeginFrom moves the name from y 200 up to the
	/// position just set, y 500, over 0.3 s, and hides the summon rarity text.
	/// </summary>
	public IEnumerator NameEnter()
	{
		if (this.mode != PetDetailPage_v2.DisplayMode.Summoning)
		{
			yield break;
		}
		this.nameLabel.text = this.myPet.Name;
		base.transform.Reset();
		// Waits until the end of the frame after the transform reset, before placing the name.
		yield return new WaitForEndOfFrame();
		this.nameUI.transform.localPosition = new Vector3(0f, 500f, 0f);
		this.nameUI.gameObject.SetActive(true);
		TweenPosition.BeginFrom(this.nameUI.gameObject, 0.3f, new Vector3(0f, 200f, 0f));
		if (this.wordObj != null)
		{
			this.wordObj.gameObject.SetActive(false);
		}
		yield break;
	}

	/// <summary>
	/// Resets the bottom pager to its info page and lays out the four panels 640 apart (info 0, PvP
	/// 640, PvE 1280, glyph 1920). Saved positions from the card view override this layout when
	/// present. It then fades the cover out over 0.15 s and clears isAnimation after 0.2 s.
	/// </summary>
	public IEnumerator DetailEnter()
	{
		this.isAnimation = true;
		this.bottomUI.SetPage(PetDetailBottomUI.DetailBox.Info);
		this.bottomUI.wrap.SortBasedOnScrollMovement();
		this.info.transform.localPosition = Vector3.zero;
		this.pvp.transform.localPosition = new Vector3(640f, 0f, 0f);
		this.pve.transform.localPosition = new Vector3(1280f, 0f, 0f);
		this.glyphEffect.transform.localPosition = new Vector3(1920f, 0f, 0f);
		this.bottomUI.SlideIn();
		this.middleUI.SlideIn();
		// Stacks the bottom UI at 8, the Spine mesh at 9 and the bottom panel at 10.
		Utility.ResetRenderOrder(this.bottomUI.gameObject, 8, true);
		if (this.PetSpine != null && this.PetSpine.SkeletonAnim != null)
		{
			this.PetSpine.SkeletonAnim.gameObject.GetComponent<MeshRenderer>().sortingOrder = 9;
		}
		this.bottomUI.panel.sortingOrder = 10;
		GameEngine_Pet.PetSerializedData_v2 serialData = this.myPet as GameEngine_Pet.PetSerializedData_v2;
		// Before the PetLevelUp tutorial step, the bond, quality, level and star buttons all look
		// disabled. Afterwards btnM looks enabled only while the quality id is below the server
		// limit; the star-up button keeps whatever state it had.
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() < TutorialStepID.PetLevelUp)
		{
			this.ButtonEnable(this.btnL, false);
			this.ButtonEnable(this.btnM, false);
			this.ButtonEnable(this.btnR, false);
			this.ButtonEnable(this.btn_starUp, false);
		}
		else
		{
			this.ButtonEnable(this.btnL, true);
			this.ButtonEnable(this.btnM, (serialData != null) ? (serialData.QualityData.Id < ServerSettingManager.SharedManager.pet_quality_limit) : false);
			this.ButtonEnable(this.btnR, true);
		}
		if (this.PetSpine != null)
		{
			this.PetSpine.gameObject.SetActive(true);
		}
		// Card view and glyph buttons only show for SummonedPet and Explore, which overrides the
		// choice changeMode made for Summoning.
		this.btn_cardView.gameObject.SetActive(this.mode == PetDetailPage_v2.DisplayMode.SummonedPet || this.mode == PetDetailPage_v2.DisplayMode.Explore);
		this.btn_glyph.gameObject.SetActive(this.mode == PetDetailPage_v2.DisplayMode.SummonedPet || this.mode == PetDetailPage_v2.DisplayMode.Explore);
		if (this.right_btn_group != null)
		{
			this.right_btn_group.Reposition();
		}
		if (this.mode != PetDetailPage_v2.DisplayMode.Summoning)
		{
			NavBackButton navBackButton = NavBar.shardedNavBar.navBackButton;
			if (!navBackButton.isShown)
			{
				navBackButton.Visible(true, true);
			}
		}
		// A saved position of exactly zero counts as not saved, so that panel keeps the default
		// set above.
		if (this.infoPos != Vector3.zero)
		{
			this.info.transform.localPosition = this.infoPos;
		}
		if (this.pvePos != Vector3.zero)
		{
			this.pve.transform.localPosition = this.pvePos;
		}
		if (this.pvpPos != Vector3.zero)
		{
			this.pvp.transform.localPosition = this.pvpPos;
		}
		if (this.glyphPos != Vector3.zero)
		{
			this.glyphEffect.transform.localPosition = this.glyphPos;
		}
		TweenAlpha.Begin(this.cover.gameObject, 0.15f, 0f);
		yield return new WaitForSeconds(0.2f);
		this.isAnimation = false;
		yield break;
	}

	/// <summary>
	/// Loads the bundle for petID and the asset "pet" plus the lowercased id plus ".prefab"; for id
	/// "AB7" that is "petab7.prefab". The instance goes under info.pet with a PetPanel on its root
	/// and a Pet on its PetBody child. When a SkeletonAnimation child exists, Idle is queued, the
	/// mesh gets order 6 and Spine events go to Event. A null bundle leaves petShowing null, so
	/// WillBeBack will try again.
	/// </summary>
	public virtual IEnumerator CreatePetPanel(string petID)
	{
		string prefabName = petID;
		AssetBundle assetBundle = AssetsManager.LoadPet(prefabName);
		if (assetBundle != null)
		{
			string path = "pet" + prefabName.ToLower() + ".prefab";
			Utility.Log("Assets path: " + path);
			AssetBundleRequest request = assetBundle.LoadAssetAsync(path, typeof(GameObject));
			yield return request;
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate(request.asset);
			obj.transform.parent = this.info.pet.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.SetActive(true);
			PetPanel panel = this.petShowing = obj.AddComponent<PetPanel>();
			panel._petObject = obj.transform.Find("PetBody").gameObject;
			Pet pet = panel._petObject.AddComponent<Pet>();
			// The model stays inactive until onAnimationEnd has run.
			pet.gameObject.SetActive(this._isAnimationEnded);
			Transform skeletonTrans = panel._petObject.transform.Find("SkeletonAnimation");
			if (skeletonTrans != null)
			{
				SkeletonAnimation skeletonAnim = skeletonTrans.GetComponent<SkeletonAnimation>();
				pet.SkeletonAnim = skeletonAnim;
				// Queues a looping Idle on track 0 with no delay after whatever is already
				// playing.
				skeletonAnim.state.AddAnimation(0, "Idle", true, 0f);
				skeletonAnim.gameObject.GetComponent<MeshRenderer>().sortingOrder = 6;
				this.PetSpine = pet;
				this.PetSpine.IsPreviewMode = true;
				this.PetSpine.SkeletonAnim.state.Event += new Spine.AnimationState.EventDelegate(this.Event);
			}
			panel.setIsPlayer(true);
		}
		yield break;
	}

	/// <summary>
	/// Plays Attack once on track 0; further taps are ignored until Event sees AttackEnd.
	/// </summary>
	public void OnPetAnimationTapped()
	{
		if (this.PetSpine != null && !this._petAttackingAnimation)
		{
			this._petAttackingAnimation = true;
			this.PetSpine.SkeletonAnim.state.SetAnimation(0, "Attack", false);
		}
	}

	/// <summary>
	/// Walk and Idle events are ignored. PlaySound plays the SFX named by the event's string under
	/// "/sfx/", and AttackEnd clears the attack guard and loops Idle again. Any other event name
	/// does nothing.
	/// </summary>
	protected void Event(Spine.AnimationState state, int trackIndex, Event e)
	{
		string name = e.Data.Name;
		if (name.Contains("Walk"))
		{
			return;
		}
		if (name.Contains("Idle"))
		{
			return;
		}
		if (name == "PlaySound")
		{
			if (!string.IsNullOrEmpty(e.String))
			{
				this.PetSpine.soundManager.SFX("/sfx/" + e.String);
			}
		}
		else if (name == "AttackEnd")
		{
			this._petAttackingAnimation = false;
			this.PetSpine.SkeletonAnim.state.SetAnimation(0, "Idle", true);
		}
	}

	protected void onAnimationEnd()
	{
		this._isAnimationEnded = true;
	}

	/// <summary>
	/// Instantiates the PetDetailControlPanel prefab from Resources and returns its
	/// PetDetailPage_v2 component, which is null if the prefab lacks one.
	/// </summary>
	public static PetDetailPage_v2 createPetDetail()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/Pages UI/PetDetail/PetDetailControlPanel"));
		return gameObject.GetComponent<PetDetailPage_v2>();
	}

	/// <summary>
	/// Setting MyPetData triggers setupPetData. The cover then turns black while keeping its
	/// current alpha, so an opaque cover stays opaque until DetailEnter fades it.
	/// </summary>
	public void importData(GameEngine_Pet.CharacterBaseInfo_v2 petData, bool isCancelWhiteCover = true, bool withAnimation = false, float delayTime = 0f)
	{
		this.MyPetData = petData;
		this.cover.color = new Color(0f, 0f, 0f, this.cover.alpha);
	}

	/// <summary>
	/// Example: petFragments 5 with starSoul 0, or any multi-draw, stores 0; petFragments 5 with
	/// starSoul 12 on a single draw stores 5.
	/// </summary>
	public void ImportSummonPetData(GameEngine_Pet.CharacterBaseInfo_v2 petData, int petFragments = 0, bool isMultiDraw = false)
	{
		this._addedFragments = petFragments;
		this.isMultiDraw = isMultiDraw;
		if (petData.starSoul == 0 || isMultiDraw)
		{
			this._addedFragments = 0;
		}
		this.importData(petData, false, true, 0f);
	}

	/// <summary>
	/// Callback from the quality and level-up popups. A false hadUpdate never clears an earlier
	/// true. The pet is re-parsed from the returned node, the quality button's look is recomputed
	/// against the quality limit, and the tutorial finger is re-evaluated.
	/// </summary>
	public void petGrowingFinished(JSONNode petNode, bool hadUpdate)
	{
		if (hadUpdate)
		{
			this.hadUpdate = hadUpdate;
		}
		this.MyPetData.setupData(petNode);
		this.ButtonEnable(this.btnM, (this.MyPetData.SerialPetData != null) ? (this.MyPetData.SerialPetData.QualityData.Id < ServerSettingManager.SharedManager.pet_quality_limit) : false);
		this.tutorialCheck();
	}

	/// <summary>
	/// Before the PetLevelUp tutorial step, a click that comes with a blocker is refused with a
	/// sound and the blocker's tip; a null blocker is never refused here. Otherwise the system's
	/// tutorial is marked finished if it wasn't, the tutorial overlay is hidden, the finger is
	/// recycled, and true is returned.
	/// </summary>
	public bool ClickCheck(GameSystemBlocker.BlockedSystemType which, BlockSysGuide block = null)
	{
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() < TutorialStepID.PetLevelUp && block != null)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
			string label = block.Tips;
			PopupAlert.ShowAlertMessage(label, 2f, "eb3b1e", 10002, false);
			return false;
		}
		if (!MainGameController.RunningGame.playerInfo.localSetting.isSystemTutorialFinished(which))
		{
			MainGameController.RunningGame.playerInfo.localSetting.setTutorialID(which, true);
			PagesManager pageManager = MainGameController.RunningGame.pageManager;
			pageManager.TutorialControl.Hide();
		}
		PagesManager.RecycleFinger();
		return true;
	}

	/// <summary>
	/// Three outcomes: bonds not opened yet shows the rank requirement from Config.kizunaOpenRank,
	/// a pet with bonds opens the bond popup, and a pet without bonds shows the pet_buddyzero
	/// alert.
	/// </summary>
	public void OnClick_Left()
	{
		if (this.ClickCheck(GameSystemBlocker.BlockedSystemType.None, null))
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
			if (!KizunaManager.Opened)
			{
				object[] args = new object[]
				{
					Config.kizunaOpenRank
				};
				string label = string.Format(Localization.Get("tipsStringFormat_rank"), args);
				PopupAlert.ShowAlertMessage(label, 2f, "eb3b1e", 10002, false);
			}
			else if (KizunaManager.Has(this.petID))
			{
				// The bond popup is gated by the Kizuna blocker type, paired with the Kizuna
				// blocker's tip.
				if (!this.ClickCheck(GameSystemBlocker.BlockedSystemType.Kizuna, this.kizunaBlocker))
				{
					return;
				}
				// The popup is instantiated once and then reused by reactivating it.
				if (this.kizuna == null)
				{
					GameObject popup = CommonMethod.ShowPopUpPage(this.prefabKizunaPopup, false);
					this.kizuna = popup.GetComponent<KizunaPopup>();
				}
				this.kizuna.gameObject.SetActive(true);
				// Render order 210 keeps the bond popup above the page's own layers.
				Utility.ResetRenderOrder(this.kizuna.gameObject, 210, true);
				this.kizuna.SetMe(this.petID);
				this.kizuna.OpenPopup();
				// Closing the popup clears the back handler, and while it is open the back button
				// closes it instead of leaving the page.
				this.kizuna.onCloseDelegate = delegate()
				{
					this.backButtonHandler = null;
				};
				this.backButtonHandler = delegate()
				{
					this.kizuna.OnClose();
				};
			}
			else
			{
				PopupAlert.ShowAlertMessage(Localization.Get("pet_buddyzero"), 2f, "eb3b1e", 10002, false);
			}
		}
	}

	/// <summary>
	/// Needs serial data. Below the quality limit it opens the prefab linked on btnM's MenuButton
	/// and wires its result to petGrowingFinished; at the limit it shows the max-quality alert.
	/// </summary>
	public void OnClick_Middle()
	{
		if (this.myPet.SerialPetData != null && this.ClickCheck(GameSystemBlocker.BlockedSystemType.PetQualityUp, this.qualityupBlocker))
		{
			if (this.myPet.SerialPetData.QualityData.Id < ServerSettingManager.SharedManager.pet_quality_limit)
			{
				MenuButton component = this.btnM.GetComponent<MenuButton>();
				if (component.connectPagePrefab != null)
				{
					GameObject popup = CommonMethod.ShowPopUpPage(component.connectPagePrefab, false);
					this.popupQuality = popup.GetComponent<PetQualityPage>();
					this.popupQuality.setupPetData(this.myPet.SerialPetData);
					this.popupQuality.tutorialCheck();
					this.popupQuality.onQualityUp = new PetQualityPage.ClosePetQualityPageDelegate(this.petGrowingFinished);
					this.popupQuality.parent = this;
				}
			}
			else
			{
				PopupAlert.ShowAlertMessage(Localization.Get("pet_qualitymax_alert"), 2f, "eb3b1e", 10002, false);
			}
		}
	}

	/// <summary>
	/// The popup object is kept in popUpObj so tutorialCheck won't point the level-up finger at
	/// btnR while the popup exists.
	/// </summary>
	public void OnClick_Right()
	{
		if (this.myPet.SerialPetData != null && this.ClickCheck(GameSystemBlocker.BlockedSystemType.PetLevelUp, this.levelupBlocker))
		{
			MenuButton component = this.btnR.GetComponent<MenuButton>();
			if (component.connectPagePrefab != null)
			{
				this.popUpObj = CommonMethod.ShowPopUpPage(component.connectPagePrefab, false);
				LevelUpPageController_v2 component2 = this.popUpObj.GetComponent<LevelUpPageController_v2>();
				component2.setUpTargetPetInfo(this.myPet.SerialPetData);
				component2.tutorialCheck();
				component2.onLevelUpFinished = new LevelUpPageController_v2.ClosePetLevelUpPageDelegate(this.petGrowingFinished);
				component2.parent = this;
			}
		}
	}

	public void OnClick_GetWay()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		this.showRedirectDialog();
	}

	/// <summary>
	/// Example with star limit 5: star 3, where the rarity table needs 40 spirit at star 3, and
	/// starSoul 45 sends the request; starSoul 30 opens the redirect dialog. Star 5 shows the
	/// max-star alert and star -1 redirects. Summoning mode, or data that isn't exactly
	/// PetSerializedData_v2, also redirects.
	/// </summary>
	public void OnClick_StarUp()
	{
		if (this.ClickCheck(GameSystemBlocker.BlockedSystemType.PetStarUp, this.starupBlocker))
		{
			// The exact type match excludes subclasses of PetSerializedData_v2 as well as
			// base-info objects.
			if (this.mode != PetDetailPage_v2.DisplayMode.Summoning && this.myPet.GetType() == typeof(GameEngine_Pet.PetSerializedData_v2))
			{
				if (this.myPet.SerialPetData.starData.ID < ServerSettingManager.SharedManager.pet_star_limit && this.myPet.SerialPetData.starData.ID != -1)
				{
					Utility.Trace(string.Concat(new object[]
					{
						"Pet creent star:",
						this.myPet.SerialPetData.starData.ID,
						" < ",
						ServerSettingManager.SharedManager.pet_star_limit
					}));
					PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
					// The spirit needed is looked up by rarity, then by the current star id, so it
					// is the cost of going from this star to the next.
					if (this.myPet.starSoul >= ServerSettingManager.SharedManager.dict_AllPetRaritySettings[this.myPet.rarity][this.myPet.SerialPetData.starData.ID].PetSpiritNeeded)
					{
						Hashtable hashtable = new Hashtable();
						hashtable.Add("pet_serial_id", this.myPet.SerialPetData.SerialId);
						if (this.myPet.SerialPetData.starData != null)
						{
							hashtable.Add("star", this.myPet.SerialPetData.starData.ID);
						}
						APIRequest request = new APIRequest(APIPath.PetStarUp, NetworkHandler.HTTP_METHOD_POST, hashtable);
						// The loading indicator shown here is hidden either by handlePetStarUp or
						// by the failure callback.
						Utility.showLoadingIndicator(false, 0.5f);
						// Success reads pet.pet_serial from the response, while the third callback
						// gets an already unwrapped object and reads pet_serial directly. Both end
						// in handlePetStarUp.
						APIRequester.Instance.SendAPIRequestWithResponse(request, delegate(JSONNode responseJSONNode)
						{
							this.handlePetStarUp(responseJSONNode["pet"]["pet_serial"]);
						}, delegate(WWW www, APIError apiError)
						{
							Utility.Trace("[Star Up fail]!!!!!");
							Utility.hideHalfLoadingIndicator();
						}, delegate(JSONNode UpdatedObj)
						{
							this.handlePetStarUp(UpdatedObj["pet_serial"]);
						}, 10f, false);
					}
					else
					{
						SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
						this.showRedirectDialog();
					}
				}
				else if (this.myPet.SerialPetData.starData.ID != -1)
				{
					SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
					Utility.ShowAlertMessageBox(Localization.Get("notice"), Localization.Get("pet_starmax_alert"), string.Empty, null, NGUIText.Alignment.Center, 0);
				}
				else
				{
					SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
					this.showRedirectDialog();
				}
			}
			else
			{
				SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
				this.showRedirectDialog();
			}
		}
	}

	/// <summary>
	/// The animation and data update only run when the returned pet_id matches the shown pet; a
	/// missing or different id skips them. The PvP defence bond upload runs in every case.
	/// </summary>
	private void handlePetStarUp(JSONNode updateObj)
	{
		Utility.hideHalfLoadingIndicator();
		SoundManger.PlaySound(SoundManger.SoundEffectType.func_pet_starUp);
		if (updateObj != null)
		{
			JSONNode jsonnode = updateObj;
			if (jsonnode["pet_id"] != null && jsonnode["pet_id"].Value.Equals(this.myPet.pet_id))
			{
				this.hadUpdate = true;
				// Raises both prompts by 40 more render orders so they stay visible over the
				// star-up effects.
				Utility.AddRenderOrder(this.prompt_starUp.gameObject, 40, true);
				Utility.AddRenderOrder(this.prompt_qualityUp.gameObject, 40, true);
				base.StartCoroutine(this.starUp(jsonnode));
			}
		}
		PlayerData.UploadPvpDefKizuna(this.myPet.pet_id);
	}

	/// <summary>
	/// Saves where the four panels were scrolled to, so the DetailEnter that runs when the card
	/// view closes returns them there. The back button then closes the card view.
	/// </summary>
	public void OnClick_ShowFull()
	{
		this.infoPos = this.info.transform.localPosition;
		this.pvePos = this.pve.transform.localPosition;
		this.pvpPos = this.pvp.transform.localPosition;
		this.glyphPos = this.glyphEffect.transform.localPosition;
		this.showCardView(false);
		this.backButtonHandler = delegate()
		{
			this.OnClick_HideFull();
		};
	}

	public void OnClick_HideFull()
	{
		this.closeCardView(false);
	}

	/// <summary>
	/// With redirect data, the popup gets the pet id and a restore page id, but only for
	/// NonSummonPet and SummonedPet; other modes pass no page id. Its updateDetail delegate calls
	/// setupPetData. Without data, only the icon and name show, plus a summon entry when
	/// Config.redirectShowSummonIfNoWay is set.
	/// </summary>
	protected void showRedirectDialog()
	{
		GameObject popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/RedirectSys/PetRedirectPopup") as GameObject, false);
		RedirectPopup component = popup.GetComponent<RedirectPopup>();
		if (component != null)
		{
			RedirectData redirectDataBy = RedirectSetting.SharedSetting.getRedirectDataBy(RewardType.PetFragment, this.myPet.pet_id);
			if (redirectDataBy != null)
			{
				Hashtable hashtable = new Hashtable();
				hashtable.Add("pet_id", this.MyPetData.pet_id);
				if (this.mode == PetDetailPage_v2.DisplayMode.NonSummonPet)
				{
					hashtable.Add("page_id", RestorePageId.PetDetail_nonSummoned);
				}
				else if (this.mode == PetDetailPage_v2.DisplayMode.SummonedPet)
				{
					hashtable.Add("page_id", RestorePageId.PetDetail_Summoned);
				}
				component.setupPopup(redirectDataBy, hashtable);
				component.GetComponent<PetRedirectPopup>().updateDetail = new PetRedirectPopup.updateDetailDelegate(this.setupPetData);
			}
			else
			{
				component.rewardIcon.SetPetIcon(this.myPet, false, 1);
				component.rewardName.text = this.myPet.Name;
				if (Config.redirectShowSummonIfNoWay)
				{
					component.AddCell(GameSystem.Summon, null, null, "0", null);
				}
			}
		}
	}

	/// <summary>
	/// Restoring to this page just ends the restore. Restoring to quality up reopens the quality
	/// popup, but only for a summoned pet; changeMode with the same mode leaves modeChanged false.
	/// </summary>
	public override void restorePageActionImplementation()
	{
		base.restorePageActionImplementation();
		if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_nonSummoned || MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.PetDetail_Summoned)
		{
			MainGameController.RunningGame.RestorePageActionEnd();
		}
		else if (MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp || MainGameController.RunningGame.RestorePageAction.PageId == RestorePageId.Pet_QualityUp_RedirectPopup)
		{
			if (this.mode == PetDetailPage_v2.DisplayMode.SummonedPet)
			{
				this.changeMode(PetDetailPage_v2.DisplayMode.SummonedPet, false);
				this.OnClick_Middle();
			}
		}
	}

	/// <summary>
	/// Blocks back navigation and input, plays the LvUp effect at 5x scale with render order 400,
	/// and waits 1.15 s in total. It then opens the result popup chain with before and after stats
	/// and applies the server node to the global base info, myPet and the player's pet list, in
	/// that order, before rebuilding the page and unblocking input.
	/// </summary>
	protected IEnumerator starUp(JSONNode newPetNode)
	{
		MainSceneController.Instance.blockBackButton = true;
		NavBar.shardedNavBar.EnableBlocker();
		this.bocker.SetActive(true);
		yield return new WaitForSeconds(0.15f);
		GameObject _animationObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Other/LvUp"));
		_animationObj.transform.parent = base.transform;
		_animationObj.transform.localScale = new Vector3(5f, 5f, 1f);
		_animationObj.transform.localPosition = Vector3.zero;
		Utility.ResetRenderOrder(_animationObj, 400, true);
		SkeletonAnimation skeAnim = _animationObj.GetComponentInChildren<SkeletonAnimation>();
		if (skeAnim != null)
		{
			skeAnim.state.SetAnimation(0, "play", false);
			// The effect is destroyed after 4 s only when it has a skeleton; it gets no timed
			// destroy otherwise.
			UnityEngine.Object.Destroy(_animationObj, 4f);
		}
		yield return new WaitForSeconds(1f);
		// These reads must come before myPet.setupData below, which overwrites Attack, HP and
		// recovery with the new values.
		int beforeAtk = (int)this.myPet.SerialPetData.Attack;
		int beforeHp = (int)this.myPet.SerialPetData.CurrentHP;
		int beforeRecover = (int)this.myPet.SerialPetData.RecoveryHP;
		GameEngine_Pet.PetSerializedData_v2 beforePetData = new GameEngine_Pet.PetSerializedData_v2 { starData = this.myPet.SerialPetData.starData };
		GameEngine_Pet.PetSerializedData_v2 newPetData = new GameEngine_Pet.PetSerializedData_v2(newPetNode);
		// Set before setupPetData(true) runs tutorialCheck, so the guide won't point at star up
		// again after it.
		this.isStarUpFinish = true;
		GameObject statusObj = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/PetQuality/PopupPetQualityResultPanel") as GameObject, false);
		PetQualityUpSuccessPage statusPopup = statusObj.GetComponent<PetQualityUpSuccessPage>();
		statusPopup.setupPetData(newPetData, beforeAtk, beforeHp, beforeRecover, true);
		statusPopup.onCloseDelegate = delegate()
		{
			GameObject go = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/PetLimitBreak/PetLimitBreakResultPopup") as GameObject, false);
			PetLimitBreakResultPopup component = go.GetComponent<PetLimitBreakResultPopup>();
			// The popup is only created when the status popup closes, after myPet.setupData has run
			// below: the star before comes from beforePetData, kept with the old stats.
			component.setUpTargetPetInfo(beforePetData, newPetData);
			component.onCloseDelegate = delegate()
			{
				// Only the first star up saves the tutorial step, as the string form of true, and
				// then shows guide 901.2.
				if (!TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PetStarUp).AsBool())
				{
					Utility.showLoadingIndicator(false, 0.5f);
					TutorialManager.CurrentTutorial.SetTutorialStep(TutorialStepID.PetStarUp, true.ToString(), delegate(bool success)
					{
						Utility.hideHalfLoadingIndicator();
						GuideDialog.ShowGuideText(Localization.Get("guide_msg_901.2"), GuideDialogPosition.Bottom, delegate()
						{
							GuideDialog.DismissGuideText();
						});
					});
				}
			};
		};
		if (ServerSettingManager.SharedManager.dict_AllPetBaseInfo[this.myPet.pet_id] != null)
		{
			ServerSettingManager.SharedManager.dict_AllPetBaseInfo[this.myPet.pet_id].setupData(newPetNode);
		}
		// Overwrites the shown pet in place. setupPetData(true) then forces a rebuild even though
		// the pet id is unchanged.
		this.myPet.setupData(newPetNode);
		this.setupPetData(true);
		this.bocker.SetActive(false);
		// Only updates the entry in the player's list when that serial id is present.
		if (MainGameController.RunningGame.playerInfo.PetList.ContainsKey(newPetData.SerialId))
		{
			MainGameController.RunningGame.playerInfo.PetList[newPetData.SerialId].setupData(newPetNode);
		}
		MainGameController.RunningGame.petInspector.checkSpecifyPrompt(this.myPet.pet_id);
		this.prompt_starUp.checkPrompt(true);
		NavBar.shardedNavBar.DisableBlocker();
		MainSceneController.Instance.blockBackButton = false;
		yield break;
	}

	/// <summary>
	/// Ignored while a transition runs. An open story is closed first, the nav bar switches to full
	/// screen, and the layout coroutine hides the rest; skipAnimation does this at once.
	/// </summary>
	public void showCardView(bool skipAnimation = false)
	{
		if (!this.isAnimation)
		{
			if (this.story.isShow)
			{
				this.story.OnClick_CloseStory();
			}
			this.isFullView = true;
			NavBar.shardedNavBar.SetUIMode(NavBar.NavBarMode._6FullScreen, !skipAnimation);
			base.StartCoroutine(this.cardViewLayoutAnimations(skipAnimation));
		}
	}

	/// <summary>
	/// When in full view, it leaves full view, restores the nav mode (no bars, or full screen while
	/// summoning) and replays the name and detail entry. Otherwise, a user tap in Summoning mode
	/// fires onSkipToNext once. The back handler is cleared even when isAnimation causes the rest
	/// to be skipped.
	/// </summary>
	public void closeCardView(bool systemCall = false)
	{
		if (!this.isAnimation)
		{
			if (this.isFullView)
			{
				this.isFullView = false;
				NavBar.shardedNavBar.UIMode = ((this.mode != PetDetailPage_v2.DisplayMode.Summoning) ? NavBar.NavBarMode._NoBars : NavBar.NavBarMode._6FullScreen);
				base.StartCoroutine(this.NameEnter());
				base.StartCoroutine(this.DetailEnter());
			}
			else if (this.mode == PetDetailPage_v2.DisplayMode.Summoning && !systemCall)
			{
				Utility.Trace("Skip to Next if any");
				if (this.onSkipToNext != null)
				{
					this.onSkipToNext();
					this.onSkipToNext = null;
				}
			}
		}
		this.backButtonHandler = null;
	}

	/// <summary>
	/// Hides the top bar, title bar and back button, then, unless skipping, slides out the middle
	/// UI and the bottom UI when no story covers it, and waits 0.3 s for the slides.
	/// </summary>
	protected IEnumerator cardViewLayoutAnimations(bool skipAnimation = false)
	{
		this.isAnimation = true;
		NavBar nav = NavBar.shardedNavBar;
		nav.navTopBar.Visible(false, !skipAnimation);
		nav.navTitleBar.Visible(false, !skipAnimation);
		nav.navBackButton.Visible(false, !skipAnimation);
		if (!skipAnimation)
		{
			if (!this.story.isShow)
			{
				this.bottomUI.SlideOut();
			}
			this.middleUI.SlideOut();
			yield return new WaitForSeconds(0.3f);
		}
		if (this.mode == PetDetailPage_v2.DisplayMode.Summoning)
		{
			this.closeCardView(true);
		}
		this.isAnimation = false;
		yield break;
	}

	/// <summary>
	/// Destroys the whole page object at once, with no page-manager transition.
	/// </summary>
	public void closeClicked()
	{
		Utility.Trace(base.name + " try to close");
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Runs in three phases. If the pet changed or is null, the old model is destroyed, the old
	/// assets are unloaded and petID is cleared. If petID is empty, the update is forced or the
	/// mode changed, the title, info, skills, badge, mode and blockers are rebuilt. The star-up
	/// button, big image and prompts are always refreshed.
	/// </summary>
	public void setupPetData(bool isForcedUpdate)
	{
		if (this.myPet == null || this.petID != this.myPet.pet_id)
		{
			Utility.DestroyChildren(this.info.pet.transform);
			if (!string.IsNullOrEmpty(this.petID))
			{
				AssetsManager.UnloadBigIcon(this.petID);
				AssetsManager.UnloadSpine(this.petID);
			}
			if (this.petShowing != null)
			{
				UnityEngine.Object.Destroy(this.petShowing.gameObject);
			}
			if (this.PetSpine != null)
			{
				UnityEngine.Object.Destroy(this.PetSpine.gameObject);
			}
			this.petShowing = null;
			this.petID = string.Empty;
		}
		if (this.myPet != null)
		{
			if (string.IsNullOrEmpty(this.petID) || isForcedUpdate || this.modeChanged)
			{
				this.title = this.myPet.Name;
				this.petID = this.myPet.pet_id;
				JSONNode jsonnode = Config.CurrentSetting[ConfigKey.kPetSetting]["pet_setting"];
				JSONNode jsonnode2 = Config.CurrentSetting[ConfigKey.kSkillSetting]["skill_setting"];
				GameEngine_Pet.PetSerializedData_v2 serialPetData = this.myPet.SerialPetData;
				// Owned-pet path: serial data with a star id of 0 or more. A star id of -1 is
				// treated as no star data here and in the click handlers.
				bool flag = serialPetData != null && serialPetData.starData.ID >= 0;
				int num;
				if (flag)
				{
					this.info.Set(this.myPet.SerialPetData);
					// The star id is the level passed to the config-built skills below; pets
					// without serial data use 0.
					num = serialPetData.starData.ID;
					this.glyphEffect.Setup(this.myPet.SerialPetData, false);
					this.battlePower.Show(TeamPropertyType.BattlePower, this.myPet.ability);
				}
				else
				{
					num = 0;
					this.glyphEffect.skillPageButton.gameObject.SetActive(false);
					this.glyphEffect.activeSwapBtn(false);
					this.info.Set(this.myPet);
				}
				// Cleared first so repeated rebuilds don't add the same skills twice.
				this.pve.skills.Clear();
				this.pvp.skills.Clear();
				if (flag)
				{
					// Passive skills appear in both the PvE and the PvP list.
					GameEngine_Pet.PetSerializedData_v2 petSerializedData_ = this.myPet.SerialPetData;
					this.pve.skills.AddRange(petSerializedData_.ActiveSkills);
					this.pve.skills.AddRange(petSerializedData_.PassiveSkills);
					this.pvp.skills.AddRange(petSerializedData_.PvpSkills);
					this.pvp.skills.AddRange(petSerializedData_.PassiveSkills);
				}
				else
				{
					JSONNode jsonnode3 = jsonnode2["skill_base_info"];
					if (jsonnode3 != null)
					{
						List<string> list = new List<string>();
						List<string> list2 = new List<string>();
						string[] array = new string[]
						{
							"pet_active_skill",
							"pet_passive_skill",
							"pet_passive_skill2"
						};
						// For each of the three config slots, this pet's entry is used unless it
						// is missing or holds the literal text "null". AddUnqiue keeps each skill
						// id once even when two slots name the same skill.
						foreach (string text in array)
						{
							JSONNode jsonnode4 = jsonnode[text];
							if (jsonnode4 != null)
							{
								if (jsonnode4[this.petID] != null)
								{
									if (!jsonnode4[this.petID].Value.Equals("null"))
									{
										list.AddUnqiue(jsonnode4[this.petID]["skill_id"].Value);
										list2.AddUnqiue(jsonnode4[this.petID]["pvp_skill_id"].Value);
									}
								}
							}
						}
						// The pve ids from the config fill the pve list, and the pvp ids fill the
						// pvp list.
						foreach (string key in list)
						{
							if (jsonnode3[key] != null)
							{
								this.pve.skills.Add(new GameEngine_Pet.Skill.SkillInfo_v2(jsonnode3[key], num));
							}
						}
						foreach (string key2 in list2)
						{
							if (jsonnode3[key2] != null)
							{
								this.pvp.skills.Add(new GameEngine_Pet.Skill.SkillInfo_v2(jsonnode3[key2], num));
							}
						}
					}
				}
				// Skills built from config, not owned data, are shown in hidden mode.
				this.pve.hiddenMode = !flag;
				this.pvp.hiddenMode = !flag;
				this.pve.Show(0);
				this.pvp.Show(0);
				this.rankingSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				// SSR_Plus uses a 132x110 badge; every other rarity uses 192x120.
				this.rankingSprite.width = ((this.myPet.rarity != GameEngine_Pet.Rarity.SSR_Plus) ? 192 : 132);
				this.rankingSprite.height = ((this.myPet.rarity != GameEngine_Pet.Rarity.SSR_Plus) ? 120 : 110);
				switch (this.myPet.rarity)
				{
				case GameEngine_Pet.Rarity.R:
					this.rankingSprite.spriteName = "rare_r";
					break;
				case GameEngine_Pet.Rarity.SR:
					this.rankingSprite.spriteName = "rare_sr";
					break;
				case GameEngine_Pet.Rarity.SSR:
					this.rankingSprite.spriteName = "rare_ssr";
					break;
				case GameEngine_Pet.Rarity.SSR_Plus:
					this.rankingSprite.spriteName = "rare_ssr+";
					break;
				case GameEngine_Pet.Rarity.Event:
					this.rankingSprite.spriteName = "rare_event";
					// Only the Event rarity moves the badge, to (-212, 330).
					this.rankingSprite.transform.localPosition = new Vector3(-212f, 330f, 0f);
					break;
				default:
					this.rankingSprite.spriteName = "rare_n";
					break;
				}
				if (this.myPet.SerialPetData != null && this.myPet.SerialPetData.starData.ID >= 0)
				{
					// A pet owned by another user switches to OtherPlayersPet and has its starSoul
					// zeroed on the shared data object.
					if (!this.myPet.SerialPetData.UserID.Equals(MainGameController.RunningGame.playerInfo.UserID))
					{
						this.changeMode(PetDetailPage_v2.DisplayMode.OtherPlayersPet, false);
						this.myPet.starSoul = 0;
					}
					GameEngine_Pet.PetSerializedData_v2 petSerializedData_2 = this.myPet as GameEngine_Pet.PetSerializedData_v2;
					if (petSerializedData_2.QualityData.Id < ServerSettingManager.SharedManager.pet_quality_limit)
					{
						this.btnM.GetComponent<MenuButton>().setEnable(true);
						UILocalize.Set(this.btnM.GetComponent<MenuButton>().lb_btnText, "pet_qualityup", new object[0]);
					}
					else
					{
						this.btnM.GetComponent<MenuButton>().setEnable(false);
						UILocalize.Set(this.btnM.GetComponent<MenuButton>().lb_btnText, "pet_qualitymax", new object[0]);
					}
					UILabel uilabel = null;
					// Blockers are looked up again on each rebuild and stay null when the game has
					// no guide for that system, which lets ClickCheck pass them.
					this.levelupBlocker = null;
					if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PetLevelUp))
					{
						this.levelupBlocker = MainGameController.RunningGame.dict_blockSysGuide[GameSystemBlocker.BlockedSystemType.PetLevelUp];
					}
					uilabel = this.btnR.transform.FindHiddenComponent<UILabel>("Label");
					UILocalize.Set(uilabel, "pet_levelup", new object[0]);
					this.qualityupBlocker = null;
					if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PetQualityUp))
					{
						this.qualityupBlocker = MainGameController.RunningGame.dict_blockSysGuide[GameSystemBlocker.BlockedSystemType.PetQualityUp];
					}
					this.starupBlocker = null;
					if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.PetStarUp))
					{
						this.starupBlocker = MainGameController.RunningGame.dict_blockSysGuide[GameSystemBlocker.BlockedSystemType.PetStarUp];
					}
					uilabel = this.btn_starUp.transform.FindHiddenComponent<UILabel>("Label");
					UILocalize.Set(uilabel, "pet_starup", new object[0]);
					this.kizunaBlocker = null;
					if (MainGameController.RunningGame.dict_blockSysGuide.ContainsKey(GameSystemBlocker.BlockedSystemType.Kizuna))
					{
						this.kizunaBlocker = MainGameController.RunningGame.dict_blockSysGuide[GameSystemBlocker.BlockedSystemType.Kizuna];
					}
					this.tutorialCheck();
				}
				else
				{
					// No usable star data means the pet isn't owned, so the growth buttons are
					// replaced by the get-way button.
					this.changeMode(PetDetailPage_v2.DisplayMode.NonSummonPet, false);
					this.btn_starUp.SetState(UIButtonColor.State.Disabled, true);
					PetQualityData petQualityData = ServerSetingDefaultValue.PetQualityDataMapping[ServerSettingManager.SharedManager.pet_quality_limit].Clone();
				}
			}
		}
		// Runs after changeMode, so this overrides its star-up choice: shown only when editable,
		// below the star limit, and present in the player's pet list.
		this.btn_starUp.gameObject.SetActive(this.canEdit && this.MyPetData.SerialPetData != null && this.MyPetData.SerialPetData.starData.ID < ServerSettingManager.SharedManager.pet_star_limit && MainGameController.RunningGame.playerInfo.PetList.ContainsKey(this.MyPetData.SerialPetData.SerialId));
		// Example: petID "12" loads "/pets/Pet12/Pet12_Big.png".
		this.petLoader.LoadTex(string.Format("/pets/Pet{0}/Pet{0}_Big.png", this.petID));
		this.prompt_starUp.setupProperty(this.MyPetData.pet_id, PromptInspector.PromptType.Pet_CanStartUp);
		this.prompt_qualityUp.setupProperty(this.MyPetData.pet_id, PromptInspector.PromptType.Pet_CanQualityUp);
		this.prompt_starUp.checkPrompt(true);
		this.prompt_qualityUp.checkPrompt(true);
		Utility.AddRenderOrder(this.prompt_starUp.gameObject, 40, true);
		Utility.AddRenderOrder(this.prompt_qualityUp.gameObject, 40, true);
	}

	/// <summary>
	/// Re-runs the tutorial finger logic when the page regains focus through the back button.
	/// </summary>
	public void BackFromPagesBackButton()
	{
		this.tutorialCheck();
	}

	/// <summary>
	/// Returns early for pets that are not in the player's list or not editable, and in Summoning
	/// mode. On the PetLevelUp step it points a vertically flipped finger at the level-up button
	/// unless that popup is open; on LeavePetLevelUp it disables the back button and points at it.
	/// After the LeavePetLevelUp step is saved, it guides towards star up or quality up, whichever
	/// is possible and not yet done.
	/// </summary>
	private void tutorialCheck()
	{
		if (this.MyPetData.SerialPetData == null || !MainGameController.RunningGame.playerInfo.PetList.ContainsKey(this.MyPetData.SerialPetData.SerialId) || !this.canEdit)
		{
			return;
		}
		if (this.mode != PetDetailPage_v2.DisplayMode.Summoning)
		{
			TutorialStepID tutorialStepID = TutorialManager.CurrentTutorial.CurrentTutorialStep();
			PagesManager pageManager = MainGameController.RunningGame.pageManager;
			bool flag = TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.LeavePetLevelUp).AsBool();
			bool flag2 = this.isStarUpFinish || TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PetStarUp).AsBool();
			bool flag3 = TutorialManager.CurrentTutorial.GetTutorialStep(TutorialStepID.PetQualityUp).AsBool();
			if (tutorialStepID == TutorialStepID.PetLevelUp)
			{
				if (this.popUpObj == null)
				{
					pageManager.TutorialControl.ShowFingerOnTarget(this.btnR.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate()
					{
					}, false, null);
					pageManager.TutorialControl.FingerScale = new Vector3(1f, -1f, 1f);
				}
			}
			else if (tutorialStepID == TutorialStepID.LeavePetLevelUp)
			{
				NavBar.shardedNavBar.navBackButton.enabled = false;
				pageManager.TutorialControl.ShowFingerOnTarget(NavBar.shardedNavBar.navBackButton.widget, TutorialManager.TutorialMode.Forcibly, delegate()
				{
					MainSceneController.CheckTutorialFingerBottomBar();
				}, false, null);
			}
			if (flag)
			{
				bool canStarUp = false;
				bool canQualityUp = true;
				// Star up is suggested only for a summoned pet with a valid star below the limit
				// and enough star soul for its current star.
				if (!flag2 && this.mode == PetDetailPage_v2.DisplayMode.SummonedPet && this.MyPetData.SerialPetData != null && this.myPet.SerialPetData.starData.ID >= 0 && this.myPet.SerialPetData.starData.ID < ServerSettingManager.SharedManager.pet_star_limit && this.myPet.SerialPetData.starSoul >= ServerSettingManager.SharedManager.dict_AllPetRaritySettings[this.myPet.rarity][this.myPet.SerialPetData.starData.ID].PetSpiritNeeded)
				{
					canStarUp = true;
				}
				if (!flag3 && this.mode == PetDetailPage_v2.DisplayMode.SummonedPet)
				{
					PlayerData playerInfo = MainGameController.RunningGame.playerInfo;
					if (this.myPet.SerialPetData != null && this.myPet.SerialPetData.QualityData.Id < ServerSettingManager.SharedManager.pet_quality_limit)
					{
						// Earlier entries for the same item are subtracted first, so repeated
						// materials are counted together. Example: materials [A x3, A x2] with 4
						// of A: the first needs 3 and has 4; the second has 4-3=1 against 2, so
						// quality up is off.
						for (int i = 0; i < this.myPet.SerialPetData.QualityData.MaterialList.Count; i++)
						{
							ItemData itemData = this.myPet.SerialPetData.QualityData.MaterialList[i];
							int num = 0;
							if (playerInfo.itemDict.ContainsKey(itemData.Item_id))
							{
								num = playerInfo.itemDict[itemData.Item_id].ItemQTY;
								for (int j = 0; j < i; j++)
								{
									ItemData itemData2 = this.myPet.SerialPetData.QualityData.MaterialList[j];
									if (itemData2.Item_id.Equals(itemData.Item_id))
									{
										num -= itemData2.ItemQTY;
									}
								}
							}
							if (num < itemData.ItemQTY)
							{
								canQualityUp = false;
							}
						}
						// The first value of the requirement row for the current quality id is
						// compared with the player's coins.
						if (ServerSetingDefaultValue.QualityRequirement[this.myPet.SerialPetData.QualityData.Id][0] > MainGameController.RunningGame.playerInfo.CoinsAmount)
						{
							canQualityUp = false;
						}
					}
				}
				Action showStarStep = delegate()
				{
					if (canStarUp)
					{
						GuideDialog.ShowGuideText(Localization.Get("guide_msg_901.1"), GuideDialogPosition.Bottom, delegate()
						{
							GuideDialog.DismissGuideText();
							pageManager.TutorialControl.ShowFingerOnTarget(this.btn_starUp.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate()
							{
								pageManager.TutorialControl.Hide();
							}, false, null);
						});
					}
				};
				Action showQualityStep = delegate()
				{
					if (canQualityUp)
					{
						GuideDialog.ShowGuideText(Localization.Get("guide_msg_902.1"), GuideDialogPosition.Bottom, delegate()
						{
							GuideDialog.DismissGuideText();
							pageManager.TutorialControl.ShowFingerOnTarget(this.btnM.GetComponent<UIWidget>(), TutorialManager.TutorialMode.Forcibly, delegate()
							{
								pageManager.TutorialControl.Hide();
							}, false, null);
						});
					}
				};
				// When neither step is done, star up comes first if possible, otherwise quality
				// up. The quality step shows nothing when canQualityUp is false.
				if (!flag2 && !flag3)
				{
					if (canStarUp)
					{
						showStarStep();
					}
					else
					{
						showQualityStep();
					}
				}
				else if (!flag2)
				{
					showStarStep();
				}
				else if (!flag3)
				{
					showQualityStep();
				}
			}
		}
	}

	/// <summary>
	/// modeChanged is worked out before the new mode is stored. Each call first shows the fragment
	/// bar and hides the glyph button, and each mode then sets its own button layout. startupUIMode
	/// and the button grid are refreshed for all modes.
	/// </summary>
	public void changeMode(PetDetailPage_v2.DisplayMode mode, bool isPVP = false)
	{
		this.modeChanged = (this.mode != mode);
		this.mode = mode;
		this.info.fragmentBar.gameObject.SetActive(true);
		this.btn_glyph.gameObject.SetActive(false);
		switch (mode)
		{
		case PetDetailPage_v2.DisplayMode.SummonedPet:
		case PetDetailPage_v2.DisplayMode.Explore:
			this.canEdit = true;
			// Editing is turned off if any open page is a team arrangement page, a co-op waiting
			// room, a god detail page or another pet detail page. btnL then moves from x -70 to x
			// 70 to sit alone.
			foreach (PageControllerBase pageControllerBase in MainGameController.RunningGame.pageManager.navPagesList)
			{
				if (pageControllerBase is TeamArrangementPage || pageControllerBase is ExploreTeamArrangementPage || pageControllerBase is CoopRoomWaitingNavPage || pageControllerBase is DeathMatchTeamArrangementPage || (pageControllerBase is PetDetailPage_v2 && pageControllerBase != this) || pageControllerBase is GodDetailPage_v2)
				{
					this.canEdit = false;
					break;
				}
			}
			this.btnL.transform.localPosition = ((!this.canEdit) ? new Vector3(70f, 0f, 0f) : new Vector3(-70f, 0f, 0f));
			this.btnR.gameObject.SetActive(this.canEdit);
			this.btnL.gameObject.SetActive(true);
			this.btnM.gameObject.SetActive(this.canEdit);
			this.btn_getWay.gameObject.SetActive(false);
			this.btn_cardView.gameObject.SetActive(true);
			this.btn_glyph.gameObject.SetActive(true);
			this.btn_starUp.gameObject.SetActive(this.canEdit);
			this.battlePower.gameObject.SetActive(true);
			break;
		case PetDetailPage_v2.DisplayMode.NonSummonPet:
			this.canEdit = false;
			this.btnR.gameObject.SetActive(false);
			this.btnL.gameObject.SetActive(false);
			this.btnM.gameObject.SetActive(false);
			this.btn_getWay.gameObject.SetActive(true);
			this.btn_cardView.gameObject.SetActive(false);
			this.btn_starUp.gameObject.SetActive(false);
			this.battlePower.gameObject.SetActive(false);
			break;
		case PetDetailPage_v2.DisplayMode.OtherPlayersPet:
			this.canEdit = false;
			this.btnR.gameObject.SetActive(false);
			this.btnL.gameObject.SetActive(false);
			this.btnM.gameObject.SetActive(false);
			this.btn_getWay.gameObject.SetActive(false);
			this.btn_cardView.gameObject.SetActive(false);
			this.btn_starUp.gameObject.SetActive(false);
			this.info.fragmentBar.gameObject.SetActive(false);
			// The max level label shows friendMaxLv from serial data, so this mode needs
			// SerialPetData set.
			this.info.levelMax.text = this.MyPetData.SerialPetData.friendMaxLv.ToString();
			this.battlePower.gameObject.SetActive(true);
			break;
		case PetDetailPage_v2.DisplayMode.Summoning:
			this.canEdit = false;
			this.btnR.gameObject.SetActive(false);
			this.btnL.gameObject.SetActive(false);
			this.btnM.gameObject.SetActive(false);
			this.btn_getWay.gameObject.SetActive(false);
			this.btn_cardView.gameObject.SetActive(true);
			this.btn_starUp.gameObject.SetActive(false);
			this.battlePower.gameObject.SetActive(false);
			break;
		}
		this.startupUIMode = ((this.mode != PetDetailPage_v2.DisplayMode.Summoning) ? NavBar.NavBarMode._NoBars : NavBar.NavBarMode._6FullScreen);
		if (this.right_btn_group != null)
		{
			this.right_btn_group.Reposition();
		}
	}

	protected void onPetAnimationFinish(Pet sender, Event spineEvent)
	{
	}

	/// <summary>
	/// On return from a page above, myPet is replaced by the global base-info entry for the same
	/// id, which picks up changes made elsewhere, and a rebuild is forced. The id is unchanged, so
	/// the model isn't torn down. A missing model is recreated without waiting, and an open quality
	/// popup gets the fresh data.
	/// </summary>
	public override void WillBeBack()
	{
		base.WillBeBack();
		this.petLoader.LoadTex(string.Format("/pets/Pet{0}/Pet{0}_Big.png", this.petID));
		this.myPet = ServerSettingManager.SharedManager.dict_AllPetBaseInfo[this.myPet.pet_id];
		this.setupPetData(true);
		if (this.petShowing == null)
		{
			base.StartCoroutine(this.CreatePetPanel(this.myPet.pet_id));
		}
		if (this.popupQuality != null && this.myPet.SerialPetData != null)
		{
			this.popupQuality.setupPetData(this.myPet.SerialPetData);
		}
	}

	public override void willDisappear(bool isPageIn = false, PageControllerBase nextPage = null)
	{
		// Passes whether a next page exists as isPageIn, not the argument it was given.
		base.willDisappear(nextPage != null, null);
		SoundManger.SharedInstance.StopVoice();
		this.infoPos = Vector3.zero;
		this.pvePos = Vector3.zero;
		this.pvpPos = Vector3.zero;
		this.glyphPos = Vector3.zero;
		if (this.onPetDetailClose != null)
		{
			this.onPetDetailClose(this.myPet, this.hadUpdate);
		}
		if (TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.Stage3Battle1 || TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.Stage4Battle1 || TutorialManager.CurrentTutorial.CurrentTutorialStep() == TutorialStepID.Stage6Battle1)
		{
			MainSceneController.CheckTutorialFingerBottomBar();
		}
		NavBar.shardedNavBar.ShowChatButton(true, true);
		// The star-up button is kept active but tinted clear while the page is away; didDisappear
		// restores white.
		this.btn_starUp.defaultColor = Color.clear;
		this.btn_starUp.UpdateColor(true);
		this.btn_starUp.gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the card view without animation, then shows summon text chosen by defaultStar 1, 2 or
	/// 3; other values show none. The text sits on the big image at render order 1000 and plays its
	/// Entry animation once.
	/// </summary>
	private IEnumerator startSummoningProcedure()
	{
		this.showCardView(true);
		string path = string.Empty;
		switch (this.MyPetData.defaultStar)
		{
		case 1:
			path = "Prefabs/Other/Text_Rare";
			break;
		case 2:
			path = "Prefabs/Other/Text_UltraRare";
			break;
		case 3:
			path = "Prefabs/Other/Text_SuperRare";
			break;
		}
		if (!string.IsNullOrEmpty(path))
		{
			this.wordObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
			// Yielding a GameObject just waits one frame before the object is positioned.
			yield return this.wordObj;
			this.wordObj.transform.parent = this.petBigSprite.transform;
			this.wordObj.transform.localScale = Vector3.one;
			this.wordObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			Utility.ResetRenderOrder(this.wordObj, 1000, true);
			SkeletonAnimation skeAnim = this.wordObj.GetComponentInChildren<SkeletonAnimation>();
			if (skeAnim != null)
			{
				skeAnim.state.SetAnimation(0, "Entry", false);
			}
		}
		yield break;
	}

	/// <summary>
	/// Must only run once startSummoningProcedure has created wordObj. It is unparented before the
	/// destroy call, which takes effect at the end of the frame.
	/// </summary>
	private void endSummoning()
	{
		this.closeCardView(true);
		this.wordObj.transform.parent = null;
		UnityEngine.Object.Destroy(this.wordObj);
	}

	/// <summary>
	/// Ignored during transitions or while the story is open. It slides the bottom UI out unless
	/// full view already hid it, resets the model to Idle, stops its sounds, and makes the back
	/// button close the story.
	/// </summary>
	public void OnClick_PetStory()
	{
		if (!this.isAnimation && !this.story.isShow)
		{
			if (!this.isFullView)
			{
				this.bottomUI.SlideOut();
			}
			if (this.PetSpine != null)
			{
				this._petAttackingAnimation = false;
				this.PetSpine.SkeletonAnim.state.SetAnimation(0, "Idle", true);
				this.PetSpine.soundManager.StopAll();
			}
			this.story.OnClick_PetStory();
			this.backButtonHandler = delegate()
			{
				this.OnClick_CloseStory();
			};
		}
	}

	/// <summary>
	/// Slides the bottom UI back only when a story was showing; the back handler is cleared either
	/// way.
	/// </summary>
	public void OnClick_CloseStory()
	{
		if (this.story.isShow)
		{
			this.bottomUI.SlideIn();
			this.story.OnClick_CloseStory();
		}
		this.backButtonHandler = null;
	}

	/// <summary>
	/// Closes any open story, then opens the glyph popup; when the popup changes glyphs, the battle
	/// power and glyph panel are refreshed from myPet.
	/// </summary>
	public void OnClick_Glyph()
	{
		if (this.story.isShow)
		{
			this.OnClick_CloseStory();
		}
		GameObject popup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/Glyph/GlyphMainPagePopup") as GameObject, false);
		GlyphMainPagePopup component = popup.GetComponent<GlyphMainPagePopup>();
		if (component != null)
		{
			component.SetUpPetData(this.MyPetData.SerialPetData);
			component.updatePetDetail = delegate()
			{
				this.battlePower.Show(TeamPropertyType.BattlePower, this.myPet.ability);
				this.glyphEffect.Setup(this.myPet.SerialPetData, false);
			};
		}
	}

	/// <summary>
	/// The hardware back key closes an open story before any page-level back handling.
	/// </summary>
	public override bool HandleHwBack()
	{
		if (this.story.isShow)
		{
			this.story.OnClick_CloseStory();
			return true;
		}
		return base.HandleHwBack();
	}

	/// <summary>
	/// The left arrow scrolls to the previous page of the bottom view and the right arrow to the
	/// next.
	/// </summary>
	public void BottonScrollToLeft()
	{
		this.bottomScrollView.ScrollToNext(false);
	}

	public void BottonScrollToRight()
	{
		this.bottomScrollView.ScrollToNext(true);
	}
}
