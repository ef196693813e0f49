using System;
using System.Runtime.CompilerServices;


namespace SqlFunctions
{
	/// <summary> Converts between local file times (in ticks) and portable
	/// timestamps in milliseconds since 1/1/1970 UTC.
	/// </summary>
	internal sealed class EpochTime
	{
		private static long epochOffsetMillis;
		
		static EpochTime()
		{
			System.DateTime indate = new System.DateTime((System.Int32) 1970, (System.Int32) 1, (System.Int32) 1);
			System.DateTime outdate = new System.DateTime((System.Int32) 1, (System.Int32) 1, (System.Int32) 1);
			epochOffsetMillis = (indate - outdate).Ticks / 10000;
		}

		public static long ToUtcMillis(long l)
		{
			/*
			* Convert a local time in ticks into a portable timestamp
			* in milliseconds since the epoch (UTC).
			*/
			System.DateTime date = new System.DateTime((System.Int64) l);
			date = date.ToUniversalTime();
			long rt = date.Ticks / 10000L - epochOffsetMillis;
			return rt;
		}

		public static long FromUtcMillis(long l)
		{
			/*
			* Convert a portable timestamp in milliseconds since the epoch
			* back into local time ticks.
			*/
			System.DateTime date = new System.DateTime((l + epochOffsetMillis) * 10000);
			date = date.ToLocalTime();
			return date.Ticks;
		}
	}
}
