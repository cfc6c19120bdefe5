namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill codes 116 and 2015: extra moves for the player (value slot 0) while it lasts.</summary>
    public class Buff116 : StatusLimit
    {
        public SecretInt extra;
    }
}
