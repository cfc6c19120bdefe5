namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// The buff of skill code 75: two pets' elements swapped. Each holder takes the other's element
    /// (property, set as it is made), and each buff is linked to the other's: when one goes, so does
    /// the other.
    /// </summary>
    public class Buff75 : StatusPetProperty.Replace
    {
        public Buff75 other;

        public override void BeforeRemove()
        {
            var o = other;
            if (o == null || o.isEnd) return;
            other = null;
            o.other = null;
            o.isEnd = true;
            // a pet's own list is being walked while it drops its ended buffs: the pair on the same
            // pet goes with that pass
            if (o.pet != null && o.pet != pet) o.pet.RemoveBuff(o);
        }
    }
}
