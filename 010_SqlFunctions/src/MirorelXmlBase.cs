/*
 * Turns streamed XML into rows of column values. InitializeWithPaths creates a MetadataAdapter
 * that calls back into this object. MarkIfExcluded opens an element: it extends the path buffers,
 * detects record, wildcard, array and nested starts, and routes attributes to columns.
 * CloseElement closes an element: it assigns the element's text to a column, finishes a record
 * when the record element ends, and unwinds the buffers. nameIndexes gives each column name one
 * slot shared by all rows, and EmitRecords turns the rows into items from the IScriptContext.
 * Callback errors wait in pendingException and are thrown by the next ParseChars, ParseText or
 * FlushCurrentRecord call.
 */
using System;
using System.Security;

namespace SqlFunctions
{
	/// <summary>
	/// Acts as the sink for raw characters; WriteChars, WriteBuffer and Complete forward into
	/// ParseChars and FlushCurrentRecord.
	/// </summary>
	internal class MirorelXmlBase : IFileOperations, ITextSink
	{
		/// <summary>
		/// The context supplies every item that EmitRecords fills, so a null one is rejected here.
		/// </summary>
		public MirorelXmlBase(IScriptContext context)
		{
			if (context == null)
			{
				throw new LogException ("MIRORELXmlBase", "The context must be specified for MIRORELXmlBase to create items.");
			}
			nodeFactory = context;
		}

		/// <summary>
		/// An empty path gives an empty list, which InitializeWithPaths treats like "/": the
		/// document root becomes the record scope.
		/// </summary>
		public void InitializeWithPath(ColumnCollection columns, string path, bool generate)
		{
			RecordList<string> paths = new RecordList<string>();

			if (path.Length > 0)
			{
				paths.Add(path);
			}
			InitializeWithPaths(columns, paths, generate);
		}

		/// <summary>
		/// Must run before ParseChars or ParseText, because streamParser is created only here. A
		/// repeat call builds a new parser and clears buffered rows, but entries are added to
		/// recordPaths and wildcardPaths without clearing them first.
		/// </summary>
		public void InitializeWithPaths(ColumnCollection columns, RecordList<string> paths, bool generate)
		{
			streamParser = new MetadataAdapter(this);
			streamParser.SetSchemaMode(false);
			streamParser.SetCaseSensitive(false);
			// Parser options are passed as name=value strings; charset and preserveWhitespace are
			// read only at this point.
			streamParser.ResolveAlias("CacheContent=False");
			streamParser.ResolveAlias("Charset=" + charset);
			streamParser.ResolveAlias("StringProcessingOptions=1");
			streamParser.ResolveAlias("DisableEvalEntityEvent=True");
			streamParser.ResolveAlias("PreserveWhitespace=" + preserveWhitespace);

			generateColumns = generate;
			// Keys become normalized paths and values stay column names; passing true lets
			// BuildNameMap set hasAttributeFilters.
			columnMap = BuildNameMap(columns, null, true);
			// With no paths, or a first path of "/", the root is the record: atRecordBoundary
			// starts true, so every element is inside a record from the first tag. Only the first
			// entry is compared with "/", and in that case the other entries are not read.
			if (paths.CountItems() <= 0 || paths.GetAt(0).Equals("/"))
			{
				recordPaths.Add("/");
				currentPath = "/";
				atRecordBoundary = true;
			}
			else
			{
				ItemEnumerator<string> enumerator = paths.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						string path = enumerator.Current;
						if (path.EndsWith("/*"))
						{
							wildcardPaths.Add(path);
						}
						else
						{
							recordPaths.Add(NormalizePath(path));
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			// Buffered rows and multi-value bookkeeping from an earlier run are dropped so they
			// are not emitted again.
			records.Clear();
			pendingRecords.Clear();
			nodeItems  = null;
			multiValuesApplied = false;
			multiValuesStart = 0;
			// These flags record, once, the table checks the callbacks branch on. They reflect the
			// tables as they stand at this call.
			hasArrayPaths = arrayPaths.F() > 0;
			hasWildcardPaths = wildcardPaths.F() > 0;
			hasColumnMap = columnMap != null && columnMap.e() > 0;
			hasAliasColumns = aliasColumns != null && aliasColumns.e() > 0;
			hasNestedColumns = nestedColumns != null && nestedColumns.e() > 0;
			hasJoinedColumns = joinedColumns != null && joinedColumns.e() > 0;
		}

		/// <summary>
		/// A stored callback error is thrown before any new input is parsed, and a contentType
		/// without "xml" is refused before the parser sees anything.
		/// </summary>
		public void ParseChars(char[] buffer, int offset, int length)
		{
			ThrowPendingException();
			if (contentType != null && !contentType.Contains("xml"))
			{
				throw NameResolver.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { contentType });
			}
			try
			{
				streamParser.WriteChars(buffer, offset, length);
			}
			catch (Exception ex)
			{
				// Failures are rethrown with code "500". A message containing "Invalid XML" goes
				// through NameResolver.CreateError with the expected-xml note; every other failure
				// becomes a LogException.
				if (StringUtil.qD(ex).Contains("Invalid XML"))
				{
					throw NameResolver.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil.qD(ex) });
				}
				throw new LogException("500", StringUtil.qD(ex));
			}
		}

