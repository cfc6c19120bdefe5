using UnityEngine;

/// <summary>
/// The god's orb: its skill branch's cooldown (the rounds left, on its label) and whether the skill may be cast; a
/// ready orb takes a tap (its button is off until then).
/// </summary>
public class GodBall : MonoBehaviour
{
    public class SkillBranch
    {
        public int cd;
        public int maxCD = 3;
        public void ResetCD() { cd = maxCD; }
    }

    public UILabel cdLabel;
    public SkillBranch PrimarySkillBranch = new SkillBranch();
    public bool PrimarySkillActive { get; private set; }

    public void SetPrimarySkillActive(bool active)
    {
        PrimarySkillActive = active;
        if (cdLabel != null) cdLabel.text = PrimarySkillBranch.cd.ToString();
        UIButton button = GetComponent<UIButton>();
        if (button != null) button.isEnabled = active;
    }

    /// <summary>Fills from the god's skill: the branch counts its cooldown; at 0 the skill is ready.</summary>
    public void Fill(Pet god)
    {
        PrimarySkillBranch.maxCD = god.GetSkillMaxCD();
        PrimarySkillBranch.cd = god.GetSkillCD();
        SetPrimarySkillActive(god.runtimeSkill.HasSkill && PrimarySkillBranch.cd <= 0);
    }
}
