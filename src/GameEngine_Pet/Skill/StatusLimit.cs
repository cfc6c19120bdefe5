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
        // the battle's move total when it was set up or last counted a move: BuffMoveEnd runs
        // before and after the move count grows, and a move counts once
        int countedMove = -1;

        int MoveNow()
        {
            return core != null && core.Mode != null ? (int)core.Mode.moveTotal : -1;
        }

        public override void Setup(CoreGameSystem core, Pet pet, bool isPassive)
        {
            base.Setup(core, pet, isPassive);
            countedMove = MoveNow();
        }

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
            if (!NewMove()) return;
            MovePassed();
        }

        /// <summary>Whether this call is the first for the battle's current move total (once a move).</summary>
        protected bool NewMove()
        {
            int now = MoveNow();
            if (now >= 0 && now == countedMove) return false;
            countedMove = now;
            return true;
        }

        /// <summary>A move has passed: a move-timed limit uses one.</summary>
        protected virtual void MovePassed()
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
