using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 413: the damage reflected onto its holder is cut by v percent.</summary>
    public class Buff413 : StatusLimit
    {
        public float v;

        /// <summary>How much of a reflected damage it takes away.</summary>
        public virtual float AnyReduce(int reflect)
        {
            return Active() && !isEnd && reflect > 0 ? Mathf.Min(reflect, Mathf.Floor(reflect * v / 100f)) : 0f;
        }
    }
}
