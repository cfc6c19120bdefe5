/*
 * Three state values: Init 0, Update 1 and Finish 2, with Init as the default.
 */
using UnityEngine;

public enum SimpleStateStatus
{
    Init,
    Update,
    Finish,
}
