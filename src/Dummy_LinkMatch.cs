/*
 * GameSystem_LinkMatch subclass with only an empty constructor.
 */
using UnityEngine;

public class Dummy_LinkMatch : GameSystem_LinkMatch
{
    public Dummy_LinkMatch() { }
}
