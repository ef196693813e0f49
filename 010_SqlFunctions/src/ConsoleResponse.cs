/*
 * Prints result items to the request's output as text, either as one labelled block per item or as
 * a table of fixed-width columns. Configure reads the tabular flag and column width from the
 * request settings and should run before items arrive. Each Handle call formats one item into
 * header and row strings, appends them to a shared buffer and writes the buffer out at once. In
 * table mode the first item fixes the column list and prints the only header line.
 */
namespace SqlFunctions
{
using System;

/// <summary>
/// A console_out response line printer.
/// </summary>
internal sealed class ConsoleResponse : IRowSink, IRowWriter
{
			/// <summary>
			/// Width that every padded cell is formatted to; Configure may change it but never sets
			/// it below 10.
			/// </summary>
			private int columnWidth = 20;

			/// <summary>
			/// Whether the items are printed as columns.
			/// </summary>
			private int tabular = 0;

			/// <summary>
			/// Used to count the number of columns found.
			/// </summary>
			private int columnCount = 0;

			/// <summary>
			/// Attribute names chosen as columns from the first item in table mode; later items are
			/// printed only in these columns and in this order.
			/// </summary>
			private ValueList columns = null;

			/// <summary>
			/// Buffer for printing a list of columns.
			/// </summary>
			private SqlTextBuilder buffer = new SqlTextBuilder();

			private int itemCount = 0;

			private String header = "";

			private String row = "";

			private void FormatItem( AttributeItem A_0)
			{
				// Collects the item's attribute names and sorts them, so blocks and columns come
				// out in alphabetical order.
				ValueList varRead = A_0.MatchValues(( String) null, false);
				String[] v = new String[varRead.GetCount()];
				int index = 0;
				while (index < varRead.GetCount())
				{
					v[index] = ( String) varRead.Get(index);
					index++;
				}

				System.Array.Sort(v);

				if (tabular == 0)
				{
					row = row + "\n  ##### Item " + itemCount + "#####\n";
					for (index = 0; index < v.Length; ++index)
					{
						String name = v[index];
						AttributeInfo va = TextUtil2.GetAttributeInfo( name);

						if (va != null)
							row = row + "\n" + Pad( name) + " : " + JoinValues( A_0.FindValues( name, true));
					}
				}
				else
				{
					if (columns == null)
					{
						columns = new ValueList();
						for (index = 0; index < v.Length; ++index)
						{
							String columnName = v[index];
							AttributeInfo va = TextUtil2.GetAttributeInfo( columnName);

							// Attributes whose name info cannot be resolved, or whose prefix is
							// rss, are left out of the table.
							if (va == null || (va.Prefix != null && va.Prefix.Equals( "rss")))
								continue;

							columns.Add( columnName);
							header += Pad( va.Name);
							row += Pad( JoinValues( A_0.FindValues( columnName, true)));
							columnCount++;
						}
						// If that filter left no columns, every attribute becomes a column,
						// labelled by its raw name where no info exists.
						if (columnCount == 0)
						{
							for (index = 0; index < v.Length; ++index)
							{
								String columnName = v[index];
								AttributeInfo va = TextUtil2.GetAttributeInfo( columnName);
								columns.Add( columnName);
								header += Pad( va != null ? va.Name : columnName);
								row += Pad( JoinValues( A_0.FindValues( columnName, true)));
								columnCount++;
							}
						}
					}
					else
					{
						for (index = 0; index < columns.GetCount(); index++)
						{
							String value = ( String) columns.Get(index);
							row += Pad( JoinValues( A_0.FindValues( value, true)));
						}
					}
				}
			}

			public void Handle( RequestContext A_0, AttributeItem A_1)
			{
				columnCount = 0;
				itemCount++;
				header = "";
				row = "";
				FormatItem( A_1);
				// Only the first item's header is buffered, so the table has a single header line.
				if (itemCount == 1)
				{
					buffer.Append( header + "\n");
				}
				buffer.Append( row + "\n");
				WriteBuffer( A_0);
			}

			public void Flush(RequestContext A_0)
			{
				WriteBuffer( A_0);
			}

			private void WriteBuffer( RequestContext A_0)
			{
			  try
			  {
				byte[] bytes = ByteConverter.GetBytes(buffer.ToString());
				if (A_0.Output != null)
				{
					A_0.Output.Write( bytes);
					A_0.Output.Flush();
				}
				// The buffer is replaced even when there is no output stream, so unwritten text is
				// dropped rather than sent again with the next item.
				buffer = new SqlTextBuilder();
			  }
			  catch (Exception e)
			  {
				throw new LogException("mirorel:console_repsonse", "Unable to write to the console." + "The write failed because of the following error." + ExceptionFormatter.Format(e));
			  }
			}

			private String JoinValues( ValueList A_0)
			{
				String returnStr = "";
				if (A_0 != null)
				{
					// One value is returned as it is; several are joined with commas, each first
					// passed through TextUtil2.EscapeChars for commas with '/'.
					if (A_0.GetCount() == 1)
					{
						returnStr = ( String) A_0.Get(0);
					}
					else
					{
						for (int i = 0; i < A_0.GetCount(); i++)
						{
							if (i != 0)
							{
								returnStr = returnStr + ',';
							}
							returnStr = returnStr + TextUtil2.EscapeChars(( String) A_0.Get(i), new char[] {','}, '/');
						}
					}
				}
				return returnStr;
			}

			private String Pad( String A_0)
			{
				// Too-long text is cut to columnWidth-6 characters plus " ...". With width 20, a
				// 25-character name becomes 14 + 4 = 18 characters, then is padded to 20.
				if (A_0.Length > columnWidth - 1)
				{
					A_0 = StringUtil2.Substring(A_0, 0, columnWidth - 6) + " ...";
				}
				String format = "{0,";
				// Block mode left-aligns with a format like {0,-20}; table mode leaves out the
				// minus sign, so its cells are right-aligned.
				if (tabular == 0)
				{
					format += "-";
				}
				format = format + columnWidth + "}";
				String returnValue = String.Format(format, A_0) ;
				return returnValue;
			}

			public void Fail( RequestContext A_0, LogException A_1)
			{
				throw A_1;
			}

			public void Configure(RequestContext A_0)
			{
				if (A_0.Settings.IsTabular)
				{
					tabular = 1;
				}

				string propVal = A_0.Settings.ColumnWidth;
				if (propVal != null)
				{
					int length = TextUtil2.ToInt( propVal);
					// A parsed width of 0 keeps the current width, and anything below 10 is raised
					// to 10, which keeps columnWidth-6 in Pad from going negative.
					if (length != 0)
					{
						columnWidth = length;
					}
					if (columnWidth < 10)
					{
						columnWidth = 10;
					}
				}
			}
}
}
