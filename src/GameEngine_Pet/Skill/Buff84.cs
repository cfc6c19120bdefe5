using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// The buff of skill code 84 ("이동할 때 n% x는 y로 바뀜": on a move, n% of the x blocks turn
    /// into y): after each move passed, percent of the board's blocks of rune from (SC_RunesInBoard;
    /// those already of the new kind not counted) become rune to (SC_RuneSR), through the battle's
    /// block swap (SC_RuneSwapAuto).
    /// </summary>
    public class Buff84 : StatusLimit
    {
        public int from;
        public int to;
        public float percent;

        protected override void MovePassed()
        {
            if (core != null && pet != null && Active() && !isEnd)
            {
                BlockType type = core.SC_RuneSR(to);
                var able = core.SC_RunesInBoard(from);
                // as SAC30: blocks already of the new kind are not counted
                able.RemoveAll(b => b._type == (int)type);
                int count = Mathf.FloorToInt(able.Count * percent / 100f);
                if (type != BlockType.NONE && count > 0)
                    core.SC_RuneSwapAuto(pet, able, count, type);
            }
            base.MovePassed();
        }
    }
}
