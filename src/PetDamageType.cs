/// <summary>
/// Pet damage kinds. Percent is 3, and no member has 2.
/// </summary>
public enum PetDamageType
{
    Normal = 0,
    Pure = 1,
    Percent = 3
}
