using UnityEngine;

/// <summary>The god's orb: its skill branch's cooldown and whether the skill may be cast.</summary>
public class GodBall : MonoBehaviour
{
    public class SkillBranch
    {
        public int cd;
        public int maxCD = 3;
        public void ResetCD() { cd = maxCD; }
    }

    public SkillBranch PrimarySkillBranch = new SkillBranch();
    public bool PrimarySkillActive { get; private set; }

    public void SetPrimarySkillActive(bool active) { PrimarySkillActive = active; }
}
