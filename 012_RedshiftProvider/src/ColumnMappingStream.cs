/*
 * Turns a sequence of parser callbacks into rows. ProcessToken receives openings ("{", "[" or a
 * name, and a name extends Path). OnValue stores mapName, possibly transformed, in CurrentColumn
 * for the next delimiter. ProcessDelimiter receives closings or scalar text and writes columns
 * through WriteColumn. While NameWriter.u() holds, values under ColumnName are added to Columns;
 * once IsNewRow is set, ColumnIndex matches later values to those names by position. cut publishes
 * NameWriter rows and writeRow publishes ValueWriter rows, through Consumer or Rows. An exception
 * in OnValue, ProcessToken or ProcessDelimiter is stored in base.r, and later calls to those three
 * return at once.
 */
using System;

namespace RedshiftProvider
{
	internal class ColumnMappingStream : nw, ILogWriter
	{
		/// <summary>
		/// Filled in WriteColumn in the order names arrive; ColumnIndex is used as a position into
		/// this list, so that order decides which name each value gets.
		/// </summary>
		protected internal TypedList<string> Columns;

		protected internal string RootPath;
		protected internal string ColumnName;
		protected internal string PendingName;
		protected internal string CurrentName;

		//mappings for predefined columnnames and their values
		protected internal ObjectDictionary ColumnMap;
		/// <summary>
		/// Read only when UseColumnAliases is true; an alias found here replaces the id, and
		/// namePrefix is then not applied.
		/// </summary>
		protected internal ObjectDictionary NameMap;
		private string nameColumn;
		/// <summary>
		/// Prepended with ":" when not blank, for example prefix "p" and id "city" give "p:city".
		/// </summary>
		private string namePrefix;

		protected internal ResultWriter NameWriter;
		protected internal ResultWriter ValueWriter;
		protected internal string CurrentColumn;

		private nr valueAggregator;

		private string complStackSelection;
		protected internal SqlTextBuilder Path;

		/// <summary>
		/// Stack of Path.Q() values saved by PushPath and restored by PopPath; startpos_index is
		/// its top and maximizeArray grows it before it overflows.
		/// </summary>
		private int[] startPosition;
		private int startpos_index;

		protected internal bool HasColumnMap;
		protected internal bool UseColumnAliases;
		/// <summary>
		/// Set to OneIndex in ProcessToken when the pending path opens before IsNewRow; writeRow
		/// then attaches a name-to-position dictionary to the row.
		/// </summary>
		private int rowState;

		/// <summary>
		/// False while column names are still being collected: writeRow emits nothing, and
		/// WriteColumn writes values without the Columns lookup.
		/// </summary>
		internal bool IsNewRow;
		/// <summary>
		/// Reset to -1 after a value section ends, so the first increment points at Columns entry
		/// 0.
		/// </summary>
		internal int ColumnIndex;
		protected internal IScriptContext Rows;
		protected internal PathNavigator ParseContext;
		protected internal IContextListener Consumer;
		protected internal bool IsInObject;
		protected internal bool IsInArray;

		public virtual void  SetColumnMap(ObjectDictionary aXMLMapHT)
		{
			// HasColumnMap is computed from the argument rather than from the built ColumnMap, so
			// a null or empty argument leaves it false.
			ColumnMap = this.a(aXMLMapHT, ahw);
			HasColumnMap = aXMLMapHT != null && aXMLMapHT.GetCount() > 0;
		}

		public virtual void  OnValue(string mapName)
		{
			// A stored error makes this callback a no-op, so one failure stops further processing.
			if (base.r != null)
				return ;

			try
			{
				// The choice depends on ParseContext.y(): 5 clears the value, 2 passes it through
				// StringHelper.uR with true, and any other value keeps mapName unchanged.
				if (ParseContext.y() == 5)
				{
					CurrentColumn = null;
				}
				else if (ParseContext.y() == 2)
				{
					CurrentColumn = StringHelper.uR(mapName, true);
				}
				else
				{
					CurrentColumn = mapName;
				}

				if (!valueAggregator.j())
				{
					// Kept only while valueAggregator.j() is false; ProcessDelimiter hands it to
					// valueAggregator.i and clears it in its finally block.
					complStackSelection = mapName;
				}
			}
			catch (System.Exception e)
			{
				base.r = e;
			}
		}

