using System;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		/// <summary>
		/// JSON cross-apply table function.
		/// </summary>
		internal sealed class JsonTableFunction : RowBuffer
		{
			// Result set.
			private IResultSet resultSet;
			// Cross apply.
			private SqlCrossApply crossApply;
			// Root is an array.
			private bool isArray;
			// Current index.
			private int index;
			// Row count.
			private int count;
			// JSON reader.
			private JsonTokenReader reader;
			// Root path.
			private String rootPath;
			// Param column ordinal.
			private int columnOrdinal;
			// Init.
			private bool initialized;

			/// <summary>
			/// The ordinal may be negative; in that case there is no source column and no rows.
			/// </summary>
			public JsonTableFunction(IResultSet resultSet, int columnOrdinal, SqlCrossApply crossApply)
			{
				this.resultSet = resultSet;
				this.columnOrdinal = columnOrdinal;
				rootPath = QueryRewriter.GetRootPath(crossApply);
				this.crossApply = crossApply;

				// Use the document root if no root path is given.
				if (StringUtil.IsEmpty(rootPath))
				{
					// "$" selects the whole document.
					rootPath = "$";
				}

				initialized = false;
			}

			// Reset target.
			public void hQ(bool full)
			{
				// Clear the parsed document on a full reset, and for a non-array value so that its
				// single row is reported again.
				if (full || !isArray)
				{
					reader = null;
					isArray = false;
					initialized = false;
					count = 0;
				}

				// -1 comes before the first element, so the first MoveNext lands on index 0.
				index = -1;
			}

			// Move next.
			public bool Xy()
			{
				bool result;

				if (!initialized)
				{
					// Init.
					Initialize();
					// The first call reports no row without a document or for an empty array; an object
					// root is read as one row.
					result = reader != null && index < count;
				}
				else
				{
					// Move next.
					MoveNext();
					// Example: with count 3, indexes 0, 1 and 2 succeed and 3 ends the rows.
					result = index < count;
				}

				return result;
			}

			// Move previous.
			public bool XW()
			{
				bool result;

				result = false;

				return result;
			}

			// Column value.
			public String hj(string columnName)
			{
				String value;
				String result;

				if (reader == null)
				{
					result = null;
				}
				else 
				{
					// The reader is moved into the named member; it is moved back up one level
					// with ".." afterwards so the current element stays selected.
					if (index < count && reader.i(columnName))
					{
						value = null;

						switch (reader.N())
						{
							case 4:
								value = reader.M();
								break;
							case 3:
								value = reader.M();
								break;
							case 2:
								// Type 2 values come back quoted, so the outer characters are
								// removed.
								value = StripQuotes(reader.M());
								break;
							default:
								value = null;
								break;
						}

						reader.a("..");

						result = value;
					}
					else
					{
						result = null;
					}
				}

				return result;
			}

			// Remove the surrounding quotes.
			private string StripQuotes(String text)
			{
				String result;

				if (text == null || text.Length == 0)
				{
					result = text;
				}
				else
				{
					result = NameEquality.p(text, 1, text.Length - 1);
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

			// Parse the column value.
			private void Initialize()
			{
				initialized = true;

				if (columnOrdinal >= 0)
				{
					String json = (string)resultSet.GetValue(columnOrdinal);

					if (!StringUtil.IsEmpty(json))
					{
						reader = new JsonTokenReader();
						reader.j(true);
						reader.x(json);
						reader.T();
						reader.a(rootPath);

						// Token type 1 is treated as an array and unfolded into one row per
						// element. Type 0 gives no rows. Any other type keeps count at 0.
						if (reader.N() == 1)
						{
							isArray = true;
							count = reader.F();
							index = -1;
							// Move next.
							MoveNext();
						}
						else if (reader.N() == 0)
						{
							isArray = false;
							count = 0;
							index = -1;
						}
					}
				}
			}

			// Move to the next array element.
			private void MoveNext()
			{
				index = index + 1;

				if (isArray && index < count)
				{
					// Example: root "$.items" at index 2 gives "$.items[2]".
					reader.a(rootPath + "[" + index + "]");
				}
			}
		}


}
