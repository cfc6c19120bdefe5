/// <summary>The group a special block was made for; SBG_UNKNOWN when a skill makes it.</summary>
public enum BlockItemGroup
{
    SBG_UNKNOWN = 0,
    SBG_COMBO = 1,
    SBG_BLOCKS = 2,
}
