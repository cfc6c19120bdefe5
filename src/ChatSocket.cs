/// <summary>The chat connection; the login clears its new-message mark.</summary>
public partial class ChatSocket
{
    public static bool hadNewGlobalMessage;
}
