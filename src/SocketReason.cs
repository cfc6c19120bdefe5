/// <summary>
/// Socket connection, registration and game-end reasons.
/// </summary>
public enum SocketReason
{
    None,
    Connecting,
    Connected,
    ConnectFail,
    Register,
    Registered,
    RegisterFail,
    AliveLost,
    EnterFail,
    AppPause = 90,
    /// <summary>
    /// PauseQuit resets the numbering to 9, right after EnterFail 8. The members after it continue
    /// from GameWin 10 to GuildNotSync 19, so none collides with AppPause 90 or NoNetwork 99.
    /// </summary>
    PauseQuit = 9,
    GameWin,
    GameLose,
    LoseZero,
    LoseIce,
    LoseDeath,
    LoseDisconnect,
    MissControl,
    TimeOver,
    RoundOver,
    GuildNotSync,
    NoNetwork = 99,
}
