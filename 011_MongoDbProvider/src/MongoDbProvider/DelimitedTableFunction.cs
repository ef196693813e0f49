/*
 * Turns one delimited text value from the outer result set into rows of a single value each. The
 * first Xy or XW splits the text at columnOrdinal, using the function's second argument as
 * separator or a comma when that is absent or empty. ValueCollector keeps only the fields of the
 * first line. hj returns the value at the cursor, whatever column is asked for.
 */
using System;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		/// <summary>
		/// Cross-apply table function over a delimited list of values.
		/// </summary>
		internal sealed class DelimitedTableFunction : RowBuffer
		{
			// Result set.
			private IResultSet resultSet;
			// Param column ordinal.
			private int columnOrdinal;
			// Cross apply.
			private SqlCrossApply crossApply;
			// Result collection.
			private ColumnCollection<String> values;
			// Current index.
			private int index;

			public DelimitedTableFunction(IResultSet resultSet, int columnOrdinal, SqlCrossApply crossApply)
			{
				this.resultSet = resultSet;
				this.columnOrdinal = columnOrdinal;
				this.crossApply = crossApply;
				values = null;
			}

			// Reset target.
			public void hQ(bool full)
			{
				// Dropping the values makes the next move parse the column value again; every
				// reset puts the cursor before the first value.
				if (full)
				{
					values = null;
				}

				index = -1;
			}

			// Move previous.
			public bool XW()
			{
				bool result;

				if (values == null)
				{
					Parse();
				}
				index = index - 1;
				result = index >= 0;

				return result;
			}

			// Move next.
			public bool Xy()
			{
				bool result;

				if (values == null)
				{
					Parse();
				}
				index = index + 1;
				// For text a,b the values are [a, b]; Xy then gives index 0 true, 1 true, 2 false.
				result = index < values.B();

				return result;
			}

			// Column value.
			public String hj(string columnName)
			{
				String result;

				if (values != null && index >= 0 && index < values.B())
				{
					result = values.O(index);
				}
				else
				{
					result = null;
				}

				return result;
			}

			public SqlColumnDefinition hG(SqlColumn column)
			{
				SqlColumnDefinition definition = crossApply.GetColumnDef(column);

				return definition;
			}

			public bool hV(SqlCrossApply other)
			{
				bool result = (object)crossApply == (object)other;

				return result;
			}

			// Separator, a comma by default.
			private String GetSeparator()
			{
				String separator;
				String result;

				separator = QueryRewriter.GetRootPath(crossApply);

				if (StringUtil.IsEmpty(separator))
				{
					result = ",";
				}
				else
				{
					result = separator;
				}
				return result;
			}

			// Split the column value.
			private void Parse()
			{
				String text = (String)resultSet.GetValue(columnOrdinal);

				if (!StringUtil.IsEmpty(text))
				{
					String separator = GetSeparator();
					ValueCollector collector = new ValueCollector();
					ws parser = new ws(collector, separator, true);

					parser.O(text);

					parser.C();

					values = collector.GetValues();
				}
				else
				{
					// An empty or missing value gives an empty list, so Xy returns false at once.
					values = new ColumnCollection<String>();
				}
			}

			// Collects the values of the first line.
			private sealed class ValueCollector : YZ
			{
				public ColumnCollection<String> GetValues()
				{
					ColumnCollection<String> result = values;

					return result;
				}

				public void yj(string value)
				{
					// Fields reported after the first line end are dropped, so later lines add no
					// rows.
					if (!lineEnded)
					{
						values.Add(value);
					}
				}

				public void P()
				{
					lineEnded = true;
				}
				private bool lineEnded = false;
				private ColumnCollection<String> values = new ColumnCollection<String>();
			}
		}


}
