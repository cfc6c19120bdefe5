using System;
using UnityEngine;

/// <summary>
/// Turns the server's codes into what the screens show: names, icons, kinds. (The PvP ranks,
/// colours, asset names and dates are in the arena's part of this class.)
/// </summary>
public static partial class Converter
{
	/// <summary>The localized name of a guild position.</summary>
	public static string GetGuildRankName(GuildMemberData.GuildPos position)
	{
		return Localization.Get("guild_position_" + (int)position);
	}

	/// <summary>The symbol shown before real-money prices.</summary>
	public static string GetCurrency()
	{
		return Localization.Get("currency_symbol");
	}

	/// <summary>The icon of an event's point currency.</summary>
	public static Sprite GetEventPointIcon(string assetId)
	{
		return Resources.Load<Sprite>("Textures/EventPoint/EventPoint_" + assetId);
	}

	/// <summary>The kind of key a stage's key_type names: none when empty or "0", else a key item.</summary>
	public static ClockTowerKeyType ClockTowerKeyIDToKeyType(string keyId)
	{
		return string.IsNullOrEmpty(keyId) || keyId == "0" ? ClockTowerKeyType.None : ClockTowerKeyType.Item;
	}

	/// <summary>The ELO score each arena rank starts at: D 0, C 1200, B 1500, A 1800, S 2100.</summary>
	public static readonly double[] RankMinScore = { 0, 1200, 1500, 1800, 2100 };

	public static PvPData.ERank EloScoreToRank(double score)
	{
		for (int i = RankMinScore.Length - 1; i > 0; i--)
			if (score >= RankMinScore[i]) return (PvPData.ERank)i;
		return PvPData.ERank.D;
	}

	/// <summary>The score that ends the rank (the next rank's start; S: 3000).</summary>
	public static int GetRankMaxPoint(PvPData.ERank rank)
	{
		int next = (int)rank + 1;
		return next < RankMinScore.Length ? (int)RankMinScore[next] : 3000;
	}

	/// <summary>The text in NGUI's colour tags of the colour.</summary>
	public static string ColorString(string text, EColor color)
	{
		string hex = color == EColor.LIGHT_RED ? "FF6B6B" : "FFFFFF";
		return "[" + hex + "]" + text + "[-]";
	}

	/// <summary>The localized name of an asset: the item's name key for items, the kind's for currencies.</summary>
	public static string GetAssetName(RewardType type, string assetId)
	{
		switch (type)
		{
			case RewardType.Item: return Localization.Get("item_name_" + assetId);
			case RewardType.Pet:
			case RewardType.PetFragment: return Localization.Get("pet_name_" + assetId);
			case RewardType.GodPet:
			case RewardType.GodFragment: return Localization.Get("god_name_" + assetId);
			default: return Localization.Get("asset_" + type);
		}
	}

	/// <summary>Unix seconds as a date (local time when local).</summary>
	public static DateTime UnixtimeToDate(long unix, bool local)
	{
		return Utility.UnixtimeToDateTime(unix, local);
	}
}
