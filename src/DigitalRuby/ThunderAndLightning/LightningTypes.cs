/*
 * Lightning bolt settings: where the quality comes from, how the bolt is rendered, and two
 * serializable min/max pairs.
 */
using System;

namespace DigitalRuby.ThunderAndLightning
{
    public enum LightningBoltQualitySetting
    {
        /// <summary>
        /// UseScript is 0, so a new field of this type starts with it.
        /// </summary>
        UseScript = 0,
        LimitToQualitySetting = 1,
    }

    public enum LightningBoltRenderMode
    {
        MeshRendererSquareBillboardGlow = 0,
        MeshRendererLineGlow = 1,
    }

    /// <summary>
    /// With [Serializable], Unity stores the public Minimum and Maximum fields in scenes and
    /// prefabs.
    /// </summary>
    [Serializable]
    public struct RangeOfFloats
    {
        public float Minimum;
        public float Maximum;
    }

    [Serializable]
    public struct RangeOfIntegers
    {
        public int Minimum;
        public int Maximum;
    }
}
