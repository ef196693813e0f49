/*
 * Holds shared long values for zero, one and the unsigned 32-bit maximum.
 */
namespace SqlFunctions
{
	internal sealed class LongConstants
	{
		public static long ZeroValue = 0L;

		public static long MaxUInt32 = 4294967295L;

		public static long OneValue = 1L;
	}
}
