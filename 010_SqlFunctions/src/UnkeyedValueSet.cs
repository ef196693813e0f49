/*
 * A SortedValueSet with data type -99 whose lookup skips the text conversion, so values are stored
 * and compared as given.
 */
namespace SqlFunctions
{
	internal sealed class UnkeyedValueSet : SortedValueSet
	{
		public UnkeyedValueSet() : base(-99)
		{
		}

		public override bool ContainsValue(ColumnDescriptor value)
		{
			return this.ContainsKey(value);
		}
	}
}
