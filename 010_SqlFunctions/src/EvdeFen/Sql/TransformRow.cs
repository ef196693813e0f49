/*
 * Wraps one row's value array, keeping the array reference it is given.
 */
namespace EvdeFen.Sql
{
	public sealed class TransformRow {
		public object[]		Values;

		public TransformRow(object[] values) {
			Values = values;
		}
	}
}
