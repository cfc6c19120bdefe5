/*
 * Shake directions: Anywhere 0, Vertical 1, Horisonal 2.
 */
using UnityEngine;

public enum ShakeDirection
{
    Anywhere,
    Vertical,
    Horisonal,
}
