using System.Linq;
using System.Collections.Generic;
using GameEngine_Pet;

/// <summary>Texts about a pet's glyphs.</summary>
public static partial class GlyphHelper
{
    /// <summary>
    /// One line a glyph set skill the pet has reached (PvP or PvE): "name Lv.n" for each set level
    /// up to the pet's; the whole list when allLevels.
    /// </summary>
    public static List<string> ListOfEffectSumDesc(PetSerializedData_v2 pet, bool pvp, bool allLevels)
    {
        List<string> lines = new List<string>();
        PetGlyphSetting setting = InfoManagerOf<PetGlyphSetting>.instance.Get(pet.pet_id);
        if (setting == null) return lines;
        string[] skills = pvp ? setting.pvp_skills : setting.pve_skills;
        int reached = pvp ? pet.pvp_glyph_set_lv : pet.pve_glyph_set_lv;
        int count = allLevels ? skills.Length : System.Math.Min(reached, skills.Length);
        for (int i = 0; i < count; i++)
            lines.Add(Localization.Get("skill_name_" + skills[i]) + " Lv." + (i + 1));
        return lines;
    }

	/// <summary>The pet's glyphs of the set (PvP or PvE) from its GlyphList; onlyWithAbility leaves out those that add nothing.</summary>
	public static List<UserGlyph> GetEquipedGlyph(PetSerializedData_v2 pet, bool isPvp, bool onlyWithAbility)
	{
		if (pet == null || pet.GlyphList == null) return new List<UserGlyph>();
		return pet.GlyphList.Where(g => g.isPvp == isPvp && (!onlyWithAbility || g.hp + g.attack + g.recovery + g.speed > 0)).ToList();
	}

	/// <summary>What the glyph adds in battle: hit points, attack, recovery, speed.</summary>
	public static BattleAbility BattleAbility(UserGlyph glyph)
	{
		return new BattleAbility { hpMax = glyph.hp, attack = glyph.attack, recovery = glyph.recovery, speed = glyph.speed };
	}

	/// <summary>The sum of what the pet's glyphs of the set add.</summary>
	public static BattleAbility PetGlyphBattleAbility(PetSerializedData_v2 pet, bool isPvp)
	{
		BattleAbility sum = new BattleAbility();
		foreach (UserGlyph g in GetEquipedGlyph(pet, isPvp, false)) sum += BattleAbility(g);
		return sum;
	}
}
