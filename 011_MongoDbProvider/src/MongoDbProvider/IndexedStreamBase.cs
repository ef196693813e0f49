/*
 * Builds two running path strings while events stream in and uses them to route scalar values into
 * mapped columns. output follows the position below the collector's root path, and auxOutput, when
 * enabled, follows every element even while the collector is inactive. Each is a stack of segments
 * whose start lengths are kept in outputMarks and auxMarks, so a pop cuts back one segment.
 * EndElement pushes a segment per element and ProcessEnd pops one per non-empty token. WriteValue
 * looks up the key map with these paths, and WriteResults turns each collected row into a result
 * row.
 */
using System;

namespace MongoDbProvider
{
	internal partial class IndexedStreamBase : StreamNode
	{
		/// <summary>
		/// Set by ScanKeys when a key has "[" after its first character, e.g. "/items[0]/name".
		/// </summary>
		protected internal bool sawIndexedKey = false;
		/// <summary>
		/// Set by ScanKeys when a key ends in "]", e.g. "/tags[1]"; this turns on the "[i]" lookup
		/// for empty values in WriteValue.
		/// </summary>
		protected internal bool sawClosingBracket = false;
		protected internal TextBuffer output;
		/// <summary>
		/// Length of output before each pushed segment; outputDepth indexes the top mark.
		/// </summary>
		private int[] outputMarks;
		private int outputDepth;
		protected internal TextBuffer auxOutput;
		private int[] auxMarks;
		private int auxDepth;
		protected internal bool flattenArrays = false;
		protected internal string suffix;
		protected internal bool hasAuxOutput = false;
		private int rootLength = 0;
		private string countName = null;
		/// <summary>
		/// 0 turns counting off, 1 counts per root path and 2 counts two nested levels; mode 2 also
		/// lets WriteResults drop rows whose count cell is empty.
		/// </summary>
		protected internal int aggregateMode = 0;
		private string separator = null;
		private int[] counters = null;
		private string[] counterNames = null;
		private TypedHashtable<string, int> counterSlots = null;
		/// <summary>
		/// Stays -1 until UpdateCounters finds the counter column's index.
		/// </summary>
		private int countColumn = -1;
		public override void ScanKeys(ParameterMap keys)
		{
			base.ScanKeys(keys);
			IHolder entries;
			string key;
			bool check = !this.hasKeyMap;
			if (!check)
			{
				entries = base.keyMap.Iterate();
				while (entries.MoveNext())
				{
					key = (string)entries.Current();
					check = this.sawClosingBracket || !key.EndsWith("]");
					if (!check)
					{
						this.sawClosingBracket = true;
					}
					check = this.sawIndexedKey || !(key.IndexOf('[') > 0);
					if (!check)
					{
						this.sawIndexedKey = true;
					}
				}
			}
		}
		public override void EndElement(string name)
		{
			bool check = base.error == null;
			if (!check)
			{
			}
			else
			{
				base.EndElement(name);
				// The aux path is extended before the collector check, so it follows every
				// element, while output is extended only while the collector is active.
				check = !this.hasAuxOutput;
				if (!check)
				{
					try
					{
						this.PushAuxSegment(name, this.inArray, this.inObject);
					}
					catch (Exception ex)
					{
						base.error = ex;
						return;
					}
				}
				check = this.collector.IsActive();
				if (!check)
				{
					return;
				}
				try
				{
					this.PushOutputSegment(name, this.inArray, this.inObject);
					// With flattenArrays on, counters are refreshed each time an object element
					// starts.
					check = !this.flattenArrays || !this.inObject;
					if (!check)
					{
						this.FlushCounters();
					}
				}
				catch (Exception ex)
				{
					base.error = ex;
				}
			}
		}
		public override void ProcessEnd(string token)
		{
			bool check = base.error == null;
			if (!check)
			{
			}
			else
			{
				try
				{
					// An empty token while output is no longer than the root path restarts output
					// from the formatted current path; this push is not popped here.
					check = !StringUtil.IsEmpty(token) || this.output.Length() > this.collector.RootPath().Length;
					if (!check)
					{
						this.PushOutputSegment(token, false, false);
					}
					base.ProcessEnd(token);
					// Only non-empty tokens pop, giving one segment per element closed.
					check = StringUtil.IsEmpty(token);
					if (!check)
					{
						this.PopOutput();
						check = !this.hasAuxOutput;
						if (!check)
						{
							this.PopAux();
						}
					}
				}
				catch (Exception ex)
				{
					base.error = ex;
				}
			}
		}
		protected internal override void WriteValue(string value)
		{
			int index;
			string key;
			string auxKey;
			string outputPath;
			string auxPath;
			string rowPath;
			// For an empty value, keys ending in "[i]" are tried first with the last path index;
			// for example, output "/tags" and index 2 give "/tags[2]". A match here does not end
			// the method.
			bool check = !this.sawClosingBracket || !StringUtil.IsEmpty(value);
			if (!check)
			{
				index = this.pathStack.Count() - 1;
				object[] parts = new object[4];
				parts[0] = this.pathFormatter.Format(this.output);
				parts[1] = "[";
				parts[2] = this.pathStack.IndexAt(index);
				parts[3] = "]";
				key = string.Concat(parts);
				check = !base.keyMap.ContainsKey(key);
				if (!check)
				{
					this.collector.SetColumn(key, (string)base.keyMap.Get(key), base.currentValue);
				}
				check = !this.hasAuxOutput;
				if (!check)
				{
					parts = new object[4];
					parts[0] = this.pathFormatter.Format(this.auxOutput);
					parts[1] = "[";
					parts[2] = this.pathStack.IndexAt(index);
					parts[3] = "]";
					auxKey = string.Concat(parts);
					check = !base.keyMap.ContainsKey(auxKey);
					if (!check)
					{
						this.collector.SetColumn(auxKey, (string)base.keyMap.Get(auxKey), base.currentValue);
					}
				}
			}
			// An exact mapped output or aux path sets its column and ends the method. StoreValue
			// also runs when that path has "[" after its first character and its length differs
			// from the current path's.
			check = !this.sawIndexedKey;
			if (!check)
			{
				outputPath = this.pathFormatter.Format(this.output);
				check = !base.keyMap.ContainsKey(outputPath);
				if (!check)
				{
					this.collector.SetColumn(outputPath, (string)base.keyMap.Get(outputPath), base.currentValue);
					check = outputPath.IndexOf("[") <= 0 || outputPath.Length == this.currentPath.Length();
					if (!check)
					{
						base.StoreValue(value, true);
					}
					return;
				}
				check = !this.hasAuxOutput;
				if (!check)
				{
					auxPath = this.pathFormatter.Format(this.auxOutput);
					check = !base.keyMap.ContainsKey(auxPath);
					if (!check)
					{
						this.collector.SetColumn(auxPath, (string)base.keyMap.Get(auxPath), base.currentValue);
						check = auxPath.IndexOf("[") <= 0 || auxPath.Length == this.currentPath.Length();
						if (!check)
						{
							base.StoreValue(value, true);
						}
						return;
					}
				}
			}
			check = !this.collectValues || !this.collector.IsActive();
			if (!check)
			{
				// Values under a listed root path are handled by the base WriteValue alone, which
				// also skips the StoreValue below.
				check = !this.useRootPaths || !this.rootPaths.Contains(this.collector.RootPath());
				if (!check)
				{
					base.WriteValue(value);
					return;
				}
				// Only unmapped output paths become plain collector values, so a mapped path is
				// not written a second time.
				rowPath = this.pathFormatter.Format(this.output);
				check = this.hasKeyMap && base.keyMap.ContainsKey(rowPath);
				if (!check)
				{
					this.collector.AddValue(rowPath, base.currentValue);
				}
			}
			base.StoreValue(value, true);
		}
		protected internal override void WriteResults()
		{
			while (this.collector.MoveNext())
			{
				this.PrepareRow();
				ResultRow row = this.resultTable.NewRow();
				row.SetComplete(true);
				row.SetValues(this.collector.Values());
				row.SetIndexes(this.collector.ColumnIndexes());
				// In mode 2 with a count name, a row is dropped unless the cached count column
				// exists and holds a value. Kept rows go to rowSink when one is set, and otherwise
				// into the result table.
				bool check = this.aggregateMode != 2 || StringUtil.IsEmpty(this.countName) || this.countColumn >= 0 && !StringUtil.IsEmpty(row.ValueAt(this.countColumn));
				if (!check)
				{
				}
				else
				{
					check = !(this.rowSink == null);
					if (!check)
					{
						this.resultTable.AddRow();
					}
					else
					{
						this.rowSink.Consume(this.resultTable);
					}
				}
			}
		}
		#region Helper Methods
		/// <summary>
		/// At or below the root length, an indexed array item adds "[i]" and anything else restarts
		/// output from the formatted current path. Deeper down, array and object elements add "[i]"
		/// or an empty segment, and scalars add "/" plus their name.
		/// </summary>
		private void PushOutputSegment(string name, bool arrayContext, bool objectContext)
		{
			int index;
			bool check = this.output.Length() <= this.collector.RootPath().Length;
			if (!check)
			{
				check = !arrayContext && !objectContext;
				if (!check)
				{
					index = this.pathStack.Count() - 2;
					check = !this.pathStack.TokenAt(index).Equals("[");
					if (!check)
					{
						this.PushOutput("[", StringUtil.FromInt(this.pathStack.IndexAt(index)), "]");
					}
					else
					{
						this.PushOutput("");
					}
				}
				else
				{
					this.PushOutput("/", name);
				}
			}
			else
			{
				check = !arrayContext || !JsonStreamBase.IsIndexed(this.pathStack, this.pathStack.Count() - 1);
				if (!check)
				{
					index = this.pathStack.Count() - 2;
					check = !this.pathStack.TokenAt(index).Equals("[");
					if (!check)
					{
						this.PushOutput("[", StringUtil.FromInt(this.pathStack.IndexAt(index)), "]");
					}
					else
					{
						this.PushOutput("");
					}
				}
				else
				{
					// Setting the depth to -1 before the push makes the restarted path the bottom
					// segment at depth 0.
					this.outputDepth = -1;
					this.output.SetLength(0);
					this.PushOutput(this.pathFormatter.Format(this.currentPath));
				}
			}
		}
		private void PushAuxSegment(string name, bool arrayContext, bool objectContext)
		{
			int index;
			bool check = !arrayContext || !JsonStreamBase.IsIndexed(this.pathStack, this.pathStack.Count() - 1);
			if (!check)
			{
				index = this.pathStack.Count() - 2;
				check = !this.pathStack.TokenAt(index).Equals("[");
				if (!check)
				{
					this.PushAux("[", StringUtil.FromInt(this.pathStack.IndexAt(index)), "]");
				}
				else
				{
					this.PushAux("");
				}
			}
			else
			{
				check = !arrayContext && !objectContext;
				if (!check)
				{
					index = this.pathStack.Count() - 2;
					check = !this.pathStack.TokenAt(index).Equals("[");
					if (!check)
					{
						this.PushAux("[", StringUtil.FromInt(this.pathStack.IndexAt(index)), "]");
					}
					else
					{
						this.PushAux("");
					}
				}
				else
				{
					this.PushAux("/", name);
				}
			}
		}
		/// <summary>
		/// Example: output "/a" (length 2) with PushOutput("[", "3", "]") records 2 and becomes
		/// "/a[3]", and PopOutput cuts it back to "/a".
		/// </summary>
		private void PushOutput(string text)
		{
			this.outputDepth++;
			this.outputMarks[this.outputDepth] = this.output.Length();
			this.output.Append(text);
		}
		private void PushOutput(string first, string second)
		{
			this.outputDepth++;
			this.outputMarks[this.outputDepth] = this.output.Length();
			this.output.Append(first).Append(second);
		}
		private void PushOutput(string first, string second, string third)
		{
			this.outputDepth++;
			this.outputMarks[this.outputDepth] = this.output.Length();
			this.output.Append(first).Append(second).Append(third);
		}
		private void PushAux(string text)
		{
			this.auxDepth++;
			this.auxMarks[this.auxDepth] = this.auxOutput.Length();
			this.auxOutput.Append(text);
		}
		private void PushAux(string first, string second)
		{
			this.auxDepth++;
			this.auxMarks[this.auxDepth] = this.auxOutput.Length();
			this.auxOutput.Append(first).Append(second);
		}
		private void PushAux(string first, string second, string third)
		{
			this.auxDepth++;
			this.auxMarks[this.auxDepth] = this.auxOutput.Length();
			this.auxOutput.Append(first).Append(second).Append(third);
		}
		/// <summary>
		/// A pop on an empty stack does nothing, so extra closing tokens leave the depth at -1.
		/// </summary>
		private void PopOutput()
		{
			bool check = this.outputDepth >= 0;
			if (!check)
			{
			}
			else
			{
				this.output.SetLength(this.outputMarks[this.outputDepth]);
				this.outputDepth--;
			}
		}
		private void PopAux()
		{
			bool check = this.auxDepth >= 0;
			if (!check)
			{
			}
			else
			{
				this.auxOutput.SetLength(this.auxMarks[this.auxDepth]);
				this.auxDepth--;
			}
		}
		public IndexedStreamBase() : base()
		{
		}
		#endregion
	}
}
