/*
 * Lists a pet's active skills and then its passive skills, one per line. The cooldown is added
 * only when MaxCD is above zero, so MaxCD 3 appends " CD 3".
 */
using System.Collections.Generic;
using GameEngine_Pet;
using GameEngine_Pet.Skill;

/// <summary>The popup listing a pet's skills: name and cooldown a line.</summary>
public class SkillDetailPopupPage : PopupPageContainer
{
    public UILabel skillLabel;

    public List<SkillInfo_v2> Skills { get; private set; }

    public void SetPetData(PetSerializedData_v2 pet)
    {
        Skills = new List<SkillInfo_v2>();
        // A null pet leaves Skills empty and the label's text untouched.
        if (pet == null) return;
        Skills.AddRange(pet.ActiveSkills);
        Skills.AddRange(pet.PassiveSkills);
        List<string> lines = Skills.ConvertAll(s => s.Name + (s.MaxCD > 0 ? " CD " + s.MaxCD : ""));
        skillLabel.text = string.Join("\n", lines.ToArray());
    }
}
