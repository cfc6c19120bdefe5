using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// An event banner of the main page ("setting/battle_banner": {"battle_banner":[...]}): its image,
/// when its event starts and ends (Unix seconds, server time), and the system (and sub-system) a
/// tap opens.
/// </summary>
public class BattleBannerSetting
{
	public string id;
	public string imgPath;
	public long event_start_time;
	public long event_end_time;
	public GameSystem system;
	public int subSystemId;

	public BattleBannerSetting(JSONNode node)
	{
		id = node["id"].Value;
		imgPath = node["img_path"].Value;
		event_start_time = node["event_start_time"].AsLong;
		event_end_time = node["event_end_time"].AsLong;
		system = (GameSystem)node["system"].AsInt;
		subSystemId = node["sub_system_id"].AsInt;
	}

	/// <summary>The banners of the loaded setting that have not ended at the given time, in their order.</summary>
	public static List<BattleBannerSetting> Current(JSONNode setting, long now)
	{
		List<BattleBannerSetting> list = new List<BattleBannerSetting>();
		if (setting == null) return list;
		foreach (JSONNode n in setting["battle_banner"].AsArray)
		{
			BattleBannerSetting banner = new BattleBannerSetting(n);
			if (banner.event_end_time == 0 || banner.event_end_time >= now) list.Add(banner);
		}
		return list;
	}
}
