/*
 * Flattens a stream of JSON-like events into path/value entries for the collector. Scalars outside
 * a tracked container go straight to the collector from WriteValue. An array or object deeper than
 * the root path is tracked in pathTracker instead: WriteText buffers its text, and ProcessEnd adds
 * each token and emits the whole container as one entry when its outermost level closes. auxOutput
 * is a stack of path fragments whose start lengths sit in auxMarks; under a depth limit it builds
 * "[i]" paths for array items, and auxExcluded marks the level where an index went past the limit.
 * Key maps are refused.
 */
using System;

namespace MongoDbProvider
{
	internal class FlattenStream : StreamNode
	{
		/// <summary>
		/// HasDepthLimit treats zero as no limit; for WithinDepth, a negative value passes every
		/// index, and a positive n passes indexes 0 to n-1.
		/// </summary>
		protected internal int depthLimit;
		/// <summary>
		/// When true, no object is pushed as a container in EndElement; arrays still are.
		/// </summary>
		protected internal bool lastPath = false;
		protected internal ContainerStack pathTracker;
		protected internal TextBuffer output;
		protected internal TextBuffer auxOutput;
		private int[] auxMarks;

		/// <summary>
		/// Index of the top aux segment, -1 when the stack is empty; auxMarks[auxDepth] holds the
		/// aux length before that segment.
		/// </summary>
		private int auxDepth = -1;
		/// <summary>
		/// Aux depth where an index first went past the limit, or -1 when nothing is excluded.
		/// </summary>
		private int auxExcluded = -1;
		public override TypedHashtable<string, string> GetLookup()
		{
			TypedHashtable<string, string> lookup = collector.Lookup();
			return lookup;
		}
		public override void ScanKeys(ParameterMap keys)
		{
			// Every call throws, so this stream works only without a key map.
			throw new ResolverException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}
		public override void WriteText(string text)
		{
			// Text is buffered only while a container is tracked, and ProcessEnd clears the buffer
			// after every token.
			base.WriteText(text);
			try
			{
				bool check = this.pathTracker.IsEmpty();
				if (!check)
				{
					this.output.Append(text);
				}
			}
			catch (System.Exception ex)
			{
				base.error = ex;
			}
		}
		public override void EndElement(string name)
		{
			int index;
			bool check = base.error == null;
			if (!check)
			{
			}
			else
			{
				base.EndElement(name);
				check = this.collector.IsActive();
				if (!check)
				{
					return;
				}
				check = !this.useRootPaths || !this.inArray || !(this.currentPath.Length() == this.collector.RootPath().Length);
				if (!check)
				{
					return;
				}
				try
				{
					check = !this.pathTracker.IsEmpty();
					if (!check)
					{
						// The first container is an object deeper than the root (unless lastPath
						// is set) or such an array. For arrays under a depth limit, the aux stack
						// is seeded with "/" plus the parent token if it already has text, or else
						// with the whole current path.
						check = !this.inObject || this.lastPath;
						if (!check)
						{
							check = this.currentPath.Length() <= this.collector.RootPath().Length;
							if (!check)
							{
								this.pathTracker.Push(this.currentPath.ToString());
							}
						}
						else
						{
							check = !this.inArray;
							if (!check)
							{
								check = this.currentPath.Length() <= this.collector.RootPath().Length;
								if (!check)
								{
									this.pathTracker.Push(this.currentPath.ToString());
									check = !this.HasDepthLimit();
									if (!check)
									{
										check = this.auxOutput.Length() <= 0;
										if (!check)
										{
											this.PushAux("/" + base.pathStack.TokenAt(base.pathStack.Count() - 2));
										}
										else
										{
											this.PushAux(this.currentPath.ToString());
										}
									}
								}
							}
						}
					}
					else
					{
						check = this.auxOutput.Length() <= 0;
						if (!check)
						{
							check = !this.inArray && !this.inObject;
							if (!check)
							{
								// The aux segment comes from the nearest entry before the element
								// that is not an array index: "[i]" when that index is within the
								// limit and its token is "[", otherwise an empty segment. Example:
								// with depthLimit 2, index 1 pushes "[1]", and index 2 takes the
								// excluded branch.
								index = base.pathStack.Count() - 2;
								while (JsonStreamBase.IsArrayIndex(base.pathStack, index))
								{
									index--;
								}
								check = !this.WithinDepth(base.pathStack.IndexAt(index));
								if (!check)
								{
									check = !base.pathStack.TokenAt(index).Equals("[");
									if (!check)
									{
										this.PushAux(string.Concat("[", base.pathStack.IndexAt(index), "]"));
									}
									else
									{
										this.PushAux("");
									}
									// While only one container is tracked and nothing is excluded,
									// the aux path is pushed into pathTracker as a second level:
									// objects unless lastPath is set, and arrays only under a
									// depth limit.
									check = this.pathTracker.Count() >= 2 || this.auxExcluded >= 0;
									if (!check)
									{
										check = !this.inObject || this.lastPath;
										if (!check)
										{
											this.pathTracker.Push(this.auxOutput.ToString());
										}
										else
										{
											check = !this.inArray || !this.HasDepthLimit();
											if (!check)
											{
												this.pathTracker.Push(this.auxOutput.ToString());
											}
										}
									}
								}
								else
								{
									// An index beyond the limit is marked as excluded, so deeper
									// values are not emitted under it and the aux path is kept.
									this.PushAux("");
									check = this.auxExcluded >= 0;
									if (!check)
									{
										this.auxExcluded = this.auxDepth;
									}
								}
							}
							else
							{
								// Scalar elements extend the aux path with "/" and their name;
								// ProcessEnd pops it again for a non-empty token.
								this.PushAux("/" + name);
							}
						}
					}
					check = this.pathTracker.IsEmpty();
					if (!check)
					{
						check = !this.inArray;
						if (!check)
						{
							this.pathTracker.OpenArray(base.pathStack.TokenAt(base.pathStack.Count() - 2));
						}
						else
						{
							check = !this.inObject;
							if (!check)
							{
								this.pathTracker.OpenObject(base.pathStack.TokenAt(base.pathStack.Count() - 2));
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					base.error = ex;
				}
			}
		}
		public override void ProcessEnd(string token)
		{
			try
			{
				bool emptyToken = StringUtil.IsEmpty(token);
				bool check = this.pathTracker.IsEmpty();
				int index;
				object[] parts;
				if (!check)
				{
					// A closing "]" or "}" shrinks the tracked container; the content is emitted
					// under its path and popped only when the outermost level has closed.
					check = !token.Equals("]");
					if (!check)
					{
						this.pathTracker.CloseArray();
						check = !this.pathTracker.IsClosed();
						if (!check)
						{
							this.EmitEntry(this.pathTracker.CurrentPath(), this.pathTracker.Content());
							this.pathTracker.Pop();
							this.containerOpen = false;
						}
					}
					else
					{
						check = !token.Equals("}");
						if (!check)
						{
							this.pathTracker.CloseObject();
							check = !this.pathTracker.IsClosed();
							if (!check)
							{
								this.EmitEntry(this.pathTracker.CurrentPath(), this.pathTracker.Content());
								this.pathTracker.Pop();
							}
						}
						else
						{
							check = !emptyToken && (base.pathStack.Depth() == 0 || base.pathStack.Depth() == 1);
							if (!check)
							{
								// With a single tracked container, a non-empty aux path and no
								// exclusion, each scalar is also emitted on its own. An empty
								// token goes under aux plus "[i]" if within the limit, and a
								// non-empty one goes under the aux path.
								check = this.pathTracker.Count() >= 2 || !(this.auxOutput.Length() > 0) || this.auxExcluded >= 0;
								if (!check)
								{
									check = !emptyToken;
									if (!check)
									{
										index = base.pathStack.IndexAt(base.pathStack.Count() - 1);
										check = !this.WithinDepth(index);
										if (!check)
										{
											FlattenStream stream = this;
											parts = new object[4];
											parts[0] = this.auxOutput.ToString();
											parts[1] = "[";
											parts[2] = index;
											parts[3] = "]";
											stream.EmitEntry(string.Concat(parts), this.currentValue);
										}
									}
									else
									{
										this.EmitEntry(this.auxOutput.ToString(), this.currentValue);
									}
								}
								check = this.pathTracker.IsClosed();
								if (!check)
								{
									this.pathTracker.AddValue(token, this.output.ToString());
								}
							}
						}
					}
				}
				else
				{
					// Without a tracked container, an empty token at the root path's length is
					// emitted as an array item; for example, "/items" with index 3 and depthLimit
					// -1 gives "/items[3]".
					check = !emptyToken || !(this.currentPath.Length() == this.collector.RootPath().Length);
					if (!check)
					{
						index = base.pathStack.IndexAt(base.pathStack.Count() - 1);
						check = !this.WithinDepth(index);
						if (!check)
						{
							FlattenStream stream = this;
							parts = new object[4];
							parts[0] = this.currentPath.ToString();
							parts[1] = "[";
							parts[2] = index;
							parts[3] = "]";
							stream.EmitEntry(string.Concat(parts), this.currentValue);
						}
					}
				}
				// Each non-empty token drops the top aux segment, which undoes the push EndElement
				// made for that element.
				check = emptyToken;
				if (!check)
				{
					this.PopAux();
				}
				base.ProcessEnd(token);
			}
			catch (System.Exception ex)
			{
				base.error = ex;
			}
			finally
			{
				// Clearing in finally keeps one token's text from reaching the next, even after an
				// error.
				this.output.SetLength(0);
			}
		}
		protected internal override void WriteValue(string value)
		{
			string path = this.pathFormatter.Format(this.currentPath);
			// The target value is taken from a scalar whose formatted path equals targetPath while
			// targetFound is false.
			bool check = this.targetFound || StringUtil.IsEmpty(base.targetPath) || !base.targetPath.Equals(path);
			if (!check)
			{
				base.targetValue = this.currentValue;
			}
			// Scalars inside a tracked container are skipped here, because ProcessEnd emits them
			// as part of that container.
			check = !this.collector.IsActive() || !this.pathTracker.IsEmpty();
			if (!check)
			{
				this.collector.AddValue(this.currentPath.ToString(), this.currentValue);
			}
		}
		/// <summary>
		/// Every emit goes through this virtual method, so a subclass can redirect entries.
		/// </summary>
		protected internal virtual void EmitEntry(string path, string value)
		{
			this.collector.AddValue(path, value);
		}
		private bool HasDepthLimit()
		{
			bool limited = !(this.depthLimit == 0);
			return limited;
		}
		/// <summary>
		/// Example: depthLimit 2 passes indexes 0 and 1 and rejects 2; depthLimit 0 rejects every
		/// index.
		/// </summary>
		private bool WithinDepth(int index)
		{
			bool within = this.depthLimit < 0 || index < this.depthLimit;
			return within;
		}
		/// <summary>
		/// Records the length before appending, so PopAux cuts back exactly this segment.
		/// </summary>
		private void PushAux(string text)
		{
			this.auxDepth++;
			this.auxMarks[this.auxDepth] = this.auxOutput.Length();
			this.auxOutput.Append(text);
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
				// Leaving the level where the exclusion began clears it; for example, with
				// auxExcluded 3, popping from depth 3 to 2 resets it to -1.
				check = this.auxDepth >= this.auxExcluded;
				if (!check)
				{
					this.auxExcluded = -1;
				}
			}
		}
	}
}
