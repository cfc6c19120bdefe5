/// <summary>The co-op lobby's tabs: the open rooms to join, or the open battles to create a room from.</summary>
public enum CoopLobbyPageMode
{
	JoinRoom,
	CreateRoom
}
