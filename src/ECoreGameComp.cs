/*
 * Shared read-only values for battle presentation: animation state keys, holder object names,
 * tween and HP-bar durations, the default pet scale and icon size, and grid start positions.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

public class ECoreGameComp
{
    public static readonly string ANI_NAME_KEY_PLAY = "Play";
    public static readonly string ANI_NAME_KEY_IDLE = "Idle";
    public static readonly string ANI_NAME_KEY_DESTROY = "Destroy";
    public static readonly string ANI_NAME_KEY_SKILLCAST = "SkillCast";
    public static readonly string ANI_NAME_KEY_ENTRY = "Entry";
    public static readonly float TWEEN_POSITION_DURATION_NORMAL = 0.85f;

    public static readonly string PET_ENEMY_HOLDER_NAME = "Enemy Side";
    public static readonly string PET_HOLDER_NAME = "Player Side";

    public static readonly float PLAYER_HP_BAR_ANI_DURATION = 0.3f;

    public static readonly float PET_SCALE_DEFAULT = 0.85f;
    public static readonly int PET_ICON_SIZE_DEFAULT = 85;

    public static readonly int PET_HOLDER_ORI_LOCATION = 400;

    public static readonly Vector3 PLAYER_PET_GRID_ORI_LOCATION = new Vector3(-910.0f, 16.0f, -50.0f);
    public static readonly Vector3 PLAYER_PET_GRID_TWEEN_START_POS = new Vector3(-270.0f, 16.0f, -50.0f);
    public static readonly float PLAYER_PET_GRID_CHILD_X_POS = 88;
    public static readonly float PLAYER_PET_GRID_ALPHA = 0.01f;


    public static readonly float ENEMY_MOVE_IN_DELAY = 2.0f;
}
