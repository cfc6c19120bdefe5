/*
 * Takes a gift code. The claim button is enabled only when the input holds exactly ten characters,
 * and longer input is cut back to ten as the user types. Claiming posts the code to the server:
 * success shows a notice and reloads mail, and both success and failure clear the field and
 * disable the button again.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class GiftCodeInputPage : PageControllerBase
{
	[SerializeField]
	protected UIInput _inputField;
	public UIButton claimButton;
	private int _codeSize = 10;
	public override void pageSignature ()
	{
		signature = PageSignature.StageSelectionLayer;
	}

	void Awake ()
	{
	
	}
	public override void didAppear ()
	{
		Title = Localization.Get ("giftRedemption");
		claimButton.isEnabled = false;
		EventDelegate.Add (_inputField.onChange, onInputFieldChanged);
	}

	private void onInputFieldChanged ()
	{

		string inputStr = _inputField.value;
		if (inputStr.Length > _codeSize) {
			// Remove(10) drops everything from index 10 on, so a 12-character paste keeps its
			// first ten characters, which then enables the claim button.
			inputStr = inputStr.Remove (_codeSize);
			_inputField.value = inputStr;
		}
		claimButton.isEnabled = (inputStr.Length == _codeSize);
	}

	public void ClaimGift ()
	{
		string gifCode = _inputField.value;
		Utility.showLoadingIndicator (false);

		Hashtable inputPars = new Hashtable ();
		inputPars.Add ("code", gifCode);

		APIRequest giftCodeReq = new APIRequest (APIPath.CalimGift, NetworkHandler.HTTP_METHOD_POST, inputPars);
		APIRequester.Instance.SendAPIRequestWithResponse (giftCodeReq, (responseJSONNode) => {
			Utility.hideHalfLoadingIndicator ();
			Utility.ShowAlertMessageBox (Localization.Get ("notice"), Localization.Get ("claimGiftSuccess"));
			MainSceneController.GetMails ();
			_inputField.value = string.Empty;
			claimButton.isEnabled = false;
		}
		, (www,error) => {
			Utility.hideHalfLoadingIndicator ();
			_inputField.value = string.Empty;
			claimButton.isEnabled = false;
		}
		);


	}




}
