using System.Collections.Generic;
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>Lets its holder hit again after an attack (hitAgain) for chaseDamage of the last one.</summary>
    public class BuffChaseAttack : StatusLimit
    {
        public bool hitAgain;
        public float chaseDamage;
        public SecretInt hitTimes;
        /// <summary>The chase hit: chaseDamage percent of the last hit.</summary>
        public virtual float GetChaseDamage(float lastDamage) { return Active() && !isEnd ? Mathf.Floor(lastDamage * chaseDamage / 100f) : 0f; }
    }
}
