using UnityEngine;

/// <summary>
/// The team tab's page: its buttons open the list of the summoned pets, the list of the kinds held
/// as fragments, the list of the gods (each pushed over it as a page of the main scene) and the
/// team editor.
/// </summary>
public class CharacterMenuControllerPage : PageControllerBase
{
	/// <summary>Opens the summoned pets' list.</summary>
	public void OnClick_Summon()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		push(MainSceneController.Instance.GetSummonList());
	}

	/// <summary>Opens the list of the kinds held only as fragments (too few to summon).</summary>
	public void OnClick_NonSummon()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		push(MainSceneController.Instance.GetNonSummonList());
	}

	/// <summary>Opens the gods' list.</summary>
	public void OnClick_God()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		push(MainSceneController.Instance.GetGodList());
	}

	/// <summary>Opens the team editor (the player's teams, out of a battle).</summary>
	public void OnClick_Team()
	{
		SoundManger.PlaySound(SoundManger.SoundEffectType.btn_nonFooter);
		TeamArrangementPage.PushPage(TeamArrangementPage.TeamPageMode.TeamEditor);
	}

	/// <summary>
	/// Back from a battle for a pet (a route of its detail's where-to-get): the pet's list opens (the kinds held as
	/// fragments for a pet not summoned), which opens the pet's detail; the loading screen goes.
	/// </summary>
	public override void restorePageActionImplementation()
	{
		RestorePageId id = MainGameController.RunningGame.RestorePageAction.PageId;
		if (id == RestorePageId.PetDetail_nonSummoned) push(MainSceneController.Instance.GetNonSummonList());
		else if (id == RestorePageId.PetDetail_Summoned || id == RestorePageId.Pet_QualityUp || id == RestorePageId.Pet_QualityUp_RedirectPopup) push(MainSceneController.Instance.GetSummonList());
		SceneLoading.Close();
	}

	void push(GameObject page)
	{
		MainGameController.RunningGame.pageManager.PushNewNavPageLayer(page.GetComponent<PageControllerBase>(), MainSceneController.Instance._controllerContainer.transform, true);
	}
}
