/*
 * Two QueryNode subtypes that add only constructors; ValueFuncNode also holds a public static
 * name.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
	internal sealed class ValueFuncNode : QueryNode {
		public ValueFuncNode(string c, INode f) : base(c, f) {
		}
		public static string FunctionName = "VALUEOFFUNC";
	}
	internal sealed class PlainNode : QueryNode {
		public PlainNode(string c, INode f) : base(c, f) {
		}
	}
}
