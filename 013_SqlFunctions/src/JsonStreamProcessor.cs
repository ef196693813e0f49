/*
 * Turns streaming JSON parse callbacks into rows, and builds JSON text from slash-separated paths.
 * JsonStreamProcessor keeps the current key path in TextBuffer and sends each value to one of two
 * RecordFlattener writers. It then moves their completed rows into ResultRow objects taken from
 * OutputSink. JsonItemCollection and XPathColumnMapper render element lists and node trees to
 * text, and give an empty string when the result is only "[]" or "{}". XPathColumnMapper grows a
 * JsonNode tree one path at a time, with a cursor that is reset after each path.
 * ColumnNameResolver replaces text from its own table for a single culture.
 */
using System;
using System.Collections;
using System.Text;



namespace SqlFunctions {

    /// <summary>
    /// Handles three callbacks: ProcessToken for keys and opening brackets, LogInfo for values, and
    /// LogWarning when a value or container ends. The first exception caught is kept in
    /// PendingError, and every callback returns at once while it is set, so later events cannot
    /// hide the first failure.
    /// </summary>
    internal class JsonStreamProcessor : JsonParserBase, ILogWriter
    {
        /// <summary>
        /// Column names taken from values found at ExpectedPath. When SkipRowOutput is set, array
        /// values are matched to these names by ColumnIndex.
        /// </summary>
        protected internal TypedList<string> ColumnNames;
        /// <summary>
        /// A container opened at this exact path goes to ObjectWriter, unless SkipRowOutput is set.
        /// When a non-empty value finishes at this path, SkipRowOutput is switched on.
        /// </summary>
        protected internal string PreviousKey;
        /// <summary>
        /// Values at this path become column names in WriteValue. If it is empty or equals
        /// PreviousKey, closing the object writer sets SkipRowOutput.
        /// </summary>
        protected internal string ExpectedPath;
        /// <summary>
        /// A container opened at this path, outside the PreviousKey case, makes ArrayWriter take
        /// the path.
        /// </summary>
        protected internal string PendingName;
        /// <summary>
        /// When set and equal to the current path, each finished value advances ColumnIndex. It
        /// also stops a closing "}" from exiting the array writer.
        /// </summary>
        protected internal string LastColumnName;
        /// <summary>
        /// Built by SetColumnMap and keyed by path. The mapped value is the column name passed to
        /// ArrayWriter.WriteValue.
        /// </summary>
        protected internal PropertyMap ColumnIndexMap;
        protected internal PropertyMap ResolvedNames;
        private string ColumnBasePath;
        /// <summary>
        /// Used only when no resolved name applies. For example, prefix "ns" and value "id" give
        /// the column name "ns:id".
        /// </summary>
        private string NamePrefix;
        protected internal RecordFlattener ObjectWriter;
        protected internal RecordFlattener ArrayWriter;
        /// <summary>
        /// The last value from LogInfo after conversion. It is cleared after every ProcessToken and
        /// after every write in LogWarning, so a value is never written twice.
        /// </summary>
        protected internal string CurrentRawValue;
        /// <summary>
        /// Holds tags that are active while a container opened at PendingName is nested in an
        /// array. Their gathered content is written as one value once the top tag is empty.
        /// </summary>
        private TagStack Tags;
        /// <summary>
        /// Raw text from LogInfo that LogWarning adds as an attribute to all tags. The finally
        /// block clears it so it cannot attach to a later value.
        /// </summary>
        private string PendingText;
        protected internal TextBuilder TextBuffer;
        /// <summary>
        /// PathMarks[d] holds the mark taken from TextBuffer before segment d was appended, and
        /// PopPath restores it. Slot 0 is never filled by PushPath because the depth is incremented
        /// first.
        /// </summary>
        private int[] PathMarks;
        private int PathDepth;
        protected internal bool HasColumnMap;
        protected internal bool UseResolvedNames;
        /// <summary>
        /// Holds ModeNone or ModeColumnBound. ProcessToken sets it to bound when the array writer
        /// starts while SkipRowOutput is false, and FlushArrayRows then rebuilds the column map
        /// from ColumnNames.
        /// </summary>
        private int Mode;
        /// <summary>
        /// While false, array values get indexed names and FlushArrayRows does nothing. Once true,
        /// array values bind to ColumnNames by ColumnIndex and pending array rows are flushed.
        /// </summary>
        internal bool SkipRowOutput;
        /// <summary>
        /// Position in ColumnNames. Exiting the array writer sets it to -1, and each element
        /// advances it, so the first element after a reset gets 0.
        /// </summary>
        internal int ColumnIndex;
        protected internal ISchemaEditor OutputSink;
        protected internal JsonReader Reader;
        /// <summary>
        /// When null, OutputSink.CountRows is called for every flushed row. Otherwise object rows
        /// are passed to P and array rows to a.
        /// </summary>
        protected internal RowCompletionHandler RowHandler;
        /// <summary>
        /// OpenObject and OpenArray describe only the token now being processed, and are cleared at
        /// the start of each ProcessToken.
        /// </summary>
        protected internal bool OpenObject;
        protected internal bool OpenArray;

