/*
 * Spine runtime attachment and blend kinds, texture wrap modes, and the contracts for loading
 * atlas textures and applying animation timelines.
 */
namespace Spine
{
    /// <summary>
    /// The members are lowercase, so ToString gives names such as boundingbox.
    /// </summary>
    public enum AttachmentType
    {
        region = 0,
        boundingbox = 1,
        mesh = 2,
        skinnedmesh = 3,
    }

    public enum BlendMode
    {
        normal = 0,
        additive = 1,
        multiply = 2,
        screen = 3,
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }

    public enum TextureWrap
    {
        MirroredRepeat = 0,
        ClampToEdge = 1,
        Repeat = 2,
    }

    public interface Timeline
    {
        /// <summary>
        /// Apply gets the skeleton, the previous and current time, an event list and an alpha
        /// weight.
        /// </summary>
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
    }
}
