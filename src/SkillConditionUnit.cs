/// <summary>
/// Condition units count up from Unknown 0 to Move 12, with Passive set apart at 99.
/// </summary>
public enum SkillConditionUnit
{
    Unknown,
    Percent,
    Multiple,
    Damage,
    Round,
    Time,
    BlockCount,
    PetCount,
    Point,
    Count,
    Wave,
    Battle,
    Move,
    Passive = 99
}
