/*
 * Reads one store's schedule from JSON: its ID, item pool, trigger flag, start hour, duration in
 * minutes and per-refresh gem costs. The number of costs limits the refreshes allowed in
 * StorePage.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

public class StoreSetting
{
    public int storeID;
    public string poolID;
    public bool triggered;
    public int startHour;
    public int duration;
    public List<int> costList;
    public long expireTime;

    public StoreSetting(JSONNode json)
    {
        storeID = json["id"].AsInt;
        poolID = json["pool_id"];
        // Any nonzero integer counts as triggered.
        triggered = System.Convert.ToBoolean(json["triggered"].AsInt);
        startHour = json["start_hour"].AsInt;
        duration = json["duration"].AsInt;
        costList = json["refresh_cost_list"].AsArray.Childs.Select(x => x.AsInt).ToList();
    }
}
