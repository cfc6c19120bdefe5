using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A draw machine of the summon page as the pet setting lists it: {"id", "start_time",
/// "expire_time" (0: never), "timeslot_detail" (optional), "menu_banner", "banners", "description",
/// "free_draw", "multi_draw", "ticket", "single_cost", "multi_cost" (rewards: asset_type, asset_id, value)}.
/// </summary>
public class DataDrawMachine
{
    public int MachineID;
    public long StartTime;
    public long ExpireTime;
    public PlayerData.Timeslot timeslot;
    public string MenuBannerPath = string.Empty;
    public List<string> BannerDataList = new List<string>();
    public string Description = string.Empty;
    public bool CanFreeDraw;
    public bool CanMultiDraw;
    public bool CanUseTicket;
    public RewardData SingleCost = new RewardData(RewardType.Gem, string.Empty, 0);
    public RewardData MultiCost = new RewardData(RewardType.Gem, string.Empty, 0);

    public DataDrawMachine(JSONNode node)
    {
        MachineID = node["id"].AsInt;
        StartTime = node["start_time"].AsLong;
        ExpireTime = node["expire_time"].AsLong;
        if (node["timeslot_detail"] != null) timeslot = new PlayerData.Timeslot(node["timeslot_detail"]);
        MenuBannerPath = node["menu_banner"].Value;
        foreach (JSONNode b in node["banners"].AsArray) BannerDataList.Add(b.Value);
        Description = node["description"].Value;
        CanFreeDraw = node["free_draw"].AsBool;
        CanMultiDraw = node["multi_draw"].AsBool;
        CanUseTicket = node["ticket"].AsBool;
        if (node["single_cost"] != null) SingleCost = new RewardData(node["single_cost"]);
        if (node["multi_cost"] != null) MultiCost = new RewardData(node["multi_cost"]);
    }
}
