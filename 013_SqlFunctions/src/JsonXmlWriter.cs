/*
 * Receives XML stream events and turns element text and attributes into rows through a
 * RecordFlattener (writer). Begin sorts the requested paths into plain and wildcard lists and
 * resets path state; WriteRecord supplies the filter map of paths to column names. During parsing,
 * WriteStartElement and WriteEndElement keep currentPath, pathOffsets and nameStack in step, and
 * text collects in buffer. When an element matches a requested path, pending rows are flushed and
 * the flattener moves to that path, and matching values are written as columns. Finish flushes the
 * rest and rethrows any exception the handlers stored in Error.
 */
using System;


namespace SqlFunctions
{
    internal class JsonXmlWriter : JsonWriterBase, IXmlStreamSink
    {
        public static int DefaultJoinMode = RecordFlattener.JoinMode;

        public static int DefaultCollectMode = RecordFlattener.CollectMode;

        /// <summary>
        /// Normalized filter paths mapped to column names, built by ProcessRecord; hasFilter
        /// records whether it has entries.
        /// </summary>
        protected internal PropertyMap PathMap;
        protected internal bool useRootPrefix;

        /// <summary>
        /// Requested paths without a wildcard, compared by exact string; "/" stands for the root.
        /// </summary>
        protected internal CountedList plainPaths;

        protected internal CountedList wildcardPaths;

        protected internal bool emitRepeats;

        private bool preserveWhitespace;

        private bool emitRepeatPath;

        protected internal string pageBaseUrl;

        protected internal string rootPath;

        protected internal JsonWriterBase.PathStack nameStack;

        protected internal RecordFlattener writer;

        protected internal TextBuilder buffer;

        /// <summary>
        /// Text an element already had when a child element started; it is put back into buffer
        /// when that child's end event reaches the final cleanup.
        /// </summary>
        protected internal string savedBuffer;

        /// <summary>
        /// Set for empty elements, so filter matches write a null value instead of the buffer text.
        /// </summary>
        protected internal bool suppressValue;

        protected internal TextBuilder currentPath;

        /// <summary>
        /// Builder positions recorded by PushPath at each depth, used by PopPath; pathDepth is -1
        /// when no element is open.
        /// </summary>
        private int[] pathOffsets;

        private int pathDepth;

        protected internal bool hasFilter;

        protected internal bool hasWildcards;

        protected internal bool hasAttributes;

        protected internal PropertyMap attributeMap;

        /// <summary>
        /// Remembers wildcard matches per path; misses are not stored and are rescanned each time.
        /// </summary>
        protected internal PropertyMap filterCache;

        /// <summary>
        /// Holds paths of elements that have seen a child element start. WriteEndElement skips
        /// flushing their own text.
        /// </summary>
        protected internal PropertyMap emittedPaths;

        protected internal bool hasRootPath;

        /// <summary>
        /// Text captured at rootPath, written once to the page provider before the first row is
        /// delivered.
        /// </summary>
        protected internal string pendingContent;

        protected internal bool pageWritten;

        protected internal ISchemaEditor resultContext;

        protected internal ConnectionBridge parameters;

        protected internal IJsonSink resultHandler;

        protected internal string currentPathKey;

        protected internal string lastElementName;

        protected internal string elementName;

