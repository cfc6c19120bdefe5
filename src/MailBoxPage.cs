using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The mailbox (the main page's mail button): the player's mails (playerInfo.MailList, which the mail poll fills),
/// newest first, one row a mail with its title, text and attachments, and on a mail with attachments its claim
/// button. A claim asks the server, which grants the attachments and drops the mail: the mail leaves the list and
/// its rewards show. A poll that brings new mails while the page is open lists them.
/// </summary>
public class MailBoxPage : PageControllerBase
{
	public UIGrid mailGrid;
	/// <summary>A mail's row (its claim button under it).</summary>
	public UILabel mailPrefab;
	public UILabel emptyLabel;

	int listed = -1;

	public override void pageSignature()
	{
		signature = PageSignature.MailBoxPage;
	}

	public override void didAppear()
	{
		base.didAppear();
		Title = Localization.Get("mail");
		Refresh();
	}

	public override void Update()
	{
		base.Update();
		if (listed != -1 && listed != MainGameController.RunningGame.playerInfo.MailList.Count) Refresh();
	}

	public void Refresh()
	{
		PlayerData me = MainGameController.RunningGame.playerInfo;
		Utility.DestroyChildren(mailGrid.transform);
		foreach (MailData mail in me.MailList.Values.OrderByDescending(m => m.MailID))
		{
			UILabel row = Instantiate(mailPrefab, mailGrid.transform) as UILabel;
			row.name = "Mail_" + mail.MailID;
			row.gameObject.SetActive(true);
			List<RewardData> rewards;
			me.MailAttachments.TryGetValue(mail.MailID, out rewards);
			row.text = mail.Title + "\n" + mail.Content;
			if (rewards != null) row.text += "\n" + string.Join(" ", rewards.Select(r => Converter.GetAssetName(r.RewardType, r.AssetId) + " x" + r.Value).ToArray());
			UIButton claim = row.GetComponentInChildren<UIButton>(true);
			claim.gameObject.SetActive(mail.HasAttachment);
			int id = mail.MailID;
			EventDelegate.Set(claim.onClick, () => Claim(id));
		}
		mailGrid.Reposition();
		listed = me.MailList.Count;
		emptyLabel.gameObject.SetActive(listed == 0);
	}

	/// <summary>Claims the mail's attachments: the server grants them (the answer's "updated" reaches the player's counts) and drops the mail.</summary>
	public void Claim(int mailId)
	{
		Utility.showLoadingIndicator(false, 0.5f);
		Hashtable param = new Hashtable { { "mail_id", mailId } };
		APIRequest.APICall(APIPath.ClaimMail, NetworkHandler.HTTP_METHOD_POST, param,
			(json) =>
			{
				Utility.hideHalfLoadingIndicator();
				PlayerData me = MainGameController.RunningGame.playerInfo;
				me.MailList.Remove(mailId);
				me.MailAttachments.Remove(mailId);
				Refresh();
				Utility.ShowRewardListPopup(json["reward_list"].AsArray.Childs.Select(x => new RewardData(x)).ToArray());
			},
			() => Utility.hideHalfLoadingIndicator());
	}
}
