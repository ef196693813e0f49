/*
 * Turns streamed JSON into result rows for the requested paths, passing itself to a JsonReader.
 * ProcessToken extends PathBuffer with names and, on "{" or "[", matches the path against
 * RepeatPaths, then Paths, pushing matches into Path. LogInfo keeps the latest value in
 * PendingValue. LogWarning writes it under its mapped column and pops segments or exits paths as
 * containers close. FlushPending drains finished rows into ResultRow objects from Context. Handler
 * exceptions wait in PendingError until ThrowIfError runs. StartStream must precede ProcessChars.
 */
using System;

namespace SqlFunctions
{
	internal class JsonStream : JsonParserBase, ILogWriter
	{
		public static int DefaultPathMode = RecordFlattener.JoinMode;
		public static int DefaultPathLimit = RecordFlattener.CollectMode;

		protected internal ISchemaEditor Context;
		protected internal JsonReader Reader;
		protected internal IJsonSink Sink;
		protected internal string ContentType = null;
		protected internal PropertyMap ElementMap = null;
		protected internal bool PreserveValues = true;
		/// <summary>
		/// Holds exact paths in /json/... form, defaulting to /json alone when no path is given.
		/// </summary>
		protected internal CountedList Paths = new CountedList();
		protected internal CountedList RepeatPaths = new CountedList();
		protected internal CountedList NameList = new CountedList();
		protected internal PropertyMap NameElementMap = null;
		private bool flattened = false;
		protected internal int InputFormat = 0;
		protected internal bool StoreRaw = false;
		protected internal string PageUrlFormat = "{0}";
		protected internal string LastName = null;
		protected internal RecordFlattener Path = new RecordFlattener();
		protected internal string PendingValue = null;
		protected internal TextBuilder PathBuffer = new TextBuilder(1024);
		/// <summary>
		/// Holds the values of PathBuffer.B() saved by PushContainer, one per pushed segment; a
		/// pathDepth of -1 means none.
		/// </summary>
		private int[] pathOffsets = new int[64];
		private int pathDepth = -1;
		protected internal bool HasNameMap = false;
		protected internal bool HasRepeats = false;
		protected internal bool IsPaged = false;
		/// <summary>
		/// Caches each concrete path with the repeat path it matched; misses are not cached and are
		/// rescanned every time.
		/// </summary>
		protected internal PropertyMap NameCache = new PropertyMap();
		private bool hasNameElements = false;
		protected internal string WildcardPath = "";
		protected internal bool IsContainerOpen = false;
		protected internal string PageKey = null;
		protected internal bool PageRequested = false;
		protected internal StringPool PathResolver = new StringPool(2, 1);
		protected internal bool ObjectOpen = false;
		protected internal bool ArrayOpen = false;

