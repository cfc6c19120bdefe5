/// <summary>
/// Reward kinds are numbered 0 to 24 in listed order. NONE is 9999, so default(RewardType) is Coin,
/// not NONE.
/// </summary>
public enum RewardType
{
    Coin = 0,
    Gem = 1,
    AP = 2,
    PetFragment = 3,
    Pet = 4,
    Item = 5,
    BP = 6,
    GodPet = 7,
    GodFragment = 8,
    SuccinctStone = 9,
    Honor = 10,
    AccExp = 11,
    OblationPoint = 12,
    GuildExp = 13,
    GuildCoin = 14,
    RealMoney = 15,
    EventCurrecny = 16,
    SpiritPoint = 17,
    Glyph = 18,
    GodSpiritPoint = 19,
    PVPTowerPoint = 20,
    GameCurrency = 21,
    DeathMatchPoint = 22,
    Wheel_Chip = 23,
    Wheel_Coin = 24,
    NONE = 9999
}
