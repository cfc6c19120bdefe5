using System;
using System.Globalization;
using SimpleJSON;

/// <summary>
/// The player's record of a sign-in event: count holds one character a day signed ('1' for a
/// claimed day), updateTime when the last day was signed (server time).
/// </summary>
public class SignInRecord
{
	public string count = string.Empty;
	public DateTime updateTime = DateTime.MinValue;

	public SignInRecord()
	{
	}

	public SignInRecord(JSONNode node)
	{
		count = node["count"].Value;
		if (!DateTime.TryParse(node["update_time"].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out updateTime))
			updateTime = DateTime.MinValue;
	}

	/// <summary>A day can be signed once the last one was signed on an earlier day than now.</summary>
	public bool canSign(DateTime now)
	{
		return updateTime.Date < now.Date;
	}
}
