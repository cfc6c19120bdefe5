using System.Text;
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Local settings and user data, each a JSON file under the persistent data path, plus the
/// client's fixed switches. A file that cannot be read as a JSON object makes its getter throw
/// (LoginManager deletes both files then); a missing file reads as the defaults. The cache follows
/// the data folder, so another folder reads its own files.
/// </summary>
public static partial class Config
{
    public const string AppVersion = "1.0.0";
    public const string BuildVersion = "100";

    public static string PersistentConfigPath { get { return Application.persistentDataPath + "/LocalSetting.json"; } }
    public static string PersistentUserDataPath { get { return Application.persistentDataPath + "/UserData.json"; } }
    public static string PersistentAssetsDirectory { get { return Application.persistentDataPath + "/Assets"; } }

    // Download switches: all files at landing, one at a time, no cover, every zip unpacked.
    public static bool dlAllInLanding = true;
    public static bool dlDisable = false;
    public static int dlMulti = 1;
    public static bool dlTwoBar = true;
    public static bool dlOneBarOneFile = false;
    public static bool dlWithCover = false;
    public static int dlZipGroup = 0;
    public static bool dlAllUnzip = true;

    // Language: the player may change it, is asked only when none is known.
    public static bool LangAbleChange = true;
    public static string LangDefault = "en";
    public static bool LangEveryStart = false;
    public static Dictionary<string, string> Languages = new Dictionary<string, string>();

    const string kLanguageLast = "language_last";

    static string loadedFrom;
    static JSONNode setting;
    static JSONNode userData;
    static string language;

    // Drops what was read from another data folder.
    static void Follow()
    {
        string folder = Application.persistentDataPath;
        if (loadedFrom == folder) return;
        loadedFrom = folder;
        setting = null;
        userData = null;
        language = null;
    }

    static JSONNode Read(string path, Func<JSONNode> defaults)
    {
        if (!File.Exists(path)) return defaults();
        JSONNode node = JSON.Parse(File.ReadAllText(path));
        if (node == null || node.AsObject == null) throw new FormatException("Broken file " + path);
        return node;
    }

    public static JSONNode CurrentSetting
    {
        get
        {
            Follow();
            if (setting == null) setting = Read(PersistentConfigPath, DefaultSetting);
            return setting;
        }
    }

    public static JSONNode CurrentUserData
    {
        get
        {
            Follow();
            if (userData == null) userData = Read(PersistentUserDataPath, () => new JSONClass());
            return userData;
        }
    }

    static JSONNode DefaultSetting()
    {
        JSONNode node = new JSONClass();
        node[ConfigKey.kAssetVersion] = new JSONData(0);
        node[ConfigKey.kLocalSettingFPS] = new JSONData(1);   // 60 fps, as targetFPS60 starts
        SetVolumes(node);
        return node;
    }

    static void SetVolumes(JSONNode node)
    {
        node[ConfigKey.kLocalSettingBGM] = new JSONData(0.8f);
        node[ConfigKey.kLocalSettingSFX] = new JSONData(1f);
        node[ConfigKey.kLocalSettingVoice] = new JSONData(1f);
    }

    public static void saveCurrentSetting()
    {
        File.WriteAllText(PersistentConfigPath, CurrentSetting.ToString());
    }

    public static void UpdateCurrentUserData()
    {
        File.WriteAllText(PersistentUserDataPath, CurrentUserData.ToString());
    }

    /// <summary>The stored sign-in (username, password, account type).</summary>
    public static JSONNode loadLoginData()
    {
        return CurrentUserData;
    }

    /// <summary>Puts the three volumes back to their defaults and answers the settings node.</summary>
    public static JSONNode ResetVolumn()
    {
        SetVolumes(CurrentSetting);
        return CurrentSetting;
    }

