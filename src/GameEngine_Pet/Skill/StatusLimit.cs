using System;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// A buff that lasts a number of moves, rounds or waves, or the whole battle
    /// (SkillConditionUnit Move, Round, Wave, Battle). Each move or round end of its unit uses one;
    /// at none left it is ended and the pet drops it. The move or round it was added in is skipped
    /// while FirstMove or FirstRound is set.
    /// </summary>
    public class StatusLimit : Status_Buff
    {
        public SecretInt remain = 1;
        public SecretInt maxRemain = 1;
        public SkillConditionUnit timingUnit = SkillConditionUnit.Battle;
        public bool isEnd;

        public void SetTiming(int turns, int unitId)
        {
            SetTiming(turns, (SkillConditionUnit)unitId);
        }

        public void SetTiming(int turns, SkillConditionUnit unit)
        {
            timingUnit = unit;
            remain = turns;
            maxRemain = turns;
            isEnd = false;
        }

        public override int GetRemain()
        {
            return isEnd ? 0 : (int)remain;
        }

        public override bool IsEnded()
        {
            return isEnd;
        }

        public override void WhenMoveEnd()
        {
            if (timingUnit != SkillConditionUnit.Move) return;
            if (FirstMove) { FirstMove = false; return; }
            Use();
        }

        public override void WhenRoundEnd()
        {
            if (timingUnit != SkillConditionUnit.Round) return;
            if (FirstRound) { FirstRound = false; return; }
            Use();
        }

        public virtual void WhenWaveEnd()
        {
            if (timingUnit == SkillConditionUnit.Wave) Use();
        }

        protected void Use()
        {
            if (isPassive) return;
            remain = remain - 1;
            if (remain <= 0) isEnd = true;
        }
    }
}
