using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Reflects part of the damage its holder takes onto the attacker (statuses 108, 109, 113): v
    /// percent of the hit (u: 1 percent, else v points), from the hits of its kind: SkillReflect
    /// skill hits, NormalReflect normal hits. RuneReflect: the first commit names no attack of its
    /// own kind, so it reflects none.
    /// </summary>
    public class BuffDamageReflect : StatusLimit
    {
        public float v;
        public int u;

        public BuffDamageReflect() { isPositive = true; }

        protected virtual bool Covers(bool isSkill) { return false; }

        /// <summary>HitFinish sums this over every buff for each pet hit: a share only of a hit on its holder.</summary>
        public override int AfterAttack(Pet attacker, Pet victim, int damage, bool isSkill)
        {
            if (victim == null || victim != pet || damage <= 0 || !Active() || isEnd || !Covers(isSkill)) return 0;
            return Mathf.FloorToInt(u == Unit.PERCENT ? damage * v / 100f : v);
        }

        public class SkillReflect : BuffDamageReflect { protected override bool Covers(bool isSkill) { return isSkill; } }
        public class NormalReflect : BuffDamageReflect { protected override bool Covers(bool isSkill) { return !isSkill; } }
        public class RuneReflect : BuffDamageReflect { }
    }
}
