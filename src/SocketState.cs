/// <summary>
/// Where the socket session is: None 0, the main menu, or a coop or guild battle.
/// </summary>
public enum SocketState
{
	None,
	InMainMenu,
	InBattleCoop,
	InBattleGuild,
}