		public virtual void  ProcessToken(string startMarkup)
		{
			if (base.r != null)
				return ;

			try
			{
				// PushPath increments before writing, so at index Length - 1 the next push would
				// overflow; for example, with Length 4 and index 3 the array grows to 8 first.
				if (startpos_index == startPosition.Length - 1)
				{
					maximizeArray();
				}

				// Both flags are reset for every token, so they describe only the token just
				// opened.
				IsInObject = false;
				IsInArray = false;

				if (startMarkup.Equals("{"))
				{
					IsInObject = true;
				}
				else if (startMarkup.Equals("["))
				{
					IsInArray = true;
				}
				else
				{ //default
					// Only names change Path, for example "items" adds "/items"; "{" and "[" leave
					// it unchanged and need no matching PopPath.
					PushPath("/" + startMarkup);
				}

				if (IsInObject || IsInArray)
				{
					// Pending rows are published before a new object or array starts: name rows
					// through cut while IsNewRow is false, otherwise value rows through writeRow.
					if (!NameWriter.u() && !IsNewRow)
					{
						cut();
					}
					else if (!ValueWriter.u())
					{
						writeRow();
					}

					string current = Path.ToString();
					// Reaching RootPath before IsNewRow starts the name section, and reaching
					// PendingName starts a value section on the same path string.
					if (!IsNewRow && RootPath.Equals(current))
					{
						NameWriter.x(current);
					}
					else if (PendingName.Equals(current))
					{
						ValueWriter.x(current);

						if (valueAggregator.j() && nw.d(ParseContext, ParseContext.d() - 1))
						{
							valueAggregator.R(current);
							ColumnIndex++;
						}

						if (!IsNewRow)
						{
							// Makes the next writeRow add the column-name positions to the row,
							// because value sections can begin before names are complete.
							rowState = OneIndex;
						}
					}

					// Passes the ParseContext entry at d() - 2 to the aggregator, through C for
					// arrays and P for objects.
					if (!valueAggregator.j())
					{
						if (IsInArray)
						{
							valueAggregator.C(ParseContext.G(ParseContext.d() - 2));
						}
						else if (IsInObject)
						{
							valueAggregator.P(ParseContext.G(ParseContext.d() - 2));
						}
					}
				}

				// Cleared so a value stored by an earlier OnValue is not written under the path
				// opened now.
				CurrentColumn = null;
			}
			catch (System.Exception e)
			{
				base.r = e;
			}
		}

