/*
 * Applies a value to a node, or tests the node against one value or a RecordList of values.
 */
namespace SqlFunctions
{
	internal interface IMatchable
	{
		void ApplyValue(object value);
		bool MatchesValue(object value);
		bool MatchesValue(RecordList<object> values);
	}
}
