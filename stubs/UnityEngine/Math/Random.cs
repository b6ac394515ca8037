// Stand-in for the Unity engine: UnityEngine.Random (xorshift128, seeded by InitState).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s_x, s_y, s_z, s_w;

		static Random() { InitState(Environment.TickCount); }

		public static void InitState(int seed)
		{
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y; s_y = s_z; s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// [0..1], both ends included.
		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive * (1f - t) + maxInclusive * t;
		}

		// [min..max) for min < max; (max..min] when min > max; min when equal.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
				return (int)(minInclusive + (long)(Next() % (uint)((long)maxExclusive - minInclusive)));
			if (minInclusive > maxExclusive)
				return (int)(minInclusive - (long)(Next() % (uint)((long)minInclusive - maxExclusive)));
			return minInclusive;
		}
	}
}
