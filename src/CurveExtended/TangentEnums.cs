/*
 * Tangent side and tangent mode for curve keys. TangentMode is marked [Flags], yet Stepped (3)
 * carries both the Smooth (1) and Linear (2) bits.
 */
using System;

namespace CurveExtended
{
    public enum TangentDirection
    {
        Left = 0,
        Right = 1,
    }

    [Flags]
    public enum TangentMode
    {
        Editable = 0,
        Smooth = 1,
        Linear = 2,
        Stepped = 3,
    }
}
