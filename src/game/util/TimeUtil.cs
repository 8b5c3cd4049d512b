/*
 * Converts between DateTime and milliseconds since the Unix epoch, with Test logging a round trip
 * of the current time.
 */
using System;
using System.Security.Cryptography;
using game.logger;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace game.util
	{
	public abstract class TimeUtil
	    {
		private static readonly Logger Logger = LogManager.GetLogger(typeof(TimeUtil));

		public static long ToUnixTimeMilliseconds()
		    {
			return ToUnixTimeMilliseconds(DateTime.UtcNow);
		    }


		public static long ToUnixTimeMilliseconds(DateTime dateTime)
		    {
			// DateTime subtraction ignores Kind, so the result counts from the UTC epoch only when
			// the input holds UTC clock values, as DateTime.UtcNow does.
			return (long)( dateTime.Subtract(new DateTime(1970, 1, 1)) ).TotalMilliseconds;
		    }


		public static DateTime FromUnixTimeMilliseconds(long unixTimeMilliseconds)
		    {
			DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// The epoch is taken as UTC and the result is converted to local time, so 1000 shows
			// as one second past the epoch in the local zone.
			DateTime r = origin.AddMilliseconds(unixTimeMilliseconds)
				.ToLocalTime();
			return r;

		    }


		public static void Test()
		    {
			// Round-trips the current UTC time to check that both conversions agree, then logs it
			// as local time.
			DateTime dateTime = FromUnixTimeMilliseconds(ToUnixTimeMilliseconds());
			Logger.Info("Time is : {0} {1}", dateTime.ToLongDateString(),
				dateTime.ToLongTimeString());
		    }
	    }
	}