        /// <summary>
        /// The map goes through FlattenToMap using LowerCaseNames. HasColumnMap is true only for a
        /// non-null map with at least one entry.
        /// </summary>
        public virtual void SetColumnMap(PropertyMap value)
        {
            ColumnIndexMap = FlattenToMap(value, LowerCaseNames);
            if(value != null)
                HasColumnMap = value.GetCount() > 0;
            else
                HasColumnMap = false;
        }



        /// <summary>
        /// ToValueKind treats reader codes 5 and 2 as null and string. Here code 5 stores null,
        /// code 2 stores the unescaped text, and any other code stores the text unchanged.
        /// </summary>
        public virtual void LogInfo(string value)
        {
            if(PendingError != null)
                return;
            try
            {
                if(Reader.w() == 5)
                    CurrentRawValue = null;
                else
                if(Reader.w() == 2)
                    CurrentRawValue = Utilities.UnescapeJsonOptions(value, true);
                else
                    CurrentRawValue = value;
                // While tags are active the unconverted text is also kept, so LogWarning can add
                // it as an attribute.
                if(!Tags.IsEmpty())
                    PendingText = value;
            }
            catch(System.Exception ex)
            {
                PendingError = ex;
            }
        }



        public virtual void ProcessToken(string value)
        {
            if(PendingError != null)
                return;
            try
            {
                // PushPath pre-increments PathDepth, so growing here stops an overrun. For
                // example, with 8 slots and depth 7 the array becomes 16 slots before depth 8 is
                // written.
                if(PathDepth == PathMarks.Length - 1)
                    GrowPathMarks();
                OpenObject = false;
                OpenArray = false;
                if(value.Equals("{"))
                {
                    OpenObject = true;
                } else
                if(value.Equals("["))
                {
                    OpenArray = true;
                } else
                {
                    // A key becomes a path segment, so the key "a" under "/root" gives "/root/a".
                    // Brackets add no segment.
                    PushPath((new StringBuilder("/")).Append(value).ToString());
                }
                if(OpenObject || OpenArray)
                {
                    // Before a new container starts, finished object rows are flushed when the
                    // object writer has no parent and SkipRowOutput is false. Otherwise array rows
                    // are flushed when the array writer has no parent.
                    if(!(ObjectWriter.HasParent() || SkipRowOutput))
                        FlushObjectRows();
                    else
                    if(!ArrayWriter.HasParent())
                        FlushArrayRows();
                    string path = TextBuffer.ToString();
                    // A path that differs from PreviousKey, or any path once SkipRowOutput is set,
                    // is checked against PendingName for the array writer. A path equal to
                    // PreviousKey starts the object writer.
                    if(SkipRowOutput || !PreviousKey.Equals(path))
                    {
                        if(PendingName.Equals(path))
                        {
                            ArrayWriter.PushPath(path);
                            // Tags start only when none are active and IsNestedInArray holds.
                            // ColumnIndex moves to the column that this nested content fills.
                            if(Tags.IsEmpty() && JsonParserBase.IsNestedInArray(Reader, Reader.Q() - 1))
                            {
                                Tags.Push(path);
                                ColumnIndex++;
                            }
                            if(!SkipRowOutput)
                                Mode = ModeColumnBound;
                        }
                    } else
                    {
                        ObjectWriter.PushPath(path);
                    }
                    // While tags are active, each new container is recorded on every tag, through
                    // AppendToAll for "[" and AddChildToAll for "{".
                    if(!Tags.IsEmpty())
                        if(OpenArray)
                            Tags.AppendToAll(Reader.l(Reader.Q() - 2));
                        else
                        if(OpenObject)
                            Tags.AddChildToAll(Reader.l(Reader.Q() - 2));
                }
                CurrentRawValue = null;
            }
            catch(System.Exception ex)
            {
                PendingError = ex;
            }
        }



