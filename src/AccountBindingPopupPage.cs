/*
 * Shows whether the player's account is linked to Google Games or Facebook, and lets a guest start
 * a link. Setup reads the shared QuasaRiaDK.instance flags and restyles the icons and the status
 * label. Start calls Setup once, and each bind method calls it again from the SDK callback so the
 * page reflects the new link state.
 */
using UnityEngine;


public class AccountBindingPopupPage : PopupPageContainer
{
	#region UI elements
	public UILabel status;
	/// <summary>
    /// google games icon
    /// </summary>
    public UISprite googleGamesIcon;
    /// <summary>
    /// facebook icon
    /// </summary>
    public UISprite facebookIcon;
	/// <summary>
	/// game center icon;
	/// </summary>
	public UISprite gameCenterIcon;
    /// <summary>
    /// twitter icon
    /// </summary>
    public UISprite twitterIcon;
    #endregion
	private bool isGuest = true;

	protected override void Start()
    {
        base.Start();

        Setup ();
    }

	/// <summary>
	/// 顯示內容
	/// </summary>
	public void Setup(){
		//暫時不做推特
		twitterIcon.gameObject.SetActive(false);

        // Icons stay white while the player is a guest and turn gray once any account is linked,
        // which matches the bind methods refusing to act for non-guests.
        googleGamesIcon.color = QuasaRiaDK.instance.isGuest ? Color.white : Color.gray;
		facebookIcon.color = QuasaRiaDK.instance.isGuest ? Color.white : Color.gray;
		gameCenterIcon.color = QuasaRiaDK.instance.isGuest ? Color.white : Color.gray;

		// A linked icon is centered. An unlinked one sits 120 units to the side: Facebook to the
		// right, Google Games to the left.
		facebookIcon.transform.localPosition = QuasaRiaDK.instance.isBindFacebook ? Vector3.zero : new Vector3(120f,0,0);
		googleGamesIcon.transform.localPosition = QuasaRiaDK.instance.isBindGoogle ? Vector3.zero : new Vector3(-120f,0,0);
		gameCenterIcon.transform.localPosition = QuasaRiaDK.instance.isBindGameCenter ? Vector3.zero : new Vector3(-120f,0,0);

		status.text = Localization.Get(QuasaRiaDK.instance.isGuest ? "accountNotBind": "accountIsBind");

		//目前保留真的GP跟FB
		googleGamesIcon.gameObject.SetActive(true);
		gameCenterIcon.gameObject.SetActive(false);

		//看現有什麼帳號，設定那一個帳號要啟動
		if(QuasaRiaDK.instance.isBindGoogle){
			googleGamesIcon.transform.localPosition = Vector3.zero;
			facebookIcon.gameObject.SetActive(false);
		} else if(QuasaRiaDK.instance.isBindFacebook){
			facebookIcon.transform.localPosition = Vector3.zero;
			googleGamesIcon.gameObject.SetActive(false);
		}

	}

	public void BindGoogleGames()
	{
		// Only guests can link, so this is a no-op once any account is bound.
		if(!QuasaRiaDK.instance.isGuest) return;

		// The callback's message is ignored, and Setup re-reads the SDK flags whatever the
		// outcome.
		QuasaRiaDK.instance.BindGoogleGames(false, (string msg) => {
			this.Setup();
		});
	}
	/// <summary>
	/// 綁定Facebook
	/// </summary>
	public void BindFacebook()
	{
		if(!QuasaRiaDK.instance.isGuest) return;

		QuasaRiaDK.instance.BindFacebook((string msg) => {
			this.Setup();
		});
	}

	public void BingGameCenter()
	{
	}

	public void BindTwitter()
	{

	}
}
