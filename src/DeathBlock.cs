/*
 * EnemyBlock subclass with only an empty constructor, so all its behaviour is inherited.
 */
using UnityEngine;

public class DeathBlock : EnemyBlock
{
    public DeathBlock()
    {
    }
}
