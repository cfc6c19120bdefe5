using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Sends the calls of the API load test (Bob_ServerTestWork) and hands back their answers, apart
/// from the game's own APIRequester: no alert, no login token, the game's calls untouched. A path
/// that is a whole URL goes as it is; any other goes to the tool's server, the chosen domain and
/// server prefix (Bob_ServerTestWork.serverDomain, serverPrefix), as the tool's user (userID).
/// The answer is read as the game reads it: {"code":0,"data":{...}} is a success, any other code,
/// a bad answer, a network error or no answer in time is a failure.
/// </summary>
public class APIRequester_BobTest : MonoBehaviour
{
    public delegate void OnAPIFailedResponse(WWW www, APIError_BobTest apiError);

    static APIRequester_BobTest instance;

    public static APIRequester_BobTest Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("APIRequester_BobTest");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<APIRequester_BobTest>();
            }
            return instance;
        }
    }

    public void SendAPIRequestWithResponse(APIRequest_BobTest req, APIRequester.OnAPISuccessResponse onSuccess, OnAPIFailedResponse onFail = null, float timeout = 10f)
    {
        StartCoroutine(Send(req, onSuccess, onFail, timeout));
    }

    static string Url(string path)
    {
        if (path.StartsWith("http://") || path.StartsWith("https://")) return path;
        return APIPath.API_PROTO + Bob_ServerTestWork.serverDomain + Bob_ServerTestWork.serverPrefix + "/" + path;
    }

    IEnumerator Send(APIRequest_BobTest req, APIRequester.OnAPISuccessResponse onSuccess, OnAPIFailedResponse onFail, float timeout)
    {
        Hashtable param = new Hashtable(req.param);
        param["user_id"] = Bob_ServerTestWork.userID;
        WWW www = NetworkHandler.Send(Url(req.path), req.method, param);
        float end = Time.realtimeSinceStartup + timeout;
        while (!www.isDone && Time.realtimeSinceStartup < end)
        {
            yield return null;
        }

        JSONNode body = null;
        APIError_BobTest error = null;
        if (!www.isDone) error = new APIError_BobTest(APIErrorCode.NETWORK_ERROR, "Request timeout");
        else if (!string.IsNullOrEmpty(www.error)) error = new APIError_BobTest(APIErrorCode.NETWORK_ERROR, www.error);
        else
        {
            try { body = JSON.Parse(www.text); }
            catch (System.Exception) { body = null; }
            if (body == null || body["code"] == null) error = new APIError_BobTest(APIErrorCode.BAD_REQUEST, "Bad answer from the server");
            else if (body["code"].AsInt != 0) error = new APIError_BobTest((APIErrorCode)body["code"].AsInt, body["message"].Value);
        }

        if (error == null)
        {
            if (onSuccess != null) onSuccess(body["data"]);
        }
        else
        {
            Debug.LogWarningFormat("Bob test API {0} failed: {1} {2}", req.path, error.code, error.message);
            if (onFail != null) onFail(www, error);
        }
    }
}
