using System.Collections.Generic;
using UnityEngine;
using GameEngine_Pet.Skill;

/// <summary>The detail page's skill box (the stage one, and the arena one that derives from it): its skills a line (names hidden as "?" in hiddenMode), scrolled by bar.</summary>
public class PetDetailPveSkill : MonoBehaviour
{
    public UIScrollView view;
    public UIScrollBar bar;
    public UILabel skillLabel;
    public bool hiddenMode;
    public List<SkillInfo_v2> skills = new List<SkillInfo_v2>();

    /// <summary>Shows the skills from index first on.</summary>
    public void Show(int first)
    {
        List<string> lines = new List<string>();
        for (int i = first; i < skills.Count; i++) lines.Add(hiddenMode ? "?" : skills[i].Name + " Lv." + skills[i].Level);
        skillLabel.text = string.Join("\n", lines.ToArray());
    }
}
