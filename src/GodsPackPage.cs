/// <summary>The page of the player's gods (the god pack); the settings do not open over it.</summary>
public class GodsPackPage : PageControllerBase
{
}
