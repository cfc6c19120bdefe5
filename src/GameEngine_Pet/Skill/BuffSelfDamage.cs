namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Changes the damage its holder takes by v (u: 1 percent, else points): Up takes more, Down
    /// takes less. typeOnly limits it to attacks of one element; affectNormal/affectSkill to one
    /// kind of attack.
    /// </summary>
    public class BuffSelfDamage : StatusLimit
    {
        public float v;
        public int u = Unit.PERCENT;
        public BlockType typeOnly = BlockType.NONE;
        public bool affectNormal = true;
        public bool affectSkill = true;

        public virtual float GetAttack(float oriDamage, BlockType attackType, bool isSkill)
        {
            if (!Active()) return 0f;
            if (isSkill ? !affectSkill : !affectNormal) return 0f;
            if (typeOnly != BlockType.NONE && typeOnly != attackType) return 0f;
            return u == Unit.PERCENT ? oriDamage * v / 100f : v;
        }

        public class Up : BuffSelfDamage { public Up() { isNegative = true; } }
        public class Down : BuffSelfDamage { public Down() { isPositive = true; } }
    }
}
