/// <summary>
/// The battle's state. ENTRY until the board first fills, WORK when a wave should change,
/// WORKING while it changes, PLAYING while the player may link blocks, ATTACKING while pets act,
/// ATTACK_FINISHED while a co-op round waits, SWAP_BLOCK while a skill asks for blocks, PAUSED,
/// and END once the battle is over.
/// </summary>
public enum GameState
{
    GAME_ENTRY,
    GAME_WORK,
    GAME_WORKING,
    GAME_PLAYING,
    GAME_ATTACKING,
    GAME_ATTACK_FINISHED,
    GAME_SWAP_BLOCK,
    GAME_PAUSED,
    GAME_END,
}
