/*
 * Popup showing the two players of a final-32 match, one above the other, with a replay button
 * when the match has a decided result. Setup places the cells and keeps the record. Replay turns
 * that record into a replay battle, clears cached assets, stops sound and loads the PVP scene.
 */
using GameEngine_Battle;
using UnityEngine;

public class DeathMatchRecordResultPopup : PopupPageContainer
{
    public GameObject playerPrefab;
    public UIButton replayButton;
    public GameObject versusGo;

    private DeathMatchFinal32Record _replayRecord;

    /// <summary>
    /// Cells are created lazily in Setup. A slot that is already filled is kept as is and is not
    /// rebound to a later record.
    /// </summary>
    public DeathMatchPlayerCell[] playerCells = new DeathMatchPlayerCell[2];

    public void Setup(DeathMatchFinal32Record replayRecord, string title)
    {
        TitleLabel.text = title;
        _replayRecord = replayRecord;
        if (_replayRecord != null)
        {
            var player1 = replayRecord.player;
            var player2 = replayRecord.opponent;

            for (int i = 0; i < 2; i++)
            {
                if (playerCells[i] == null)
                {
                    playerCells[i] = Instantiate(playerPrefab, ContentContainer.transform).GetComponent<DeathMatchPlayerCell>();
                    if (i == 0)
                    {
                        // Fixed positions: the first player at y 165 and the opponent at y -65.
                        playerCells[i].transform.localPosition = new Vector3(0f, 165f);
                        playerCells[i].SetupPlayerData(player1, true);
                        playerCells[i].onClickCell = (cell) =>
                        {
                            // Tapping a cell shows that player's team details.
                            DeathMatchManager.instance.ShowPlayerTeamDetail(player1, true);
                        };
                    }
                    else
                    {
                        playerCells[i].transform.localPosition = new Vector3(0f, -65f);
                        playerCells[i].SetupPlayerData(player2, true);
                        playerCells[i].onClickCell = (cell) =>
                        {
                            DeathMatchManager.instance.ShowPlayerTeamDetail(player2, true);
                        };
                    }

                    playerCells[i].resultMask.GetComponentInChildren<BoxCollider>().enabled = false;
                }
            }

            // Different statuses show Replay and equal statuses show the versus mark, so exactly
            // one of the two is visible.
            replayButton.gameObject.SetActive(player1.battleStauts != player2.battleStauts);
            versusGo.gameObject.SetActive(player1.battleStauts == player2.battleStauts);
        }
    }

    /// <summary>
    /// Requires Setup to have stored a non-null record, since the players and battle detail are
    /// read from it.
    /// </summary>
    public void Replay()
    {
        var battleObject = new BattleObject();
        battleObject.Meta.IsReplay = true;
        BattleManager.PrepareBattle(battleObject, null);

        var playerData = new PlayerData(null);
        var playerPlayer = _replayRecord.player;
        var enemyPlayer = _replayRecord.opponent;
        playerData.PlayerName = playerPlayer.name;
        // The player's rank fills the Level field, as it also does for the opponent below.
        playerData.Level = playerPlayer.rank;
        playerData.UserID = playerPlayer.uid;
        battleObject.playerData = playerData;

        var opponent = new PlayerData(null);
            opponent.PlayerName = enemyPlayer.name;
            opponent.Level = enemyPlayer.rank;
            opponent.UserID = enemyPlayer.uid;
        battleObject.Meta.OpponentData = opponent;

        var deathMatchGameInfo = new DeathMatchGameInfo(_replayRecord.battleDetail);
        deathMatchGameInfo.playerProfile = playerData;
        deathMatchGameInfo.enemyProfile = opponent;

        // Passed by ref, so the game info can replace battleObject as well as fill it.
        deathMatchGameInfo.PrepareNextBattle(ref battleObject);

        SceneLoading.Show();

        // Before the scene switch, cached pets, gods, icons and map are unloaded, and music,
        // sounds and voice are stopped.
        AssetsManager.UnloadPets();
        AssetsManager.UnloadGods();

        AssetsManager.UnloadTeamIcon();
        AssetsManager.UnloadBigIcon();
        AssetsManager.UnloadSmallIcon();
        AssetsManager.UnloadMap();

        SoundManger.SharedInstance.StopCurrentBackgroundMusic();
        SoundManger.SharedInstance.StopSource();
        SoundManger.SharedInstance.StopVoice();
        SoundManger.SharedInstance.UnloadSFX();

        MainGameController.RunningGame.SwitchToLevelAsyncly(GameSceneLevel.Game_PVP);
    }
}
