/*
 * Integer codes for node kinds (none, object, array) and value kinds (undefined, string, number,
 * boolean, null). Each group's count is its exclusive upper bound in JsonNodeBase.
 */
using System.Data.Common;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions
{
	internal class JsonCodes
	{
		public JsonCodes()
		{
		}

		public static int NoneKind = 0;
		public static int ObjectKind = 1;
		public static int ArrayKind = 2;
		public static int KindCount = 3;

		public static int UndefinedValue = 0;
		public static int StringValue = 1;
		public static int NumberValue = 2;
		public static int BooleanValue = 3;
		public static int NullValue = 4;
		public static int ValueKindCount = 5;
	}
}
