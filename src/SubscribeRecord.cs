/*
 * Parses a player's subscription record from JSON and answers, against server time, whether it is
 * still active and whether today's reward can be claimed. SubscribeBanner looks these records up
 * by subscription ID.
 */
using SimpleJSON;
using System;

public class SubscribeRecord 
{
    public int id;
    public long expireTime; // 過期時間
    public long lastCollectedTime; // 最後領取時間

    public SubscribeRecord(JSONNode node)
    {
        // A key missing from the node leaves its field at 0.
        if (node["subscription_id"] != null) id = node["subscription_id"].AsInt;
        if (node["subscription_expire_time"] != null) expireTime = node["subscription_expire_time"].AsLong;
        if (node["last_collected_time"] != null) lastCollectedTime = node["last_collected_time"].AsLong;
    }

    public bool isActive
    {
        get
        {
            long curTime = GameTime.ServerUnixForCountDown;
            // The inclusive comparison keeps the record active through the expiry second itself.
            return expireTime >= curTime;
        }
    }

    public bool canGet
    {
        get
        {
            long curTime = GameTime.ServerUnixForCountDown;
            DateTime lastCollectTime = Utility.UnixtimeToDateTime(lastCollectedTime);
            DateTime currentTime = Utility.UnixtimeToDateTime(curTime);

            // Uses the same day rule as SubscribeBanner.Refresh, but on
            // GameTime.ServerUnixForCountDown instead of Utility.CurrentUnixTime.
            return lastCollectTime.Month != currentTime.Month ||  
                   (lastCollectTime.Month == currentTime.Month && lastCollectTime.Day < currentTime.Day);
        }
    }
}
