using System.Collections;
using SimpleJSON;

/// <summary>The death match's data; the login loads its season.</summary>
public partial class DeathMatchManager
{
    static DeathMatchManager _instance;
    public static DeathMatchManager instance { get { return _instance ?? (_instance = new DeathMatchManager()); } }

    /// <summary>The current season as the server answered it.</summary>
    public JSONNode seasonInfo;

    public void GetSeasonInfo()
    {
        APIRequest.APICall(APIPath.GetDeathMatchSeasonInfo, NetworkHandler.HTTP_METHOD_GET, new Hashtable(), (json) => seasonInfo = json);
    }
}