        /// <summary>
        /// Begin must precede the parse events. An empty path list means the root "/". hasFilter is
        /// recomputed from whatever PathMap holds at this point, so a WriteRecord made earlier
        /// still counts.
        /// </summary>
        public virtual void Begin(ItemList<string> paths)
        {
            this.parameters = new ConnectionBridge((IXmlStreamSink)this);

            this.parameters.SetOptionDk(false);
            this.parameters.SetOptionDb(false);
            this.parameters.ResolveName("CacheContent=False");
            this.parameters.ResolveName("Charset=" + this.Charset);

            this.parameters.ResolveName("StringProcessingOptions=1");

            this.parameters.ResolveName("DisableEvalEntityEvent=True");

            this.parameters.ResolveName("PreserveWhitespace=" + this.preserveWhitespace);

            if (paths.CountItems() == 0)
            {
                this.plainPaths.Add("/");
                this.hasRootPath = true;
            }
            else
            {
                using (SourceEnumerator<string> enumerator = paths.GetTypedEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        string path = enumerator.Current;
                        // Normalized with zero indexes removed. Since the result starts with '/',
                        // a wildcard counts only from position 1 on, as in "/%".
                        string normalized = JsonWriterBase.NormalizePath(path, true);

                        if (normalized.IndexOf(JsonWriterBase.WildcardChar) > 0)
                        {
                            this.wildcardPaths.Add((object)normalized);
                        }
                        else
                        {
                            this.plainPaths.Add((object)normalized);
                            if (normalized.Length == 1)
                            {
                                this.hasRootPath = true;
                            }
                        }
                    }
                }
            }

            this.writer.Reset();

            this.currentPath.U(0);
            this.pathOffsets = new int[64];
            this.pathDepth = -1;
            this.hasFilter = this.PathMap != null && this.PathMap.GetCount() > 0;
            this.hasWildcards = this.wildcardPaths != null && this.wildcardPaths.GetCount() > 0;

        }

        /// <summary>
        /// Only when the flattener still has an open path or queued rows are they closed and
        /// delivered. The flattener is reset either way, and any exception stored during parsing is
        /// thrown last.
        /// </summary>
        public virtual void Finish()
        {
            bool done = !this.writer.HasParent() && !this.writer.HasPendingRows();
            if (!done)
            {
                this.writer.ExitPath();
                this.FlushResults();
            }

            this.writer.Reset();
            this.ThrowIfError();
        }

