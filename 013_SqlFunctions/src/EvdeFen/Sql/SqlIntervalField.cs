/*
 * Pairs an interval field type with an array of parameter values; Clone copies the array element
 * by element.
 */
namespace EvdeFen.Sql
{
	public sealed class SqlIntervalField : ISqlCloneable
	{
		private SqlIntervalFieldTypes _fieldType;

		private SqlValue[] _paras;

		public SqlIntervalField(SqlIntervalFieldTypes fieldType, SqlValue[] paras)
		{
			this._fieldType = fieldType;
			this._paras = paras;
		}

		public SqlIntervalFieldTypes GetFieldType()
		{
			return this._fieldType;
		}

		public SqlValue[] GetParas()
		{
			return this._paras;
		}

		public object Clone()
		{
			// Builds a new array and clones each element into it; an empty array gives an empty
			// copy, while a null array or element throws.
			SqlValue[] array = new SqlValue[this._paras.Length];
			int num = 0;
			while (num < array.Length)
			{
				array[num] = (SqlValue)this._paras[num].Clone();
				num++;
			}
			return new SqlIntervalField(this._fieldType, array);
		}
	}
}
