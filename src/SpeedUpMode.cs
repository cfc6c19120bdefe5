/*
 * Game speed modes. Double takes 1, the value after Normal 0.
 */
using System;

public enum SpeedUpMode
{
    Normal = 0,
    Double
}
