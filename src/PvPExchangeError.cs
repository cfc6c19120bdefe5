/// <summary>
/// Exchange error codes. PEE_None is 0, and PEE_MAX is 4, one past PEE_Expired.
/// </summary>
public enum PvPExchangeError
{
    PEE_None,
    PEE_Rank,
    PEE_Quantity,
    PEE_Expired,
    PEE_MAX
}
