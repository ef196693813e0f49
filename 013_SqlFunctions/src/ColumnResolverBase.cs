/*
 * Leaves CreateValue abstract, so each subclass builds the StreamWrapper for one column of a row.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal abstract class ColumnResolverBase : IValueFactory {
		#region Abstract Methods

		public abstract StreamWrapper CreateValue( ConnectionBase connection, ColumnInfo column, ResultRow row );

		#endregion
	}
}
