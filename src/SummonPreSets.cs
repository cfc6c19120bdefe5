/// <summary>
/// Wheel kinds start at 1, so default(WheelType) is unnamed. Reward kinds are Normal 0 and Big 1.
/// </summary>
public enum WheelType
{
    Normal = 1,
    Rich = 2
}

public enum WheelReawrdType
{
    Normal,
    Big
}
