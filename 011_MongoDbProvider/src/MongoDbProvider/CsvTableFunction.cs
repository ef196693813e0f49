/*
 * Turns one delimited text value from the outer result set into rows, reading its first line as
 * column names. On the first Xy, the ws parser splits the text at columnOrdinal and reports each
 * field to CsvRowHandler.yj and each line end to P. The handler maps header names to positions and
 * stores later lines as rows. Xy, XW and hQ move a cursor over those rows, and hj reads a field of
 * the current row by header name. The separator is the function's second argument, or a comma when
 * that is absent or empty.
 */
using System;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		/// <summary>
		/// Delimited cross-apply table function with a header row.
		/// </summary>
		internal sealed class CsvTableFunction : RowBuffer
		{
			// Result set.
			private IResultSet resultSet;
			// Param column ordinal.
			private int columnOrdinal;
			// Cross-apply.
			private SqlCrossApply crossApply;
			// Parsed.
			private bool parsed;
			// Parsed rows.
			private CsvRowHandler handler;

			public CsvTableFunction(IResultSet resultSet, int columnOrdinal, SqlCrossApply crossApply)
			{
				this.resultSet = resultSet;
				this.columnOrdinal = columnOrdinal;
				this.crossApply = crossApply;
			}

			// Reset target.
			public void hQ(bool full)
			{
				// A full reset makes the next Xy read and parse the column value again, from
				// whatever row the outer result set is on.
				if (full)
				{
					parsed = false;
				}

				if (handler != null)
				{
					handler.Reset();
				}
			}

			// Move previous.
			public bool XW()
			{
				bool result;

				if (handler != null)
				{
					result = handler.MovePrevious();
				}
				else
				{
					result = false;
				}

				return result;
			}

			// Move next.
			public bool Xy()
			{
				bool result;

				if (!parsed)
				{
					Parse();
				}

				if (handler != null)
				{
					result = handler.MoveNext();
				}
				else
				{
					result = false;
				}

				return result;
			}

			// Column value.
			public String hj(string columnName)
			{
				String result;

				if (handler != null)
				{
					result = handler.GetValue(columnName);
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

			// Parse the column value.
			private void Parse()
			{
				// Set first, so an empty value also counts as parsed: the handler then has no rows
				// and Xy returns false until a full reset.
				parsed = true;

				String text = (String)resultSet.GetValue(columnOrdinal);
				handler = new CsvRowHandler();
				ws parser;

				if (!StringUtil.IsEmpty(text))
				{
					parser = new ws(handler, GetSeparator(), true);
					parser.O(text);
					parser.C();
				}
			}

			// Collects the header and the data rows.
			private sealed class CsvRowHandler : YZ
			{
				private bool headerRead;
				private ParameterMap columnIndexes;
				private ColumnCollection<ColumnCollection<String>> rows;
				private ColumnCollection<String> currentRow;
				private int position;
				private int headerCount;

				public CsvRowHandler()
				{
					headerRead = false;
					columnIndexes = new ParameterMap();
					rows = new ColumnCollection<ColumnCollection<String>>();
					// -1 stands before the first row; the first MoveNext lands on row 0.
					position = -1;
				}

				public int Count()
				{
					int count = rows.B();

					return count;
				}

				public bool MoveNext()
				{
					position++;
					// With two data rows, MoveNext gives 0 true, 1 true, then 2 false; the
					// position stays past the end, so GetValue returns null.
					bool result = position < Count();

					return result;
				}

				public bool MovePrevious()
				{
					position--;
					bool result = position >= 0;

					return result;
				}

				public void Reset()
				{
					position = -1;
				}

				public String GetValue(string columnName)
				{
					String result;

					if (position >= 0 && position < Count())
					{
						ColumnCollection<String> row = rows.O(position);
						// Normalized with the same cj call as the header names, so lookups match
						// them.
						columnName = StringUtil.cj(columnName);

						if (columnIndexes.ContainsKey(columnName))
						{
							int columnIndex = (int)columnIndexes.k(columnName);

							// A row shorter than the header gives null for its missing columns;
							// for example, header a,b,c with row 1,2 gives null for c.
							if (columnIndex >= 0 && columnIndex < row.B())
							{
								result = row.O(columnIndex);
							}
							else
							{
								result = null;
							}
						}
						else
						{
							result = null;
						}
					}
					else
					{
						result = null;
					}

					return result;
				}

				public void yj(string value)
				{
					// The first line holds the column names.
					if (!headerRead)
					{
						// headerCount++ numbers the header names 0, 1, 2 in the order they arrive.
						columnIndexes.c(StringUtil.cj(value), headerCount++);
					}
					else
					{
						if (currentRow == null)
						{
							currentRow = new ColumnCollection<String>();
						}

						currentRow.Add(value);
					}
				}

				public void P()
				{
					headerRead = true;

					// A line for which no field was reported adds no row; the header line also
					// lands here with currentRow null.
					if (currentRow != null && currentRow.B() > 0)
					{
						rows.Add(currentRow);
					}

					currentRow = null;
				}
			}
		}


}
