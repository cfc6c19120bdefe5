/// <summary>
/// A board block's kind. Colour blocks sit below 200 (a pet's element is one of them); special
/// blocks are 200 and up: lines 201-203, thunders 211-213, bombs 221-223, heals 231-233, the
/// death block 301 and the ice block 411 (six ice blocks on the board lose the battle).
/// </summary>
public enum BlockType
{
    NONE = 0,
    COLOR_RED = 1,
    COLOR_BLUE = 2,
    COLOR_GREEN = 3,
    COLOR_YELLOW = 4,
    COLOR_DARK = 5,
    MATCHED_1LINE = 201,
    MATCHED_2LINES = 202,
    MATCHED_3LINES = 203,
    MATCHED_THUNDER1 = 211,
    MATCHED_THUNDER2 = 212,
    MATCHED_THUNDER3 = 213,
    MATCHED_BOMB1 = 221,
    MATCHED_BOMB2 = 222,
    MATCHED_BOMB3 = 223,
    MATCHED_HEAL1 = 231,
    MATCHED_HEAL2 = 232,
    MATCHED_HEAL3 = 233,
    DEATH_BLOCK = 301,
    ICE_BLOCK = 411,
}
