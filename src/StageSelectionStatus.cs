/*
 * Stage states: StatusCurrent 0 (the default), then Cleared, Disabled and Locked.
 */
using UnityEngine;

public enum StageSelectionStatus
{
    StatusCurrent,
    StatusCleared,
    StatusDisabled,
    StatusLocked,
}
