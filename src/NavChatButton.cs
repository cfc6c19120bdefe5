/// <summary>The chat button of the nav bar (opens the chat).</summary>
public class NavChatButton : NavTweenSlide
{
	public UISprite newMessageIcon;
}
