using System;
using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// A class to collect column values and pass them on as a record.
	/// </summary>
	internal class RecordWriter : SqlFunctions.IFileCleaner
	{
		/// <summary>
		/// Prefix added to every column name.
		/// </summary>
		private String columnPrefix;
		/// <summary>
		/// Context receiving the records.
		/// </summary>
		protected internal IScriptContext Source = null;
		/// <summary>
		/// Column name to index mapping.
		/// </summary>
		protected internal ColumnCollection ColumnMap = null;
		/// <summary>
		/// Values of the current record.
		/// </summary>
		protected internal ValueList PendingValues = null;
		/// <summary>
		/// Append a row number column.
		/// </summary>
		private Boolean appendRowNumber = false;
		/// <summary>
		/// Use generic column names.
		/// </summary>
		private Boolean flattenColumns = false;
		/// <summary>
		/// Current row number.
		/// </summary>
		private int rowNumber = 0;
		/// <summary>
		/// Resolver used to rename the columns.
		/// </summary>
		private IPathResolver2 columnResolver = null;
		/// <summary>
		/// Lower the column names.
		/// </summary>
		protected internal Boolean CaseSensitive = false;

		/// <summary>
		/// Exception thrown while passing on the record.
		/// </summary>
		public LogException LastException = null;


		/// <summary>
		/// Add a value to the current record
		/// </summary>
		/// <param name="f">Value of the column</param>
		public void DeleteFile(string f) {
			// Appends one column value to the record being built; Clear ends the record.
			PendingValues.Add(f);
		}


		public virtual void Clear()
		{
			// The first record supplies the column names and is not passed on, unless
			// flattenColumns is set. In that case it is passed on as data under generic names.
			bool i = BuildColumnMap();

			if (!i)
			{
				if (appendRowNumber) {
					// Row numbers start at 1 and count only records that are passed on. The number
					// goes last, under "rows@next".
					PendingValues.Add((rowNumber=rowNumber+1) + "");
				}

				try
				{
					IValueNode item = Source.GetResultItem();
					item.SetFlag(true);
					item.SetHashtable(ColumnMap);
					item.SetValueRows(PendingValues);
					Source.PushResult();
				}
				catch (LogException e)
				{
					// A failed push is kept in LastException, replacing any earlier one. The
					// values are still dropped below, so the next record starts empty.
					LastException = e;
				}
			}

			this.PendingValues = new SqlFunctions.ValueList();
		}


		protected internal Boolean BuildColumnMap()
		{
			if (ColumnMap == null)
			{
				ColumnMap = new ColumnCollection();
				int i = 0;
				System.Collections.IEnumerator enumerator = PendingValues.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object item = enumerator.Current;
						string name = item.ToString();
						//Case sensitivity
						if (CaseSensitive)
						{
							name = name.ToLower();
						}

						//Rename the columns as described
						if (columnResolver != null) {
							name = columnResolver.Resolve(name);
						}

						//Change to columns Columnx if there are too many columns !
						if (flattenColumns) {
							// This runs after the resolver and before the prefix, so with the
							// prefix "t_" the third column becomes "t_Col2".
							name = "Col" + i;
						}

						//Prefix the column name
						if (columnPrefix != null)
						{
							name = columnPrefix + name;
						}

						ColumnMap.o(name, i++);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}

				if (appendRowNumber) {
					ColumnMap.o("rows@next", i);
				}

				return !flattenColumns;
			}

			return false;
		}
	
	}
}
