/*
 * Shared constants: a board of 7 columns by 5 rows, and a damage factor of 0.33.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

public class ECoreGame
{
    public static readonly int GAME_TILE_COLUMN = 7;
    public static readonly int GAME_TILE_ROW = 5;
    public static readonly float DARK_PET_DAMAGE_FACTOR = 0.33f;
}
