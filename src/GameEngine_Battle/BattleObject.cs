using System;
using System.Collections.Generic;
using SimpleJSON;

namespace GameEngine_Battle
{
    /// <summary>
    /// A battle to play: where it belongs (chapter, stage), its kind, its waves of enemies, the
    /// player's team for it, and what the server said about it (Meta: log id, missions, AP cost,
    /// co-op id, replay or dry play).
    /// </summary>
    public partial class BattleObject
    {
        /// <summary>The server's facts of one battle run.</summary>
        public class BattleMeta
        {
            public string BattleLogId = string.Empty;
            public string BattleCoopId = string.Empty;
            public int ApCost;
            public int maxCoinReward;
            public bool IsReplay;
            public bool DryPlay;
            public Action DryPlayFinish;
            public List<BattleMission> Missions = new List<BattleMission>();
            /// <summary>The stage's icon, its unlock (a key item: KeyID, KeyAmount; UnlockAmount, UnlockLevel),
            /// its limits (CompleteLimit completions, DailyEntering entries a day) and its data version.</summary>
            public string iconPath = string.Empty;
            public bool NeedUnlock;
            public string KeyID = string.Empty;
            public int KeyAmount;
            public int UnlockAmount;
            public int UnlockLevel;
            public int version;
            public int CompleteLimit;
            public int DailyEntering;
            /// <summary>A co-op battle's difficulty (stars).</summary>
            public int Difficulty;
            /// <summary>What the battle can drop, by asset id.</summary>
            public Dictionary<string, RewardData> RewardsPool = new Dictionary<string, RewardData>();
            /// <summary>The opponent of a PvP battle.</summary>
            public PlayerData OpponentData;
        }

        public string BattleId = string.Empty;
        public string ChapterId = string.Empty;
        public string StageId = string.Empty;
        public string BattleName = string.Empty;
        public string BattleNumber = string.Empty;
        public string ssType = "story";
        public string StageKind = string.Empty;
        public BattleKind SType = BattleType.Story;
        public int mapPoint;
        public bool coopSinglePlay;
        public List<BattleWave> Waves = new List<BattleWave>();
        public PlayerBattleTeam Team;
        public BattleMeta Meta = new BattleMeta();

        /// <summary>The battle's rivals of a stage: the bots offered as helpers, the battles it counts, its waves.</summary>
        public List<JSONNode> BotList = new List<JSONNode>();
        public int BattleCount;
        public int WaveCount;
        /// <summary>When a time-limited (co-op) battle closes.</summary>
        public DateTime EndTime;
        /// <summary>The opponent's user id and the player's side of a PvP battle.</summary>
        public string OpponentUserId = string.Empty;
        public PlayerData playerData;

        bool? pvp, tower, coop;
        /// <summary>A PvP battle: of a PvP kind, or the arena's (PVPBattlePage marks it with Config.PVPBattleNumber only).</summary>
        public bool IsPVPBattle { get { return pvp ?? (SType == BattleType.PVP || SType == BattleType.PVPTower || IsPVPArena); } set { pvp = value; } }
        public bool IsPVPArena { get { return BattleNumber == Config.PVPBattleNumber; } }
        public bool IsPVPTower { get { return tower ?? SType == BattleType.PVPTower; } set { tower = value; } }
        public bool IsCoopBattle { get { return coop ?? (SType == BattleType.Coop || ssType == "coop" || ssType == "guild_coop"); } set { coop = value; } }
        public bool IsDeathMatch { get { return SType == BattleType.DeathMatch; } }

        public BattleObject() { }

        /// <summary>A battle known only by its id (a tutorial battle, whose data the mode fetches).</summary>
        public BattleObject(string battleId) { BattleId = battleId; }

        /// <summary>Reads {battle_id, chapter_id, stage_id, name, number, type, stage_kind, waves: [..],
        /// meta: {battle_log_id, battle_coop_id, ap_cost, max_coin_reward, missions: [{mission_id, serial}]}}.</summary>
        public BattleObject(JSONNode node)
        {
            BattleId = node["battle_id"].Value;
            ChapterId = node["chapter_id"].Value;
            StageId = node["stage_id"].Value;
            BattleName = node["name"].Value;
            BattleNumber = node["number"].Value;
            StageKind = node["stage_kind"].Value;
            if (node["type"] != null) SType = (BattleType)node["type"].AsInt;
            ssType = node["ss_type"] != null ? node["ss_type"].Value : SType == BattleType.Story ? "story" : SType.ToString().ToLowerInvariant();
            if (node["ss_type"] != null) SType = new BattleKind(SType.Type, BattleKind.StageOf(ssType));
            foreach (JSONNode w in node["waves"].AsArray) Waves.Add(new BattleWave(w, false));
            var meta = node["meta"];
            Meta.BattleLogId = meta["battle_log_id"].Value;
            Meta.BattleCoopId = meta["battle_coop_id"].Value;
            Meta.ApCost = meta["ap_cost"].AsInt;
            Meta.maxCoinReward = meta["max_coin_reward"].AsInt;
            foreach (JSONNode m in meta["missions"].AsArray) Meta.Missions.Add(new BattleMission(m));
            BattleCount = node["battle_count"].AsInt;
            WaveCount = node["waves"] != null ? node["waves"].AsArray.Count : Waves.Count;
            if (node["end_time"] != null) EndTime = Utility.UnixtimeToDateTime(node["end_time"].AsLong);
            foreach (JSONNode b in node["bot_list"].AsArray) BotList.Add(b);
            foreach (JSONNode t in node["team_restriction"].AsArray) TeamRestrictions.Add(t.Value);
            Meta.iconPath = meta["icon_path"].Value;
            Meta.NeedUnlock = meta["need_unlock"].AsInt != 0;
            Meta.KeyID = meta["key_type"].Value;
            Meta.KeyAmount = meta["key_amount"].AsInt;
            Meta.UnlockAmount = meta["unlock_amount"].AsInt;
            Meta.UnlockLevel = meta["unlock_level"].AsInt;
            Meta.version = meta["version"].AsInt;
            Meta.CompleteLimit = meta["stage_completion_limit"].AsInt;
            Meta.DailyEntering = meta["daily_entering"].AsInt;
            Meta.Difficulty = meta["difficulty"].AsInt;
            // the drops: a list (a stage's "rewards_pool") or a table by asset id (a co-op battle's "rewards")
            foreach (JSONNode r in meta["rewards_pool"].AsArray) { RewardData d = new RewardData(r); Meta.RewardsPool[d.AssetId] = d; }
            if (meta["rewards"] != null) foreach (string k in meta["rewards"].Keys) Meta.RewardsPool[k] = new RewardData(meta["rewards"][k]);
        }

		/// <summary>The stage's pet restrictions.</summary>
		public List<PetRestriction> PetRestrictions = new List<PetRestriction>();
		/// <summary>Pets (pet ids) the team must have.</summary>
		public List<string> TeamRestrictions = new List<string>();

		public List<PetRestriction> getPetRestrictions() { return PetRestrictions; }
		public List<string> getTeamRestriction() { return TeamRestrictions; }

		/// <summary>True for a guild boss battle.</summary>
		public bool IsGuildBoss { get { return ssType == "guild_boss"; } }
	
}
}
