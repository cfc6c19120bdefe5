using System.Collections;

/// <summary>
/// One call of the API load test (Bob_ServerTestWork): the game's APIRequest, sent by
/// APIRequester_BobTest as the tool's user to the tool's server.
/// </summary>
public class APIRequest_BobTest : APIRequest
{
    public APIRequest_BobTest(string path, string method, Hashtable param) : base(path, method, param)
    {
    }
}
