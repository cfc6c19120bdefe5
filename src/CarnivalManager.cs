using System.Collections;
using SimpleJSON;

/// <summary>The carnival event; the login loads its purchase record while it is open.</summary>
public partial class CarnivalManager
{
    static CarnivalManager _instance;
    public static CarnivalManager instance { get { return _instance ?? (_instance = new CarnivalManager()); } }

    /// <summary>When the event ends (server Unix seconds); 0 when no event was announced.</summary>
    public long endTime;
    public JSONNode purchaseRecord;

    public bool IsOpen()
    {
        return endTime > Utility.CurrentUnixTime(false, true);
    }

    public void GetPurchaseRecord()
    {
        APIRequest.APICall(APIPath.GetCarnivalPurchaseRecord, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (json) => purchaseRecord = json);
    }
}
