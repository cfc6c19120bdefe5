/// <summary>Which blocks the board offers: all of them, or only those a skill lets be swapped.</summary>
public enum BlockAvailableMode
{
    DisplayAll,
    SwapOnly,
}