		public virtual void  ProcessDelimiter(string endMarkup)
		{
			bool isScalar;
			int depth;
			System.Exception e;

			if (base.r != null)
				return ;

			isScalar = false;

			// Computed before the try block; a depth of 0 later triggers writeRow and PopPath.
			depth = ParseContext.d() - 1;

			try
			{
				// Closing brackets go to the aggregator first. When valueAggregator.L() then
				// holds, its result is written through WriteColumn and the method returns early,
				// skipping the path and row handling below.
				if (!valueAggregator.j())
				{
					if (endMarkup.Equals("]"))
					{
						valueAggregator.u();
						if (valueAggregator.L())
						{
							WriteColumn(valueAggregator.S(), valueAggregator.e());
							valueAggregator.m();
							return ;
						}
					}
					else if (endMarkup.Equals("}"))
					{
						valueAggregator.d();
						if (valueAggregator.L())
						{
							WriteColumn(valueAggregator.S(), valueAggregator.e());
							valueAggregator.m();
							return ;
						}
					}
					else if (StringHelper.Ro(endMarkup) || ParseContext.y() != 0 && ParseContext.y() != 1)
					{
						if (!valueAggregator.L())
						{
							valueAggregator.i(endMarkup, complStackSelection);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				e = ex;
				base.r = e;
			}
			finally
			{
				// Cleared in finally so a selection from OnValue is used by at most one delimiter.
				complStackSelection = null;
			}

			string key = Path.ToString();
			// A closing bracket, or anything at depth 0, ends a name or value section whose
			// recorded key equals the current Path.
			if (endMarkup.Equals("}") || endMarkup.Equals("]") || depth == 0)
			{
				if (NameWriter.u() && key.Equals(NameWriter.e()))
				{
					try
					{
						NameWriter.S();
						cut();

						// After names are published, rows start when ColumnName is blank or equals
						// RootPath.
						if (StringHelper.Ro(ColumnName) || ColumnName.Equals(RootPath))
						{
							IsNewRow = true;
						}
					}
					catch (System.Exception ex)
					{
						e = ex;
						base.r = e;
					}
				}
				else if (ValueWriter.u() && key.Equals(ValueWriter.e()))
				{
					if (StringHelper.Ro(CurrentName) || !endMarkup.Equals("}"))
					{
						try
						{
							ValueWriter.S();
							// -1 lets the next scalar's increment start again at Columns entry 0.
							ColumnIndex = -1;
						}
						catch (System.Exception ex)
						{
							e = ex;
							base.r = e;
						}
					}
				}
				else if (NameWriter.m())
				{
					try
					{
						cut();
					}
					catch (System.Exception ex)
					{
						e = ex;
						base.r = e;
					}
				}

				// At depth 0 the remaining value rows are published and the last Path entry is
				// removed.
				if (depth == 0)
				{
					try
					{
						writeRow();
						PopPath();
					}
					catch (System.Exception ex)
					{
						e = ex;
						base.r = e;
					}
				}
			}
			else
			{
				if (StringHelper.Ro(endMarkup))
				{
					isScalar = true;

					if (NameWriter.u() && key.Equals(NameWriter.e()))
					{
						try
						{
							NameWriter.S();
							cut();
							// The name writer is restarted on the same key, so later names at this
							// path start a fresh row.
							NameWriter.x(key);
						}
						catch (System.Exception ex)
						{
							e = ex;
							base.r = e;
						}
					}
					else if (ValueWriter.u())
					{
						// Each scalar in a value section moves to the next column; with Columns
						// ["id","name"] and ColumnIndex -1, the first value goes to "id".
						ColumnIndex++;
					}
				}
				else if (ValueWriter.u() && !StringHelper.Ro(CurrentName) && CurrentName.Equals(key))
				{
					ColumnIndex++;
				}

				if (!IsNewRow && !isScalar && key.Equals(RootPath))
				{
					IsNewRow = true;
				}

				// A non-scalar delimiter with ParseContext.y() of 0 or 1 only pops Path; every
				// other case first writes CurrentColumn through FlushPending.
				if (!isScalar && (ParseContext.y() == 1 || ParseContext.y() == 0))
				{
					PopPath();
				}
				else
				{
					try
					{
						bool written = FlushPending();
						if (written && !valueAggregator.j())
						{
							valueAggregator.m();
						}
					}
					catch (System.Exception ex)
					{
						e = ex;
						base.r = e;
					}

					CurrentColumn = null;

					// A scalar whose parent entry at depth is "[" leaves Path unchanged.
					if (!isScalar || !ParseContext.G(depth).Equals("["))
					{
						PopPath();
					}
				}
			}
		}

		public void  OnColumnIndex(int doobject_depth, string jsonnameBranch)
		{
		}

		public void  OnName(string jsonnameBranchStructure)
		{
		}

		public void  OnString(string encodedjsonnameBranchStructure)
		{
		}

		//-------------------------------
		// local parser methods
		//-------------------------------
		protected internal virtual bool FlushPending()
		{
			// Pairs the current Path with CurrentColumn; the result is true when a writer accepted
			// the value.
			bool skip = WriteColumn(Path.ToString(), CurrentColumn);
			return skip;
		}

		protected internal virtual bool WriteColumn(string key, string value)
		{
			// Precedence: the name section first, then an explicit ColumnMap entry for the key,
			// then an indexed value; it returns false when none of these applies.
			bool ret;
			string id;
			if (NameWriter.u())
			{
				if (ColumnName.Equals(key))
				{
					// The id comes from CurrentColumn, not from the value argument.
					id = CurrentColumn;

					if (UseColumnAliases && NameMap.ContainsKey(id))
					{
						id = (string) NameMap.GetValue(id);
					}
					else
					{
						if (!StringHelper.Ro(namePrefix))
						{
							id = namePrefix + ":" + id;
						}
					}

					Columns.Add(id);
					NameWriter.u(key, nameColumn, id);
				}
				else
				{
					NameWriter.m(key, value);
				}
				ret = true;
			}
			else if (HasColumnMap && ColumnMap.ContainsKey(key))
			{
				ValueWriter.u(key, (string) ColumnMap.GetValue(key), value);
				ret = true;
			}
			else if (ValueWriter.u() && (valueAggregator.j() || valueAggregator.L()))
			{
				if (!IsNewRow)
				{
					// Before IsNewRow the key gets an index suffix, for example "/row[2]".
					// Afterwards the Columns entry at that index names the column, and an index
					// outside 0..Count-1 throws.
					ValueWriter.m(key + "[" + ColumnIndex + "]", value);
				}
				else
				{
					if (ColumnIndex >= 0 && ColumnIndex < Columns.GetCount())
					{
						ValueWriter.u(key + "[" + ColumnIndex + "]", Columns.GetItem(ColumnIndex), value);
					}
					else
					{
						throw new DataConnectionException("JsonStreamRow", "Invalid column index (" + ColumnIndex + ") for the identified columns (size = " + Columns.GetCount() + ").");
					}
				}

				ret = true;
			}
			else
			{
				ret = false;
			}

			return ret;
		}

		protected internal void  PushPath(string key)
		{
			startpos_index++;
			// Each PushPath must be matched by exactly one PopPath, or Path and startpos_index
			// drift apart.
			startPosition[startpos_index] = Path.Q();
			Path.IT(key);
		}

		protected internal void  PopPath()
		{
			Path.y(startPosition[startpos_index]);
			startpos_index--;
		}

		private void  cut()
		{
			// Drains NameWriter: each m() iteration builds one row from a() and i() and hands it
			// to Consumer.U, or to Rows.rb when there is no Consumer.
			while (NameWriter.m())
			{
				IValueTable drow = Rows.rD();
				drow.Ic(true);
				drow.In(NameWriter.a());
				drow.Iq(NameWriter.i());

				if (Consumer == null)
				{
					Rows.rb();
				}
				else
				{
					Consumer.U(Rows);
				}
			}
		}

		private void  writeRow()
		{
			IValueTable drow;
			ObjectDictionary rowNames;
			int e;
			IBoxedValue en;
			string key, referenceKey;

			// Value rows are held back until column names are known.
			if (!IsNewRow)
				return ;

			while (ValueWriter.m())
			{
				drow = Rows.rD();
				drow.Ic(true);
				drow.In(ValueWriter.a());

				if (rowState == OneIndex)
				{
					// Maps each collected name to its position, for example ["id","name"] gives
					// {id:0, name:1}. ColumnMap targets that ValueWriter.i() holds beyond those
					// columns are added, lower-cased when ahw is set.
					rowNames = new ObjectDictionary();
					e = 0;
					while (e < Columns.GetCount())
					{
						rowNames.SetValue(Columns.GetItem(e), e);
						e++;
					}

					if (HasColumnMap && ValueWriter.i().GetCount() > Columns.GetCount())
					{
						en = ColumnMap.GetKeys();
						while (en.HasNext())
						{
							key = (string) en.Next();
							referenceKey = ahw ? ((string) ColumnMap.GetValue(key)).ToLower() : (string) ColumnMap.GetValue(key);
							if (ValueWriter.i().ContainsKey(referenceKey))
							{
								rowNames.SetValue(referenceKey, (int) ValueWriter.i().GetValue(referenceKey));
							}
						}
					}

					drow.Iq(rowNames);
					ValueWriter.B(rowNames);
				}

				drow.Iq(ValueWriter.i());

				if (Consumer == null)
				{
					Rows.rb();
				}
				else
				{
					Consumer.e(Rows);
				}
			}
		}

		private void  maximizeArray()
		{
			// Doubles capacity and copies entries 0 through startpos_index, which is every live
			// entry on the stack.
			int temp = startPosition.Length * 2;
			int[] temparray = new int[temp]; //double size of startPosition array

			int index = 0;
			while (index <= startpos_index)
			{
				temparray[index] = startPosition[index];
				index++;
			}

			this.startPosition = temparray;
		}

		public static string ColumnNameTag = "columnname";
		public static int ZeroIndex = 0;
		public static int OneIndex = 1;
	}
}
