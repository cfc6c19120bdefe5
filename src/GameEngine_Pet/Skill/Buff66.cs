namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// The buff of skill code 66 ("공격력 % 증가"; status 112): its holder's attack grows by percent
    /// of its base every everyV of everyU passed (status 112: every round).
    /// </summary>
    public class Buff66 : BuffAbility.Every
    {
        public float percent;

        public override float GetAddon(Which which, float baseValue)
        {
            whichAbility = Which.Attack;
            u = Unit.PERCENT;
            v = percent;
            return base.GetAddon(which, baseValue);
        }
    }
}
