using System;
using Microsoft.Xna.Framework;

namespace game.util
{
	public abstract class MathUtils
	    {
		public static readonly float RadiansToDegrees = 180f / (float)Math.PI;


		/// <summary>
		/// Offset added before truncating to int, so that truncation toward zero acts as floor.
		/// Floor, Ceil and Round are only valid for x &gt;= -16384.
		/// </summary>
		private static readonly int BigEnoughInt = 16 * 1024;
		private static readonly double BigEnoughFloor = BigEnoughInt;
		/// <summary>
		/// CeilPositive rounds up any fraction of at least about 0.0000001; smaller fractions are
		/// dropped. Example: 2.1 + 0.9999999 gives 3.
		/// </summary>
		private static readonly double CeilVal = 0.9999999;

		/// <summary>
		/// Just below 16385. An exact integer stays at itself (3 gives 16387.99..., so 3), while
		/// any real fraction crosses the next integer (1.2 gives 2).
		/// </summary>
		private static readonly double BigEnoughCeil = 16384.999999999996;

		/// <summary>
		/// Halves round toward positive infinity: -2.5 + 16384.5 = 16382, giving -2; 2.5 gives 3.
		/// </summary>
		private static readonly double BigEnoughRound = BigEnoughInt + 0.5f;


		/// <summary>
		/// Sentinel for "no point"; both coordinates are int.MinValue.
		/// </summary>
		public static readonly Point PointNull = new Point(int.MinValue, int.MinValue);

		public static int Floor(float x)
		    {
			// Example: -1.5 + 16384 = 16382.5, truncated to 16382, minus 16384 gives -2.
			return (int)( x + BigEnoughFloor ) - BigEnoughInt;
		    }


		/// <summary>
		/// Plain truncation; this is a floor only for x &gt;= 0.
		/// </summary>
		public static int FloorPositive(float x)
		    {
			return (int)x;
		    }


		/// <summary>
		/// For negatives this uses Ceil, so the result always rounds toward zero (-1.5 gives -1).
		/// </summary>
		public static int FloorSmart(float x)
		    {
			return x < 0
				? Ceil(x)
				: FloorPositive(x);
		    }


		public static int Ceil(float x)
		    {
			return (int)( x + BigEnoughCeil ) - BigEnoughInt;
		    }


		public static int CeilPositive(float x)
		    {
			return (int)( x + CeilVal );
		    }


		/// <summary>
		/// For negatives this uses Floor, so the result always rounds away from zero (-1.5 gives
		/// -2, 1.2 gives 2).
		/// </summary>
		public static int CeilSmart(float x)
		    {
			return x < 0
				? Floor(x)
				: CeilPositive(x);
		    }


		public static int Round(float x)
		    {
			return (int)( x + BigEnoughRound ) - BigEnoughInt;
		    }


		/// <summary>
		/// Only correct for x &gt;= 0; -1.7 gives -1.
		/// </summary>
		public static int RoundPositive(float x)
		    {
			return (int)( x + 0.5f );
		    }

		private static readonly float FloatRoundingError = 0.000001f;


		/// <summary>
		/// The tolerance is inclusive: a magnitude of exactly 0.000001 counts as zero.
		/// </summary>
		public static bool IsZero(float value)
		    {
			return Math.Abs(value) <= FloatRoundingError;
		    }


		/// <summary>
		/// Accepts "m:s" or "m:s:ms" and returns milliseconds; a string with no colon is parsed as
		/// milliseconds already. "1:30:250" gives 250 + 30000 + 60000 = 90250. Non-numeric parts
		/// make int.Parse throw.
		/// </summary>
		public static int GetIntFromTime(string time)
		    {
			string[] splits = time.Split(':');
			if ( splits.Length == 1 )
				return int.Parse(time);

			int minute = 0;
			int second = 0;
			int ms = 0;
			if ( splits.Length > 1 )
			    {
				minute = int.Parse(splits[ 0 ]);
				second = int.Parse(splits[ 1 ]);
			    }
			if ( splits.Length == 3 )
				ms = int.Parse(splits[ 2 ]);


			ms = ms + second * 1000 + minute * 60000;

			return ms;
		    }


		/// <summary>
		///     True if value is between <b>-absValue</b> to <b>absValue</b>
		///     ie : -5 &lt;= value &lt;= 5
		/// </summary>
		/// <param name="value"></param>
		/// <param name="absValue"></param>
		/// <param name="inclusive"></param>
		/// <returns></returns>
		public static bool IsAbsBetween(
			byte value,
			byte absValue,
			bool inclusive = true)
		    {
			// Bytes are promoted to int, so -absValue really is negative and a byte always meets
			// the lower bound.
			return inclusive
				? ( value >= -absValue && value <= absValue )
				: value > -absValue && value < absValue;
		    }

		/// <summary>
		///     True if value is between <b>-absValue</b> to <b>absValue</b>
		///     ie : -5 &lt;= value &lt;= 5
		/// </summary>
		/// <param name="value"></param>
		/// <param name="absValue"></param>
		/// <param name="inclusive"></param>
		/// <returns></returns>
		public static bool IsAbsBetween(
			int value,
			int absValue,
			bool inclusive = true)
		    {
			return inclusive
				? ( value >= -absValue && value <= absValue )
				: value > -absValue && value < absValue;
		    }


