/// <summary>Error codes of the game's server; a call that got no answer reports NETWORK_ERROR.</summary>
public enum APIErrorCode
{
    NETWORK_ERROR = -1,
    NONE = 0,
    BAD_REQUEST = 1000,
    UNKNOWN_PATH = 1001,
    INVALID_TOKEN = 1002,
    ACCOUNT_NOT_FOUND = 2001,
    WRONG_PASSWORD = 2002,
    INVALID_SIGN = 2003,
    ACCOUNT_EXISTS = 2004,
    USER_NOT_FOUND = 2101,
    USER_EXISTS = 2102,
    /// <summary>The store (or its slot) is not open any more.</summary>
    _OPENING_TIME_EXPIRED = 11024,
}