    /// <summary>
    /// Forgets the signed-in account (the user data file); with clearPrefs the player prefs go
    /// too, except the language.
    /// </summary>
    public static void ResetAccount(bool clearPrefs)
    {
        Follow();
        userData = new JSONClass();
        if (File.Exists(PersistentUserDataPath)) File.Delete(PersistentUserDataPath);
        if (clearPrefs)
        {
            string lang = PlayerPrefs.GetString("Language");
            PlayerPrefs.DeleteAll();
            if (!string.IsNullOrEmpty(lang)) PlayerPrefs.SetString("Language", lang);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The language in use: empty until chosen. Before it is set in this run it is the one saved
    /// at the last login; setting it keeps it in the player prefs.
    /// </summary>
    public static string Language
    {
        get
        {
            Follow();
            if (language == null) language = CurrentSetting[ConfigKey.kLanguage].Value;
            return language;
        }
        set
        {
            Follow();
            language = value ?? string.Empty;
            if (language.Length > 0)
            {
                PlayerPrefs.SetString("Language", language);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>The language of the last login (its assets are the downloaded ones).</summary>
    public static string LanguageLast
    {
        get { return CurrentSetting[kLanguageLast].Value; }
        set
        {
            CurrentSetting[kLanguageLast] = value;
            saveCurrentSetting();
        }
    }

    // ----- per-user guide flags (true once the guide was seen) -----

    static bool UserFlag(string key) { return CurrentUserData[key].AsBool; }

    static void SetUserFlag(string key, bool value)
    {
        CurrentUserData[key] = new JSONData(value);
        UpdateCurrentUserData();
    }

    public static bool PetTeamEdited { get { return UserFlag(ConfigKey.kEditedGuide); } set { SetUserFlag(ConfigKey.kEditedGuide, value); } }
    public static bool PetLevelUped { get { return UserFlag(ConfigKey.kLevelUpedGuide); } set { SetUserFlag(ConfigKey.kLevelUpedGuide, value); } }
    public static bool PVPIntroduced { get { return UserFlag(ConfigKey.kPVPGuide); } set { SetUserFlag(ConfigKey.kPVPGuide, value); } }
    public static bool ResonanceSkillPlayed { get { return UserFlag(ConfigKey.kResonanceSkillPlayGuide); } set { SetUserFlag(ConfigKey.kResonanceSkillPlayGuide, value); } }
    public static bool PetGodSkillUpped { get { return UserFlag(ConfigKey.kPetGodSkillUpGuide); } set { SetUserFlag(ConfigKey.kPetGodSkillUpGuide, value); } }
    public static bool MainGodPetTeamUped { get { return UserFlag(ConfigKey.kMainGodPetTeamUpGuide); } set { SetUserFlag(ConfigKey.kMainGodPetTeamUpGuide, value); } }
    public static bool GodPetSkillPlayed { get { return UserFlag(ConfigKey.kGodPetSkillPlayGuide); } set { SetUserFlag(ConfigKey.kGodPetSkillPlayGuide, value); } }
    public static bool SecondaryGodPetTeamUped { get { return UserFlag(ConfigKey.kSecondaryGodPetTeamUpGuide); } set { SetUserFlag(ConfigKey.kSecondaryGodPetTeamUpGuide, value); } }
    public static bool MaterialStageIntroduced { get { return UserFlag(ConfigKey.kMaterialStagesGuide); } set { SetUserFlag(ConfigKey.kMaterialStagesGuide, value); } }
    public static bool GuildIntroduced { get { return UserFlag(ConfigKey.kGuildIntroduceGuide); } set { SetUserFlag(ConfigKey.kGuildIntroduceGuide, value); } }
    public static bool NormalCoopIntroduced { get { return UserFlag(ConfigKey.kNormalCoopGuide); } set { SetUserFlag(ConfigKey.kNormalCoopGuide, value); } }
    public static bool CoopRewardIntroduced { get { return UserFlag(ConfigKey.kCoopRewardGuide); } set { SetUserFlag(ConfigKey.kCoopRewardGuide, value); } }

    // ----- toggles in the settings file (on unless turned off; the caller saves) -----

    static bool Toggle(string key) { JSONNode n = CurrentSetting[key]; return n == null || n.AsBool; }
    static void SetToggle(string key, bool value) { CurrentSetting[key] = new JSONData(value); }

    public static bool Notification_PLAY_STORY { get { return Toggle("notification_play_story"); } set { SetToggle("notification_play_story", value); } }
    public static bool Notification_SKILL_CONFIRM { get { return Toggle("notification_skill_confirm"); } set { SetToggle("notification_skill_confirm", value); } }
    public static bool Notification_SHOW_PET_SKILL_ANI { get { return Toggle("notification_show_pet_skill_ani"); } set { SetToggle("notification_show_pet_skill_ani", value); } }
    public static bool Notification_SHOW_GOD_SKILL_ANI { get { return Toggle("notification_show_god_skill_ani"); } set { SetToggle("notification_show_god_skill_ani", value); } }
    public static bool Notification_AUTO_NORMAL_SPEED { get { return Toggle("notification_auto_normal_speed"); } set { SetToggle("notification_auto_normal_speed", value); } }

    /// <summary>The most characters a chat message holds (the hint "chat_limit50").</summary>
    public const int ChatMessageLimit = 50;

    /// <summary>
    /// The text without emoji: characters outside the basic plane (surrogate pairs), the symbol and
    /// dingbat blocks U+2600..U+27BF, variation selectors and the zero-width joiner.
    /// </summary>
    public static string RemoveEmoji(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        StringBuilder sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (char.IsSurrogate(c)) continue;
            if (c >= '\u2600' && c <= '\u27BF') continue;
            if (c >= '\uFE00' && c <= '\uFE0F') continue;
            if (c == '\u200D') continue;
            sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>A chat message as it is sent: without emoji, trimmed, at most ChatMessageLimit characters.</summary>
    public static string MessageRule(string message)
    {
        string text = RemoveEmoji(message ?? string.Empty).Trim();
        return text.Length > ChatMessageLimit ? text.Substring(0, ChatMessageLimit) : text;
    }

	// local reminders (on unless turned off; the caller saves)
	public static bool Notification_FULL_AP { get { return Toggle("notification_full_ap"); } set { SetToggle("notification_full_ap", value); } }
	public static bool Notification_DAILY_LOGIN { get { return Toggle("notification_daily_login"); } set { SetToggle("notification_daily_login", value); } }
	public static bool Notification_GUILD_BOSS { get { return Toggle("notification_guild_boss"); } set { SetToggle("notification_guild_boss", value); } }
	public static bool Notification_FREE_GACHA { get { return Toggle("notification_free_gacha"); } set { SetToggle("notification_free_gacha", value); } }
	public static bool Notification_COOP_FD { get { return Toggle("notification_coop_fd"); } set { SetToggle("notification_coop_fd", value); } }
	public static bool Notification_END_EXPEDITION { get { return Toggle("notification_end_expedition"); } set { SetToggle("notification_end_expedition", value); } }
	public static bool Notification_END_EXPLORE { get { return Toggle("notification_end_explore"); } set { SetToggle("notification_end_explore", value); } }

	/// <summary>How many days ahead the daily reminders are scheduled.</summary>
	public static int noticeDays = 3;

	/// <summary>60 fps when set, else 30 (the settings key kLocalSettingFPS: 1 or 0).</summary>
	public static bool targetFPS60 = true;

	/// <summary>The store SDK (product list, billing) is there.</summary>
	public static bool IsPlayServicesAvailable()
	{
		return QuasaRiaDK.instance != null;
	}

	/// <summary>Gems a rename costs.</summary>
	public static int renameCost = 100;

	/// <summary>The widest name allowed: a full-width character counts two, others one.</summary>
	public static int nameMaxWidth = 16;

	/// <summary>A name as typed, less what a name may not hold: spaces, line breaks and NGUI's markup brackets.</summary>
	public static string NameRule(string name)
	{
		if (string.IsNullOrEmpty(name)) return string.Empty;
		StringBuilder sb = new StringBuilder(name.Length);
		foreach (char c in name)
		{
			if (char.IsWhiteSpace(c) || char.IsControl(c) || c == '[' || c == ']') continue;
			sb.Append(c);
		}
		return sb.ToString();
	}

	/// <summary>The name is wider than nameMaxWidth.</summary>
	public static bool isOverSize(string name)
	{
		int width = 0;
		foreach (char c in name ?? string.Empty) width += c > 0xff ? 2 : 1;
		return width > nameMaxWidth;
	}

	/// <summary>The board's timing: seconds between two refill drops, and the drop speed at each combo level (CoreGameSystem.drowDownSpeedMultiple).</summary>
	public class BattleData
	{
		public float dropInterval = 0.03f;
		public float comboSpeedLv1 = 1f;
		public float comboSpeedLv2 = 1.5f;
		public float comboSpeedLv3 = 2f;
	}

	public static BattleData Data = new BattleData();

	/// <summary>The player's pets walk in at a battle's start (over battlePetMoveInTime seconds).</summary>
	public static bool battlePetMoveIn = true;
	public static float battlePetMoveInTime = 0.5f;
	/// <summary>Warn (the dead-warning effect) when the next enemy attack would kill the player.</summary>
	public static bool showWarningIfWillDead = true;
	/// <summary>The player may mark more than one enemy as the target.</summary>
	public static bool battleMultiTargeting = false;
	/// <summary>One special block per this many combos beyond the first (0: none).</summary>
	public static int specialPerCombo = 5;
	/// <summary>PvP: a critical hit deals this many times the damage, plus the attacker's crit damage / 100.</summary>
	public static float pvpCritMultiplier = 1.5f;
	/// <summary>PvP: a blocked hit loses this part of the damage, plus the victim's block percent / 100.</summary>
	public static float pvpBlockDamageReduction = 0.3f;
	/// <summary>PvP: the rounds a battle lasts when the battle names no limit.</summary>
	public static int pvpRoundLimit = 30;

	/// <summary>The player level that opens the pets' bonds.</summary>
	public static int kizunaOpenRank = 15;

	/// <summary>True: a pet with no way to earn its fragments offers the summon page in its redirect popup.</summary>
	public static bool redirectShowSummonIfNoWay = true;

	/// <summary>Co-op battles are on (off: they show and play as elite battles alone).</summary>
	public static bool coopEnable = true;

	/// <summary>A quick join that finds no room creates one instead of saying so.</summary>
	public static bool coopFailJoinAndCreate = true;

	/// <summary>The guild raid is open.</summary>
	public static bool bossBattleOpened = true;

	/// <summary>The battle number of an arena battle.</summary>
	public const string PVPBattleNumber = "9999";

	/// <summary>PvP battles multiply the teams' hit points by this.</summary>
	public static float pvpHpMultiple = 3f;

	/// <summary>The share of a god's hit points its team gets, growing with its level (10% at 1, 1% more a level, 50% at most).</summary>
	public static float godInTeamPercent(int level)
	{
		float p = 0.1f + 0.01f * (level - 1);
		return p < 0.1f ? 0.1f : (p > 0.5f ? 0.5f : p);
	}

    /// <summary>A co-op room made for players near the owner's rank takes players at most this many levels below it.</summary>
    public static int coopRoomRankNear = 5;

    /// <summary>A message as MessageRule makes it, at most limit characters.</summary>
    public static string MessageRule(string message, int limit)
    {
        string text = RemoveEmoji(message ?? string.Empty).Trim();
        return text.Length > limit ? text.Substring(0, limit) : text;
    }
}