		/// <summary>
		///     True if value is between <b>-absValue</b> to <b>absValue</b>
		///     ie : -5 &lt;= value &lt;= 5
		/// </summary>
		public static bool IsAbsBetween(
			float value,
			float absValue,
			bool inclusive = true)
		    {
			return inclusive
				? ( value >= -absValue && value <= absValue )
				: value > -absValue && value < absValue;
		    }


		/// <summary>
		///     True if value is between <b>minValue</b> to <b>maxValue</b>
		/// </summary>
		/// <param name="value"></param>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		/// <param name="inclusive"></param>
		/// <returns></returns>
		public static bool IsBetween(
			byte value,
			byte minValue,
			byte maxValue,
			bool inclusive = true)
		    {
			return inclusive
				? ( value >= minValue && value <= maxValue )
				: value > minValue && value < maxValue;
		    }

		/// <summary>
		///     True if value is between <b>minValue</b> to <b>maxValue</b>
		/// </summary>
		/// <param name="value"></param>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		/// <param name="inclusive"></param>
		/// <returns></returns>
		public static bool IsBetween(
			int value,
			int minValue,
			int maxValue,
			bool inclusive = true)
		    {
			return inclusive
				? ( value >= minValue && value <= maxValue )
				: value > minValue && value < maxValue;
		    }


		/// <summary>
		///     True if value is between <b>minValue</b> to <b>maxValue</b>
		/// </summary>
		/// <param name="value"></param>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		/// <param name="inclusive"></param>
		/// <returns></returns>
		public static bool IsBetween(
			float value,
			float minValue,
			float maxValue,
			bool inclusive = true)
		    {
			return inclusive
				? ( value >= minValue && value <= maxValue )
				: value > minValue && value < maxValue;
		    }


		/// <summary>
		///     Limit value to make it stay in the range [min, max]
		/// </summary>
		/// <param name="value"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static byte Constraint(
			byte value,
			byte min,
			byte max)
		    {
			// Assumes min <= max. Because min is tested first, a value below min returns min
			// whatever max is.
			if ( value < min )
				return min;
			if ( value > max )
				return max;
			return value;
		    }

		/// <summary>
		///     Limit value to make it stay in the range [min, max]
		/// </summary>
		/// <param name="value"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static int Constraint(
			int value,
			int min,
			int max)
		    {
			if ( value < min )
				return min;
			if ( value > max )
				return max;
			return value;
		    }

		/// <summary>
		///     Limit value to make it stay in the range [min, max]
		/// </summary>
		/// <param name="value"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static float Constraint(
			float value,
			float min,
			float max)
		    {
			if ( value < min )
				return min;
			if ( value > max )
				return max;
			return value;
		    }
		
		/// <summary>
		/// Each multiple is computed from the rounded float PI, so it carries float error; compare
		/// angles with a tolerance.
		/// </summary>
		public static readonly float ANGLE_PI = (float)Math.PI; // PI 
		public static readonly float ANGLE_2PI = ANGLE_PI * 2; // 2*PI
		public static readonly float ANGLE_PI2 = (float)( Math.PI / 2 ); // PI/2
		public static readonly float ANGLE_3PI2 =  3 * ANGLE_PI2; // 3*PI/2
		public static readonly float ANGLE_PI3 = ANGLE_PI / 3; // PI/3
		public static readonly float ANGLE_2PI3 = 2 * ANGLE_PI3; // 2*PI/3
		public static readonly float ANGLE_4PI3 = 4 * ANGLE_PI3; // 4*PI/3
		public static readonly float ANGLE_5PI3 = 5 * ANGLE_PI3; // 5*PI/3
		public static readonly float ANGLE_PI4 = ANGLE_PI / 4; // PI/4
		public static readonly float ANGLE_3PI4 = 3 * ANGLE_PI4; // 3*PI/4
		public static readonly float ANGLE_5PI4 = 5 * ANGLE_PI4; // 5*PI/4
		public static readonly float ANGLE_7PI4 = 7 * ANGLE_PI4; // 7*PI/4
		public static readonly float ANGLE_PI8 = ANGLE_PI / 8; // PI/8
		public static readonly float ANGLE_3PI8 = 3 * ANGLE_PI8; // 3*PI/8
		public static readonly float ANGLE_5PI8 = 5 * ANGLE_PI8; // 5*PI/8
		public static readonly float ANGLE_7PI8 = 7 * ANGLE_PI8; // 7*PI/8
		public static readonly float ANGLE_9PI8 = 9 * ANGLE_PI8; // 9*PI/8
		public static readonly float ANGLE_11PI8 = 11 * ANGLE_PI8; // 11*PI/8
		public static readonly float ANGLE_13PI8 = 13 * ANGLE_PI8; // 13*PI/8
		public static readonly float ANGLE_15PI8 = 15 * ANGLE_PI8; // 15*PI/8


		}
}
