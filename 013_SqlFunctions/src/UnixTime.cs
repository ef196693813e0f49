using System;
namespace SqlFunctions 
{
	internal sealed  class UnixTime
	{
		private static long epochMillis;
		static UnixTime()
		{
			System.DateTime epoch = new System.DateTime(1970, 1, 1);
			System.DateTime start = new System.DateTime(1, 1, 1);
			// Epoch offset in milliseconds from year 1, which is 62135596800000.
			UnixTime.epochMillis = (epoch - start).Ticks / 10000L;
			return ;
		}
		/// <summary> 
		/// Converts a DOT NET date time value to milliseconds since January 1, 1970 UTC 
		/// </summary>
		public static long ToUnixMillis(long ticks)
		{
			long millis = default(long);
			System.DateTime time = new System.DateTime(ticks);
			// A DateTime built from bare ticks has Unspecified kind, and ToUniversalTime converts
			// it as local time.
			time = time.ToUniversalTime();
			millis = (time.Ticks / 10000L - UnixTime.epochMillis);
			return millis;
		}
	}
}
