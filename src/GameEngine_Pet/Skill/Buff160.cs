
namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// All limiting behaviour is inherited from StatusLimit; this adds nothing.
    /// </summary>
    public class Buff160 : StatusLimit
    {
        public Buff160()
        {
        }
    }
}
