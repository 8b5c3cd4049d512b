/*
 * Thin static wrappers over one shared System.Random, where integer ranges include the start but
 * exclude the end and float values come from NextDouble scaled to a range.
 */
using System;
using System.Collections.Generic;

namespace game.util
{
	/// <summary>
	///     Provides methods for random
	/// </summary>
	public abstract class RandomUtil
	    {
		/// <summary>
		///     System.Random variable
		/// </summary>
		public static System.Random Rand = new System.Random();


		/// <summary>
		/// Returns 0 to range - 1; a range of 0 returns 0 and a negative range throws.
		/// </summary>
		public static int Random(int range)
		    {
			return Rand.Next(range);
		    }


		public static int Random(
			int start,
			int end)
		    {
			// The start is included and the end excluded, so Random(5, 8) gives 5, 6 or 7; an end
			// below the start makes Next throw.
			return start + Rand.Next(end - start);
		    }


		public static bool RandomBoolean()
		    {
			return Rand.Next(2) == 1;
		    }


		/// <summary>
		///     Return true if Random() value is less than chance
		/// </summary>
		/// <param name="chance"></param>
		/// <returns></returns>
		public static bool RandomBoolean(float chance)
		    {
			// Random() is never negative, so a chance of 0 or less is never true, and a chance of
			// 0.25 is true about a quarter of the time.
			return Random() < chance;
		    }


		public static float Random()
		    {
			return (float)( Rand.NextDouble() );
		    }


		public static float Random(float range)
		    {
			return Random() * range;
		    }


		public static float Random(
			float start,
			float end)
		    {
			return start + Random() * ( end - start );
		    }


		public static T Random<T>(List<T> list)
		    {
			// An empty list picks index 0, which throws.
			return list[ Random(list.Count) ];
		    }

		public static T Random<T>(params T[] list)
		    {
			return list[ Random(list.Length) ];
		    }
	    }
}
