using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using SocketIO;
using UnityEngine;

/// <summary>
/// The co-op battle: a link-match battle played by the members of a co-op room (CoopRoomSocket), one
/// seat each, with the pets of every seat in one team. Each member's copy plays the same battle: its
/// random table is renewed from the room's seed, and a move (a link of blocks, a pet's skill) is played
/// only when the server hands it back to every member, so that all copies play the moves in one order.
/// A round is one seat's turn (the seats take turns, round by round): only that seat's player links
/// blocks or casts its pets' skills then; a seat without a player (a bot, or a member gone from the room)
/// is played by the host (the room's owner). Since every copy waits for the moves, the engine's co-op
/// steps (Coop_InitReady, Coop_AttackFinish, Coop_SkillFinish, Coop_ChangeWaveFinish, a move's end and a
/// round's start) go on as a single battle's do. Without a started room the battle is a single one
/// (switchToSingle). The battle's end leaves the room.
/// </summary>
public class Coop_LinkMatch : GameSystem_LinkMatch
{
    /// <summary>The user ids of the players kicked from the battle.</summary>
    public List<string> coopKicked = new List<string>();

    /// <summary>The seat whose round it is (-1 before the first).</summary>
    public int turn = -1;

    JSONNode seats;
    bool roundOpen;
    bool roomLeft;
    bool moveSent;

    protected override void Start()
    {
        _isCoopMode = true;
        JSONNode start = CoopRoomSocket.Instance.startNode;
        if (start == null) switchToSingle = true;
        else
        {
            seats = start["seats"];
            isOwner = isHost = start["host"].Value == me.UserID;
            _arcR.RenewTable(start["seed"].Value);
            int index = 0;
            foreach (JSONNode seat in seats.AsArray)
            {
                coopQueue.Add(seat["user_id"].Value);
                foreach (JSONNode pet in seat["pets"].AsArray)
                {
                    if (index < coopIsBot.Count) coopIsBot[index] = seat["bot"].AsBool;
                    index++;
                    if (seat["user_id"].Value == me.UserID) coopOwnedPet.Add(pet["serial"].Value);
                }
            }
        }
        base.Start();
    }


    /// <summary>The holder of the seat's first pet (its chat bubble's place), null for a seat without one.</summary>
    public GameObject GetPetHolder(int seat)
    {
        if (seat < 0 || seat >= coopQueue.Count) return null;
        Pet pet = GetPlayerTeam().Find(p => p.PetData.UserID == coopQueue[seat]);
        return pet == null ? null : pet.transform.parent.gameObject;
    }

    #region turns

    public override void StepFirstRound()
    {
        base.StepFirstRound();
        if (!switchToSingle) Coop_NextMember();
    }

    protected internal override void nextRound()
    {
        base.nextRound();
        if (switchToSingle) return;
        if (_gameState != GameState.GAME_WORKING) changeGameState(GameState.GAME_PLAYING);
        AfterMoveEnd();
        displayAvailableBlocks();
        checkPlayerPetsSkillReady();
        Coop_NextMember();
    }

    /// <summary>The next seat's round begins.</summary>
    public override void Coop_NextMember()
    {
        if (coopQueue.Count == 0) return;
        turn = (turn + 1) % coopQueue.Count;
        coopIsMyTurn = coopQueue[turn] == me.UserID;
        roundOpen = true;
    }

    // a seat played by the host: a bot's, or one whose player has left the room
    bool SeatIsBot(int seat)
    {
        if (seats[seat]["bot"].AsBool) return true;
        JSONNode members = CoopRoomSocket.Instance.members;
        if (members == null) return false;
        foreach (JSONNode m in members.AsArray)
            if (m["user_id"].Value == coopQueue[seat]) return false;
        return true;
    }

    #endregion

    #region the engine's co-op steps, as a single battle goes on

    protected override void Coop_InitReady()
    {
        changeGameState(GameState.GAME_PLAYING);
        displayAvailableBlocks();
    }

    protected override void Coop_ChangeWaveFinish()
    {
        displayAvailableBlocks();
    }

    protected override void Coop_AttackFinish()
    {
        attackWaiting = false;
        roundOpen = false;
    }