        public virtual void LogWarning(string value)
        {
            if(PendingError != null)
                return;
            bool flag = false;
            // i is the reader position one below Q(). When it is 0, array rows are flushed and the
            // path is popped after any closing work.
            int i = Reader.Q() - 1;
            try
            {
                if(!Tags.IsEmpty())
                {
                    // A closing "]" unwinds every tag. If the top tag is left empty, its gathered
                    // text is written under its name and the tag is popped, and the method returns
                    // before any path handling.
                    if(value.Equals("]"))
                    {
                        Tags.UnwindAll();
                        if(Tags.TopIsEmpty())
                        {
                            WriteValue(Tags.TopName(), Tags.TopText());
                            Tags.Pop();
                            return;
                        }
                    } else
                    if(value.Equals("}"))
                    {
                        Tags.MoveUpAll();
                        if(Tags.TopIsEmpty())
                        {
                            WriteValue(Tags.TopName(), Tags.TopText());
                            Tags.Pop();
                            return;
                        }
                    } else
                    if(Utilities.IsNullOrEmpty(value) || (Reader.w() != 0 && Reader.w() != 1))
                    {
                        if(!Tags.TopIsEmpty())
                            Tags.AddAttributeToAll(value, PendingText);
                    }
                }
            }
            catch(System.Exception exception)
            {
                PendingError = exception;
            }
            finally
            {
                PendingText = null;
            }
            string path = TextBuffer.ToString();
            if(value.Equals("}") || value.Equals("]") || i == 0)
            {
                // Closing the object writer's own path flushes its rows. SkipRowOutput is then set
                // when ExpectedPath is empty or equals PreviousKey.
                if(ObjectWriter.HasParent() && path.Equals(ObjectWriter.GetCurrentPath()))
                {
                    try
                    {
                        ObjectWriter.ExitPath();
                        FlushObjectRows();
                        if(Utilities.IsNullOrEmpty(ExpectedPath) || ExpectedPath.Equals(PreviousKey))
                            SkipRowOutput = true;
                    }
                    catch(System.Exception exception1)
                    {
                        PendingError = exception1;
                    }
                } else
                if(ArrayWriter.HasParent() && path.Equals(ArrayWriter.GetCurrentPath()))
                {
                    // With LastColumnName set, a "}" does not end the array writer, so only "]" or
                    // depth 0 can end it.
                    if(Utilities.IsNullOrEmpty(LastColumnName) || !value.Equals("}"))
                        try
                        {
                            ArrayWriter.ExitPath();
                            ColumnIndex = -1;
                        }
                        catch(System.Exception exception2)
                        {
                            PendingError = exception2;
                        }
                } else
                if(ObjectWriter.HasPendingRows())
                    try
                    {
                        FlushObjectRows();
                    }
                    catch(System.Exception exception3)
                    {
                        PendingError = exception3;
                    }
                if(i == 0)
                    try
                    {
                        FlushArrayRows();
                        PopPath();
                    }
                    catch(System.Exception exception4)
                    {
                        PendingError = exception4;
                    }
            } else
            {
                if(Utilities.IsNullOrEmpty(value))
                {
                    // The flag marks an empty value. If the object writer sits at this path, its
                    // rows are flushed and the path is pushed again, so the values that follow
                    // start a fresh row.
                    flag = true;
                    if(ObjectWriter.HasParent() && path.Equals(ObjectWriter.GetCurrentPath()))
                        try
                        {
                            ObjectWriter.ExitPath();
                            FlushObjectRows();
                            ObjectWriter.PushPath(path);
                        }
                        catch(System.Exception exception5)
                        {
                            PendingError = exception5;
                        }
                    else
                    if(ArrayWriter.HasParent())
                        ColumnIndex++;
                } else
                if(ArrayWriter.HasParent() && !Utilities.IsNullOrEmpty(LastColumnName) && LastColumnName.Equals(path))
                    ColumnIndex++;
                // A non-empty value that finishes at PreviousKey starts the SkipRowOutput phase.
                if(!SkipRowOutput && !flag && path.Equals(PreviousKey))
                    SkipRowOutput = true;
                // A non-empty value with reader code 0 or 1 only pops its path and writes nothing.
                // Any other value is written first.
                if(!flag && (Reader.w() == 1 || Reader.w() == 0))
                {
                    PopPath();
                } else
                {
                    try
                    {
                        bool written = WriteCurrentValue();
                        // A value accepted while tags are active closes the top tag.
                        if(written && !Tags.IsEmpty())
                            Tags.Pop();
                    }
                    catch(System.Exception exception6)
                    {
                        PendingError = exception6;
                    }
                    CurrentRawValue = null;
                    // After an empty value the path is kept when the reader reports "[" at
                    // position i. Otherwise it is popped.
                    if(!(flag && Reader.l(i).Equals("[")))
                        PopPath();
                }
            }
        }



        /// <summary>
        /// Left empty; this callback changes no state.
        /// </summary>
        public void OnArrayIndex(int i, string s)
        {
        }



        public void OnKeyStart(string s)
        {
        }



        public void OnTextBlock(string s)
        {
        }



        /// <summary>
        /// The current path text names the value, for example "/rows/v".
        /// </summary>
        protected internal virtual bool WriteCurrentValue()
        {
            bool flag = WriteValue(TextBuffer.ToString(), CurrentRawValue);
            return flag;
        }



