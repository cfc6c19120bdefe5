/*
 * Popup listing a player's battle teams in one of two forms. The DeathMatchPlayer overload shows
 * an opponent, optionally with a challenge button and point bonus. The DeathMatchRecord overload
 * shows a past fight with its win or loss and a replay label. Each overload adds one battle cell
 * per team or battle to the grid, and PlayRecord acts on whichever fields the overload filled.
 */
using UnityEngine;

public class DeathMatchRecordDetailPopup : PopupPageContainer
{
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel replayResultLabel;
    public UILabel addSocreLabel;
    public UIGrid battleGrid;
    public UILabel confirmLabel;

    public UIButton cancelButton;
    public UIButton confirmButton;

    public GameObject recordCellPrefab;

    private DeathMatchRecord recordData;
    private DeathMatchPlayer deathMatchPlayer;

    public void SetupRecordDetail(DeathMatchPlayer deathMatchPlayer, bool justDetail = false)
    {
        this.deathMatchPlayer = deathMatchPlayer;

        rankLabel.text = deathMatchPlayer.rank.ToString();
        nameLabel.text = Localization.Get("PVPTower_" + deathMatchPlayer.serverPrefix) + " " + deathMatchPlayer.name;
        TitleLabel.text = Localization.Get("DeathMatchEnemy");

        // A challenge is offered only when the popup isn't view-only, the fight is still Pending
        // and the manager allows challenges. Otherwise the confirm button is hidden and the cancel
        // button moves to x 0 so it sits alone.
        if (justDetail || deathMatchPlayer.battleStauts != BattleResultStatus.Pending || !DeathMatchManager.instance.CanChallenge)
        {
            cancelButton.transform.localPosition = new Vector3(0, cancelButton.transform.localPosition.y);
            confirmButton.gameObject.SetActive(false);
        }
        else
        {
            confirmLabel.text = Localization.Get("challenge");
            addSocreLabel.gameObject.SetActive(true);
            // For example, point 5 shows " +5"; zero or negative shows nothing.
            addSocreLabel.text = deathMatchPlayer.point <= 0 ? string.Empty : " +" + deathMatchPlayer.point;
        }

        for (var i = 0; i < deathMatchPlayer.teams.Count; i++)
        {
            var battleCell = Instantiate(recordCellPrefab).GetComponent<DeathMatchBattleCell>();
            battleCell.transform.parent = battleGrid.transform;
            battleCell.transform.localScale = Vector3.one;

            // teamsAbility is read with the same index as teams, so it must cover teams.Count
            // entries.
            var teamAbility = deathMatchPlayer.teamsAbility[i];
            battleCell.SetupBattleDetail(i, teamAbility, deathMatchPlayer.teams[i]);
        }
    }

    public void SetupRecordDetail(DeathMatchRecord deathMatchRecord)
    {
        recordData = deathMatchRecord;
        rankLabel.text = deathMatchRecord.player.rank.ToString();
        nameLabel.text = Localization.Get("PVPTower_" + deathMatchRecord.player.serverPrefix) + " " + deathMatchRecord.player.name;
        TitleLabel.text = Localization.Get("DeathMatchReplay");
        confirmLabel.text = Localization.Get("replay");

        replayResultLabel.gameObject.SetActive(true);
        if (deathMatchRecord.isWin)
        {
            var addScore =  deathMatchRecord.addScore <= 0 ? string.Empty : " +" + deathMatchRecord.addScore;
            // NGUI color tags: a green WIN with any added score, for example "WIN +12", or a red
            // LOSE.
            replayResultLabel.text = "[AEFF00FF]WIN" + addScore + "[-]";
        }
        else
        {
            replayResultLabel.text = "[FF2222FF]LOSE[-]";
        }

        for (var i = 0; i < deathMatchRecord.battles.Length; i++)
        {
            var battleCell = Instantiate(recordCellPrefab).GetComponent<DeathMatchBattleCell>();
            battleCell.transform.parent = battleGrid.transform;
            battleCell.transform.localScale = Vector3.one;

            battleCell.SetupBattleDetail(deathMatchRecord.battles[i]);
        }
    }

    public void PlayRecord()
    {
        // A stored record is replayed; otherwise a stored player opens team setup for a challenge.
        // With neither stored, nothing happens.
        if (recordData != null)
        {
            DeathMatchManager.instance.PlayBattleRecord(recordData);
        }
        else if (deathMatchPlayer != null)
        {
            DeathMatchManager.instance.SwtichToSetTeam(deathMatchPlayer);
        }
    }
}
