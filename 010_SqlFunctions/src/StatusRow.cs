using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Represents a status database row. This class wraps both a database row, and the
	/// replicate status statement that generated it. The performance cost is minimal
	/// and is used to prevent expensive cloning and recreation of the statement.
	/// </summary>
	internal sealed class StatusRow
	{
		/// <summary>
		/// The database row columns.
		/// (Refer to the dialect classes for the specific row structure).
		/// </summary>
		protected internal ColumnInfo[] Columns;

		/// <summary>
		/// The database row values.
		/// (Refer to the dialect classes for the specific row structure).
		/// </summary>
		protected internal object[] Values;

		/// <summary>
		/// The replicate statement.
		/// </summary>
		private SqlReplicateStatement statement;

		/// <summary>
		/// The dialect handling the row record.
		/// </summary>
		private StatusTableHandler owner;

		/// <summary>
		/// Constructs a new row, targeting specific column and value arrays.
		/// </summary>
		/// <param name="columns">The row columns.</param>
		/// <param name="values">The row values.</param>
		public StatusRow(ColumnInfo[] columns, object[] values)
		{
			// The arrays are kept as given, not copied, so changes made through Values show up in
			// the caller's array and the reverse.
			this.Columns = columns;
			this.Values = values;
		}

		/// <summary>
		/// Sets the replicate statement to associate with this row.
		/// </summary>
		/// <param name="replicateStatement">The replicate statement.</param>
		public void SetStatement(SqlReplicateStatement replicateStatement)
		{
			this.statement = replicateStatement;
		}

		/// <summary>
		/// Gets the replicate statement associated with this row.
		/// </summary>
		/// <returns>The replicate statement.</returns>
		public SqlReplicateStatement GetStatement()
		{
			SqlReplicateStatement result = this.statement;
			return result;
		}

		/// <summary>
		/// Sets the dialect to use to handle this row.
		/// </summary>
		/// <param name="handler">The dialect.</param>
		public void SetOwner(StatusTableHandler handler)
		{
			// The owner decides how field names map to values, so a row from one layout can be
			// read under another layout's column names.
			this.owner = handler;
		}

		/// <summary>
		/// Gets the value of the specified column.
		/// </summary>
		/// <param name="columnName">The column name.</param>
		/// <returns>The value of the column.</returns>
		public object ReadValue(string columnName)
		{
			// Throws if no owner has been set; FindStatus always sets one.
			object value = this.owner.GetFieldValue(columnName, this);
			return value;
		}
	}
}