        /// <summary>
        /// Tried in order: the object writer, the column map, then the array writer when no tag is
        /// open or the top tag is empty. It returns false only when none of these applies, which
        /// lets LogWarning keep its tag.
        /// </summary>
        protected internal virtual bool WriteValue(string message, string value)
        {
            if(ObjectWriter.HasParent())
            {
                if(ExpectedPath.Equals(message))
                {
                    // The column name comes from CurrentRawValue, not from the value argument.
                    string name = CurrentRawValue;
                    if(UseResolvedNames && ResolvedNames.ContainsKey(name))
                        name = (string)ResolvedNames.GetValue(name);
                    else
                    if(!Utilities.IsNullOrEmpty(NamePrefix))
                        name = (new StringBuilder(NamePrefix)).Append(":").Append(name).ToString();

                    ColumnNames.Add(name);
                    ObjectWriter.WriteValue(message, ColumnBasePath, name);
                    return true;
                }
                ObjectWriter.WriteEntry(message, value);
                return true;
            }
            if(HasColumnMap && ColumnIndexMap.ContainsKey(message))
            {
                ArrayWriter.WriteValue(message, (string)ColumnIndexMap.GetValue(message), value);
                return true;
            }
            if(ArrayWriter.HasParent() && (Tags.IsEmpty() || Tags.TopIsEmpty()))
            {
                if(!SkipRowOutput)
                    ArrayWriter.WriteEntry((new StringBuilder(message)).Append("[").Append(ColumnIndex).Append("]").ToString(), value);
                else
                if(ColumnIndex < 0 || ColumnIndex >= ColumnNames.GetCount())
                    throw new DetailedException("JsonStreamRow", (new StringBuilder("Invalid column index (")).Append(ColumnIndex).Append(") for the identified columns (size = ").Append(ColumnNames.GetCount()).Append(").").ToString());
                else
                    ArrayWriter.WriteValue((new StringBuilder(message)).Append("[").Append(ColumnIndex).Append("]").ToString(), ColumnNames.GetElement(ColumnIndex), value);
                return true;
            } else
            {
                return false;
            }
        }



        protected internal void PushPath(string s)
        {
            // The mark is taken before appending, so PopPath restores exactly the text that was
            // there before this segment.
            PathMarks[++PathDepth] = TextBuffer.B();
            TextBuffer.uS(s);
        }



        protected internal void PopPath()
        {
            TextBuffer.U(PathMarks[PathDepth]);
            PathDepth--;
        }



        /// <summary>
        /// Every pending row from ObjectWriter goes into its own ResultRow, together with the
        /// writer's current columns.
        /// </summary>
        private void FlushObjectRows()
        {
            while(ObjectWriter.HasPendingRows()) 
            {
                ResultRow row = OutputSink.GetInputItem();
                row.uu(true);
                row.uG(ObjectWriter.DequeueRow());
                row.uP(ObjectWriter.GetColumns());
                if(RowHandler == null)
                    OutputSink.CountRows();
                else
                    RowHandler.P(OutputSink);
            }
        }



        private void FlushArrayRows()
        {
            // Nothing is flushed until SkipRowOutput is set, so array rows wait until the column
            // names are known.
            if(!SkipRowOutput)
                return;
            while(ArrayWriter.HasPendingRows()) 
            {
                ResultRow row = OutputSink.GetInputItem();
                row.uu(true);
                row.uG(ArrayWriter.DequeueRow());
                if(Mode == ModeColumnBound)
                {
                    // Maps each name to its position, so ["id","name"] gives id:0 and name:1. For
                    // a repeated name, ReplaceValue keeps the later position.
                    PropertyMap columns = new PropertyMap();
                    for(int i = 0; i < ColumnNames.GetCount(); i++)
                        columns.ReplaceValue(ColumnNames.GetElement(i), i);

                    // When the writer holds more columns than ColumnNames, the columns named in
                    // the column map are carried over with their existing positions.
                    if(HasColumnMap && (ArrayWriter.GetColumns().GetCount() > ColumnNames.GetCount()))
                    {
                        IObjectHolder keys = ColumnIndexMap.GetKeys();
                        while(keys.IsDirty()) 
                        {
                            string key = (string)keys.GetObject();
                            // Names are lowercased under LowerCaseNames, the same setting
                            // SetColumnMap passes to FlattenToMap.
                            string name = LowerCaseNames ? ((string)ColumnIndexMap.GetValue(key)).ToLower() : (string)ColumnIndexMap.GetValue(key);
                            if(ArrayWriter.GetColumns().ContainsKey(name))
                                columns.ReplaceValue(name, (int)ArrayWriter.GetColumns().GetValue(name));
                        }
                    }
                    row.uP(columns);
                    // The writer takes the rebuilt map, so later rows are described by the same
                    // columns.
                    ArrayWriter.SetColumns(columns);
                }
                row.uP(ArrayWriter.GetColumns());
                if(RowHandler == null)
                    OutputSink.CountRows();
                else
                    RowHandler.a(OutputSink);
            }
        }



        private void GrowPathMarks()
        {
            // Doubles the capacity and copies only slots 0 to PathDepth, the ones in use.
            int size = PathMarks.Length * 2;
            int j = 0;
            int[] marks = new int[size];
            while(j <= PathDepth) 
            {
                marks[j] = PathMarks[j];
                j++;
            }
            PathMarks = marks;
        }


        public static string ColumnNameLiteral = "columnname";
        public static int ModeNone = 0;
        public static int ModeColumnBound = 1;

	}



    /// <summary>
    /// Renders each JsonElement in insertion order into one builder, passing ShowKeys to each.
    /// </summary>
    internal class JsonItemCollection
    {
        private ObjectList items = null;
        protected internal bool SkipEmpty = false;
        protected internal bool RequireCount = false;
        protected internal bool ShowKeys = true;

        public JsonItemCollection()
        {
            items = new ObjectList();
        }

