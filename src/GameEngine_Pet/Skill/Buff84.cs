using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// The buff of skill code 84 ("이동할 때 n% x는 y로 바뀜": on a move, n% of the x blocks turn
    /// into y): after each move passed, percent of the board's blocks of rune from (SC_RunesInBoard;
    /// those already of the new kind not counted) become rune to (SC_RuneSR), through the battle's
    /// block swap (BuffBlockExchange.Exchange).
    /// </summary>
    public class Buff84 : StatusLimit
    {
        public int from;
        public int to;
        public float percent;

        protected override void MovePassed()
        {
            if (Active() && !isEnd)
                BuffBlockExchange.Exchange(core, pet, from, to, able => Mathf.FloorToInt(able * percent / 100f));
            base.MovePassed();
        }
    }
}
