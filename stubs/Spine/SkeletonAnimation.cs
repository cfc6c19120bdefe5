// Stand-in for spine-unity's SkeletonRenderer, SkeletonAnimation, SkeletonDataAsset and the
// skeleton colour extensions. The art is missing, so nothing is drawn: the skeleton is blank and
// SkeletonAnimation's Update (each engine frame) advances its AnimationState in game time.
using Spine;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    public Spine.Unity.SkeletonDataAsset skeletonDataAsset;

    Skeleton _skeleton;
    // Whose skeleton it is: a copy made by Instantiate carries the fields over, and makes its own.
    int _skeletonOf;

    /// <summary>Made on first use from skeletonDataAsset (a blank one when there is none).</summary>
    public Skeleton skeleton
    {
        get
        {
            if (_skeleton == null || _skeletonOf != GetInstanceID())
            {
                _skeletonOf = GetInstanceID();
                SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(true) : null;
                _skeleton = new Skeleton(data ?? new SkeletonData { Name = name });
            }
            return _skeleton;
        }
    }

    /// <summary>The renderer draws through the object's MeshRenderer, which callers look up.</summary>
    public virtual void Awake()
    {
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    Spine.AnimationState _state;
    int _stateOf;

    /// <summary>Made on first use; each copy of the component has its own.</summary>
    public Spine.AnimationState state
    {
        get
        {
            if (_state == null || _stateOf != GetInstanceID())
            {
                _stateOf = GetInstanceID();
                _state = new Spine.AnimationState(skeleton.Data);
            }
            return _state;
        }
    }

    public virtual void Update()
    {
        if (_state != null && _stateOf == GetInstanceID()) _state.Update(Time.deltaTime);
    }
}

public static class SkeletonExtensions
{
    public static Color GetColor(this Skeleton skeleton)
    {
        return new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A);
    }

    public static void SetColor(this Skeleton skeleton, Color color)
    {
        skeleton.R = color.r;
        skeleton.G = color.g;
        skeleton.B = color.b;
        skeleton.A = color.a;
    }
}

namespace Spine.Unity
{
    /// <summary>The asset naming a skeleton; with its art missing it yields blank skeleton data.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData data;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (data == null) data = new SkeletonData { Name = name };
            return data;
        }
    }
}
