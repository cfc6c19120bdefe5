// Stand-in for Unity's Random: a seeded generator (fixed start seed, so runs repeat).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(12345);
		static int currentSeed = 12345;

		[Obsolete] public static int seed { get { return currentSeed; } set { InitState(value); } }
		public static void InitState(int seed) { currentSeed = seed; rng = new System.Random(seed); }

		// An int in [min, max), or min when max <= min.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		// A float in [min, max].
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static float value { get { return (float)rng.NextDouble(); } }
	}
}