    protected override void Coop_SkillFinish()
    {
        if (isAllEnemyDead(true)) changeGameState(GameState.GAME_WORK);
        else if (_skillOnBoard || _gameState == GameState.GAME_ATTACKING)
        {
            changeGameState(GameState.GAME_PLAYING);
            displayAvailableBlocks();
        }
    }

    protected override void onBlockDropDownFinished()
    {
        bool attack = MoveGetRemain() <= 0 && coAttack == null && !_gameEnd;
        base.onBlockDropDownFinished();
        if (attack || switchToSingle) return;
        if (_gameState != GameState.GAME_WORKING) changeGameState(GameState.GAME_PLAYING);
        AfterMoveEnd();
    }

    #endregion

    #region moves

    public override void Update()
    {
        base.Update();
        if (switchToSingle || roomLeft) return;
        // the battle's end: every move has come, the room is left (each copy posts its own end)
        if (_gameEnd)
        {
            roomLeft = true;
            CoopRoomSocket.Leave();
            return;
        }
        // the round's attack has ended with the wave's enemies down: the next wave comes
        if (_gameState == GameState.GAME_ATTACK_FINISHED && isAllEnemyDead(false)) changeGameState(GameState.GAME_WORK);
        if (!roundOpen || _gameState != GameState.GAME_PLAYING || refillingBlocks || playingSkill) return;
        Queue<JSONNode> moves = CoopRoomSocket.Instance.moves;
        if (moves.Count > 0) Play(moves.Dequeue());
        else if (isHost && !moveSent && SeatIsBot(turn)) BotMove();
    }

    protected override bool CanLink(Block b)
    {
        return base.CanLink(b) && (switchToSingle || (roundOpen && coopIsMyTurn && !moveSent && CoopRoomSocket.Instance.moves.Count == 0));
    }

    /// <summary>A link made in the player's round goes to the room; it is played when it comes back.</summary>
    public override void OnReleaseBlock()
    {
        if (switchToSingle)
        {
            base.OnReleaseBlock();
            return;
        }
        if (selectedBlocks.Count >= MinLink) SendLink(selectedBlocks);
        selectedBlocks.Clear();
    }

    /// <summary>A tap on one of the player's pets in its round casts its skill, through the room.</summary>
    public override void onPetClicked(Pet pet)
    {
        if (switchToSingle)
        {
            base.onPetClicked(pet);
            return;
        }
        if (pet == null || !roundOpen || !coopIsMyTurn || moveSent || _gameState != GameState.GAME_PLAYING || !coopOwnedPet.Contains(pet.PetData.SerialId)) return;
        JSONObject move = new JSONObject();
        move.AddField("seat", turn);
        move.AddField("skill", pet.PetData.SerialId);
        Send(move);
    }

    void SendLink(List<Block> link)
    {
        StringBuilder blocks = new StringBuilder("[");
        foreach (Block b in link) blocks.Append(blocks.Length > 1 ? "," : "").Append("[").Append(b.posGrid.x).Append(",").Append(b.posGrid.y).Append("]");
        JSONObject move = new JSONObject();
        move.AddField("seat", turn);
        move.AddField("blocks", new JSONObject(blocks.Append("]").ToString()));
        Send(move);
    }

    void Send(JSONObject move)
    {
        moveSent = true;
        CoopRoomSocket.Move(move);
    }

    // a move handed back by the server: a link of blocks, or a pet's skill
    void Play(JSONNode move)
    {
        moveSent = false;
        if (move["skill"] != null)
        {
            Pet pet = GetPlayerTeam().Find(p => p.PetData.SerialId == move["skill"].Value);
            if (pet != null) base.onPetClicked(pet);
            return;
        }
        selectedBlocks.Clear();
        foreach (JSONNode xy in move["blocks"].AsArray)
        {
            Block b = _tiles[xy[0].AsInt, xy[1].AsInt];
            if (b != null) selectedBlocks.Add(b);
        }
        DestroySelectedBlocks();
    }

    // the host plays a bot's round: three blocks of one colour, each next to the one before
    void BotMove()
    {
        List<Block> link = FindLink();
        if (link != null) SendLink(link);
    }

    #endregion
}
