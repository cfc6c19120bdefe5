using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// Lets its holder hit again after an attack (hitAgain) for chaseDamage percent of the last one.
    /// The battle reads hitAgain right after the attacker's AfterAttack hooks (HitFinish) and then
    /// keeps the attack going (AttackTurnNormal): an attack sets it, and after hitTimes chase hits
    /// ("the chase hits once per trigger", SAC21) it is cleared so the chain stops.
    /// </summary>
    public class BuffChaseAttack : StatusLimit
    {
        public bool hitAgain;
        public float chaseDamage;
        public SecretInt hitTimes;
        int chased;

        /// <summary>The chase hit: chaseDamage percent of the last hit.</summary>
        public virtual float GetChaseDamage(float lastDamage) { return Active() && !isEnd ? Mathf.Floor(lastDamage * chaseDamage / 100f) : 0f; }

        public override void AfterAttack(Pet attacker, bool isSkill)
        {
            if (hitAgain)
            {
                // this was a chase hit
                if (++chased >= (int)hitTimes) hitAgain = false;
            }
            else if (Active() && !isEnd && (int)hitTimes > 0)
            {
                hitAgain = true;
                chased = 0;
            }
        }
    }
}