		/// <summary>
		/// Uses the same error checks and wrapping as ParseChars, but passes a whole string to
		/// streamParser.RemoveEntry.
		/// </summary>
		public void ParseText(string text)
		{
			ThrowPendingException();
			if (contentType != null && !contentType.Contains("xml"))
			{
				throw NameResolver.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { contentType });
			}
			try
			{
				streamParser.RemoveEntry(text);
			}
			catch (Exception ex)
			{
				if (StringUtil.qD(ex).Contains("Invalid XML"))
				{
					throw NameResolver.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] { StringUtil.qD(ex) });
				}
				throw new LogException("500", StringUtil.qD(ex));
			}
		}

		/// <summary>
		/// When currentRecord.T() is above zero, the open row is stored as a new record and
		/// currentRecord is cleared. EmitRecords(false) then sends out every buffered record and
		/// keeps none back.
		/// </summary>
		public void FlushCurrentRecord()
		{
			ThrowPendingException();
			ValueList record;
			if (currentRecord.T() > 0)
			{
				record = new ValueList();
				record.W(currentRecord);
				records.Add(record);
				currentRecord.Clear();
			}
			EmitRecords(false);
		}

		public bool IsRawMode()
		{
			bool result = rawMode;
			return result;
		}

		/// <summary>
		/// When set, CloseElement writes an extra xml:repeatElementOrder value after each column
		/// value it writes.
		/// </summary>
		public void SetReturnValues(bool value)
		{
			emitElementOrder = value;
		}

		/// <summary>
		/// When set, recordElementName is written into repeatNameColumn as each record closes.
		/// </summary>
		public void SetEmitRepeatNames(bool value)
		{
			emitRepeatNames = value;
		}

		/// <summary>
		/// Brings a configured path into the form that element paths take: backslashes become
		/// slashes, a leading slash is added, a trailing slash is dropped and every "[0]" is
		/// removed. An empty path returns "" at once.
		/// </summary>
		public string NormalizePath(string path)
		{
			if (path.Length <= 0)
			{
				return "";
			}
			path = path.Replace("\\", "/");
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}
			if (path.EndsWith("/"))
			{
				path = StringUtil2.U(path, 0, path.Length - 1);
			}
			// Removing "[0]" makes an explicit first index equal to the unindexed path, which
			// matches UpdateIndex: it adds a bracket only for index 1 and up.
			path = path.Replace("[0]", "");
			string[] parts = StringUtil.KJ(path, "/");
			path = "";
			for (int i = 0; i < parts.Length; i++)
			{
				if (!StringUtil.Xh(parts[i]))
				{
					// IndexOf returns -1 when there is no colon, so the start offset colon + 1 is
					// 0 for segments without a prefix.
					int colon = parts[i].IndexOf(':');
					string part = parts[i];
					// Only the last step keeps a bracket filter, with whitespace and &quot;
					// removed. For example, "a:b[@k = &quot;v&quot;]" becomes "/b[@k=v]".
					if (i == parts.Length - 1 && parts[i].IndexOf('[') > 0)
					{
						int bracket = parts[i].IndexOf('[');
						// The colon is searched only before the bracket, so a colon inside the
						// filter's value is not taken as a prefix end.
						colon = part.IndexOf(':', 0, bracket);
						path = path + "/" + StringUtil2.U(part, colon + 1, bracket);
						string filter = StringUtil.og(StringUtil2.d(part, bracket), "\\s+|&quot;", "");
						path += filter;
					}
					else
					{
						path = path + "/" + StringUtil2.U(part, colon + 1, part.Length);
					}
				}
			}
			return path;
		}

		/// <summary>
		/// Builds a map keyed by normalized path that keeps the column names from columns; a null
		/// columns yields an empty map. When originals is given, keys holding "[0]" after their
		/// first character are also stored there under the normalized key. With detectFilters, the
		/// first key whose last step contains "[@" sets hasAttributeFilters, and nothing here
		/// clears it again.
		/// </summary>
		public ColumnCollection BuildNameMap(ColumnCollection columns, ColumnCollection originals, bool detectFilters)
		{
			ColumnCollection result = new ColumnCollection();

			if (columns == null)
			{
				return result;
			}
			for (IValueSource keys = columns.G(); keys.YO(); )
			{
				string key = (string)keys.Yi();
				string name = (string)columns.W(key);
				string normalized = NormalizePath(key);
				result.o(normalized, name);
				if (originals != null && key.IndexOf("[0]") > 0)
				{
					originals.o(normalized, key);
				}
				if (detectFilters && !hasAttributeFilters && StringUtil2.d(normalized, normalized.LastIndexOf('/')).Contains("[@"))
				{
					hasAttributeFilters = true;
				}
			}
			return result;
		}

		private void ThrowPendingException()
		{
			if (pendingException != null)
			{
				if (!(pendingException is LogException))
				{
					throw new LogException("XML parsing error.", StringUtil.qD(pendingException));
				}
				throw (LogException)pendingException;
			}
		}

		/// <summary>
		/// Gives each slot in nameIndexes its output name. A slot key is looked up in columnMap,
		/// then aliasColumns, nestedColumns and joinedColumns, and falls back to the key itself.
		/// Outside raw mode the name goes through StringUtil.Xp; columnPrefix is added when the
		/// name has no colon; raw mode lowercases names when lowerCaseNames is set. columnIndexes
		/// is a field, so names from earlier batches remain.
		/// </summary>
		private ColumnCollection BuildColumnIndexes()
		{
			for (IValueSource keys = nameIndexes.G(); keys.YO(); )
			{
				string path = (string)keys.Yi();
				int index = (int)nameIndexes.W(path);
				string name;
				if (hasColumnMap && columnMap.ContainsKey(path))
				{
					name = (string)columnMap.W(path);
				}
				else
				{
					if (hasAliasColumns && aliasColumns.ContainsKey(path))
					{
						name = (string)aliasColumns.W(path);
					}
					else
					{
						if (hasNestedColumns && nestedColumns.ContainsKey(path))
						{
							name = (string)nestedColumns.W(path);
						}
						else
						{
							if (hasJoinedColumns && joinedColumns.ContainsKey(path))
							{
								name = (string)joinedColumns.W(path);
							}
							else
							{
								name = path;
							}
						}
					}
				}
				if (!this.IsRawMode())
				{
					// Each part around '@' goes through StringUtil.Xp on its own, and '@' is put
					// back between the parts.
					if (name.IndexOf('@') > 0)
					{
						string[] parts = StringUtil.KJ(name, "@");
						SqlTextBuilder builder = new SqlTextBuilder();
						for (int i = 0; i < parts.Length; i++)
						{
							builder.Ym(StringUtil.Xp(parts[i]));
							if (i < parts.Length - 1)
							{
								builder.Ym("@");
							}
						}
						name = builder.ToString();
					}
					else
					{
						name = StringUtil.Xp(name);
					}
				}
				if (!StringUtil.Xh(columnPrefix) && name.IndexOf(':') < 0)
				{
					name = columnPrefix + ":" + name;
				}
				if (lowerCaseNames && this.IsRawMode())
				{
					name = name.ToLower();
				}
				// When two slots produce the same name, the first one seen keeps it. Later slots
				// get no entry and are never output by EmitRecords.
				if (!columnIndexes.ContainsKey(name))
				{
					columnIndexes.o(name, index);
				}
			}
			return columnIndexes;
		}

		/// <summary>
		/// Adds values gathered outside any record to each buffered record from multiValuesStart
		/// on: multiValues always, and elementValues when joined columns exist. multiValuesApplied
		/// limits this to once per emit round. After a batch, EmitRecords clears the flag and sets
		/// multiValuesStart to 1 when the held-back record at slot 0 already has these values.
		/// </summary>
		private void ApplyMultiValues()
		{
			if (multiValuesApplied)
			{
				return;
			}
			for (int i = multiValuesStart; i < records.T(); i++)
			{
				// Null-slot tracking is cleared for each record, so a pending null from one record
				// cannot turn a slot in the next into a list.
				pendingIndexes.Clear();
				for (IValueSource keys = multiValues.GetKeyList(); keys.YO(); )
				{
					string name = (string)keys.Yi();
					foreach (string value in multiValues.GetItem(name))
					{
						AddValue((ValueList)records.S(i), name, value);
					}
				}
				if (hasJoinedColumns)
				{
					for (IValueSource keys = elementValues.GetKeyList(); keys.YO(); )
					{
						string name = (string)keys.Yi();
						AddValue((ValueList)records.S(i), name, elementValues.GetItem(name).ToString());
					}
				}
			}
			multiValuesApplied = true;
		}

		/// <summary>
		/// Batching mode needs both a nodeConsumer and a positive batchSize. In that mode items
		/// come from CreateItem and are passed together to nodeConsumer.B. Otherwise each record
		/// fills GetResultItem, and that item is pushed with PushResult, or the factory is passed
		/// to nodeConsumer.m.
		/// </summary>
		private void EmitRecords(bool keepLast)
		{
			int mode;
			if (nodeConsumer != null && batchSize > 0)
			{
				mode = 1;
			}
			else
			{
				mode = 0;
			}
			bool collect = mode != 0;
			ApplyMultiValues();
			ColumnCollection indexes = BuildColumnIndexes();
			if (collect)
			{
				nodeItems = new RecordList<IValueNode>();
			}
			object last = null;
			int count = records.T();
			if (count == 0)
			{
				keepLast = false;
			}
			// keepLast holds the newest record back: it is not emitted and is restored as the only
			// buffered record afterwards. Example: batchSize 2 with 3 records sends records 0 and
			// 1 and keeps record 2.
			if (keepLast)
			{
				last = records.S(records.T() - 1);
				count--;
			}
			for (int i = 0; i < count; i++)
			{
				IValueNode item;

				if (collect)
				{
					item = nodeFactory.CreateItem();
				}
				else
				{
					item = nodeFactory.GetResultItem();
				}
				// Raw mode hands over the whole row together with the name-to-slot table.
				// Otherwise fields are set by name: list slots as lists and the rest as strings.
				// Slots at or beyond the row's size are skipped.
				if (this.IsRawMode())
				{
					item.SetFlag(true);
					item.SetValueRows((ValueList)records.S(i));
					item.SetHashtable(indexes);
				}
				else
				{
					item.RemoveField("*");
					IValueNode values = nodeFactory.CreateItem();
					ValueList record = (ValueList)records.S(i);
					int size = record.T();
					for (IValueSource keys = indexes.G(); keys.YO(); )
					{
						string name = (string)keys.Yi();
						int index = (int)indexes.W(name);
						if (index >= size)
						{
							continue;
						}
						if (record.S(index) is ValueList)
						{
							values.SetValueList(name, (ValueList)record.S(index));
						}
						else
						{
							values.SetValue(name, (string)record.S(index));
						}
					}
					item.CopyFrom(values);
				}
				// Without a consumer each item is pushed at once. With a consumer but no batching,
				// the factory is passed per record. With batching, items are gathered for a single
				// hand-off after the loop.
				if (nodeConsumer == null)
				{
					nodeFactory.PushResult();
				}
				else if (collect == false)
				{
					nodeConsumer.m(nodeFactory);
				}
				else
				{
					nodeItems.Add(item);
				}
			}
			if (collect)
			{
				nodeConsumer.B(nodeItems);
			}

			// Names in indexes whose slot is not below nameIndexes.e() are copied into
			// nameIndexes, so later rounds resolve them.
			if (indexes.e() > nameIndexes.e())
			{
				for (IValueSource keys = indexes.G(); keys.YO(); )
				{
					string name = (string)keys.Yi();
					if (indexes.W(name) != null)
					{
						int index = (int)indexes.W(name);
						if (index >= nameIndexes.e())
						{
							nameIndexes.o(name, index);
						}
					}
				}
			}
			// Emitted records leave the buffer only when batchSize is positive.
			if (batchSize > 0)
			{
				records.Clear();
				multiValuesApplied = false;
				multiValuesStart = keepLast ? 1 : 0;
				if (keepLast)
				{
					records.Add(last);
				}
			}
		}

		/// <summary>
		/// Numbers repeated child names per parent level so positional paths can be built.
		/// levelCounters keeps one map per level, and deeper maps are cleared when an element opens
		/// at a shallower level, so counting restarts under each parent. The first occurrence gets
		/// 0 and no bracket; the next gets 1 and "[1]". Example:
		/// &lt;r&gt;&lt;i/&gt;&lt;i/&gt;&lt;/r&gt; gives /r/i, then /r/i[1]. Record and array paths
		/// reset currentIndex to 0 without counting.
		/// </summary>
		private void UpdateIndex(string name)
		{
			levelDepth++;
			int levels = levelCounters.CountItems();
			if (levels < levelDepth)
			{
				levelCounters.Add(new ColumnCollection());
			}
			else if (levelDepth < levels)
			{
				for (int i = levelDepth; i < levels; i++)
				{
					levelCounters.GetAt(i).Clear();
				}
			}
			// The buffer already holds the new element's step, because MarkIfExcluded extends the
			// buffers before calling this.
			string path = useIndexedPaths ? pathBufferA.ToString() : pathBuffer.ToString();
			if (path.Equals(currentPath) || arrayPaths.Contains(path))
			{
				currentIndex = 0;
				return;
			}
			if (usePrefixes)
			{
				name = namespacePrefix + ":" + name;
			}
			int index = 0;
			ColumnCollection counters = levelCounters.GetAt(levelDepth - 1);
			if (counters.ContainsKey(name))
			{
				index = (int)counters.W(name);
				index++;
				counters.o(name, index);
			}
			else
			{
				counters.o(name, index);
			}
			currentIndex = index;
			if (currentIndex >= 1)
			{
				if (useIndexedPaths)
				{
					pathBufferA.Ym("[").Ym(currentIndex).Ym("]");
				}
				if (inNestedElement)
				{
					nestedPath.Ym("[").Ym(currentIndex).Ym("]");
				}
			}
		}

		/// <summary>
		/// Builds a generated column name from the part of the element path below currentPath, or
		/// from the whole path when the record is the root. Then '/' becomes nameSeparator, and so
		/// does '[' unless keepBrackets is set; '.' is dropped, and so is ']' unless keepBrackets
		/// is set. Example with '_': "item/price[1]" becomes "item_price_1". When no branch
		/// replaces name, the "/" passed in by callers yields a lone separator.
		/// </summary>
		private string BuildColumnName(string name)
		{
			if (inArrayMode)
			{
				if (lastArrayPath.Length <= pathBuffer.U())
				{
					name = StringUtil2.n(pathBuffer, currentPath.Length + 1);
				}
			}
			else if (atRecordBoundary)
			{
				int length = currentPath.Length;
				if (length == 1 && currentPath.Equals("/"))
				{
					name = useIndexedPaths ? StringUtil2.n(pathBufferA, length) : StringUtil2.n(pathBuffer, length);
				}
				else if (length < (useIndexedPaths ? pathBufferA.U() : pathBuffer.U()))
				{
					name = useIndexedPaths ? StringUtil2.n(pathBufferA, length + 1) : StringUtil2.n(pathBuffer, length + 1);
				}
			}
			// The output can never be longer than the input, because characters are only replaced
			// or dropped.
			char[] chars = new char[name.Length];
			int count = 0;
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (c == '/' || (c == '[' && !keepBrackets))
				{
					chars[count] = nameSeparator;
					count++;
				}
				else if (c != '.' && (c != ']' || keepBrackets))
				{
					chars[count] = c;
					count++;
				}
			}
			string result = new string(chars, 0, count);
			return result;
		}

		/// <summary>
		/// Text is stored for CloseElement to read as the element's value. Once an error is
		/// pending, this and the other callbacks return at once, so state stops changing.
		/// </summary>
		public void WriteText(string text)
		{
			if (pendingException != null)
			{
				return;
			}
			try
			{
				textBuffer.Ym(text);
			}
			catch (Exception ex)
			{
				pendingException = ex;
			}
		}

		/// <summary>
		/// Handles an element start. It saves this depth's buffer lengths and extends the element
		/// paths, updates repeat indexes, and decides whether the element starts a record, a
		/// wildcard record, an array or a nested column. Each attribute is then routed to
		/// multiValues, a joined-column accumulator, a mapped or generated column, or the nested
		/// writer. Exceptions are kept in pendingException rather than thrown through the parser.
		/// </summary>
		public void MarkIfExcluded(string uri, string localName, string qualifiedName, bool isNull)
		{
			if (pendingException != null)
			{
				return;
			}
			textIsNull = isNull;
			// The per-depth arrays grow before depth reaches their last slot, because depth is
			// raised below and then used as an index.
			if (depth == bufferLengthsA.Length - 1)
			{
				GrowBuffers ();
			}
			// With usePrefixes, the prefix of qualifiedName is kept in namespacePrefix for column
			// names; CloseElement clears it again.
			if (usePrefixes)
			{
				int prefixEnd = qualifiedName.IndexOf(':');
				if (prefixEnd > 0)
				{
					namespacePrefix = StringUtil2.U(qualifiedName, 0, prefixEnd);
				}
			}
			// A prefix left in localName is removed so path steps never carry prefixes, matching
			// paths from NormalizePath.
			int colon = localName.IndexOf(':');
			if (colon > 0)
			{
				localName = StringUtil2.d(localName, colon + 1);
			}
			try
			{
				// The parent path is recorded so that CloseElement can skip generating a column
				// for an element that has child elements.
				if (skipParentElements && generateColumns)
				{
					string parentPath = useIndexedPaths ? pathBufferA.ToString() : pathBuffer.ToString();
					if (!parentPaths.Contains(parentPath))
					{
						parentPaths.o(parentPath, "");
					}
				}
				string wildcardPath = "";
				if (hasWildcardPaths)
				{
					wildcardPath = (useIndexedPaths ? pathBufferA.ToString() : pathBuffer.ToString()) + "/*";
				}
				depth++;
				attributeCount = streamParser.GetColumnCount();
				bufferLengths[depth] = pathBuffer.U();
				pathBuffer.Ym("/").Ym(localName);
				if (useIndexedPaths)
				{
					bufferLengthsA[depth] = pathBufferA.U();
					pathBufferA.Ym("/").Ym(localName);
				}
				if (hasWildcardPaths)
				{
					indexLengths[depth] = indexBuffer.U();
					indexBuffer.Ym("/").Ym(localName);
				}
				if (inNestedElement)
				{
					repeatPathStarts.Add(nestedPath.U());
					nestedPath.Ym("/").Ym(usePrefixes && !StringUtil.Xh(namespacePrefix) ? namespacePrefix + ":" : "").Ym(localName);
				}
				if (hasJoinedColumns)
				{
					joinedPath = useIndexedPaths ? pathBufferA.ToString() : pathBuffer.ToString();
				}
				// Repeat indexes are needed only for indexed paths or inside nested content.
				if (useIndexedPaths || inNestedElement)
				{
					UpdateIndex(localName);
				}
				string path = pathBuffer.ToString();
				// Record detection runs only while no record is open, so an element nested inside
				// a record never starts another one.
				if (!atRecordBoundary)
				{
					if (hasWildcardPaths && wildcardPaths.Contains(wildcardPath))
					{
						closingPath = wildcardPath;
						indexBuffer.C(0);
						indexLengths = new int[bufferLengthsA.Length];
						for (int level = 0; level <= depth; level++)
						{
							indexLengths[level] = bufferLengthsA[level];
						}
						indexBuffer.Ym(wildcardPath);
						currentPath = path;
						currentIndex = 0;
						atRecordBoundary = true;
						recordElementName = localName;
					}
					else if (recordPaths.Contains(path) || (useIndexedPaths && recordPaths.Contains(pathBufferA.ToString())))
					{
						atRecordBoundary = true;
						recordElementName = localName;
						currentPath = path;
						pathBufferA.C(0);
						pathBufferA.Ym(path);
						currentIndex = 0;
					}
				}
				// Elements under an array path write into currentAttributes until the array
				// element closes.
				if (hasArrayPaths && arrayPaths.Contains(path))
				{
					inArrayMode = true;
					lastArrayPath = path;
					currentIndex = 0;
				}
				// Inside a record, reaching a nestedColumns path starts capturing this element's
				// subtree into xmlWriter or jsonWriter, which are reused across records.
				// nestedPath holds the path relative to this element, and repeatPathStarts lets
				// CloseElement unwind it one step at a time.
				if (hasNestedColumns && !inNestedElement && atRecordBoundary)
				{
					if (nestedColumns.ContainsKey(path) || nestedColumns.ContainsKey(indexBuffer.ToString()))
					{
						inNestedElement = true;
						nestedPath.C(0);
						repeatPathStarts.Clear();
						repeatPathStarts.Add(nestedPath.U());
						nestedPath.Ym("/").Ym(usePrefixes && !StringUtil.Xh(namespacePrefix) ? namespacePrefix + ":" : "").Ym(localName);
						// With indexed paths UpdateIndex has already run above; otherwise it runs
						// here so nested repeats are still numbered.
						if (!useIndexedPaths)
						{
							UpdateIndex(localName);
						}
						if (nestedFormat == NestedXml)
						{
							if (xmlWriter == null)
							{
								xmlWriter = new XPathXmlWriter();
							}
							else
							{
								xmlWriter.Clear();
							}
							xmlWriter.SetIndent(false);
						}
						else if (nestedFormat == NestedJson)
						{
							if (jsonWriter == null)
							{
								jsonWriter = new JsonXPathWriter();
							}
							else
							{
								jsonWriter.Reset();
							}
							jsonWriter.SetRowMode(true);
						}
					}
				}
				// attributeFilter is rebuilt for each element, for CloseElement to find columns
				// mapped on filtered paths.
				attributeFilter = "";
				for (int i = 0; i < attributeCount; i++)
				{
					string column = null;
					string indexedAttribute = (useIndexedPaths ? pathBufferA.ToString() : path) + "@" + streamParser.GetColumnLabelAt(i);
					string plainAttribute = path + "@" + streamParser.GetColumnLabelAt(i);
					string joinedAttribute = hasJoinedColumns ? joinedPath + "@" + streamParser.GetColumnLabelAt(i) : "";
					// A mapped attribute outside a record goes into multiValues, and
					// ApplyMultiValues later adds it to each record. Inside a record the attribute
					// path itself is the key, and BuildColumnIndexes maps it to the column name at
					// emit time.
					if (hasColumnMap && columnMap.ContainsKey(indexedAttribute))
					{
						if (atRecordBoundary == false)
						{
							column = (string)columnMap.W(indexedAttribute);
							if (!multiValues.ContainsKey(column))
							{
								multiValues.Put(column, new GrowList<string>());
							}
							multiValues.GetItem(column).Add(streamParser.GetColumnTypeName(i));
							column = null;
						}
						else
						{
							column = indexedAttribute;
						}
					}
					else if (hasColumnMap && inArrayMode && columnMap.ContainsKey(path))
					{
						column = plainAttribute;
					}
					else if (hasJoinedColumns && (joinedColumns.ContainsKey(joinedAttribute) || (joinedColumns.ContainsKey(plainAttribute) && !excludedColumns.ContainsKey(plainAttribute))))
					{
						column = joinedAttribute;
						if (StringUtil.Xh((string)joinedColumns.W(joinedAttribute)))
						{
							column = plainAttribute;
						}
						if (inArrayMode)
						{
							if (arrayValues.ContainsKey(column))
							{
								arrayValues.GetItem(column).Ym(valueSeparator).Ym(streamParser.GetColumnTypeName(i));
							}
							else
							{
								arrayValues.Put(column, new SqlTextBuilder(streamParser.GetColumnTypeName(i)));
							}
						}
						else if (atRecordBoundary)
						{
							if (repeatedValues.ContainsKey(column))
							{
								repeatedValues.GetItem(column).Ym(valueSeparator).Ym(streamParser.GetColumnTypeName(i));
							}
							else
							{
								repeatedValues.Put(column, new SqlTextBuilder(streamParser.GetColumnTypeName(i)));
							}
						}
						else
						{
							if (elementValues.ContainsKey(column))
							{
								elementValues.GetItem(column).Ym(valueSeparator).Ym(streamParser.GetColumnTypeName(i));
							}
							else
							{
								elementValues.Put(column, new SqlTextBuilder(streamParser.GetColumnTypeName(i)));
							}
						}
						column = null;
					}
					else if ((generateColumns || inNestedElement) && atRecordBoundary)
					{
						column = BuildColumnName("/") + "@" + streamParser.GetColumnLabelAt(i);
						if (usePrefixes && !StringUtil.Xh(namespacePrefix))
						{
							column = namespacePrefix + ":" + column;
						}
					}
					if (column != null)
					{
						if (inNestedElement == false)
						{
							WriteValue(column, streamParser.GetColumnTypeName(i));
						}
						else
						{
							if (nestedFormat == NestedXml)
							{
								WriteNestedValue(nestedPath.ToString() + "@" + streamParser.GetColumnLabelAt(i), streamParser.GetColumnTypeName(i));
							}
						}
					}
					// Builds a "[@label=value]" filter from GetColumnLabelAt and
					// GetColumnTypeName. It is kept when a mapped path ends with it; if several
					// attributes match, the last one wins.
					if (hasAttributeFilters)
					{
						string filter = "[@" + streamParser.GetColumnLabelAt(i) + "="
							        + streamParser.GetColumnTypeName(i) + "]";
						indexedAttribute = (useIndexedPaths ? pathBufferA.ToString() : path) + filter;
						plainAttribute = path + filter;
						if (columnMap.ContainsKey(indexedAttribute) || columnMap.ContainsKey(plainAttribute))
						{
							attributeFilter = filter;
						}
					}
				}
			}
			catch (Exception ex)
			{
				pendingException = ex;
			}
			// The text buffer is reset at every element start, so text written before a child
			// element opens does not reach the parent's value.
			textBuffer.C(0);
		}

		/// <summary>
		/// Handles an element end. It picks the column for the text in this order: columnMap by
		/// indexed path, aliasColumns, joined columns, array-mode mapping, wildcard mapping,
		/// filtered mapping, then a generated name. When the record element closes, the row is
		/// finished and batching may emit. The path buffers are then restored to this depth's saved
		/// lengths, and the tag is checked for balance.
		/// </summary>
		public void CloseElement(string uri, string localName, string qualifiedName, bool isNull)
		{
			if (pendingException != null)
			{
				return;
			}
			// levelDepth goes down only under the same condition that let UpdateIndex raise it.
			if (useIndexedPaths || inNestedElement)
			{
				levelDepth--;
			}
			if (localName.IndexOf(':') > 0)
			{
				localName = StringUtil2.d(localName, localName.IndexOf(':') + 1);
			}
			string path = pathBuffer.ToString();
			string indexedPath = useIndexedPaths ? pathBufferA.ToString() : path;
			string order = "";
			try
			{
				string column = null;
				// CollectValue returns null outside a record, where the text is diverted to
				// multiValues, so nothing is written here.
				if (hasColumnMap && columnMap.ContainsKey(indexedPath))
				{
					column = CollectValue(columnMap, indexedPath);
					if (emitElementOrder)
					{
						order = (string)columnMap.W(indexedPath);
					}
				}
				else if (hasAliasColumns && aliasColumns.ContainsKey(path))
				{
					column = CollectValue(this.aliasColumns, path);
					if (emitElementOrder)
					{
						order = (string)aliasColumns.W(path);
					}
				}
                else
                {
                    // Joined text is accumulated the same way as joined attributes in
                    // MarkIfExcluded; "[null]" stands in for a null element, so the separators
                    // stay aligned.
                    if (hasJoinedColumns && (joinedColumns.ContainsKey(joinedPath) || (joinedColumns.ContainsKey(path) && !excludedColumns.ContainsKey(path))))
                    {
                        column = joinedPath;
                        if (StringUtil.Xh((string)joinedColumns.W(joinedPath)))
                        {
                            column = path;
                        }
                        if (inArrayMode)
                        {
                            if (arrayValues.ContainsKey(column))
                            {
                                arrayValues.GetItem(column).Ym(valueSeparator).Ym(textIsNull ? "[null]" : textBuffer.ToString());
                            }
                            else
                            {
                                arrayValues.Put(column, new SqlTextBuilder(textIsNull ? "[null]" : textBuffer.ToString()));
                            }
                        }
                        else if (atRecordBoundary)
                        {
                            if (repeatedValues.ContainsKey(column))
                            {
                                repeatedValues.GetItem(column).Ym(valueSeparator).Ym(textIsNull ? "[null]" : textBuffer.ToString());
                            }
                            else
                            {
                                repeatedValues.Put(column, new SqlTextBuilder(textIsNull ? "[null]" : textBuffer.ToString()));
                            }
                        }
                        else
                        {
                            if (elementValues.ContainsKey(column))
                            {
                                elementValues.GetItem(column).Ym(valueSeparator).Ym(textIsNull ? "[null]" : textBuffer.ToString());
                            }
                            else
                            {
                                elementValues.Put(column, new SqlTextBuilder(textIsNull ? "[null]" : textBuffer.ToString()));
                            }
                        }
                        column = null;
                    }
                    else
                    {
                        // Inside an array, a plain-path mapping applies even when the path has no
                        // positional index.
                        if (hasColumnMap && inArrayMode && columnMap.ContainsKey(path))
                        {
                            column = path;
                            if (emitElementOrder)
                            {
                                order = (string)columnMap.W(path);
                            }
                        }
                        else if (hasColumnMap && atRecordBoundary && !StringUtil.Xh(closingPath) && columnMap.ContainsKey(indexBuffer.ToString()))
                        {
                            column = indexBuffer.ToString();
                            if (emitElementOrder)
                            {
                                order = (string)columnMap.W(indexBuffer.ToString());
                            }
                        }
                        else if (hasAttributeFilters && (columnMap.ContainsKey(indexedPath + attributeFilter) || columnMap.ContainsKey(path + attributeFilter)))
                        {
                            if (columnMap.ContainsKey(indexedPath + attributeFilter))
                            {
                                column = CollectValue(columnMap, indexedPath + attributeFilter);
                                if (emitElementOrder)
                                {
                                    order = (string)columnMap.W(indexedPath + attributeFilter);
                                }
                            }
                            else
                            {
                                column = CollectValue(columnMap, path + attributeFilter);
                                if (emitElementOrder)
                                {
                                    order = (string)columnMap.W(path + attributeFilter);
                                }
                            }
                        }
                        else if (generateColumns && atRecordBoundary)
                        {
                            // Generated columns are not made for elements that MarkIfExcluded
                            // recorded as parents, when skipParentElements is set.
                            if (!(skipParentElements && parentPaths.ContainsKey(indexedPath)))
                            {
                                column = BuildColumnName("/");
                                if (textBuffer.U() > 0)
                                {
                                    // If the generated name ends in the name separator and n, and the
                                    // current index is n, that suffix is stripped from text-bearing
                                    // elements.
                                    string suffix = nameSeparator + StringUtil.Xv(currentIndex);
                                    if (currentIndex > 0 && column.EndsWith(suffix))
                                    {
                                        column = StringUtil2.U(column, 0, column.Length - suffix.Length);
                                    }
                                }
                                if (usePrefixes && !StringUtil.Xh(namespacePrefix))
                                {
                                    column = namespacePrefix + ":" + column;
                                }
                                if (emitElementOrder)
                                {
                                    order = column;
                                }
                            }
                        }
                    }
                }
				// Inside nested content, the text goes to the nested writer instead of a column.
				if (inNestedElement)
				{
					WriteNestedValue(nestedPath.ToString(), textIsNull ? null : textBuffer.ToString());
				}
				else if (column != null)
				{
					WriteValue(column, textIsNull ? null : textBuffer.ToString());
					if (emitElementOrder)
					{
						// The order value is written as a separate xml:repeatElementOrder entry
						// after each column written here.
						WriteValue("xml:repeatElementOrder", order);
					}
				}
				// Only the element whose path equals currentPath ends the record; repeated values
				// are written into it first.
				if (atRecordBoundary && path.Equals(currentPath))
				{
					for (IValueSource keys = repeatedValues.GetKeyList(); keys.YO(); )
					{
						string name = (string)keys.Yi();
						WriteValue(name, repeatedValues.GetItem(name).ToString());
					}
					repeatedValues.Clear();
					atRecordBoundary = false;
					// Each array row in pendingRecords becomes its own record, starting from
					// currentRecord. Empty slots are filled from the array row, and slots set on
					// both sides are combined into a list. Example: base [a, null] with row [null,
					// b] gives [a, b]; base [a] with row [c] gives the list (a, c) in slot 0.
					if (pendingRecords.T() > 0)
					{
						currentRecord.y(nameIndexes.e());
						if (emitRepeatNames)
						{
							WriteValue(repeatNameColumn, recordElementName);
						}
						for (int i = 0; i < pendingRecords.T(); i++)
						{
							ValueList merged = new ValueList();
							ValueList pending = (ValueList)pendingRecords.S(i);
							merged.W(currentRecord);
							int size = pending.T();
							if (size > currentRecord.T())
							{
								merged.y(size);
							}
							for (int k = 0; k < size; k++)
							{
								if (merged.S(k) == null)
								{
									merged.OB(pending.S(k), k);
								}
								else if (pending.S(k) != null)
								{
									object existing = merged.S(k);
									if (existing is ValueList)
									{
										if (pending.S(k) is ValueList)
										{
											((ValueList)existing).W((ValueList)pending.S(k));
										}
										else
										{
											((ValueList)existing).Add((string)pending.S(k));
										}
									}
									else
									{
										ValueList combined = new ValueList();
										combined.Add((string)existing);
										if (pending.S(k) is ValueList)
										{
											combined.W((ValueList)pending.S(k));
										}
										else
										{
											combined.Add((string)pending.S(k));
										}
										merged.OB(combined, k);
									}
								}
							}
							records.Add(merged);
						}
						pendingRecords = new ValueList();
					}
					else
					{
						if (emitAllRecords || !hasArrayPaths)
						{
							if (StringUtil.Xh(closingPath) || !(currentPath + "/*").Equals(closingPath))
							{
								currentRecord.y(nameIndexes.e());
								if (emitRepeatNames)
								{
									WriteValue(repeatNameColumn, recordElementName);
								}
								records.Add(currentRecord);
							}
						}
					}
					// Once buffered records exceed batchSize, all but the newest are emitted.
					if (batchSize > 0 && records.T() > batchSize)
					{
						EmitRecords(true);
					}
					// A fresh row and fresh null tracking start for the next record.
					currentRecord = new ValueList();
					pendingIndexes.Clear();
					pendingIndexed = false;
					if (!StringUtil.Xh(closingPath))
					{
						currentPath = StringUtil2.U(closingPath, 0, closingPath.Length - 2);
					}
				}
				else
				{
					// Closing the array element writes the joined array values into
					// currentAttributes. That row is then queued in pendingRecords, to be merged
					// when the record closes.
					if (inArrayMode && path.Equals(lastArrayPath))
					{
						for (IValueSource keys = arrayValues.GetKeyList(); keys.YO(); )
						{
							string name = (string)keys.Yi();
							WriteValue(name, arrayValues.GetItem(name).ToString());
						}
						arrayValues.Clear();
						inArrayMode = false;
						lastArrayPath = "";
						pendingRecords.Add(currentAttributes);
						currentAttributes = new ValueList();
						pendingIndexes.Clear();
						pendingIndexed = false;
					}
				}
			}
			catch (Exception ex)
			{
				pendingException = ex;
			}
			// The step after this depth's saved length must equal the closing name. A mismatch
			// stores an unbalanced-tag error, which replaces any earlier pending error and is
			// thrown by the next ParseChars or ParseText.
			if (!StringUtil2.n(pathBuffer, bufferLengths[depth] + 1).Equals(localName))
			{
				pendingException = new LogException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: "
					         + StringUtil2.n(pathBuffer, bufferLengths[depth] + 1));
			}
			// Restoring the lengths saved at element start removes this element's step from every
			// path buffer.
			pathBuffer.C(bufferLengths[depth]);
			if (useIndexedPaths)
			{
				pathBufferA.C(bufferLengthsA[depth]);
			}
			if (hasWildcardPaths)
			{
				indexBuffer.C(indexLengths[depth]);
			}
			depth--;
			// nestedPath is cut back to the start saved when this element opened inside nested
			// content.
			if (inNestedElement)
			{
				int last = repeatPathStarts.I() - 1;
				if (last >= 0)
				{
					nestedPath.C(repeatPathStarts.W(last));
					repeatPathStarts.M(last);
				}
			}
			if (hasJoinedColumns)
			{
				joinedPath = useIndexedPaths ? pathBufferA.ToString() : pathBuffer.ToString();
			}
			// Per-element state is cleared so the parent's text and prefix start fresh.
			namespacePrefix = "";
			textIsNull = false;
			textBuffer.C(0);
        }


        /// <summary>
        /// These values join the element's text rather than forming attribute columns;
        /// MarkIfExcluded reads attributes from streamParser.
        /// </summary>
        public void WriteAttributeValue(string name, string value)
        {
            if (pendingException != null)
            {
                return;
            }
            textBuffer.Ym(value);
        }


        /// <summary>
        /// The remaining parser events are ignored; they add nothing to records.
        /// </summary>
        public void OnEvdefen(string text)
        {
        }


        public void OnWhitespace(int kind, string text)
        {
        }


        public void OnEntityList(string name, string[] values)
        {
        }


        public void OnProcessingInstruction(string text)
        {
        }


        public void OnDeclaration(string text)
        {
        }


        public void OnEntity(string name)
        {
        }


        public void OnAttribute(string name, string value)
        {
        }


        public void OnComment(string text)
        {
        }

        /// <summary>
        /// Outside a record, the text (null for a null element) is stored under the mapped column
        /// name in multiValues, and null is returned so the caller writes nothing yet. Inside a
        /// record, the path itself is returned as the column key, which BuildColumnIndexes resolves
        /// at emit time.
        /// </summary>
        private string CollectValue(ColumnCollection map, string path)
		{
			string name;
			string result;
			if (atRecordBoundary == false)
			{
				name = (string)map.W(path);
				if (!multiValues.ContainsKey(name))
				{
					multiValues.Put(name, new GrowList<string>());
				}
				multiValues.GetItem(name).Add(textIsNull == true ? null : textBuffer.ToString());
				result = null;
			}
			else
			{
				result = path;
			}
			return result;
		}

		/// <summary>
		/// While an array is open, values go into currentAttributes so that array elements form
		/// their own pending row; otherwise they go into currentRecord.
		/// </summary>
		protected internal virtual void WriteValue(string name, string value)
		{
			if (inArrayMode)
			{
				AddValue(currentAttributes, name, value);
			}
			else
			{
				AddValue(currentRecord, name, value);
			}
		}

		/// <summary>
		/// Stores a value in the slot that nameIndexes gives the name. A second value turns the
		/// slot into a list, unless singleValueOnly drops it. A slot set to null is tracked in
		/// pendingIndexes, so a later value makes the list (null, value) and keeps the missing
		/// value's position. Example: &lt;p/&gt; then &lt;p&gt;x&lt;/p&gt; gives (null, x).
		/// </summary>
		private void AddValue(ValueList record, string name, string value)
		{
			object found = nameIndexes.W(name);
			int index;
			if (found == null)
			{
				// A new name takes the current name count as its slot, so slots are numbered in
				// first-seen order across all records.
				index = nameIndexes.e();
				nameIndexes.o(name, index);
			}
			else
			{
				index = (int)found;
			}
			if (index >= record.T())
			{
				record.y(index + 1);
			}
			object existing = record.S(index);
			if (existing == null)
			{
				int pending = pendingIndexed ? pendingIndexes.IndexOf(index) : -1;
				if (pending >= 0)
				{
					ValueList values = new ValueList();
					values.Add(null);
					values.Add(value);
					record.OB(values, index);
					pendingIndexes.M(pending);
					if (pendingIndexes.I() == 0)
					{
						pendingIndexed = false;
					}
				}
				else
				{
					record.OB(value, index);
					if (value == null)
					{
						pendingIndexes.Add(index);
						pendingIndexed = true;
					}
				}
			}
			else if (existing is ValueList)
			{
				((ValueList)existing).Add(value);
			}
			else
			{
				if (singleValueOnly)
				{
					return;
				}
				ValueList values = new ValueList();
				values.Add((string)existing);
				values.Add(value);
				record.OB(values, index);
			}
		}

		private void WriteNestedValue(string path, string value)
		{
			int bracket = path.IndexOf('[', 1);
			int slash = path.IndexOf('/', 1);
			int at = path.IndexOf('@', 1);
			if (bracket > 0 && (slash < 0 || bracket < slash))
			{
				if (at > 0 && slash < 0)
				{
					path = StringUtil2.U(path, 0, bracket) + StringUtil2.d(path, at);
				}
				else
				{
					path = StringUtil2.U(path, 0, bracket) + (slash > 0 ? StringUtil2.d(path, slash) : "");
				}
			}
			if (nestedFormat == NestedXml)
			{
				xmlWriter.WriteXPath(path, value);
			}
			else if (nestedFormat == NestedJson)
			{
				jsonWriter.AddPathWithOptions(path, value, JsonNodeBase<JsonNode>.StringValueKind);
			}
			string elementPath = pathBuffer.ToString();
			string wildcardPath = indexBuffer.ToString();
			// When the nested root element itself ends inside a record (not an attribute call),
			// the serialized subtree becomes that column's value, the writer is reset and nested
			// mode ends.
			if (atRecordBoundary && (nestedColumns.ContainsKey(elementPath) || nestedColumns.ContainsKey(wildcardPath)) && at < 0)
			{
				if (nestedFormat == NestedXml)
				{
					if (nestedColumns.ContainsKey(elementPath))
					{
						WriteValue((string)nestedColumns.W(elementPath), xmlWriter.ToString());
					}
					else
					{
						WriteValue((string)nestedColumns.W(wildcardPath), xmlWriter.ToString());
					}
					xmlWriter.Clear();
				}
				else if (nestedFormat == NestedJson)
				{
					if (nestedColumns.ContainsKey(elementPath))
					{
						WriteValue((string)nestedColumns.W(elementPath), jsonWriter.ToString());
					}
					else
					{
						WriteValue((string)nestedColumns.W(wildcardPath), jsonWriter.ToString());
					}
					jsonWriter.Reset();
				}
				inNestedElement = false;
			}
		}

		/// <summary>
		/// Doubles all three per-depth arrays together and copies the entries up to depth, so
		/// documents can nest deeper than the initial 64 levels.
		/// </summary>
		private void GrowBuffers()
		{
			int size = bufferLengthsA.Length * 2;
			int[] lengthsA = new int[size];
			int[] lengths = new int[size];
			int[] indexes = new int[size];
			for (int i = 0; i <= depth; i++)
			{
				lengthsA[i] = bufferLengthsA[i];
				lengths[i] = bufferLengths[i];
				indexes[i] = indexLengths[i];
			}
			bufferLengthsA = lengthsA;
			bufferLengths = lengths;
			indexLengths = indexes;
		}


        public void WriteChars(char[] buffer)
        {
            this.ParseChars(buffer, 0, buffer.Length);
        }


        public void WriteBuffer(char[] buffer, int offset, int length)
        {
            this.ParseChars(buffer, offset, length);
        }


        public void ResetState()
        {
        }


        /// <summary>
        /// Ending the stream flushes the open row and emits the buffered records.
        /// </summary>
        public void Complete()
        {
            FlushCurrentRecord();
        }

		public static string XmlFormatName = "xml";
		public static string JsonFormatName = "json";
		/// <summary>
		/// The two nestedFormat choices: NestedXml writes captured subtrees with xmlWriter,
		/// NestedJson with jsonWriter.
		/// </summary>
		static int NestedXml = 0;
		static int NestedJson = 1;
		private ColumnCollection columnMap;
		private ColumnCollection aliasColumns;
		private ColumnCollection joinedColumns;
		private ColumnCollection nestedColumns;
		protected internal string currentPath;
		protected internal string lastArrayPath;
		protected internal string closingPath;
		private string contentType = null;
		private string charset = "utf-8";
		/// <summary>
		/// Values that map to a column but appear outside any record, keyed by column name;
		/// ApplyMultiValues adds them to records.
		/// </summary>
		protected internal TypedHashtable<string, GrowList<string>> multiValues = new TypedHashtable<string, GrowList<string>>();
		private StringSet recordPaths = new StringSet();
		private StringSet arrayPaths = new StringSet();
		private StringSet wildcardPaths = new StringSet();
		private string valueSeparator = ",";
		private int nestedFormat = NestedXml;
		private bool rawMode = false;
		private bool generateColumns = true;
		private bool useIndexedPaths = true;
		private char nameSeparator = '_';
		private XPathXmlWriter xmlWriter;
		private JsonXPathWriter jsonWriter;
		private string columnPrefix = null;
		private bool emitElementOrder = false;
		private bool emitRepeatNames = false;
		private string repeatNameColumn = "xml:repeatElementName";
		private bool lowerCaseNames = true;
		private int batchSize = -1;
		private bool keepBrackets = false;
		private bool emitAllRecords = true;
		private bool skipParentElements = false;
		private bool preserveWhitespace = true;
		private bool singleValueOnly = false;
		/// <summary>
		/// Column name or path to slot number, shared by every row so that a slot means the same
		/// column in all records.
		/// </summary>
		protected internal ColumnCollection nameIndexes = new ColumnCollection();
		protected internal ValueList records = new ValueList();
		protected internal ValueList pendingRecords = new ValueList();
		protected internal ValueList currentRecord = new ValueList();
		protected internal ValueList currentAttributes = new ValueList();
		protected internal SqlTextBuilder textBuffer = new SqlTextBuilder();
		protected internal bool textIsNull = false;
		protected internal SqlTextBuilder pathBufferA = new SqlTextBuilder(1024);
		protected internal SqlTextBuilder pathBuffer = new SqlTextBuilder(1024);
		protected internal SqlTextBuilder indexBuffer = new SqlTextBuilder(1024);
		/// <summary>
		/// Buffer lengths saved per depth at element start, restored at element end; indexed by
		/// depth.
		/// </summary>
		protected internal int[] bufferLengthsA = new int[64];
		protected internal int[] bufferLengths = new int[64];
		protected internal int[] indexLengths = new int[64];
		/// <summary>
		/// -1 means no element is open; the first element start raises it to 0.
		/// </summary>
		private int depth = -1;
		private ColumnCollection excludedColumns = new ColumnCollection();
		protected internal string namespacePrefix = "";
		private string joinedPath = "";
		/// <summary>
		/// True while a record is open; elements are matched to columns only in this state, or
		/// collected into multiValues outside it.
		/// </summary>
		protected internal bool atRecordBoundary = false;
		protected internal bool inArrayMode = false;
		internal TypedHashtable<string, SqlTextBuilder> elementValues = new TypedHashtable<string, SqlTextBuilder>();
		internal TypedHashtable<string, SqlTextBuilder> repeatedValues = new TypedHashtable<string, SqlTextBuilder>();
		internal TypedHashtable<string, SqlTextBuilder> arrayValues = new TypedHashtable<string, SqlTextBuilder>();
		private string attributeFilter = "";
		private bool inNestedElement = false;
		private SqlTextBuilder nestedPath = new SqlTextBuilder(1024);
		protected internal GrowList<int> repeatPathStarts = new GrowList<int>();
		protected internal RecordList<ColumnCollection> levelCounters = new RecordList<ColumnCollection>();
		protected internal int levelDepth = 0;
		protected internal int attributeCount = 0;
		protected internal int currentIndex = 0;
		protected internal bool usePrefixes = false;
		private string recordElementName = "";
		private ColumnCollection parentPaths = new ColumnCollection();
		private bool hasArrayPaths = false;
		private bool hasWildcardPaths = false;
		private bool hasColumnMap = false;
		private bool hasAliasColumns = false;
		private bool hasNestedColumns = false;
		private bool hasJoinedColumns = false;
		private bool hasAttributeFilters = false;
		private bool multiValuesApplied = false;
		private int multiValuesStart = 0;
		internal MetadataAdapter streamParser;
		private ColumnCollection columnIndexes = new ColumnCollection();
		protected internal IScriptContext nodeFactory;
		internal RecordList<IValueNode> nodeItems = null;
		/// <summary>
		/// Slots of the current row that hold a null; AddValue turns such a slot into a list when a
		/// later value arrives.
		/// </summary>
		internal GrowList<int> pendingIndexes = new GrowList<int>();
		internal bool pendingIndexed = false;
		protected internal IEvaluator nodeConsumer;
		/// <summary>
		/// The first error raised inside a callback, kept because exceptions are not thrown through
		/// the parser; later callbacks do nothing while it is set.
		/// </summary>
		protected internal System.Exception pendingException;
	}
}