        public override string ToString()
        {
            TextBuilder builder = new TextBuilder();
            for(int i = 0; i < items.GetCount(); i++)
                ((JsonElement)items.GetItem(i)).WriteElement("", builder, ShowKeys);

            // An output that is exactly "[]" or "{}" is returned as an empty string.
            if(!(new StringBuilder(builder.ToString())).ToString().Equals("[]") && !(new StringBuilder(builder.ToString())).ToString().Equals("{}"))
                return builder.ToString();
            else
                return "";
        }
    };





    /// <summary>
    /// Builds a JsonNode tree from paths such as "a/b[1]/c" with a value for each path, then writes
    /// it as JSON. CurrentNode is a cursor that walks one path per call and is reset to null
    /// afterwards.
    /// </summary>
    internal class XPathColumnMapper
    {
        private ObjectList RootNodes;
        private JsonNode CurrentNode;
        /// <summary>
        /// When set, "/Row[" and "/Row" in each path are rewritten through ReplaceIfNotEmpty before
        /// the path is split.
        /// </summary>
        protected internal bool UseRowPrefix = false;
        protected internal bool IncludeRoot = true;
        /// <summary>
        /// When set, a value of the default kind whose trimmed text starts with '[' or '{' is
        /// parsed and stored as its separate leaf paths.
        /// </summary>
        protected internal bool UseStringOptions = false;
        /// <summary>
        /// When set, a parsed JSON value first clears the existing subtree, and a leaf replaces a
        /// node that has children.
        /// </summary>
        protected internal bool AppendMode = false;
        private TextBuilder Output = new TextBuilder();
        private string LastPath = "";
        protected internal TextBuilder RowBuffer = new TextBuilder(1024);
        protected internal TypedList<int> ColumnIndexes = new TypedList<int>();



        public XPathColumnMapper()
        {
            RootNodes = new ObjectList();
        }



        public void SetIncludeRoot(bool flag)
        {
            IncludeRoot = flag;
        }



        public void SetUseRowPrefix(bool flag)
        {
            UseRowPrefix = flag;
        }



        public void AddXPath(string path, string value)
        {
			AddXPathValue(path, value, JsonNodeBase<JsonNode>.DefaultValueKind);
        }