		public JsonStream(ISchemaEditor context)
		{
			if (context == null)
			{
				throw new DetailedException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			Context = context;
		}

		public void StartWithPath(string markup, string path)
		{
			ItemList<string> paths = new ItemList<string>();
			if (path.Length > 0)
			{
				paths.Add(path);
			}
			StartStream(markup, paths);
		}

		public void StartStream(string markup, ItemList<string> paths)
		{
			InitializePaths(paths);
			ValidateMarkup(markup);
			this.Reset();
		}

		public virtual void InitializePaths(ItemList<string> paths)
		{
			Reader = new JsonReader(this);
			ConfigureReader();
			// Paths containing the wildcard marker go to RepeatPaths and the rest to Paths. The
			// marker never sits at index 0, because ToJsonPath output starts with /json.
			if (paths.CountItems() == 0)
			{
				Paths.Add("/json");
			}
			else
			{
				SourceEnumerator<string> enumerator = paths.GetTypedEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						string jsonPath = ToJsonPath(enumerator.Current);
						if (jsonPath.IndexOf(WildcardMarker) > 0)
						{
							RepeatPaths.Add(jsonPath);
						}
						else
						{
							Paths.Add(jsonPath);
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable) enumerator).Dispose();
					}
				}
			}
			Path.Reset();
			HasNameMap = ElementMap != null && ElementMap.GetCount() > 0;
			HasRepeats = RepeatPaths != null && RepeatPaths.GetCount() > 0;
		}

		/// <summary>
		/// EncodingName and InputFormat are read here, so they must be set before InitializePaths
		/// runs.
		/// </summary>
		private void ConfigureReader()
		{
			Reader.d(false);
			Reader.u("CacheContent=False");
			Reader.u("TrackNameStackIndexes=True");
			Reader.u("FireEndElementBeforeStackUpdate=True");
			Reader.u("Charset=" + EncodingName);
			Reader.u("InputFormat=" + InputFormat);
			Reader.u("FireEventsOnBrackets=True");
		}

		public void ValidateMarkup(string markup)
		{
			ThrowIfError();
			Reader.W(markup);
			// A content type set through SetRoot must contain "json". Parse failures become "500"
			// errors, and messages containing "Invalid JSON" are reworded through
			// ColumnNameResolver.CreateError.
			if (ContentType != null && !ContentType.Contains("json"))
			{
				throw ColumnNameResolver.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { ContentType });
			}
			try
			{
				Reader.H();
			}
			catch (Exception ex)
			{
				string message = Utilities.GetExceptionMessage(ex);
				if (message.Contains("Invalid JSON"))
				{
					throw ColumnNameResolver.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { message });
				}
				throw new DetailedException("500", message);
			}
		}

		public void ProcessChars(char[] buffer, int offset, int length)
		{
			// An error parked by a handler during the previous chunk is raised before the next
			// chunk reaches the reader.
			ThrowIfError();
			try
			{
				Reader.q(buffer, offset, length);
			}
			catch (Exception ex)
			{
				string message = Utilities.GetExceptionMessage(ex);
				if (message.Contains("Invalid JSON"))
				{
					throw ColumnNameResolver.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { message });
				}
				throw new DetailedException("500", message);
			}
		}

		public virtual void Reset()
		{
			Path.Reset();
			// StartStream calls this last, so an error parked while ValidateMarkup ran surfaces
			// here.
			ThrowIfError();
		}

		public virtual TypedHashtable<string, string> GetFlattenedRows()
		{
			throw new DetailedException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}

		public void SetFlushTarget(IJsonSink sink)
		{
			Sink = sink;
		}

		public virtual void SetPropertyMap(PropertyMap map)
		{
			ElementMap = FlattenToMap(map, base.LowerCaseNames);
			HasNameMap = map != null && map.GetCount() > 0;
		}

		public virtual void SetPathName(string name)
		{
			Path.SetValueSeparator(name);
		}

		public virtual void SetNameMap(PropertyMap map)
		{
			NameElementMap = FlattenToMap(map, base.LowerCaseNames);
			hasNameElements = map != null && map.GetCount() > 0;
		}

		public void SetFlattened(bool value)
		{
			flattened = value;
		}

		public void SetRoot(string contentType)
		{
			ContentType = contentType;
		}

		public virtual void LogInfo(string text)
		{
			if (PendingError != null)
			{
				return;
			}
			try
			{
				// When Reader.w() returns 5 the pending value is cleared; when it returns 2 the
				// text is unescaped unless StoreRaw is set; otherwise the text is kept as given.
				// Clearing IsContainerOpen records that something arrived since the last "[", so
				// LogWarning writes no empty value for that array.
				if (Reader.w() == 5)
				{
					PendingValue = null;
				}
				else if (Reader.w() == 2)
				{
					PendingValue = StoreRaw ? text : Utilities.UnescapeJsonOptions(text, true);
				}
				else
				{
					PendingValue = text;
				}
				IsContainerOpen = false;
			}
			catch (Exception ex)
			{
				PendingError = ex;
			}
		}

		public virtual void ProcessToken(string token)
		{
			if (PendingError != null)
			{
				return;
			}
			IsContainerOpen = false;
			try
			{
				// The stack grows before a possible PushContainer, so pathDepth + 1 always fits.
				if (pathDepth == pathOffsets.Length - 1)
				{
					GrowPathStack();
				}
				if (IsPaged)
				{
					WildcardPath = PathResolver.Intern(PathBuffer) + "/*";
				}
				ObjectOpen = false;
				ArrayOpen = false;
				if (token.Equals("{"))
				{
					ObjectOpen = true;
				}
				else if (token.Equals("["))
				{
					ArrayOpen = true;
					IsContainerOpen = true;
				}
				else
				{
					// Any token other than a bracket is treated as a name and becomes a new
					// PathBuffer segment.
					PushContainer("/", token);
				}
				if (ObjectOpen || ArrayOpen)
				{
					string currentPath = PathResolver.Intern(PathBuffer);
					// Repeat paths take priority over exact Paths. A match is pushed unless Path
					// is already at that pattern, and rows are flushed first when Path.HasParent()
					// is false.
					string repeatPath = HasRepeats ? MatchRepeatPath(currentPath) : null;
					if (HasRepeats && !Utilities.IsNullOrEmpty(repeatPath))
					{
						if (!Path.GetCurrentPath().Equals(repeatPath))
						{
							if (!Path.HasParent())
							{
								FlushPending();
							}
							if (flattened && !Path.GetCurrentPath().Equals(repeatPath))
							{
								Path.PushPath(repeatPath);
								// In flattened mode a _repeatpath column records which pattern
								// produced the row.
								Path.WriteValue(repeatPath + "[_repeatpath]", "_repeatpath", repeatPath);
							}
							else
							{
								Path.PushPath(repeatPath);
							}
							// PathBuffer is replaced by the pattern so later names extend it, and
							// the offset stack is rebuilt from its '/' positions. For example,
							// /json/items/% gives offsets 0, 5 and 11 with pathDepth 2.
							PathBuffer.U(0);
							PathBuffer.uS(repeatPath);
							int index = -1;
							pathDepth = -1;
							do
							{
								index++;
								index = repeatPath.IndexOf('/', index);
								if (index >= 0)
								{
									pathDepth++;
									pathOffsets[pathDepth] = index;
								}
							}
							while (index >= 0);
							if (hasNameElements && NameElementMap.ContainsKey(repeatPath))
							{
								// When the name map holds this pattern, a nameElement column is
								// filled from Reader.l at Reader.Q() - 2.
								Path.WriteValue(repeatPath + "[nameElement]", (string) NameElementMap.GetValue(repeatPath), Reader.l(Reader.Q() - 2));
							}
						}
					}
					else if (Paths.Contains(currentPath))
					{
						if (!Path.HasParent())
						{
							FlushPending();
						}
						if (flattened && !Path.GetCurrentPath().Equals(currentPath))
						{
							Path.PushPath(currentPath);
							Path.WriteValue(currentPath + "[_repeatpath]", "_repeatpath", currentPath);
						}
						else
						{
							Path.PushPath(currentPath);
						}
						if (hasNameElements && NameElementMap.ContainsKey(currentPath))
						{
							Path.WriteValue(currentPath + "[nameElement]", (string) NameElementMap.GetValue(currentPath), Reader.l(Reader.Q() - 2));
						}
					}
				}
				PendingValue = null;
			}
			catch (Exception ex)
			{
				PendingError = ex;
			}
		}

		public virtual void LogWarning(string token)
		{
			if (PendingError != null)
			{
				return;
			}
			bool emptyToken = false;
			// Closing tokens and depth 0 end containers; anything else ends a named value.
			int depth = Reader.Q() - 1;
			if (token.Equals("}") || token.Equals("]") || depth == 0)
			{
				// An array closed with IsContainerOpen still set received nothing. It gets an
				// empty value unless PathBuffer equals Path's current path outside an array.
				if (IsContainerOpen)
				{
					if (!PathEndsWith(PathBuffer, Path.GetCurrentPath()) || IsInArray(Reader, depth))
					{
						try
						{
							WriteNodeValue("");
						}
						catch (Exception ex)
						{
							PendingError = ex;
						}
					}
					IsContainerOpen = false;
				}
				if (Path.HasParent())
				{
					// The current path is exited only when PathBuffer equals it and the close is a
					// "}" or is not inside a nested array.
					if (PathEndsWith(PathBuffer, Path.GetCurrentPath()) && (token.Equals("}") || !IsNestedInArray(Reader, depth)))
					{
						try
						{
							Path.ExitPath();
						}
						catch (Exception ex)
						{
							PendingError = ex;
						}
					}
				}
				// At depth 0 the remaining path is exited, every pending row is flushed and the
				// last segment is popped.
				if (depth == 0)
				{
					try
					{
						if (Path.HasParent())
						{
							Path.ExitPath();
						}
						FlushPending();
						PopContainer();
					}
					catch (Exception ex)
					{
						PendingError = ex;
					}
				}
			}
			else
			{
				if (Utilities.IsNullOrEmpty(token))
				{
					emptyToken = true;
				}
				// A non-empty token while Reader.w() is 0 or 1 only drops its segment; no value is
				// written.
				if (!emptyToken && (Reader.w() == 1 || Reader.w() == 0))
				{
					PopContainer();
				}
				else
				{
					// An empty token at the current path's length, outside an array, re-pushes
					// that path. The previous one is exited first when Reader.I(depth) is
					// positive.
					if (emptyToken && PathBuffer.B() == Path.GetCurrentPath().Length && !IsInArray(Reader, depth))
					{
						if (Reader.I(depth) > 0)
						{
							Path.ExitPath();
						}
						Path.PushPath(PathResolver.Intern(PathBuffer));
					}
					try
					{
						WriteNodeValue(token);
					}
					catch (Exception ex)
					{
						PendingError = ex;
					}
					PendingValue = null;
					// The segment stays for an empty token whose depth holds "[" and is popped
					// otherwise.
					if (!emptyToken || !Reader.l(depth).Equals("["))
					{
						PopContainer();
					}
				}
			}
		}

		public void OnArrayIndex(int index, string name)
		{
		}

		public void OnKeyStart(string name)
		{
		}

		public void OnTextBlock(string text)
		{
		}

		protected internal virtual void WriteNodeValue(string name)
		{
			this.WriteNamedValue(name, false);
		}

		protected internal virtual void WriteNamedValue(string name, bool skipEntry)
		{
			string currentPath = PathResolver.Intern(PathBuffer);
			// The value at the path named by LastName becomes PageKey, but only until a page has
			// been requested.
			if (!PageRequested && !Utilities.IsNullOrEmpty(LastName) && LastName.Equals(currentPath))
			{
				PageKey = PendingValue;
			}
			// Precedence: an exact ElementMap column first, then a wildcard name-element mapping
			// under a path ending in /%, then a raw entry when PreserveValues is set and Path has
			// a parent. Otherwise the value is dropped.
			if (HasNameMap && ElementMap.ContainsKey(currentPath))
			{
				Path.WriteValue(currentPath, (string) ElementMap.GetValue(currentPath), PendingValue);
			}
			else if (hasNameElements && Path.GetCurrentPath().EndsWith("/" + WildcardMarker)
				&& NameElementMap.ContainsKey(Path.GetCurrentPath() + "/" + WildcardMarker))
			{
				string wildcardPath = Path.GetCurrentPath() + "/" + WildcardMarker;
				bool pushed = false;
				// A wildcard that is also a repeat path is pushed for the two writes and exited
				// afterwards, so Path returns to its prior depth.
				if (HasRepeats && RepeatPaths.Contains(wildcardPath))
				{
					Path.PushPath(wildcardPath);
					pushed = true;
				}
				Path.WriteValue(wildcardPath + "[nameElement]", (string) NameElementMap.GetValue(wildcardPath), name);
				if (ElementMap != null && ElementMap.ContainsKey(wildcardPath))
				{
					Path.WriteValue(wildcardPath, (string) ElementMap.GetValue(wildcardPath), PendingValue);
				}
				if (pushed)
				{
					Path.ExitPath();
				}
			}
			else if (PreserveValues && !skipEntry && Path.HasParent())
			{
				Path.WriteEntry(currentPath, PendingValue);
			}
		}

		protected internal void PushContainer(string separator, string name)
		{
			pathDepth++;
			pathOffsets[pathDepth] = PathBuffer.B();
			PathBuffer.uS(separator).uS(name);
		}

		protected internal void PopContainer()
		{
			PathBuffer.U(pathOffsets[pathDepth]);
			pathDepth--;
		}

		protected internal bool PathEndsWith(TextBuilder buffer, string path)
		{
			if (buffer.B() != path.Length)
			{
				return false;
			}
			for (int i = path.Length - 1; i >= 0; i--)
			{
				if (buffer.B(i) != path[i])
				{
					return false;
				}
			}
			return true;
		}

		protected internal virtual void FlushPending()
		{
			// Before each row, FlushPage may request the next page. The row is filled from Context
			// with the dequeued values and the columns. It goes to Sink.nn when SetFlushTarget
			// supplied a sink, otherwise Context.CountRows is called.
			while (Path.HasPendingRows())
			{
				FlushPage();
				ResultRow row = Context.GetInputItem();
				row.uu(true);
				row.uG(Path.DequeueRow());
				row.uP(Path.GetColumns());
				if (Sink == null)
				{
					Context.CountRows();
				}
				else
				{
					Sink.nn(Context);
				}
			}
		}

		protected internal void FlushPage()
		{
			// Runs at most once per stream, because PageRequested blocks any later request. With
			// the default PageUrlFormat "{0}", the page key itself is passed to WriteLine of the
			// PAGEPROVIDER context object.
			if (PageRequested || Utilities.IsNullOrEmpty(PageKey))
			{
				return;
			}
			IResetable pageProvider = (IResetable) Context.GetContextObject("PAGEPROVIDER");
			pageProvider.WriteLine(Utilities.FormatWithArg(PageUrlFormat, PageKey));
			PageRequested = true;
		}

		private void GrowPathStack()
		{
			int[] grown = new int[pathOffsets.Length * 2];
			for (int i = 0; i <= pathDepth; i++)
			{
				grown[i] = pathOffsets[i];
			}
			pathOffsets = grown;
		}

		private string MatchRepeatPath(string path)
		{
			if (NameCache.ContainsKey(path))
			{
				return (string) NameCache.GetValue(path);
			}
			for (int i = 0; i < RepeatPaths.GetCount(); i++)
			{
				string repeatPath = (string) RepeatPaths.GetAt(i);
				// The first pattern accepted by Utilities.MatchesWildcard wins. A pattern ending
				// in the marker must also have as many '/' as the path, so /json/items/% never
				// matches /json/items/a/b.
				if (Utilities.MatchesWildcard(repeatPath, path)
					&& (!repeatPath.EndsWith(WildcardMarker) || SameDepth(path, repeatPath)))
				{
					NameCache.ReplaceValue(path, repeatPath);
					return repeatPath;
				}
			}
			return null;
		}

		private bool SameDepth(string first, string second)
		{
			int firstCount = -1;
			int secondCount = -1;
			foreach (char ch in first)
			{
				if (ch == '/')
				{
					firstCount++;
				}
			}
			foreach (char ch in second)
			{
				if (ch == '/')
				{
					secondCount++;
				}
			}
			return firstCount == secondCount;
		}
	}
}
