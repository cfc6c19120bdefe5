using SimpleJSON;

/// <summary>One mail of the player's mailbox, as the server sends it in a mail list.</summary>
public class MailData
{
	public int MailID;
	public string Title = string.Empty;
	public string Content = string.Empty;
	public string Sender = string.Empty;
	public long SendTime;
	public bool IsRead;
	public bool HasAttachment;

	public MailData(JSONNode json)
	{
		MailID = json["mail_id"].AsInt;
		Title = json["title"].Value;
		Content = json["content"].Value;
		Sender = json["sender"].Value;
		SendTime = json["send_time"].AsLong;
		IsRead = json["is_read"].AsBool;
		HasAttachment = json["attachment_list"] != null && json["attachment_list"].Count > 0;
	}
}
