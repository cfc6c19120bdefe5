/*
 * Runs a two-step rename popup. Show fills the input with the current name and the cost, then
 * opens the edit step. OnClick_Yes checks gems and moves to the confirm step. OnClick_Confirm
 * sends the name through Rename, which waits on the request. On success it updates the stored name
 * and the labels that show it, then hides. OnClick_No steps back from confirm to edit, or closes
 * from edit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;

public class ProfileRename : MonoBehaviour {
	
	public PlayerProfile parent;
	public UIWidget popup;
	public TweenScale tweenScale;
	public TweenAlpha tweenAlpha;
	public UISprite black;
	public UIPanel panelRename;
	public UIPanel panelConfirm;
	public UILabel renameCost;
	public UILabel confirmCost;
	public UIInput inputField;
	public UILabel newName;
	public UIButton btnRename;
	public UIButton btnConfirm;
	public RandomNamer randomName;
	/// <summary>
	/// Name accepted by OnClick_Confirm and passed to Rename.
	/// </summary>
	private string final = string.Empty;

	public void Show()
	{
		PlayerData player = MainGameController.RunningGame.playerInfo;
		
		string name = player.PlayerName;
		inputField.value = name;
		inputField.label.text = name;
		inputField.UpdateLabel();
		UILocalize.Set(renameCost, "rename_cost", new object[]{Config.renameCost});
		UILocalize.Set(confirmCost, "rename_confirm", new object[]{Config.renameCost});
		
		panelConfirm.gameObject.SetActive(false);
		btnConfirm.gameObject.SetActive(false);
		panelRename.gameObject.SetActive(true);
		btnRename.gameObject.SetActive(true);
		gameObject.SetActive(true);
		tweenScale.PlayForward();
		tweenAlpha.PlayForward();
		
		// Adds RandomNamer only if missing, so repeated Show calls reuse one component.
		randomName = NGUITools.AddMissingComponent<RandomNamer>(gameObject);
		
	}
	
	public void Hide()
	{
		StartCoroutine(coHide());
	}
	
	public IEnumerator coHide()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.popup_close);
		// Turns the profile info's black sprite back on. The popup is deactivated only after the
		// alpha tween's duration plus 0.03 seconds.
		parent.info.black.gameObject.SetActive(true);
		tweenScale.PlayReverse();
		tweenAlpha.PlayReverse();
		yield return new WaitForSeconds(tweenAlpha.duration+0.03f);
		gameObject.SetActive(false);
	}
	
	public void OnInputName()
	{
		// Each input event rewrites the typed text through Config.NameRule.
		inputField.value = Config.NameRule(inputField.value);
	}
	
	public void OnClick_RandomName(){
		inputField.value = randomName.GetName();
	}
	
	public void OnClick_No()
	{
		// The active confirm panel tells which step the popup is on.
		if(panelConfirm.gameObject.activeInHierarchy){
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
			panelConfirm.gameObject.SetActive(false);
			btnConfirm.gameObject.SetActive(false);
			
			panelRename.gameObject.SetActive(true);
			btnRename.gameObject.SetActive(true);
		}else{
			SoundManger.PlaySound(SoundManger.SoundEffectType.btn_back);
			Hide();
		}
	}
	
	public void OnClick_Yes()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
		if(!HasEnoughGem())
		{
			Utility.ShowGemNotEnoughDialog();
			return;
		}
		
		panelRename.gameObject.SetActive(false);
		btnRename.gameObject.SetActive(false);
		
		newName.text = inputField.value;
		panelConfirm.gameObject.SetActive(true);
		btnConfirm.gameObject.SetActive(true);
	}
	
	public bool HasEnoughGem()
	{
		// A gem amount equal to the cost counts as enough.
		return MainGameController.RunningGame.playerInfo.GemsAmount >= Config.renameCost;
	}
	
	public void OnClick_Confirm()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
		Utility.showLoadingIndicator(false, 0f);
		// An oversized name is not sent: the popup goes back to its edit step.
		if(!Config.isOverSize(inputField.value)){
			final = inputField.value;
		}else{
			Utility.hideHalfLoadingIndicator();
			OnClick_No();
			return;
		}
		
		StartCoroutine(Rename(final));
	}
	
	public IEnumerator Rename(string name)
	{
		// Either callback clears wait, and the loop below yields one frame at a time until then.
		// fail records that the failure callback ran.
		bool wait = true;
		bool fail = false;
		Hashtable postParams = new Hashtable();
		postParams.Add("display_name", name);
		
		APIRequest apiRequest = new APIRequest(APIPath.ChangeNickname, NetworkHandler.HTTP_METHOD_POST, postParams);
		
		APIRequester.Instance.SendAPIRequestWithResponse(
			apiRequest, 
			new APIRequester.OnAPISuccessResponse(delegate (SimpleJSON.JSONNode responseJSONNode) {
				wait = false;
			}), 
			new APIRequester.OnAPIFailedResponse(delegate (WWW www, APIError apiError) {
				// A failed request returns the popup to its edit step, keeping the typed name.
				wait = false;
				fail = true;
				panelConfirm.gameObject.SetActive(false);
				btnConfirm.gameObject.SetActive(false);
							
				panelRename.gameObject.SetActive(true);
				btnRename.gameObject.SetActive(true);
			})
		);
		
		while(wait) yield return null;
		
		// On success, the new name goes to the player data, the profile label and the top nav bar,
		// the socket is rebuilt, and the popup hides. The loading indicator is hidden in both
		// cases.
		if(!fail){
			GA.SetName(name);
			MainGameController.RunningGame.playerInfo.PlayerName = name;
			parent.info.playerName.text = name;
			NavBar.shardedNavBar.navTopBar.playerName.text=name;
			GlobalSocket.Instance.ReBuild();
			Hide();
		}
		Utility.hideHalfLoadingIndicator();
	}
	
	
}
