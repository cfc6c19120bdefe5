/// <summary>What a failed API call reports: the server's error code and message.</summary>
public partial class APIError
{
    public APIErrorCode code;
    public string message;

    public APIError(APIErrorCode code, string message)
    {
        this.code = code;
        this.message = message;
    }
}
