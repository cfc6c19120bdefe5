using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The co-op battle: a link-match battle played by the players of a co-op room, one pet holder a
/// seat. Here are only the members the chat panel (MessagerControllerPanel) reads; the co-op
/// battle's issue gives it the rest (the battle itself, entering, kicking, the end).
/// </summary>
public class Coop_LinkMatch : MonoBehaviour
{
    /// <summary>True once the battle has gone on as a single-player one; chat is then dropped.</summary>
    public bool switchToSingle;

    /// <summary>The user ids of the players kicked from the battle.</summary>
    public List<string> coopKicked = new List<string>();

    /// <summary>True once the battle has ended.</summary>
    public bool _gameEnd;

    /// <summary>True once the player has entered the battle.</summary>
    public bool alreadyEntry;

    /// <summary>The pet holder of each seat, in seat order.</summary>
    [SerializeField] GameObject[] petHolders = new GameObject[0];

    /// <summary>The pet holder of the seat, null for a seat without one.</summary>
    public GameObject GetPetHolder(int seat)
    {
        if (petHolders == null || seat < 0 || seat >= petHolders.Length) return null;
        return petHolders[seat];
    }
}
