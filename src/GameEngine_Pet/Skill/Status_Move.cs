namespace GameEngine_Pet.Skill
{
    /// <summary>A battle-wide effect on the player's moves (not held by a pet), timed like a StatusLimit.</summary>
    public class Status_Move : StatusLimit
    {
    }
}
