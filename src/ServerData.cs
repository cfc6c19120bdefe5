using SimpleJSON;

/// <summary>One game server of the server list: its name (a localization key), prefix, address and group.</summary>
public partial class ServerData
{
    public int id;
    public string name;
    public string prefix;
    public string apiDomain;
    public int serverGroup;
    public bool isRecommend;

    public ServerData(JSONNode node)
    {
        id = node["id"].AsInt;
        name = node["name"].Value;
        prefix = node["prefix"].Value;
        apiDomain = node["api_domain"].Value;
        serverGroup = node["group"].AsInt;
        isRecommend = node["recommend"].AsBool;
    }
}
