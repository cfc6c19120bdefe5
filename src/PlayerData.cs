using SimpleJSON;

/// <summary>The signed-in player: who it is on which server (from the login) and its profile (from the profile load).</summary>
public partial class PlayerData
{
    public string ServerPrefix = string.Empty;
    public string UserID = string.Empty;
    public string UserToken = string.Empty;

    public string PlayerName = string.Empty;
    /// <summary>The user's meta data as the server keeps it (guide progress and the like).</summary>
    public JSONNode MetaNode = new JSONClass();
    /// <summary>True while an expedition runs.</summary>
    public bool IsExpedition;

    /// <summary>Reads the profile of the game's init answer.</summary>
    public void SetProfile(JSONNode user)
    {
        PlayerName = user["display_name"].Value;
        if (user["meta"] != null) MetaNode = user["meta"];
        IsExpedition = user["is_expedition"].AsBool;
    }

    public bool IsUserGuideFinished()
    {
        return MetaNode["user_guide_finished"].AsBool;
    }
}
