/*
 * A tappable template entry that shows preset text or an emoji sprite and reports clicks to a
 * callback. setTemplateID loads the text through ChatSystemConfig, while SetEmoji uses the sprite
 * name as the text. A click plays a bounce animation, then invokes the callback with the normal
 * sound, or plays the blocked sound when no callback is set.
 */
using System.Collections;
using UnityEngine;


public class ChatTemplateDisplayButton : MonoBehaviour {
	public delegate void ClickedDelegate(ChatTemplateDisplayButton sender);
	protected ClickedDelegate OnClicked;
	
	[SerializeField] private UILabel lb_text;
	
	private int tenplateID;
	
	public UISprite emoji;
	
	public string text;
	public string Text { get { return text; } }
	
	public int TenplateID { get { return tenplateID; } }
	
	public void setTemplateID(int tenplateID, ClickedDelegate callBack, ChatTemplateDisplayController.TemplateMode mode = ChatTemplateDisplayController.TemplateMode.PresetMsg)
	{
		this.tenplateID = tenplateID;
		
		this.text = ChatSystemConfig.loadTemplateString(tenplateID, mode);
		
		this.lb_text.text = this.text;
		
		OnClicked = callBack;
	}
	
	public void SetEmoji(string emojiName, ClickedDelegate callBack)
	{
		(text) = emojiName;
		emoji.spriteName = emojiName;
		
		OnClicked = callBack;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void onClicked()
	{
		StartCoroutine(clickAnimation());
		if(OnClicked != null)
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
			OnClicked(this);	
		}
		else
		{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
		}
	}
	
	/// <summary>
	/// Shrinks to 0.9 over 0.1s, overshoots to 1.1 over 0.05s, then settles at 1.0; each wait
	/// matches the preceding step.
	/// </summary>
	IEnumerator clickAnimation()
	{	
		CommonMethod.scaleTo(this.gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.1f);
		yield return new WaitForSeconds(0.1f);
		CommonMethod.scaleTo(this.gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.05f);
		yield return new WaitForSeconds(0.05f);
		CommonMethod.scaleTo(this.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.02f);
	}
}
