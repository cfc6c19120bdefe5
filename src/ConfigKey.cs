/// <summary>
/// Keys of the local settings file (Config.CurrentSetting) and of the user data file
/// (Config.CurrentUserData).
/// </summary>
public static partial class ConfigKey
{
    // settings
    public const string kLanguage = "language";
    public const string kAssetVersion = "asset_version";
    public const string kLocalSettingBGM = "bgm";
    public const string kLocalSettingSFX = "sfx";
    public const string kLocalSettingVoice = "voice";

    // versions of the settings that the server sends (zeroed to fetch them all again)
    public const string kPetSettingVersion = "pet_setting_version";
    public const string kItemSettingVersion = "item_setting_version";
    public const string kPetGodSettingVersion = "pet_god_setting_version";
    public const string kRewardSettingVersion = "reward_setting_version";
    public const string kSkillSettingVersion = "skill_setting_version";
    public const string kGachaSettingVersion = "gacha_setting_version";

    // user data
    public const string kUsername = "username";
    public const string kPassword = "password";
    public const string kAccountType = "account_type";

    // guide flags (per user)
    public const string kEditedGuide = "guide_edited";
    public const string kLevelUpedGuide = "guide_level_uped";
    public const string kMainGodPetTeamUpGuide = "guide_main_god_pet_team_up";
    public const string kGodPetSkillPlayGuide = "guide_god_pet_skill_play";
    public const string kSecondaryGodPetTeamUpGuide = "guide_secondary_god_pet_team_up";
    public const string kResonanceSkillPlayGuide = "guide_resonance_skill_play";
    public const string kPetGodSkillUpGuide = "guide_pet_god_skill_up";
    public const string kChangeChapterGuide = "guide_change_chapter";
    public const string kGuildIntroduceGuide = "guide_guild_introduce";
    public const string kNormalCoopGuide = "guide_normal_coop";
    public const string kCoopRewardGuide = "guide_coop_reward";
    public const string kPVPGuide = "guide_pvp";
    public const string kMaterialStagesGuide = "guide_material_stages";
    public const string kBossRaidGuide = "guide_boss_raid";
    public const string kShowTipsLog = "guide_show_tips_log";
    public const string kTutorialStoryStage = "guide_tutorial_story_stage";

	/// <summary>The frame rate setting: 1 for 60 fps, 0 for 30.</summary>
	public const string kLocalSettingFPS = "fps";

	// the pet and skill tables kept in the settings (the detail page reads skills of kinds not summoned from them)
	public const string kPetSetting = "pet_setting";
	public const string kSkillSetting = "skill_setting";

	/// <summary>The system config of the settings (Config.CurrentSetting): battle_mission_setting and the like.</summary>
	public const string kSysConfig = "sys_config";

	/// <summary>The reward settings the server sends (the growing pack's levels and rewards among them).</summary>
	public const string kRewardSetting = "reward_setting";
}