        /// <summary>
        /// The flatten and aggregate entry points always throw here.
        /// </summary>
        public virtual TypedHashtable<string, string> GetFlattened()
        {
            throw new DetailedException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual TypedHashtable<string, string> GetAggregated()
        {
            throw new DetailedException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual void WriteRecord(PropertyMap record)
        {
            this.ProcessRecord(record, true);
        }

        protected internal void ProcessRecord(PropertyMap record, bool removeZeroIndex)
        {
            this.PathMap = this.BuildKeyMap(record, this.LowerCaseKeys, removeZeroIndex);
            this.hasFilter = record != null && record.GetCount() > 0;
            if (this.hasFilter)
            {
                for (IObjectHolder keys = this.PathMap.GetKeys(); keys.IsDirty(); )
                {
                    string key = (string)keys.GetObject();
                    if (key.Contains("[@"))
                    {
                        int slash = key.LastIndexOf('/');
                        int predicate = StringSlicer.c(key, slash).IndexOf("[@");
                        if (predicate > 0)
                        {
                            this.hasAttributes = true;
                            if (this.attributeMap == null)
                            {
                                this.attributeMap = new PropertyMap();
                            }

                            this.attributeMap.ReplaceValue(StringSlicer.g(key, 0, slash + predicate), "");
                        }
                    }
                }
            }
        }

        public virtual void SetAggregate(bool aggregate)
        {
          throw new DetailedException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        public virtual void Aggregate(PropertyMap record)
        {
           throw new DetailedException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        /// <summary>
        /// The text goes to buffer, which FlushValue reads when the element ends.
        /// </summary>
        public virtual void WriteText(string text)
        {
            if (this.Error != null)
            {
                return;
            }

            try
            {
                this.buffer.uS(text);
            }
            catch (Exception ex)
            {
                this.Error = ex;
            }
        }

        public virtual void WriteStartElement(string namespaceUri, string qualifiedName, string localName, bool isEmpty)
        {
            int colon;
            string path, wildcardPath;
            TextBuilder repeatPath;
            int i, slash;

            if (this.Error != null)
            {
                return;
            }

            // Text already present when a child starts is mixed content; it is kept aside so that
            // the child's own text starts from an empty buffer.
            if (this.buffer.B() > 0)
            {
                this.savedBuffer = this.buffer.ToString();
                this.buffer.U(0);
                this.suppressValue = false;
            }

            this.suppressValue = isEmpty;
            try
            {
                // The offsets array is grown before PushPath would write one slot past its end.
                if (this.pathDepth == this.pathOffsets.Length - 1)
                {
                    this.GrowOffsets();
                }

                colon = qualifiedName.IndexOf(':');
                // A namespace prefix is dropped ("ns:item" becomes "item"); a colon at position 0
                // leaves the name unchanged.
                if (colon > 0)
                {
                    this.elementName = StringSlicer.c(qualifiedName, colon + 1);
                }
                else
                {
                    this.elementName = qualifiedName;
                }

                this.nameStack.Push(this.elementName);

                path = null;

                // With no saved text, the parent path is marked as having a child, so its end
                // event will not flush it as a value. The parent is not marked when it had mixed
                // text.
                if (this.savedBuffer == null)
                {
                    this.currentPathKey = this.currentPath.ToString();
                    if (!this.emittedPaths.Contains((object)this.currentPathKey))
                    {
                        this.emittedPaths.ReplaceValue(this.currentPathKey, "");
                    }

                    // When the flattener sits on a path ending in "/%", the concrete sibling path,
                    // built with lastElementName, is marked as well.
                    if (this.hasWildcards && this.writer.GetCurrentPath().Equals(this.currentPathKey) && this.currentPathKey.EndsWith("/" + JsonWriterBase.WildcardChar))
                    {
                        path = StringSlicer.g(this.currentPathKey, 0, this.currentPathKey.Length - 1) + this.lastElementName;
                        this.emittedPaths.ReplaceValue(path, "");
                    }
                }

                // With a root request, the flattener is moved to "/" at the very first element.
                if (this.hasRootPath && !this.writer.HasParent() && this.currentPath.B() == 0)
                {
                    this.writer.PushPath("/");
                }

                this.PushPath("/" + this.elementName);
                path = this.currentPath.ToString();

                if (this.hasWildcards)
                {
                    wildcardPath = this.FindWildcardPath(path);
                    if (!Utilities.IsNullOrEmpty(wildcardPath))
                    {
                        if (!this.writer.GetCurrentPath().Equals(wildcardPath))
                        {
                            // Rows gathered under the previous match are delivered before the
                            // flattener moves to the new wildcard path.
                            this.FlushResults();
                            this.writer.PushPath(wildcardPath);

                            if (this.emitRepeatPath)
                            {
                                repeatPath = new TextBuilder();
                                for (i = 0; i < this.nameStack.Depth(); i++) {
                                    repeatPath.uS("/").uS(this.nameStack.NameAt(i));
                                }

                                // _repeatpath holds the actual element names from nameStack, and
                                // _wildcardrepeatpath holds the pattern shown with '*'.
                                this.writer.WriteValue(wildcardPath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
                                this.writer.WriteValue(wildcardPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", Utilities.ReplaceIfNotEmpty(wildcardPath, "%", "*"));
                            }

                            // currentPath is replaced by the pattern itself, and pathOffsets is
                            // rebuilt from its slashes. Example: "/r/%" has slashes at 0 and 2,
                            // giving offsets [0, 2] and pathDepth 1. Later pops therefore cut
                            // along the pattern.
                            this.currentPath.U(0);
                            this.currentPath.uS(wildcardPath);
                            slash = -1;
                            this.pathDepth = -1;
                            do {
                                slash++;
                                slash = wildcardPath.IndexOf('/', slash);
                                if (slash >= 0)
                                {
                                    this.pathDepth++;
                                    this.pathOffsets[this.pathDepth] = slash;
                                }

                            } while (slash >= 0);

                            this.lastElementName = this.elementName;
                        }
                    }
                }

                // For a plain match, pending rows are delivered first. The repeat-path column is
                // written only when the flattener was not already at this path.
                if (this.plainPaths.Contains((object)path))
                {
                    this.FlushResults();
                    if (!this.writer.GetCurrentPath().Equals(path))
                    {
                        this.writer.PushPath(path);
                        if (this.emitRepeatPath)
                        {
                            this.writer.WriteValue(path + "[_repeatpath]", "_repeatpath", path);
                        }
                    }
                    else
                    {
                        this.writer.PushPath(path);
                    }
                }

                if (this.emitRepeats)
                {
                    this.WriteRepeatAttributes();
                }
            }
            catch (Exception ex)
            {
                this.Error = ex;
            }
        }

        public virtual void WriteEndElement(string namespaceUri, string qualifiedName, string localName, bool isEmpty)
        {
            string path;
            bool exited;

            if (this.Error != null)
            {
                return;
            }

            if (qualifiedName.IndexOf(':') > 0)
            {
                this.elementName = StringSlicer.c(qualifiedName, qualifiedName.IndexOf(':') + 1);
            }
            else
            {
                this.elementName = qualifiedName;
            }

            path = this.currentPath.ToString();
            exited = false;
            // When the flattener sits on this element's path, the element's text is flushed unless
            // it had child elements, and then the path is exited. exited prevents a second flush
            // further down.
            if (this.writer.HasParent() && path.Equals(this.writer.GetCurrentPath()))
            {
                try
                {
                    if (!this.emittedPaths.ContainsKey((object)path))
                    {
                        this.FlushPath(this.elementName);
                    }

                    this.writer.ExitPath();
                    exited = true;
                }
                catch (Exception ex)
                {
                    this.Error = ex;
                }
            }

            // pathDepth 0 is the outermost open element. It is flushed as a value when a root path
            // is open; otherwise queued rows are delivered, and the handler returns after popping.
            if (this.pathDepth == 0)
            {
                try
                {
                    if (this.hasRootPath && this.writer.HasParent())
                    {
                        this.FlushPath(this.elementName);
                    }
                    else
                    {
                        this.FlushResults();
                    }

                    this.suppressValue = false;

                    this.buffer.U(0);

                    this.nameStack.Pop();
                    this.PopPath();
                    return;
                }
                catch (Exception ex)
                {
                    this.Error = ex;
                }
            }
            else
            {
                // Elements that had children are popped without flushing. For a path ending in
                // "/%", the check uses the concrete name path marked at start; for example, "/r/%"
                // closing "item" checks "/r/item".
                if (this.hasWildcards && path.EndsWith("/" + JsonWriterBase.WildcardChar))
                {
                    if (this.emittedPaths.ContainsKey((object)(StringSlicer.g(path, 0, path.Length - 1) + this.elementName)))
                    {
                        this.nameStack.Pop();
                        this.PopPath();
                        return;
                    }
                }
                else if (this.emittedPaths.ContainsKey((object)path))
                {
                    this.nameStack.Pop();
                    this.PopPath();
                    return;
                }
            }

            try
            {
                if (!exited)
                {
                    this.FlushPath(this.elementName);
                }
            }
            catch (Exception ex)
            {
                this.Error = ex;
            }

            this.suppressValue = false;

            // The buffer is cleared, then the parent's saved mixed text is put back.
            this.buffer.U(0);
            if (this.savedBuffer != null)
            {
                this.buffer.uS(this.savedBuffer);
                this.savedBuffer = null;
            }

            this.nameStack.Pop();
            this.PopPath();
        }

        /// <summary>
        /// The name is ignored; the value joins buffer like element text.
        /// </summary>
        public void WriteValue(string name, string value)
    	{
            if (this.Error != null)
            {
                return;
            }

            this.buffer.uS(value);
    	}

        /// <summary>
        /// Comments, whitespace, doctype, entity references, processing instructions, declarations,
        /// attribute values and namespaces are ignored.
        /// </summary>
        public void WriteComment(string text) {}

        public void WriteWhitespace(int kind, string text) { }

        public void WriteDocType(string name, string[] identifiers)
        {
        }

        public void WriteEntityRef(string name) { }

        public void WriteProcessingInstruction(string text) { }

        public void WriteDeclaration(string text) { }

        public void WriteAttributeValue(string name, string value) {}

        public void WriteNamespace(string name) {}

        protected internal virtual void WriteRepeatAttributes()
        {
            int count = this.parameters.CountParameters();
            for (int i = 0; i < count; i++)
            {
                string attributePath = this.currentPath.ToString() + "@" + this.parameters.GetParameterName(i);
                if (this.hasAttributes && this.attributeMap.ContainsKey((object)attributePath))
                {
                    for (int other = 0; other < count; other++)
                    {
                        if (i == other)
                        {
                            continue;
                        }

                        string predicate = "[@" + this.parameters.GetParameterName(other) + "=" + this.parameters.GetParameterScale(other) + "]";
                        string keyedPath = attributePath + predicate;
                        if (this.PathMap.ContainsKey((object)keyedPath))
                        {
                            this.WriteEntry(keyedPath, this.parameters.GetParameterName(i), this.parameters.GetParameterScale(i), true);
                        }
                    }
                }
                this.WriteAttributeEntry(attributePath, this.parameters.GetParameterName(i), this.parameters.GetParameterScale(i));
            }
        }

        protected internal virtual void FlushPath(string name)
        {
            this.FlushValue(name, false);
        }

        /// <summary>
        /// With a filter hit, the value is written under the mapped column. Otherwise, in
        /// root-prefix mode with an open flattener path, the text is written as an entry; a
        /// requested wildcard path ending in "/%" is rewritten using the element name first.
        /// </summary>
        protected internal virtual void FlushValue(string name, bool skipEntry)
        {
            string path = this.currentPath.ToString();
            if (!this.pageWritten && !Utilities.IsNullOrEmpty(this.rootPath) && this.rootPath.Equals(path))
            {
                this.pendingContent = this.buffer.ToString();
            }

            if (this.hasFilter && this.PathMap.ContainsKey((object)path))
            {
                this.writer.WriteValue(path, (string)this.PathMap.GetValue((object)path), this.suppressValue ? null : this.buffer.ToString());
            }
            else
            {
                if (this.useRootPrefix && !skipEntry && this.writer.HasParent())
                {
                    if (this.hasWildcards && this.wildcardPaths.Contains((object)path) && path.EndsWith("/" + JsonWriterBase.WildcardChar))
                    {
                        path = StringSlicer.g(path, 0, path.Length - 1) + name;
                    }
                    this.writer.WriteEntry(path, this.buffer.ToString());
                }
            }
        }

        protected internal virtual void WriteAttributeEntry(string path, string name, string value)
        {
            this.WriteEntry(path, name, value, false);
        }

        /// <summary>
        /// A filter hit uses the mapped column. In root-prefix mode, wildcard characters are
        /// removed from the path, and the column is the attribute name only when the path starts
        /// with the flattener's current path plus "@"; otherwise it is null.
        /// </summary>
        protected internal virtual void WriteEntry(string path, string name, string value, bool skipEntry)
        {
            string column = null;
            if (this.hasFilter && this.PathMap.ContainsKey((object)path))
            {
                this.writer.WriteValue(path, (string)this.PathMap.GetValue((object)path), value);
            }
            else
            {
                if (this.useRootPrefix && !skipEntry && this.writer.HasParent())
                {
                    if (this.hasWildcards && path.Contains(JsonWriterBase.WildcardChar))
                    {
                        if (path.StartsWith(this.writer.GetCurrentPath() + "@"))
                        {
                            column = name;
                        }
                        path = Utilities.ReplaceIfNotEmpty(path, JsonWriterBase.WildcardChar, "");
                    }
                    this.writer.WriteValue(path, column, value);
                }
            }
        }

        protected internal void PushPath(string segment)
        {
            this.pathDepth++;
            this.pathOffsets[this.pathDepth] = this.currentPath.B();
            this.currentPath.uS(segment);
        }

        /// <summary>
        /// PopPath on an empty path does nothing.
        /// </summary>
        protected internal void PopPath()
        {
            if (this.pathDepth < 0)
            {
                return;
            }

            this.currentPath.U(this.pathOffsets[this.pathDepth]);
            this.pathDepth--;
        }

        /// <summary>
        /// Each queued row is placed in the input item from resultContext together with the
        /// flattener's columns. It is then passed to resultHandler or, without one, counted. The
        /// page provider is written before the first row.
        /// </summary>
        protected internal virtual void FlushResults()
        {
            while (this.writer.HasPendingRows())
            {
                this.EnsurePageProvider();
                ResultRow row = this.resultContext.GetInputItem();
                row.uu(true);
                row.uG(this.writer.DequeueRow());
                row.uP(this.writer.GetColumns());
                if (this.resultHandler == null)
                {
                    this.resultContext.CountRows();
                }
                else
                {
                    this.resultHandler.nn(this.resultContext);
                }
            }
        }

        /// <summary>
        /// This runs at most once per writer, since pageWritten is set here and not reset, and only
        /// when pendingContent is nonempty.
        /// </summary>
        protected internal void EnsurePageProvider()
        {
            if (!this.pageWritten && !Utilities.IsNullOrEmpty(this.pendingContent))
            {
                IResetable provider = (IResetable)this.resultContext.GetContextObject("PAGEPROVIDER");
                provider.WriteLine(Utilities.FormatWithArg(this.pageBaseUrl, this.pendingContent));
                this.pageWritten = true;
            }
        }

        /// <summary>
        /// The array doubles, keeping entries 0 through pathDepth.
        /// </summary>
        private void GrowOffsets()
        {
            int size = this.pathOffsets.Length * 2;
            int[] offsets = new int[size];
            for (int i = 0; i <= this.pathDepth; i++)
            {
                offsets[i] = this.pathOffsets[i];
            }

            this.pathOffsets = offsets;
        }

        /// <summary>
        /// The first pattern in wildcardPaths order that matches wins. A pattern ending in the
        /// wildcard must also have the same depth as the path, so "/r/%" can match "/r/item" but
        /// not "/r/item/x".
        /// </summary>
        private string FindWildcardPath(string path)
        {
            int i;
            string match;
            if (this.filterCache.ContainsKey((object)path))
            {
                match = (string)this.filterCache.GetValue((object)path);
            }
            else {
                match = null;
                for (i = 0; i < this.wildcardPaths.GetCount(); i++)
                {
                    if (Utilities.MatchesWildcard((string)this.wildcardPaths.GetAt(i), path))
                    {
                        if (((string)this.wildcardPaths.GetAt(i)).EndsWith(JsonWriterBase.WildcardChar) && !this.SameDepth(path, (string)this.wildcardPaths.GetAt(i)))
                        {
                            continue;
                        }

                        this.filterCache.ReplaceValue(path, this.wildcardPaths.GetAt(i));
                        match = (string)this.wildcardPaths.GetAt(i);
                        break;
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Compares the counts of '/' characters; "/r/item" and "/r/%" both have two.
        /// </summary>
        private bool SameDepth(string first, string second)
        {
            int firstDepth = -1;
            int secondDepth = -1;
            int i;
            for (i = 0; i < first.Length; i++)
            {
                if (first[i] == '/')
                {
                    firstDepth++;
                }
            }

            for (i = 0; i < second.Length; i++)
            {
                if (second[i] == '/')
                {
                    secondDepth++;
                }
            }

            bool same = firstDepth == secondDepth;

            return same;
        }
    }
}
