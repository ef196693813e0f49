using System;
namespace SqlFunctions 
{
	internal sealed  class ArrayHelper
	{
		/// <summary> 
		/// Return current time in milliseconds since January 1, 1970 UTC 
		/// </summary>
		internal static Int64 UnixMillisNow()
		{
			Int64 millis = default(Int64);
			// 621355968000000000 is the epoch offset in ticks. A tick is 100 ns, so 10000 ticks
			// make one millisecond.
			millis = ((System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L);
			return millis;
		}
		/// <summary> 
		/// Copies the elements of source to destination when the length is positive 
		/// </summary>
		internal static void  SafeCopy(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
		{
			// Zero or negative lengths copy nothing instead of reaching Array.Copy, which rejects
			// negative lengths.
			if (length > 0)
				Array.Copy((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
			return ;
		}
	}
}