        /// <summary>
        /// Each segment either finds the child with the same name or creates it, and the last
        /// segment receives the value and the value kind.
        /// </summary>
        public void AddXPathValue(string path, string value, int valueKind)
        {
            try
            {
				if(UseStringOptions && valueKind == JsonNodeBase<JsonNode>.DefaultValueKind && !Utilities.IsNullOrEmpty(value) && value.Trim().Length > 0 && (value.Trim()[0] == '[' || value.Trim()[0] == '{'))
                {
                    if(AppendMode)
                        ClearXPath(path);
                    // A trimmed "[]" is not parsed. It falls through and is stored as a plain
                    // value.
                    if(!value.Trim().Equals("[]"))
                    {
                        JsonReader reader = new JsonReader();
                        reader.u("StringProcessingOptions=1");
                        reader.W(value);
                        reader.H();
                        // Starts at "$" and rebuilds each parsed leaf as its own path and value,
                        // through AddJsonValues.
                        AddJsonValues(reader, "$", path);
                        return;
                    }
                }
                path = PathFlattener.NormalizeKeyPath(path);
                if(UseRowPrefix)
                {
                    path = Utilities.ReplaceIfNotEmpty(path, "/Row[", "[");
                    path = Utilities.ReplaceIfNotEmpty(path, "/Row", "[0]");
                }
                string[] segments = Utilities.SplitByCharTrimmed(path, false, '/', true);
                for(int i = 0; i < segments.Length; i++)
                {
                    string segment = segments[i];
                    if(segment.Equals(""))
                        continue;
                    // A '/' left inside a segment after splitting is stored as "\/".
                    if(segment.IndexOf('/') >= 0)
                        segment = segment.Replace("/", "\\/");
                    bool isLast = i == segments.Length - 1;
                    string name = GetSegmentName(segment);
                    // [-1] means no index. ParseIndexes runs only when '[' appears after the first
                    // character.
                    int[] indexes = {
                        -1
                    };
                    if(segment.IndexOf('[') > 0)
                        indexes = ParseIndexes(segment);
                    // An indexed segment becomes an array node, the last unindexed segment a leaf,
                    // and every other segment an object.
                    int kind = JsonNodeBase<JsonNode>.NodeObject;
                    if(indexes[0] >= 0)
                        kind = JsonNodeBase<JsonNode>.NodeArray;
                    else
                    if(isLast)
                        kind = JsonNodeBase<JsonNode>.NodeNone;
                    string nodeValue = "";
                    // Only the last segment carries the value. Text that looks like JSON is
                    // trimmed, and other text is kept unchanged.
                    if(isLast)
                        if(!Utilities.IsNullOrEmpty(value) && value.Trim().Length > 0 && (value.Trim()[0] == '[' || value.Trim()[0] == '{'))
                            nodeValue = value.Trim();
                        else
                            nodeValue = value;
                    // The first segment is looked up among the root nodes by name, and a new root
                    // is added if none matches.
                    if(CurrentNode == null)
                    {
						IEnumerator iter = RootNodes.GetEnumerator();
						try
						{
							while (iter.MoveNext())
							{
								var data = iter.Current;
								if (((JsonNode)data).GetName().Equals(name))
								{
									CurrentNode = (JsonNode)data;
									break;
								}
							}
						}
						finally
						{
							var disposable = iter as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
                        if(CurrentNode == null)
                        {
                            CurrentNode = new JsonNode(kind, name, "");
                            RootNodes.Add(CurrentNode);
                        }
                        if(indexes[0] >= 0)
                        {
                            CurrentNode.SetNodeKind(JsonNodeBase<JsonNode>.NodeArray);
                            AddIndexedNodes(indexes, isLast, kind, nodeValue, valueKind);
                            continue;
                        }
                        if(isLast)
                        {
                            // An existing node keeps its children, and takes the value only when
                            // it has none.
                            if(CurrentNode.GetChildren().GetCount() == 0)
                            {
                                CurrentNode.SetNodeKind(kind);
                                CurrentNode.SetValue(nodeValue);
                            }
                        } else
                        {
                            CurrentNode.SetNodeKind(JsonNodeBase<JsonNode>.NodeObject);
                        }
                        continue;
                    }
                    bool found = false;
                    int index = -1;
					// Later segments match the first child with the same name.
					for (int m = 0; m < CurrentNode.GetChildren().GetCount(); m++)
					{
						if (CurrentNode.GetChild(m).GetName().Equals(name))
						{
							found = true;
							index = m;
							break;
						}
					}
                    if(!found)
                    {
                        if(kind == JsonNodeBase<JsonNode>.NodeArray)
                        {
                            JsonNode arrayNode = new JsonNode(JsonNodeBase<JsonNode>.NodeArray, name, "");
                            CurrentNode.AddChild(arrayNode);
                            CurrentNode = arrayNode;
                            AddIndexedNodes(indexes, isLast, kind, nodeValue, valueKind);
                            continue;
                        }
                        // A new child holds the value and value kind only when it is the last
                        // segment. Other children stay empty objects.
                        JsonNode child = new JsonNode(kind, name, isLast ? nodeValue : "", isLast ? valueKind : JsonNodeBase<JsonNode>.DefaultValueKind);
                        CurrentNode.AddChild(child);
                        CurrentNode = child;
                        continue;
                    }
                    if(indexes[0] >= 0)
                    {
                        CurrentNode = CurrentNode.GetChild(index);
                        AddIndexedNodes(indexes, isLast, kind, nodeValue, valueKind);
                        continue;
                    }
                    CurrentNode = CurrentNode.GetChild(index);
                    // With AppendMode an existing subtree is replaced by the leaf. Without it, a
                    // node with children keeps them and the value is dropped.
                    if(isLast)
                    {
                        if(CurrentNode.GetChildren().GetCount() == 0)
                        {
                            CurrentNode.SetNodeKind(kind);
                            CurrentNode.SetValue(nodeValue);
                        } else
                        if(AppendMode)
                        {
                            CurrentNode.ClearChildren();
                            CurrentNode.SetNodeKind(kind);
                            CurrentNode.SetValue(nodeValue);
                        }
                    }
                }

                // The cursor is cleared so the next path starts again at the root nodes.
                CurrentNode = null;
            }
            catch(DetailedException error)
            {
                // A DetailedException, such as a bad index from ParseIndexes, is rethrown as a
                // LocalizedError whose message starts with "Error adding XPath: ".
                throw new LocalizedError((new StringBuilder("Error adding XPath: ")).Append(error.GetFullMessage()).ToString());
            }
        }



        public void Reset()
        {
            // Each root's children are cleared before the root list itself is cleared.
            for(int i = 0; i < RootNodes.GetCount(); i++)
            {
                JsonNode node = (JsonNode)RootNodes.GetItem(i);
                node.ClearChildren();
            }

            RootNodes.Clear();
            CurrentNode = null;
            LastPath = null;
            Output.U(0);
        }



        /// <summary>
        /// Uses the same path rewriting and splitting as AddXPathValue. It returns silently at the
        /// first segment that does not match, and clears the children of the node reached by the
        /// last segment.
        /// </summary>
        private void ClearXPath(string path)
        {
            path = PathFlattener.NormalizeKeyPath(path);
            if(UseRowPrefix)
            {
                path = Utilities.ReplaceIfNotEmpty(path, "/Row[", "[");
                path = Utilities.ReplaceIfNotEmpty(path, "/Row", "[0]");
            }
            string[] segments = Utilities.SplitByCharTrimmed(path, false, '/', true);
            JsonNode node = null;
            for(int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i];
                if(segment.Equals(""))
                    continue;
                if(segment.IndexOf('/') >= 0)
                    segment = segment.Replace("/", "\\/");
                bool isLast = i == segments.Length - 1;
                string name = GetSegmentName(segment);
                int[] indexes = {
                    -1
                };
                if(segment.IndexOf('[') > 0)
                    indexes = ParseIndexes(segment);
                if(node == null)
                {
					IEnumerator iter = RootNodes.GetEnumerator();
					try
					{
						while (iter.MoveNext()) {
							var data = iter.Current;
							if(((JsonNode)data).GetName().Equals(name))
							{
								node = (JsonNode)data;
								break;
							}
						}
					}
					finally
					{
						var disposable = iter as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
                    if(node == null)
                        return;
                } else
                {
					bool found = false;
					int index = -1;
					for (int j = 0; j < node.GetChildren().GetCount(); j++)
					{
						if (node.GetChild(j).GetName().Equals(name))
						{
							found = true;
							index = j;
							break;
						}
					}
					if (!found)
                        return;
                    node = node.GetChild(index);
                    // Indexes are followed only on segments after the first, and each one must be
                    // below the child count or the method returns.
                    if(indexes[0] >= 0)
                    {
                        for(int k = 0; k < indexes.Length; k++)
                            if(indexes[k] < node.GetChildren().GetCount())
                                node = node.GetChild(indexes[k]);
                            else
                                return;
                    }
                }
                if(isLast)
                    node.ClearChildren();
            }

        }



        /// <summary>
        /// Walks reader.ue() entries under jsonPath. Code 1 entries get the path xpath "[i]", so
        /// "a" gives "a[0]" and "a[1]". Code 0 entries get "/name" from N(). Entries with code 0 or
        /// 1 are walked again, and all others become leaves through AddXPathValue.
        /// </summary>
        private void AddJsonValues(JsonReader reader, string jsonPath, string xpath)
        {
            string path = jsonPath;
            reader.s(path);
            int count = reader.ue();
            for(int i = 0; i < count; i++)
            {
                if(reader.w() == 1)
                {
                    path = (new StringBuilder(path)).Append(".[").Append(i).Append("]").ToString();
                    reader.s(path);
                    string itemPath = (new StringBuilder(xpath)).Append("[").Append(i).Append("]").ToString();
                    if(reader.w() == 1 || reader.w() == 0)
                        AddJsonValues(reader, path, itemPath);
                    else
                        AddXPathValue(itemPath, reader.K(), ToValueKind(reader.w()));
                } else
                if(reader.w() == 0)
                {
                    reader.s((new StringBuilder(path)).Append(".[").Append(i).Append("]").ToString());
                    path = (new StringBuilder(path)).Append(".").Append(reader.N()).ToString();
                    string itemPath = (new StringBuilder(xpath)).Append("/").Append(reader.N()).ToString();
                    if(reader.w() == 1 || reader.w() == 0)
                        AddJsonValues(reader, path, itemPath);
                    else
                        AddXPathValue(itemPath, reader.K(), ToValueKind(reader.w()));
                }
                // The path was extended for this entry, so it is restored here. Otherwise the next
                // entry would build on the previous entry's path.
                path = jsonPath;
                reader.s(path);
            }
        }



        /// <summary>
        /// Reader codes 3, 4, 5 and 2 map to number, bool, null and string kinds. Any other code
        /// gives the default kind.
        /// </summary>
        private int ToValueKind(int kind)
        {
            switch(kind)
            {
            case 3:
                return JsonNodeBase<JsonNode>.ValueNumberKind;

            case 4:
                return JsonNodeBase<JsonNode>.ValueBoolKind;

            case 5:
                return JsonNodeBase<JsonNode>.ValueNullKind;

            case 2:
                return JsonNodeBase<JsonNode>.ValueStringKind;
            }
            return JsonNodeBase<JsonNode>.DefaultValueKind;
        }



        private void PadChildren(JsonNode node, int count, int kind)
        {
			// Adds null-valued children of the given kind until count is reached, so 1 child with
			// count 3 gains two. Nothing is added when the count is already reached.
			for (int k = node.GetChildren().GetCount(); k < count; k++)
			{
				JsonNode child = new JsonNode(kind, "", null, JsonNodeBase<JsonNode>.ValueNullKind);
				node.AddChild(child);
			}
        }



        private void AddIndexedNodes(int[] indexes, bool isLast, int kind, string value, int valueKind)
        {
			JsonNode child = null;
			// A node that is not yet an array is converted, and its old leaf value or its old
			// children become element 0.
			if (CurrentNode.GetNodeKind() != JsonNodeBase<JsonNode>.NodeArray)
			{
				if (CurrentNode.GetNodeKind() == JsonNodeBase<JsonNode>.NodeNone)
				{
					child = new JsonNode(JsonNodeBase<JsonNode>.NodeNone, "", CurrentNode.GetValue(), CurrentNode.GetValueKind());
				}
				else
				{
					child = new JsonNode(JsonNodeBase<JsonNode>.NodeObject, "", "", JsonNodeBase<JsonNode>.DefaultValueKind, CurrentNode.GetChildren());
				}
				CurrentNode.SetNodeKind(JsonNodeBase<JsonNode>.NodeArray);
				CurrentNode.ClearChildren();
				CurrentNode.AddChild(child);
				child = null;
			}

			// For each index, elements before it are padded. An index equal to the child count
			// appends a new element, and a smaller one descends into the existing element. For
			// example, "a[2]" on an empty array pads elements 0 and 1, then appends element 2 as
			// the leaf.
			for (int k = 0; k < indexes.Length; k++)
			{
				if (isLast)
				{
					PadChildren(CurrentNode, indexes[k], k == indexes.Length - 1 ? JsonNodeBase<JsonNode>.NodeNone : kind);
				}
				else
				{
					PadChildren(CurrentNode, indexes[k], k == indexes.Length - 1 ? JsonNodeBase<JsonNode>.NodeObject : kind);
				}
				if (indexes[k] == CurrentNode.GetChildren().GetCount())
				{
					if (k == indexes.Length - 1)
					{
						if (isLast)
						{
							child = null;
							// A null value is appended only with the null value kind. Otherwise
							// nothing is appended and the cursor stays on the array.
							if (!(value == null && valueKind != JsonNodeBase<JsonNode>.ValueNullKind))
							{
								child = new JsonNode(JsonNodeBase<JsonNode>.NodeNone, "", value, valueKind);
							}
						}
						else
						{
							child = new JsonNode(JsonNodeBase<JsonNode>.NodeObject, "", "");
						}
					}
					else
					{
						child = new JsonNode(kind, "", "");
					}
					if (child != null)
					{
						CurrentNode.AddChild(child);
						CurrentNode = child;
					}
				}
				else
				{
					CurrentNode = CurrentNode.GetChild(indexes[k]);
					if (k == indexes.Length - 1)
					{
						if (isLast)
						{
							// An existing element is overwritten only when it has no children.
							if (CurrentNode.GetChildren().GetCount() == 0)
							{
								CurrentNode.SetNodeKind(JsonNodeBase<JsonNode>.NodeNone);
								CurrentNode.SetValue(value);
								CurrentNode.SetValueKind(valueKind);
							}
						}
						else
						{
							CurrentNode.SetNodeKind(JsonNodeBase<JsonNode>.NodeObject);
						}
					}
					else
					{
						// An element that is followed by another index is turned into an array.
						CurrentNode.SetNodeKind(JsonNodeBase<JsonNode>.NodeArray);
					}
				}
			}
        }



        /// <summary>
        /// Reads one number per "]"-closed part, from the text after its '[', so "b[1][2]" gives 1
        /// and 2. A part that fails to parse throws a DetailedException, and a segment without ']'
        /// gives [-1].
        /// </summary>
        private int[] ParseIndexes(string segment)
        {
            int[] indexes;
            if(segment.IndexOf(']') > 0)
            {
                string[] parts = Utilities.SplitByCharOptions(segment, true, ']');
                indexes = new int[parts.Length];
                for(int i = 0; i < parts.Length; i++)
                    try
                    {
                        int start = parts[i].IndexOf('[');
                        indexes[i] = Utilities.ParseInt(parts[i].Substring(start + 1));
                    }
                    catch(System.Exception)
                    {
                        throw new DetailedException("JsonWriter Error", (new StringBuilder("Illegal XPath, predicate only supports indicies. XPath=")).Append(segment).ToString());
                    }
            } else
            {
                int[] none = {
                    -1
                };
                indexes = none;
            }
            return indexes;
        }



        /// <summary>
        /// Returns the text before the first '[', so "b[1]" gives "b". Without '[' the segment is
        /// returned unchanged.
        /// </summary>
        private string GetSegmentName(string segment)
        {
            if(segment.IndexOf('[') >= 0)
            {
                int i = segment.IndexOf('[');
                return StringSlicer.g(segment, 0, i);
            } else
            {
                return segment;
            }
        }



        /// <summary>
        /// Writes every root node into Output, which is reused on each call, passing IncludeRoot. A
        /// result that is exactly "[]" or "{}" becomes an empty string.
        /// </summary>
        public override string ToString()
        {
            Output.U(0);
            for(int i = 0; i < RootNodes.GetCount(); i++)
                ((JsonNode)RootNodes.GetItem(i)).WriteJson("", Output, IncludeRoot);

            if(!(new StringBuilder(Output.ToString())).ToString().Equals("[]") && !(new StringBuilder(Output.ToString())).ToString().Equals("{}"))
                return Output.ToString();
            else
                return "";
        }


    };



    internal class ColumnNameResolver : ITextTransform
	{
        protected internal ColumnNameResolver()
        {
            Translations = new TypedHashtable<string, string>();
        }



        /// <summary>
        /// A translation applies only for Localizer.JapaneseCulture and only when it is non-empty.
        /// In every other case the text is returned unchanged.
        /// </summary>
        public string Localize(string culture, string text)
        {
            string result = text;
			if (culture.Equals(Localizer.JapaneseCulture))
            {
                string translated = Translations.GetItem(text);
                if(!Utilities.IsNullOrEmpty(translated))
                    result = translated;
            }
            return result;
        }

		/// <summary>
		/// Builds the message through Localizer.CreateMessage, with the shared Instance as the text
		/// transform.
		/// </summary>
		public static DetailedException CreateError(string source, string message, params object[] args)
		{
			return Localizer.CreateMessage(Instance, source, message, args);
		}
        public static ColumnNameResolver Instance = new ColumnNameResolver();
        private TypedHashtable<string, string> Translations = null;
	}
}
