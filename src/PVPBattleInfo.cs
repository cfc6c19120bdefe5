/*
 * Parses one opponent entry of a PvP battle list from a SimpleJSON node and estimates the team's
 * total HP. The constructor copies name, ids, HP values, team, player data and rewards. It then
 * keeps per-building guild levels and any team-skill data the node carries. GetTotalHP later
 * combines these for each pet with glyph bonuses and a PvP multiplier.
 */
using LitJson;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using GameEngine_Battle;

public struct PVPBattleInfo
{
	public int index;

	public string playerName;

	public string userId;

	public string serverPrefix;

	public PlayerBattleTeam team;

	public PlayerData playerData;

	public int currentHP;

	public int fullHP;

	public List<RewardData> rewards;

	private Dictionary<string, GuildBuildingItem> guildBuildings;

	private JSONNode kizunaData;

	public PVPBattleInfo(int index, JSONNode node)
	{
		this.index = index;
		playerName = node["display_name"].Value;
		userId = node["user_id"].Value;
		serverPrefix = node["server_prefix"].Value;
		team = new PlayerBattleTeam(node);
		currentHP = node["current_hp"].AsInt;
		fullHP = node["client_full_hp"].AsInt;
		rewards = node["rewards_list"].AsArray.Childs.Select((JSONNode x) => new RewardData(x)).ToList();
		playerData = new PlayerData(node);
		guildBuildings = new Dictionary<string, GuildBuildingItem>();
		kizunaData = new JSONNode();
		// Building levels are read only when the node has a guild_addition entry; each known
		// building key present on the node gets its own copy of the server template.
		if (node["guild_addition"] != null)
		{
			foreach (KeyValuePair<string, GuildBuildingItem> item in ServerSettingManager.SharedManager.dict_GuildBuildingsInfo)
			{
				if (node[item.Key] != null)
				{
					GuildBuildingItem guildBuildingItem = new GuildBuildingItem(item.Value);
					guildBuildingItem.Level = node[item.Key]["lv"].AsInt;
					// Level 1 gives no addition; level 3 with 5 per level gives 10.
					guildBuildingItem.Addition = (SecretFloat)((guildBuildingItem.Level - 1) * guildBuildingItem._additionPerLv);
					guildBuildings[item.Key] = guildBuildingItem;
				}
			}
		}
		if (node["opponent_team_skill_complement"] != null)
		{
			kizunaData = node["opponent_team_skill_complement"];
		}
	}

	public float GetTotalHP()
	{
		float num = 0f;
		float num2 = 0f;
		if (team.GodList.Count > 0)
		{
			GameEngine_Pet.GodSerializedData god = team.GodList.First();
			num2 = god.max_hp * Config.godInTeamPercent(god.currentLv);
		}
		foreach (GameEngine_Pet.PetSerializedData_v2 pet in team.PetList)
		{
			float num3 = pet.max_hp;
			foreach (KeyValuePair<string, GuildBuildingItem> guildBuilding in guildBuildings)
			{
				string key = guildBuilding.Key;
				// Only the building under key "3" raises pet HP, by Addition percent of the
				// running value: 10 on 1000 gives 1100.
				if (key != null && key == "3")
				{
					float num4 = num3 * (float)guildBuilding.Value.Addition / 100f;
					num3 += num4;
				}
			}
			List<Kizuna.Battle> active = KizunaManager.GetActive(pet.pet_id, kizunaData);
			foreach (Kizuna.Battle item in active)
			{
				if (item == null || item.affect == null)
				{
					continue;
				}
				bool flag = (object)item.affect is KizunaAffect.AffectHP;
				bool flag2 = (object)item.affect is KizunaAffect.Affect3Wei;
				if (flag || flag2)
				{
					if (flag)
					{
						// Team-skill bonuses are computed from the HP so far, truncated to an int,
						// so they stack on top of the guild bonus.
						num3 += KizunaAffect.AffectHP.GetAffect((int)num3, item.value, true);
					}
					if (flag2)
					{
						num3 += KizunaAffect.Affect3Wei.GetAffect((int)num3, item.value, true);
					}
				}
			}
			BattleAbility battleAbility = GlyphHelper.PetGlyphBattleAbility(pet, true);
			num3 += battleAbility.hpMax;
			// The multiplier applies per pet after every bonus, before the pet's HP is added to
			// the team total.
			num3 *= Config.pvpHpMultiple;
			num += num3;
		}
		return num;
	}
}
