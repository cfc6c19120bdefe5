using System.Collections;
using SimpleJSON;

/// <summary>The consecutive-login event; the login loads the user's progress.</summary>
public static partial class ConsecutiveEventManager
{
    public static JSONNode userProgress;

    /// <summary>Asks the server for the progress and waits for the answer.</summary>
    public static IEnumerator QueryUserProgress()
    {
        bool wait = true;
        APIRequest.APICall(APIPath.GetConsecutiveEventProgress, NetworkHandler.HTTP_METHOD_GET, new Hashtable(),
            (json) => { userProgress = json; wait = false; },
            () => wait = false);
        while (wait)
        {
            yield return null;
        }
    }
}
