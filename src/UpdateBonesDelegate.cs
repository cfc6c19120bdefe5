/*
 * Delegate type that takes a SkeletonRenderer and returns nothing.
 */
using Spine;
public delegate void UpdateBonesDelegate (SkeletonRenderer skeletonRenderer);
