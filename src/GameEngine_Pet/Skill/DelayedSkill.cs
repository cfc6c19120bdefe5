namespace GameEngine_Pet.Skill
{
    /// <summary>A skill queued on a pet to fire after remain units of `when` (move, round, wave, battle).</summary>
    public class DelayedSkill
    {
        public SkillInfo_v2 skill;
        public SkillConditionUnit when;
        public SecretInt remain;
        /// <summary>"true" when it is dropped once it fired.</summary>
        public SecretString removeAfterActive;
    }
}
