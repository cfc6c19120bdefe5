/*
 * Rebuilds the raid page's grid on each load from the guild raid node in the server settings. It
 * makes one named cell per co-op battle, then hands back the base loading.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The guild raid page: the raid's co-op battles as the server gave them
/// (ServerSettingManager.guildRaidNode["coop_battle_list"]), one line each.
/// </summary>
public class GuildBossNavPage_V2 : PageControllerBase
{
	public UIGrid battleGrid;
	public GameObject battleCellPrefab;

	public override void pageSignature() { signature = PageSignature.GuildBossNavPage; }

	public override void Awake()
	{
		base.Awake();
		destroyWhenPop = true;
		title = Localization.Get("redirect_guild_raid");
	}

	protected override System.Collections.IEnumerator loading()
	{
		// Old cells are destroyed first so that reloading does not add a second set.
		foreach (Transform child in battleGrid.GetChildList()) Destroy(child.gameObject);
		JSONNode raid = ServerSettingManager.SharedManager.guildRaidNode;
		// Without a raid node the grid is left empty.
		if (raid != null)
		{
			foreach (JSONNode battle in raid["coop_battle_list"].AsArray)
			{
				GameObject cell = Instantiate(battleCellPrefab);
				cell.name = "GuildBoss_" + battle["battle_id"].Value;
				cell.transform.SetParent(battleGrid.transform, false);
				cell.SetActive(true);
			}
		}
		battleGrid.Reposition();
		// This method has no yield, so the cells are built as soon as loading is called, and the
		// base enumerator is returned.
		return base.loading();
	}
}
