using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Sends the API calls to the chosen server and hands back their answers. The server answers
/// {"code":0,"data":{...}}; another code is a failure with its "message" (and, for a call whose
/// data changed meanwhile, the fresh data in "modified"). After the login every call carries
/// the user's id and token.
/// </summary>
public partial class APIRequester : MonoBehaviour
{
    public delegate void OnAPISuccessResponse(JSONNode responseJSONNode);
    public delegate void OnAPIFailedResponse(WWW www, APIError apiError);
    public delegate void OnAPIModifiedResponse(JSONNode modifiedDataNode);

    static APIRequester instance;

    public static APIRequester Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("APIRequester");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<APIRequester>();
            }
            return instance;
        }
    }

    /// <summary>Address of the chosen server; before a choice the system-property server answers.</summary>
    public string apiDomain;
    public int serverGroup;
    int pending;

    public bool isCalling { get { return pending > 0; } }

    /// <summary>Waits until no call is on its way.</summary>
    public static IEnumerator WaitAPIFinish()
    {
        while (Instance.isCalling)
        {
            yield return null;
        }
    }

    /// <summary>Reads the server list of the system properties.</summary>
    public void SetServers(JSONNode json)
    {
        ServerSettingManager.SharedManager.dict_AllAPIServer.Clear();
        foreach (JSONNode s in json["servers"].Childs)
        {
            ServerData data = new ServerData(s);
            ServerSettingManager.SharedManager.dict_AllAPIServer[data.id] = data;
        }
    }

    public void ChangeTargetApiServer(string domain)
    {
        apiDomain = domain;
    }

    public void ChangeTargetApiServer(int group)
    {
        serverGroup = group;
    }

    /// <summary>Once the user is known, crash logs can name it: starts the crash log keeper.</summary>
    public void SetupCrashReport()
    {
        GameLog log = GameLog.Instance;
    }

    public void SendAPIRequestWithResponse(APIRequest req, OnAPISuccessResponse onSuccess, OnAPIFailedResponse onFail = null, OnAPIModifiedResponse onModified = null, float timeout = 10f)
    {
        pending++;
        StartCoroutine(Send(req, onSuccess, onFail, onModified, timeout));
    }

    string Url(string path)
    {
        if (path.StartsWith("http://") || path.StartsWith("https://")) return path;
        string domain = string.IsNullOrEmpty(apiDomain) ? APIPath.API_SYS_PROPERTY : apiDomain;
        return domain + path;
    }

    IEnumerator Send(APIRequest req, OnAPISuccessResponse onSuccess, OnAPIFailedResponse onFail, OnAPIModifiedResponse onModified, float timeout)
    {
        Hashtable param = new Hashtable(req.param);
        PlayerData player = MainGameController.RunningGame.playerInfo;
        if (!string.IsNullOrEmpty(player.UserToken))
        {
            if (!param.ContainsKey("user_id")) param["user_id"] = player.UserID;
            param["token"] = player.UserToken;
        }
        if (serverGroup > 0) param["server_group"] = serverGroup;

        WWW www = NetworkHandler.Send(Url(req.path), req.method, param);
        float end = Time.realtimeSinceStartup + timeout;
        while (!www.isDone && Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
        pending--;
        if (www.isDone) NetworkHandler.KeepCookie(www);

        APIError error = null;
        JSONNode body = null;
        if (!www.isDone) error = new APIError(APIErrorCode.NETWORK_ERROR, "Request timeout");
        else if (!string.IsNullOrEmpty(www.error)) error = new APIError(APIErrorCode.NETWORK_ERROR, www.error);
        else
        {
            try { body = JSON.Parse(www.text); }
            catch (System.Exception) { body = null; }
            if (body == null || body["code"] == null) error = new APIError(APIErrorCode.BAD_REQUEST, "Bad answer from the server");
            else if (body["code"].AsInt != 0) error = new APIError((APIErrorCode)body["code"].AsInt, body["message"].Value);
        }

        // every answer carries the server's clock
        if (body != null && body["server_time"] != null) GameTime.ServerUnix = body["server_time"].AsLong;

        if (error == null)
        {
            JSONNode data = body["data"];
            // an answer that changed the user's meta data, pets or items carries them
            if (data["user_meta"] != null) player.MetaNode = data["user_meta"];
            if (data["updated"] != null) player.UpdatePlayerData(data["updated"]);
            // an answer that changed the player's currencies carries them
            player.SyncAssets(data);
            if (onSuccess != null) onSuccess(body["data"]);
            HideLoadingWhenIdle();
            yield break;
        }

        Debug.LogWarningFormat("API {0} failed: {1} {2}", req.path, error.code, error.message);
        if (onModified != null && body != null && body["modified"] != null)
        {
            onModified(body["modified"]);
            HideLoadingWhenIdle();
            yield break;
        }
        if (!req.dontShowError)
        {
            Utility.ShowAlertMessageBox(Localization.Get("notice"), error.message);
        }
        if (onFail != null) onFail(www, error);
        HideLoadingWhenIdle();
    }

    /// <summary>
    /// The loading indicator a caller put up for its call is taken down once the call's answer is handled and
    /// no other call (one the callbacks sent on) is on its way; a caller need not hide it itself.
    /// </summary>
    void HideLoadingWhenIdle()
    {
        if (pending == 0) Utility.hideHalfLoadingIndicator();
    }

    /// <summary>As the five-argument call; showErrorDlg false keeps a failure from showing the error alert.</summary>
    public void SendAPIRequestWithResponse(APIRequest req, OnAPISuccessResponse onSuccess, OnAPIFailedResponse onFail, OnAPIModifiedResponse onModified, float timeout, bool showErrorDlg)
    {
        if (!showErrorDlg) req.dontShowError = true;
        SendAPIRequestWithResponse(req, onSuccess, onFail, onModified, timeout);
    }

    /// <summary>Sends a call; with showErrorDlg false a failure shows no alert and is left to onFail.</summary>
    public void SendAPIRequestWithResponse(APIRequest req, OnAPISuccessResponse onSuccess, OnAPIFailedResponse onFail, bool showErrorDlg)
    {
        if (!showErrorDlg) req.dontShowError = true;
        SendAPIRequestWithResponse(req, onSuccess, onFail, null, 10f);
    }
}
