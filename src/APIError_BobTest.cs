/// <summary>What a failed call of the API load test (Bob_ServerTestWork) reports: the game's APIError.</summary>
public class APIError_BobTest : APIError
{
    public APIError_BobTest(APIErrorCode code, string message) : base(code, message)
    {
    }
}
