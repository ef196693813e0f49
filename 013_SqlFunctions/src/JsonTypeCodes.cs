/*
 * Holds shared integer codes for node kinds and value kinds; JsonNodeBase uses KindValue and
 * ValueRaw as exclusive upper bounds.
 */
namespace SqlFunctions
{
	internal class JsonTypeCodes
	{
		public static int KindNone = 0;
		public static int KindObject = 1;
		public static int KindArray = 2;
		public static int KindValue = 3;
		public static int ValueNone = 0;
		public static int ValueString = 1;
		public static int ValueNumber = 2;
		public static int ValueBool = 3;
		public static int ValueNull = 4;
		public static int ValueRaw = 5;
	}
}
