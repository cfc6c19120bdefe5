// Stands in for the game's server: the redirect ("where to get it") data. Answers where each reward can be
// earned, {"item_source":{REWARD_TYPE:{REWARD_ID:{SYSTEM:{SUB_SYSTEM:[entry, ...]}}}}}, grouped from flat
// rows (the state's "item_sources", or the default rows below when the seed has none). A row names the
// reward's type (3 pet fragment, 5 item, 8 god fragment, 18 glyph), its id, the game system (the numbers of
// the game's GameSystem: 2 battle, 11 summon, 14 mall, 22 clock tower, 23 explore, 30 event shop...), the
// sub-system and the entry: a battle (chapter/stage/battle ids and names) for the battle systems, else
// {"id","stage_name"}; each with its "timeslot_settings" (type 1 daily, 2 weekly, 3 date range). The pets'
// system (15) has its spirit recycle as sub-system 9; the wheel of fortune (32) its shop as sub-system 2.
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	const string DefaultItemSources = @"[
  { ""reward_type"": 3, ""reward_id"": ""1048"", ""system"": 2, ""sub_system"": ""0"", ""entry"": {
    ""chapter_id"": ""1"", ""chapter_name"": ""chapter_1"", ""stage_id"": ""1"", ""battle_id"": ""1003"", ""pre_battle_id"": ""1002"",
    ""battle_name"": ""battle_1003"", ""battle_number"": ""3"", ""battle_type"": ""normal"", ""stage_position"": ""1"", ""position"": ""3"",
    ""timeslot_settings"": [] } },
  { ""reward_type"": 3, ""reward_id"": ""1048"", ""system"": 11, ""sub_system"": ""1"", ""entry"": {
    ""id"": ""1"", ""stage_name"": ""summon_normal"", ""timeslot_settings"": [
      { ""type"": 3, ""regular_day"": 0, ""start_datetime"": ""2020-01-01 00:00:00"", ""end_datetime"": ""2099-12-31 00:00:00"", ""start_time"": ""00:00:00"", ""end_time"": ""00:00:00"" } ] } },
  { ""reward_type"": 3, ""reward_id"": ""1012"", ""system"": 11, ""sub_system"": ""1"", ""entry"": {
    ""id"": ""1"", ""stage_name"": ""summon_normal"", ""timeslot_settings"": [] } },
  { ""reward_type"": 3, ""reward_id"": ""1001"", ""system"": 2, ""sub_system"": ""0"", ""entry"": {
    ""chapter_id"": ""2"", ""chapter_name"": ""chapter_2"", ""stage_id"": ""4"", ""battle_id"": ""2001"", ""pre_battle_id"": ""1006"",
    ""battle_name"": ""battle_2001"", ""battle_number"": ""1"", ""battle_type"": ""normal"", ""stage_position"": ""1"", ""position"": ""1"",
    ""timeslot_settings"": [] } },
  { ""reward_type"": 8, ""reward_id"": ""5001"", ""system"": 22, ""sub_system"": ""0"", ""entry"": {
    ""chapter_id"": ""997"", ""chapter_name"": ""clock_tower"", ""stage_id"": ""9701"", ""battle_id"": ""97001"", ""pre_battle_id"": ""0"",
    ""battle_name"": ""battle_97001"", ""battle_number"": ""1"", ""battle_type"": ""normal"",
    ""timeslot_settings"": [
      { ""type"": 2, ""regular_day"": 6, ""start_datetime"": ""0000-00-00 00:00:00"", ""end_datetime"": ""0000-00-00 00:00:00"", ""start_time"": ""10:00:00"", ""end_time"": ""22:00:00"" } ] } },
  { ""reward_type"": 8, ""reward_id"": ""5001"", ""system"": 30, ""sub_system"": ""0"", ""entry"": {
    ""id"": ""9801"", ""stage_name"": ""event_shop_stage"", ""timeslot_settings"": [
      { ""type"": 3, ""regular_day"": 0, ""start_datetime"": ""2020-01-01 00:00:00"", ""end_datetime"": ""2099-12-30 00:00:00"", ""start_time"": ""00:00:00"", ""end_time"": ""00:00:00"" } ] } },
  { ""reward_type"": 3, ""reward_id"": ""1048"", ""system"": 15, ""sub_system"": ""9"", ""entry"": {
    ""id"": ""9"", ""stage_name"": ""spirit_recycle"", ""timeslot_settings"": [] } },
  { ""reward_type"": 3, ""reward_id"": ""1012"", ""system"": 32, ""sub_system"": ""0"", ""entry"": {
    ""id"": ""1"", ""stage_name"": ""wheel"", ""timeslot_settings"": [] } },
  { ""reward_type"": 3, ""reward_id"": ""1001"", ""system"": 32, ""sub_system"": ""2"", ""entry"": {
    ""id"": ""1"", ""stage_name"": ""wheel_shop"", ""timeslot_settings"": [] } },
  { ""reward_type"": 5, ""reward_id"": ""7"", ""system"": 14, ""sub_system"": ""1"", ""entry"": {
    ""id"": ""1"", ""stage_name"": """", ""timeslot_settings"": [] } },
  { ""reward_type"": 5, ""reward_id"": ""7"", ""system"": 23, ""sub_system"": ""0"", ""entry"": {
    ""id"": ""1"", ""stage_name"": ""explore"", ""timeslot_settings"": [
      { ""type"": 1, ""regular_day"": 0, ""start_datetime"": ""0000-00-00 00:00:00"", ""end_datetime"": ""0000-00-00 00:00:00"", ""start_time"": ""08:00:00"", ""end_time"": ""20:00:00"" } ] } },
  { ""reward_type"": 18, ""reward_id"": ""3001"", ""system"": 2, ""sub_system"": ""0"", ""entry"": {
    ""chapter_id"": ""1"", ""chapter_name"": ""chapter_1"", ""stage_id"": ""1"", ""battle_id"": ""1003"", ""pre_battle_id"": ""1002"",
    ""battle_name"": ""battle_1003"", ""battle_number"": ""3"", ""battle_type"": ""normal"", ""stage_position"": ""1"", ""position"": ""3"",
    ""timeslot_settings"": [] } },
  { ""reward_type"": 18, ""reward_id"": ""3001"", ""system"": 11, ""sub_system"": ""1"", ""entry"": {
    ""id"": ""1"", ""stage_name"": ""summon_normal"", ""timeslot_settings"": [] } },
  { ""reward_type"": 18, ""reward_id"": ""3001"", ""system"": 14, ""sub_system"": ""1"", ""entry"": {
    ""id"": ""1"", ""stage_name"": """", ""timeslot_settings"": [
      { ""type"": 3, ""regular_day"": 0, ""start_datetime"": ""2020-01-01 00:00:00"", ""end_datetime"": ""2020-01-02 00:00:00"", ""start_time"": ""00:00:00"", ""end_time"": ""00:00:00"" } ] } }
]";

	JArray ItemSources
	{
		get
		{
			if (State["item_sources"] == null) State["item_sources"] = JArray.Parse(DefaultItemSources);
			return (JArray)State["item_sources"];
		}
	}

	/// <summary>Where each reward can be earned (the game asks with sver=0: always the whole data).</summary>
	[Api("setting/item_source")]
	JToken GetRederictData(Request req)
	{
		JObject source = new JObject();
		foreach (JToken row in ItemSources)
		{
			JObject byId = Child(source, (string)row["reward_type"]);
			JObject bySystem = Child(byId, (string)row["reward_id"]);
			JObject bySub = Child(bySystem, (string)row["system"]);
			string sub = (string)row["sub_system"];
			if (bySub[sub] == null) bySub[sub] = new JArray();
			((JArray)bySub[sub]).Add(row["entry"].DeepClone());
		}
		return new JObject { ["item_source"] = source };
	}

	static JObject Child(JObject parent, string key)
	{
		if (parent[key] == null) parent[key] = new JObject();
		return (JObject)parent[key];
	}
}
