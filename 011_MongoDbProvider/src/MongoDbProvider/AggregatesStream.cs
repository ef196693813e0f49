/*
 * Turns arrays and objects found at mapped key paths into single column values, while the indexed
 * base class keeps following paths and scalars. ScanKeys copies every mapped key into a pending
 * set. EndElement starts a capture by pushing a path onto the container stack and opens one array
 * or object level per element. WriteText keeps the latest text, and ProcessEnd adds each scalar
 * token to the open container; when the outermost level closes, it sends the content to the target
 * value or to the key's column. WriteValue either fills "[i]" keys during a container emit or
 * retires pending keys, so ScanKeys must run before any events.
 */
namespace MongoDbProvider
{
	internal class AggregatesStream : IndexedStreamBase
	{
		/// <summary>
		/// When true, EndElement keeps looking for containers even while the collector is inactive.
		/// </summary>
		private bool forceTracking = false;
		private bool trackingKeys = false;
		private bool targetPending = false;
		/// <summary>
		/// Mapped keys not yet seen as a scalar value; every container push sets this to null,
		/// which ends the removal work in WriteValue.
		/// </summary>
		private ParameterMap pendingKeys = null;
		private ContainerStack containers = new ContainerStack();
		/// <summary>
		/// Text from the latest WriteText inside an open container, paired with the next scalar
		/// token in ProcessEnd and cleared after every token.
		/// </summary>
		private string lastText = null;
		/// <summary>
		/// True only while base.ProcessEnd runs for a scalar just added to an open container;
		/// WriteValue reads it to switch to "[i]" key handling.
		/// </summary>
		internal bool emitPending = false;
		/// <summary>
		/// Without a key map, trackingKeys stays false, and EndElement pushes a container only for
		/// the target path.
		/// </summary>
		public override void ScanKeys(ParameterMap keys)
		{
			base.ScanKeys(keys);
			IHolder entries;
			bool check = !this.hasKeyMap;
			if (!check)
			{
				this.pendingKeys = new ParameterMap(this.keyMap.Count());
				entries = this.keyMap.Iterate();
				while (entries.MoveNext())
				{
					this.pendingKeys.Add((string)entries.Current(), "");
				}
				this.trackingKeys = true;
			}
			else
			{
				this.trackingKeys = false;
			}
		}
		public override void WriteText(string text)
		{
			// Once an event has stored an error, every later event is ignored, so the first
			// failure is the one kept.
			bool check = base.error == null;
			if (!check)
			{
			}
			else
			{
				base.WriteText(text);
				try
				{
					check = this.containers.IsEmpty();
					if (!check)
					{
						this.lastText = text;
					}
				}
				catch (System.Exception ex)
				{
					base.error = ex;
				}
			}
		}
		public override void EndElement(string name)
		{
			string path;
			string outputPath;
			string auxPath;
			bool check = base.error == null;
			if (!check)
			{
			}
			else
			{
				base.EndElement(name);
				// The target path is captured as a whole container when its element starts an
				// array or object, and this also turns tracking on.
				check = this.targetFound || StringUtil.IsEmpty(this.targetPath) || (!this.inArray && !this.inObject) || !this.targetPath.Equals(this.currentPath.ToString());
				if (!check)
				{
					this.containers.Push(this.currentPath.ToString());
					this.trackingKeys = true;
					this.targetPending = true;
				}
				else
				{
					check = this.collector.IsActive() || this.forceTracking;
					if (!check)
					{
						return;
					}
					// An array element at the root path's length is skipped when the last path
					// entry is not an array index, so the root array itself is not captured.
					check = !this.inArray || this.currentPath.Length() != this.collector.RootPath().Length || JsonStreamBase.IsArrayIndex(this.pathStack, this.pathStack.Count() - 1);
					if (!check)
					{
						return;
					}
				}
				try
				{
					check = !this.trackingKeys;
					if (!check)
					{
						check = !this.inArray && !this.inObject;
						if (!check)
						{
							path = this.pathFormatter.Format(this.currentPath);
							check = !this.keyMap.ContainsKey(path);
							if (!check)
							{
								// A mapped path is not pushed again while it already starts with
								// the path of an open container, so nested mapped keys are not
								// captured twice.
								check = !this.containers.IsEmpty() && path.StartsWith(this.containers.CurrentPath());
								if (!check)
								{
									this.containers.Push(path);
									this.pendingKeys = null;
								}
							}
							else
							{
								// With no capture running, an object member or array item whose
								// own path is unmapped is still captured when its path plus "/"
								// and ValueName is mapped.
								check = !this.containers.IsEmpty() || (!this.inObject && !JsonStreamBase.IsArrayIndex(this.pathStack, this.pathStack.Count() - 1)) || !this.keyMap.ContainsKey(path + "/" + JsonStreamBase.ValueName);
								if (!check)
								{
									path = path + "/" + JsonStreamBase.ValueName;
									this.containers.Push(path);
									this.pendingKeys = null;
								}
							}
							// Indexed keys such as "/items[0]" are matched against the output and
							// aux paths, which carry "[i]" segments; each one is skipped if it is
							// already the innermost container.
							check = !this.sawIndexedKey;
							if (!check)
							{
								outputPath = this.pathFormatter.Format(this.output);
								check = !this.keyMap.ContainsKey(outputPath);
								if (!check)
								{
									check = !this.containers.IsEmpty() && this.containers.CurrentPath().Equals(outputPath);
									if (!check)
									{
										this.containers.Push(outputPath);
										this.pendingKeys = null;
									}
								}
								auxPath = this.pathFormatter.Format(this.auxOutput);
								check = !this.keyMap.ContainsKey(auxPath);
								if (!check)
								{
									check = !this.containers.IsEmpty() && this.containers.CurrentPath().Equals(auxPath);
									if (!check)
									{
										this.containers.Push(auxPath);
										this.pendingKeys = null;
									}
								}
							}
						}
						// Each array or object element inside a capture opens one level, named by
						// the parent token on the path stack; ProcessEnd closes one level per "]"
						// or "}".
						check = this.containers.IsEmpty();
						if (!check)
						{
							check = !this.inArray;
							if (!check)
							{
								this.containers.OpenArray(this.pathStack.TokenAt(this.pathStack.Count() - 2));
							}
							else
							{
								check = !this.inObject;
								if (!check)
								{
									this.containers.OpenObject(this.pathStack.TokenAt(this.pathStack.Count() - 2));
								}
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
			bool check = base.error == null;
			if (!check)
			{
			}
			else
			{
				try
				{
					check = this.containers.IsEmpty();
					if (!check)
					{
						// Content is handed on only when IsClosed reports that the outermost level
						// has closed; inner closes just shrink the container.
						check = !token.Equals("]");
						if (!check)
						{
							this.containers.CloseArray();
							check = !this.containers.IsClosed();
							if (!check)
							{
								// A pending target takes the content in place of a column, and
								// clearing targetPending limits targetValue to this one capture.
								check = !this.targetPending || !this.targetPath.Equals(this.containers.CurrentPath());
								if (!check)
								{
									this.targetValue = this.containers.Content();
									this.targetPending = false;
								}
								else
								{
									this.collector.SetColumn(this.containers.CurrentPath(), (string)this.keyMap.Get(this.containers.CurrentPath()), this.containers.Content());
								}
								this.containers.Pop();
								this.containerOpen = false;
							}
						}
						else
						{
							check = !token.Equals("}");
							if (!check)
							{
								this.containers.CloseObject();
								check = !this.containers.IsClosed();
								if (!check)
								{
									check = !this.targetPending || !this.targetPath.Equals(this.containers.CurrentPath());
									if (!check)
									{
										this.targetValue = this.containers.Content();
										this.targetPending = false;
									}
									else
									{
										this.collector.SetColumn(this.containers.CurrentPath(), (string)this.keyMap.Get(this.containers.CurrentPath()), this.containers.Content());
									}
									this.containers.Pop();
								}
							}
							else
							{
								// Scalar tokens go into the open container unless the token is
								// non-empty at path depth 0 or 1.
								check = !StringUtil.IsEmpty(token) && (this.pathStack.Depth() == 0 || this.pathStack.Depth() == 1);
								if (!check)
								{
									check = this.containers.IsClosed();
									if (!check)
									{
										this.containers.AddValue(token, this.lastText);
										this.emitPending = true;
									}
								}
							}
						}
					}
					base.ProcessEnd(token);
				}
				catch (System.Exception ex)
				{
					base.error = ex;
				}
				finally
				{
					// Clearing these in finally, even after an error, keeps the text and the emit
					// flag from reaching the next token.
					this.lastText = null;
					this.emitPending = false;
				}
			}
		}
		protected internal override void WriteValue(string value)
		{
			int index;
			string key;
			string auxKey;
			string currentKey;
			string outputKey;
			string auxOutputKey;
			// During a container emit, an empty value is written only to indexed keys and never
			// reaches base.WriteValue. Example: output "/tags" with a last path index of 2 gives
			// "/tags[2]", which is filled with currentValue if mapped; the aux path gets the same
			// suffix.
			bool check = !this.emitPending || !StringUtil.IsEmpty(value);
			if (!check)
			{
				check = !this.sawClosingBracket;
				if (!check)
				{
					index = this.pathStack.Count() - 1;
					object[] parts = new object[4];
					parts[0] = this.pathFormatter.Format(this.output);
					parts[1] = "[";
					parts[2] = this.pathStack.IndexAt(index);
					parts[3] = "]";
					key = string.Concat(parts);
					check = !this.keyMap.ContainsKey(key);
					if (!check)
					{
						this.collector.SetColumn(key, (string)this.keyMap.Get(key), this.currentValue);
					}
					index = this.pathStack.Count() - 1;
					parts = new object[4];
					parts[0] = this.pathFormatter.Format(this.auxOutput);
					parts[1] = "[";
					parts[2] = this.pathStack.IndexAt(index);
					parts[3] = "]";
					auxKey = string.Concat(parts);
					check = !this.keyMap.ContainsKey(auxKey);
					if (!check)
					{
						this.collector.SetColumn(auxKey, (string)this.keyMap.Get(auxKey), this.currentValue);
					}
				}
			}
			else
			{
				// Each scalar removes its current, output and aux paths from the pending set. Once
				// the set is empty, tracking stops, so EndElement pushes no more containers unless
				// the target path turns tracking back on.
				check = !this.trackingKeys || this.pendingKeys == null || !(this.pendingKeys.Count() > 0);
				if (!check)
				{
					currentKey = this.pathFormatter.Format(this.currentPath);
					check = !this.pendingKeys.ContainsKey(currentKey);
					if (!check)
					{
						this.pendingKeys.Remove(currentKey);
					}
					check = !this.sawIndexedKey;
					if (!check)
					{
						outputKey = this.pathFormatter.Format(this.output);
						check = !this.pendingKeys.ContainsKey(outputKey);
						if (!check)
						{
							this.pendingKeys.Remove(outputKey);
						}
						auxOutputKey = this.pathFormatter.Format(this.auxOutput);
						check = !this.pendingKeys.ContainsKey(auxOutputKey);
						if (!check)
						{
							this.pendingKeys.Remove(auxOutputKey);
						}
					}
					check = !(this.pendingKeys.Count() == 0);
					if (!check)
					{
						this.pendingKeys = null;
						this.trackingKeys = false;
					}
				}
				base.WriteValue(value);
			}
		}
		public AggregatesStream() : base()
		{
		}
	}
}
