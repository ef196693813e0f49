/*
 * Keeps item counters for flattened arrays and writes them into collector columns. UpdateCounters
 * acts only when flattenArrays is on and aggregateMode is nonzero. Mode 2 counts two nested levels
 * in counters[0] and counters[1] and writes a count column and an index column. Mode 1 keeps one
 * counter per root path in a slot found through counterSlots and writes it to a column named from
 * the key map or from counterNames. GrowCounters doubles the slot arrays when a new root path
 * finds them full, and EndElement in the base file reaches this code through FlushCounters.
 */
namespace MongoDbProvider
{
	internal partial class IndexedStreamBase : StreamNode
	{
		/// <summary>
		/// Example: with 4 slots all in use, both arrays grow to 8 and slots 0 to 3 are copied, so
		/// the slot numbers in counterSlots stay valid.
		/// </summary>
		private void GrowCounters()
		{
			int size = this.counters.Length * 2;
			int[] grownCounters = new int[size];
			string[] grownNames = new string[size];
			int slot = 0;
			while (slot < this.counterSlots.CountEntries())
			{
				grownCounters[slot] = this.counters[slot];
				grownNames[slot] = this.counterNames[slot];
				slot++;
			}
			this.counters = grownCounters;
			this.counterNames = grownNames;
		}
		protected internal void UpdateCounters(bool closing)
		{
			string path;
			int pathLength;
			string countPath;
			string columnPath;
			string columnName, parentPath;
			int slot, other;
			bool check = this.flattenArrays && this.aggregateMode != 0;
			if (!check)
			{
			}
			else
			{
				// Counting happens only at a root path listed in rootPaths, or when the output
				// path is exactly as long as the collector's root path.
				check = (!this.useRootPaths || !this.rootPaths.Contains(this.collector.RootPath())) && this.output.Length() != this.collector.RootPath().Length;
				if (!check)
				{
					check = !(this.aggregateMode == 2);
					if (!check)
					{
						// With root paths in use and no output yet, the formatted current path
						// takes the output path's place.
						if (this.output.Length() == 0 && this.useRootPaths)
						{
							path = this.pathFormatter.Format(this.currentPath);
						}
						else
						{
							path = this.pathFormatter.Format(this.output);
						}
						pathLength = path.Length;
						// Paths shorter than rootLength count nothing, and a path exactly
						// rootLength long adds one outer item to counters[0].
						check = pathLength < this.rootLength;
						if (!check)
						{
							check = !(pathLength == this.rootLength);
							if (!check)
							{
								this.counters[0]++;
							}
							else
							{
								// closing adds 2 to the path length before comparing it with the
								// root path; FlushCounters passes false, so there the lengths must
								// be equal. On a match, the outer count is written to the count
								// column, and counters[1] counts one more item.
								check = !(path.Length + (closing ? 2 : 0) == this.collector.RootPath().Length);
								if (!check)
								{
									check = StringUtil.IsEmpty(this.countName);
									if (!check)
									{
										countPath = path.ToString() + "/" + this.countName + this.suffix;
										check = !this.keyMap.ContainsKey(countPath);
										if (!check)
										{
											this.collector.SetColumn(countPath, (string)this.keyMap.Get(countPath), StringUtil.FromInt(this.counters[0]));
										}
										else
										{
											this.collector.SetColumn(countPath, this.countName + this.suffix, StringUtil.FromInt(this.counters[0]));
										}
									}
									this.counters[1]++;
									columnPath = path + "/" + this.suffix;
									check = !this.keyMap.ContainsKey(columnPath);
									if (!check)
									{
										columnName = (string)this.keyMap.Get(columnPath);
										this.collector.SetColumn(columnPath, columnName, StringUtil.FromInt(this.counters[1]));
										// The index of the first counter column found is cached
										// once in countColumn, and WriteResults reads that cell to
										// drop rows that have no count.
										check = this.countColumn >= 0 || !this.collector.ColumnIndexes().ContainsKey(columnName);
										if (!check)
										{
											this.countColumn = (int)this.collector.ColumnIndexes().Get(columnName);
										}
									}
									else
									{
										this.collector.SetColumn(columnPath, this.suffix, StringUtil.FromInt(this.counters[1]));
										check = this.countColumn >= 0 || !this.collector.ColumnIndexes().ContainsKey(this.suffix);
										if (!check)
										{
											this.countColumn = (int)this.collector.ColumnIndexes().Get(this.suffix);
										}
									}
								}
								else
								{
									// A path one level below the root is matched by swapping its
									// last segment for ValueName; for example, "/a/b" becomes
									// "/a/" plus ValueName, and the columns are written under the
									// root path when the two are equal.
									parentPath = NameEquality.Substring(path, 0, path.LastIndexOf("/")) + "/" + JsonStreamBase.ValueName;
									check = !this.collector.RootPath().Equals(parentPath);
									if (!check)
									{
										check = StringUtil.IsEmpty(this.countName);
										if (!check)
										{
											countPath = this.collector.RootPath() + "/" + this.countName + this.suffix;
											check = !this.keyMap.ContainsKey(countPath);
											if (!check)
											{
												this.collector.SetColumn(countPath, (string)this.keyMap.Get(countPath), StringUtil.FromInt(this.counters[0]));
											}
											else
											{
												this.collector.SetColumn(countPath, this.countName + this.suffix, StringUtil.FromInt(this.counters[0]));
											}
										}
										this.counters[1]++;
										columnPath = parentPath + "/" + this.suffix;
										check = !this.keyMap.ContainsKey(columnPath);
										if (!check)
										{
											columnName = (string)this.keyMap.Get(columnPath);
											this.collector.SetColumn(columnPath, columnName, StringUtil.FromInt(this.counters[1]));
											check = this.countColumn >= 0 || !this.collector.ColumnIndexes().ContainsKey(columnName);
											if (!check)
											{
												this.countColumn = (int)this.collector.ColumnIndexes().Get(columnName);
											}
										}
										else
										{
											this.collector.SetColumn(columnPath, this.suffix, StringUtil.FromInt(this.counters[1]));
											check = this.countColumn >= 0 || !this.collector.ColumnIndexes().ContainsKey(this.suffix);
											if (!check)
											{
												this.countColumn = (int)this.collector.ColumnIndexes().Get(this.suffix);
											}
										}
									}
								}
							}
						}
					}
					else
					{
						check = !(this.aggregateMode == 1);
						if (!check)
						{
							// A root path seen for the first time takes the next free slot,
							// counting from zero.
							check = this.counterSlots.ContainsKey(this.collector.RootPath());
							if (!check)
							{
								slot = this.counterSlots.CountEntries();
								check = slot < this.counters.Length;
								if (!check)
								{
									GrowCounters();
								}
								this.counterSlots.Replace(this.collector.RootPath(), slot);
								this.counters[slot] = 0;
								// The name is the short name plus separator and suffix; with root
								// paths in use, a name equal to any earlier slot's name is
								// replaced by the long name.
								this.counterNames[slot] = this.nameBuilder.ShortName(this.collector.RootPath(), this.separator, this.useRootPaths) + this.separator + this.suffix;
								check = !this.useRootPaths;
								if (!check)
								{
									other = slot - 1;
									while (other >= 0)
									{
										check = !this.counterNames[slot].Equals(this.counterNames[other]);
										if (!check)
										{
											this.counterNames[slot] = this.nameBuilder.LongName(this.collector.RootPath(), this.separator, this.useRootPaths, true) + this.separator + this.suffix;
											break;
										}
										other--;
									}
								}
							}
							else
							{
								slot = this.counterSlots.Get(this.collector.RootPath());
							}
							this.counters[slot]++;
							// The column path is the root path for a listed root path and the
							// output path otherwise, followed by "/" and suffix; a key map entry
							// overrides the counter name.
							check = !this.useRootPaths || !this.rootPaths.Contains(this.collector.RootPath());
							if (!check)
							{
								columnPath = this.collector.RootPath() + "/" + this.suffix;
							}
							else
							{
								columnPath = this.pathFormatter.Format(this.output) + "/" + this.suffix;
							}
							check = !this.keyMap.ContainsKey(columnPath);
							if (!check)
							{
								this.collector.SetColumn(columnPath, (string)this.keyMap.Get(columnPath), StringUtil.FromInt(this.counters[slot]));
							}
							else
							{
								this.collector.SetColumn(columnPath, this.counterNames[slot], StringUtil.FromInt(this.counters[slot]));
							}
						}
					}
				}
			}
		}
		protected internal override void FlushCounters()
		{
			this.UpdateCounters(false);
		}
	}
}
