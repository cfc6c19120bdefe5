/*
 * Pages a restore can return to, and an action that pairs a page id with an extra Hashtable of
 * info.
 */
using UnityEngine;
using System.Collections;

public enum RestorePageId
{
    None,
    Story,
    PVP,
    PVP_Shop,
    CoopEvent,
    GuildBoss,
    GuildBuilding,
    GuildShop,
    GodLevelUp,
    GodDetail,
    PetDetail_Summoned,
    PetDetail_nonSummoned,
    PetMenu,
    Pet_QualityUp,
    Pet_QualityUp_RedirectPopup,
    Summon,
    ItemBackpack,
    Explore,
    PVP_Tower,
    PVP_Tower_Shop,
    SpinBoard,
    DeathMatch,
    DeathMatch_Shop
}

/// <summary>
/// default(RestorePageAction) has PageId None and a null Info.
/// </summary>
public struct RestorePageAction
{
	public RestorePageId PageId;	
	public Hashtable Info;	
}
