/*
 * Turns a stream of XML text into rows of columns grouped by element path. Text given to
 * ParseBuffer goes to a MetadataAdapter built around this object, which calls MarkIfExcluded for
 * each opening tag, WriteText for character data and CloseElement for each closing tag. Those
 * callbacks keep CurrentPath, its offset stack and the PathNames stack in step, and open a group
 * on the ColumnWriter when a path is listed in Elements or matches a RepeatedKeys pattern. Element
 * text and attributes become columns through EmitValue and EmitKeyValue, and FlushPending hands
 * finished rows to the script context. Errors raised inside callbacks are kept in LastError and
 * thrown at the next ParseBuffer or at Close; Initialize creates the parser, so it must run before
 * any text is parsed.
 */
using System;

namespace SqlFunctions
{
    internal class XmlStream : XmlStreamBase, ITextSink, IFileOperations
    {
        /// <summary>
        /// Checked by CheckMarkup before parsing, then set to null once it passes, so the check
        /// runs once per value.
        /// </summary>
        protected internal string PendingMarkup;

        /// <summary>
        /// Configured key paths after NormalizePath; the entry for a path, read with W, is passed
        /// to AddPrefixedColumn as its second argument.
        /// </summary>
        protected internal ColumnCollection ConvertedValues;

        /// <summary>
        /// When set, values and attributes with no configured key are still written into an open
        /// group with AddColumn.
        /// </summary>
        protected internal bool ArrayMode;

        /// <summary>
        /// Exact normalized paths whose opening tag starts a new group on the Writer.
        /// </summary>
        protected internal StringSet Elements;

        /// <summary>
        /// Normalized paths that contain WildcardMarker; ResolveRepeatedKey matches element paths
        /// against them.
        /// </summary>
        protected internal StringSet RepeatedKeys;

        /// <summary>
        /// When set, attributes are written as soon as the opening tag is handled.
        /// </summary>
        protected internal bool DeferEmit;

        protected internal string ExpectedRoot;

        protected internal string ProviderName;

        /// <summary>
        /// While the provider is not ready, text of an element at this path is kept in
        /// SavedBasePath for EnsureProvider.
        /// </summary>
        protected internal string PreviousPath;

        protected internal SqlTextBuilder CurrentText;

        /// <summary>
        /// Text the parent had gathered before a child tag began; CloseElement gives it back to
        /// CurrentText when the child ends.
        /// </summary>
        protected internal string SavedPath;

        /// <summary>
        /// Taken from the isEmpty flag of the opening tag; configured columns then get null instead
        /// of the text.
        /// </summary>
        protected internal bool OmitValue;

        protected internal SqlTextBuilder CurrentPath;

        protected internal bool HasValues;

        protected internal bool HasRepeatedKeys;

        protected internal bool HasIndexedKeys;

        protected internal ColumnCollection IndexedKeys;

        protected internal ColumnCollection ResolvedKeys;

        /// <summary>
        /// Paths of elements that had a child open while no parent text was pending; CloseElement
        /// does not write text for them.
        /// </summary>
        protected internal ColumnCollection SeenPaths;

        /// <summary>
        /// Set when the path list is empty or holds "/", so the whole document forms one group.
        /// </summary>
        protected internal bool HasRootOnly;

        protected internal string SavedBasePath;

        protected internal bool ProviderReady;

        protected internal IScriptContext ContextFactory;

        protected internal MetadataAdapter Parser;

        protected internal IScriptVisitor ResponseHandler;

        protected internal string CurrentKey;

        protected internal string LastElementName;

        protected internal string ElementName;

        private bool preserveWhitespace;

        /// <summary>
        /// Element names with sibling indexes, pushed and popped alongside CurrentPath.
        /// </summary>
        protected internal XmlStreamBase.NameStack PathNames;

        protected internal ColumnWriter Writer;

        private bool emitRepeatPath;

        /// <summary>
        /// Stored states of CurrentPath before each pushed segment; pathDepth indexes the top entry
        /// and -1 means empty.
        /// </summary>
        private int[] pathOffsets;

        private int pathDepth;
        /// <summary>
        /// Sets parser options, then sorts the configured paths in g into Elements and RepeatedKeys
        /// and resets the path state.
        /// </summary>
        public virtual void Initialize(RecordList<string> g)
        {
            this.Parser = new MetadataAdapter(this);
            this.Parser.SetSchemaMode(false);
            this.Parser.SetCaseSensitive(false);
            this.Parser.ResolveAlias("CacheContent=False");
            this.Parser.ResolveAlias("Charset=" + base.EncodingName);
            this.Parser.ResolveAlias("StringProcessingOptions=1");
            this.Parser.ResolveAlias("DisableEvalEntityEvent=True");
            this.Parser.ResolveAlias("PreserveWhitespace=" + this.preserveWhitespace);
            // With no paths given, the root "/" is used so the whole document becomes one group.
            bool flag = g.CountItems() == 0;
            if (flag)
            {
                this.Elements.Add("/");
                this.HasRootOnly = true;
            }
            else
            {
                using (ItemEnumerator<string> enumerator = g.CreateEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        string item = enumerator.Current;
                        string item2 = XmlStreamBase.NormalizePath(item, true);
                        flag = item2.IndexOf(XmlStreamBase.WildcardMarker) > 0;
                        if (flag)
                        {
                            this.RepeatedKeys.Add(item2);
                        }
                        else
                        {
                            this.Elements.Add(item2);
                            // The only normalized path of length 1 is "/", which turns on
                            // root-only grouping.
                            flag = item2.Length == 1;
                            if (flag)
                            {
                                this.HasRootOnly = true;
                            }
                        }
                    }
                }
            }
            this.Writer.Reset();
            this.CurrentPath.C(0);
            // Starts with room for 64 nesting levels; GrowPathOffsets doubles it when full.
            this.pathOffsets = new int[64];
            this.pathDepth = -1;
            this.HasValues = (this.ConvertedValues != null && this.ConvertedValues.e() > 0);
            this.HasRepeatedKeys = (this.RepeatedKeys != null && this.RepeatedKeys.F() > 0);
        }
        /// <summary>
        /// Resets the parser; ResetState calls this.
        /// </summary>
        public void Finish()
        {
            this.Parser.Reset();
        }

        /// <summary>
        /// Throws a "500" error when PendingMarkup does not contain the text built by StringUtil.sR
        /// from ExpectedRoot and "xml"; a passing value is cleared so later buffers skip the check.
        /// </summary>
        private void CheckMarkup()
        {
            bool flag = this.PendingMarkup != null && !this.PendingMarkup.Contains(StringUtil.sR(this.ExpectedRoot, "xml"));
            if (flag)
            {
                throw NameResolver.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] {
					this.PendingMarkup
				});
            }
            flag = this.PendingMarkup != null;
            if (flag)
            {
                this.PendingMarkup = null;
            }
        }
        /// <summary>
        /// Raises any error stored by a callback from the previous buffer before parsing more, so
        /// processing stops at the first failed chunk.
        /// </summary>
        public void ParseBuffer(char[] chars, int startIndex, int count)
        {
            base.ThrowIfError();
            this.CheckMarkup();
            try
            {
                this.Parser.WriteChars(chars, startIndex, count);
            }
            catch (Exception ex)
            {
                // Parser messages containing "Invalid XML" are reworded as an unparsable response;
                // any other exception becomes a LogException with code "500" and the same text.
                if (StringUtil.qD(ex).Contains("Invalid XML"))
                {
                    throw NameResolver.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[] {
						StringUtil.qD(ex)
					});
                }
                throw new LogException("500", StringUtil.qD(ex));
            }
        }

        /// <summary>
        /// Ends the last open group and flushes its rows before the writer is reset; a stored
        /// callback error is thrown only after that flush.
        /// </summary>
        public virtual void Close()
        {
            if (this.Writer.HasCurrentNode() || this.Writer.HasRows())
            {
                this.Writer.ExitGroup();
                this.FlushPending();
            }
            this.Writer.Reset();
            base.ThrowIfError();
        }
        public virtual TypedHashtable<string, string> FlattenToDictionary()
        {
            throw new LogException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }
        public virtual TypedHashtable<string, string> GetFlatValues()
        {
            throw new LogException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }
        public virtual TypedHashtable<string, string> GetFlatMap()
        {
            throw new LogException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
        }

        public virtual void BeginObject(ColumnCollection cc)
        {
            this.SetValues(cc, true);
        }
         protected internal void SetValues(ColumnCollection cc, bool b)
        {
            this.ConvertedValues = this.ConvertProperties(cc, base.PreserveNames, b);
            // HasValues is judged on the given cc, not on the converted collection.
            this.HasValues = (cc != null && cc.e() > 0);
            bool flag = this.HasValues;
            if (flag)
            {
                IValueSource keys = this.ConvertedValues.G();
                while (keys.YO())
                {
                    string item = (string)keys.Yi();
                    flag = item.Contains("[@");
                    if (flag)
                    {
                        int num = item.LastIndexOf('/');
                        int num2 = item.Substring(num).IndexOf("[@");
                        // A filter in an earlier segment, as in "/a[@id=7]/b", gives -1 here and
                        // is not recorded.
                        flag = num2 > 0;
                        if (flag)
                        {
                            this.HasIndexedKeys = true;
                            if (this.IndexedKeys == null)
                                this.IndexedKeys = new ColumnCollection();
                            this.IndexedKeys.o(item.Substring(0, num + num2), "");
                        }
                    }
                }
            }
        }

        public virtual void StartAggregate(bool b)
        {
            throw new LogException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }
        public virtual void AggregateObject(ColumnCollection cc)
        {
            throw new LogException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
        }

        /// <summary>
        /// Character data for the current element; after an error every further callback does
        /// nothing.
        /// </summary>
        public virtual void WriteText(string chars)
        {
            bool flag = base.LastError != null;
            if (!flag)
            {
                try
                {
                    this.CurrentText.Ym(chars);
                }
                catch (Exception ex)
                {
                    base.LastError = ex;
                }
            }
        }
        /// <summary>
        /// Handles an opening tag: saves parent text, records the parent as having children, opens
        /// any group the new path calls for, then pushes the element onto both path stacks.
        /// </summary>
        public virtual void MarkIfExcluded(string nameSpaceUri, string localName, string qName, bool isEmpty)
        {
            bool flag = base.LastError != null;
            if (!flag)
            {
                // Parent text seen before this child is parked in SavedPath so the child's own
                // text starts fresh.
                if (this.CurrentText.U() > 0)
                {
                    this.SavedPath = this.CurrentText.ToString();
                    this.CurrentText.C(0);
                    this.OmitValue = false;
                }
                this.OmitValue = isEmpty;
                try
                {
                    // The offset stack is grown one step before it would overflow, since PushPath
                    // writes at pathDepth + 1.
                    flag = this.pathDepth == this.pathOffsets.Length - 1;
                    if (flag)
                    {
                        this.GrowPathOffsets();
                    }
                    // A namespace prefix is dropped, so "ns:item" is tracked as "item".
                    int num = localName.IndexOf(':');
                    flag = num > 0;
                    if (flag)
                    {
                        this.ElementName = localName.Substring(num + 1);
                    }
                    else
                    {
                        this.ElementName = localName;
                    }
                    this.PathNames.Push(this.ElementName);
                    flag = this.SavedPath == null;
                    if (flag)
                    {
                        // CurrentPath has not been extended yet, so CurrentKey is the parent's
                        // path.
                        this.CurrentKey = this.CurrentPath.ToString();
                        flag = !this.SeenPaths.Contains(this.CurrentKey);
                        if (flag)
                        {
                            this.SeenPaths.o(this.CurrentKey, "");
                        }
                        // Inside a wildcard group the parent path still ends in the marker, so the
                        // concrete sibling path is also marked; with LastElementName "row",
                        // "/rows/%" also marks "/rows/row".
                        flag = (this.HasRepeatedKeys && this.Writer.GetCurrentPath().Equals(this.CurrentKey) && this.CurrentKey.EndsWith("/" + XmlStreamBase.WildcardMarker));
                        if (flag)
                        {
                            string siblingKey = this.CurrentKey.Substring(0, this.CurrentKey.Length - 1) + this.LastElementName;
                            this.SeenPaths.o(siblingKey, "");
                        }
                    }
                    else
                    {
                        // When the parent does have text and this child is empty, the parent's
                        // mark is removed so its text can still be written.
                        flag = isEmpty && this.SeenPaths.ContainsKey(this.CurrentPath.ToString());
                        if (flag)
                        {
                            this.SeenPaths.Remove(this.CurrentPath.ToString());
                        }
                    }
                    // In root-only mode the first tag at the top level opens the "/" group.
                    flag = (this.HasRootOnly && !this.Writer.HasCurrentNode() && this.CurrentPath.U() == 0);
                    if (flag)
                    {
                        this.Writer.EnterGroup("/");
                    }
                    this.PushPath("/" + this.ElementName);
                    string path = this.CurrentPath.ToString();
                    bool flag3 = this.HasRepeatedKeys;
                    if (flag3)
                    {
                        string repeatedPath = this.ResolveRepeatedKey(path);
                        flag3 = !StringUtil.Xh(repeatedPath);
                        if (flag3)
                        {
                            // A new group is opened only when the Writer is not already at this
                            // pattern, so consecutive matching siblings are flushed one row at a
                            // time.
                            if (!this.Writer.GetCurrentPath().Equals(repeatedPath))
                            {
                                this.FlushPending();
                                this.Writer.EnterGroup(repeatedPath);
                                bool flag5 = this.emitRepeatPath;
                                if (flag5)
                                {
                                    SqlTextBuilder builder = new SqlTextBuilder();
                                    for (int i = 0; i < this.PathNames.Count(); i++)
                                    {
                                        builder.Ym("/").Ym(this.PathNames.NameAt(i));
                                    }
                                    this.Writer.AddPrefixedColumn(repeatedPath + "[_repeatpath]", "_repeatpath", builder.ToString());
                                    this.Writer.AddPrefixedColumn(repeatedPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringUtil.os(repeatedPath, "%", "*"));
                                }
                                // CurrentPath becomes the pattern itself, so child paths are built
                                // under it, such as "/rows/%/name", and match configured keys
                                // written with the marker.
                                this.CurrentPath.C(0);
                                this.CurrentPath.Ym(repeatedPath);
                                int num2 = -1;
                                this.pathDepth = -1;
                                // The offset stack is rebuilt from the '/' positions of the
                                // pattern so PopPath unwinds it; for "/rows/%" the entries are 0
                                // and 5 and pathDepth ends at 1.
                                do
                                {
                                    num2++;
                                    num2 = repeatedPath.IndexOf('/', num2);
                                    flag5 = num2 >= 0;
                                    if (flag5)
                                    {
                                        this.pathDepth++;
                                        this.pathOffsets[this.pathDepth] = num2;
                                    }
                                }
                                while (num2 >= 0);
                                this.LastElementName = this.ElementName;
                            }
                        }
                    }
                    // Exact matches flush rows from the previous group before entering the new
                    // one.
                    flag = this.Elements.Contains(path);
                    if (flag)
                    {
                        this.FlushPending();
                        flag = (this.emitRepeatPath && !this.Writer.GetCurrentPath().Equals(path));
                        if (flag)
                        {
                            this.Writer.EnterGroup(path);
                            this.Writer.AddPrefixedColumn(path + "[_repeatpath]", "_repeatpath", path);
                        }
                        else
                        {
                            this.Writer.EnterGroup(path);
                        }
                    }
                    flag = this.DeferEmit;
                    if (flag)
                    {
                        this.WriteAttributes();
                    }
                }
                catch (Exception ex)
                {
                    base.LastError = ex;
                }
            }
        }
        /// <summary>
        /// Handles a closing tag: writes the element's text unless it had children, closes the
        /// group it opened, and pops both path stacks, giving parent text back from SavedPath.
        /// </summary>
        public virtual void CloseElement(string nameSpaceUri, string localName, string qName, bool isEmpty)
        {
            bool flag = base.LastError != null;
            if (!flag)
            {
                flag = (localName.IndexOf(':') > 0);
                if (flag)
                {
                    this.ElementName = localName.Substring(localName.IndexOf(':') + 1);
                }
                else
                {
                    this.ElementName = localName;
                }
                string path = this.CurrentPath.ToString();
                bool flag2 = false;
                // When this element opened the current group, its text is written only if it had
                // no children, and flag2 stops a second write below.
                flag = (this.Writer.HasCurrentNode() && path.Equals(this.Writer.GetCurrentPath()));
                if (flag)
                {
                    try
                    {
                        flag = !this.SeenPaths.ContainsKey(path);
                        if (flag)
                        {
                            this.WriteValue(this.ElementName);
                        }
                        this.Writer.ExitGroup();
                        flag2 = true;
                    }
                    catch (Exception ex)
                    {
                        base.LastError = ex;
                    }
                }
                // Closing the outermost element writes or flushes what is left and pops without
                // the checks below.
                flag = this.pathDepth == 0;
                if (flag)
                {
                    try
                    {
                        if (this.HasRootOnly && this.Writer.HasCurrentNode())
                        {
                            this.WriteValue(this.ElementName);
                        }
                        else
                        {
                            this.FlushPending();
                        }
                        this.OmitValue = false;
                        this.CurrentText.C(0);
                        this.PathNames.Pop();
                        this.PopPath();
                        return;
                    }
                    catch (Exception ex)
                    {
                        base.LastError = ex;
                    }
                }
                else
                {
                    // Under a wildcard group, a concrete sibling path marked in MarkIfExcluded
                    // means the element had children, so no value is written.
                    flag = (this.HasRepeatedKeys && path.EndsWith("/" + XmlStreamBase.WildcardMarker));
                    if (flag)
                    {
                        if (this.SeenPaths.ContainsKey(path.Substring(0, path.Length - 1) + this.ElementName))
                        {
                            this.PathNames.Pop();
                            this.PopPath();
                            return;
                        }
                    }
                    else
                    {
                        flag = this.SeenPaths.ContainsKey(path);
                        if (flag)
                        {
                            // A marked element is still written when CurrentText.U() is not zero,
                            // and its mark is removed; otherwise it is popped with no value.
                            flag = (this.CurrentText.U() != 0);
                            if (flag)
                            {
                                this.SeenPaths.Remove(path);
                            }
                            else
                            {
                                this.PathNames.Pop();
                                this.PopPath();
                                return;
                            }
                        }
                    }
                }
                try
                {
                    flag = !flag2;
                    if (flag)
                    {
                        this.WriteValue(this.ElementName);
                    }
                }
                catch (Exception ex)
                {
                    base.LastError = ex;
                }
                this.OmitValue = false;
                this.CurrentText.C(0);
                // The parent's parked text is put back so later text of the parent joins it.
                flag = (this.SavedPath != null);
                if (flag)
                {
                    this.CurrentText.Ym(this.SavedPath);
                    this.SavedPath = null;
                }
                // These pops must mirror the pushes in MarkIfExcluded or CurrentPath and PathNames
                // drift apart.
                this.PathNames.Pop();
                this.PopPath();
            }
        }
        /// <summary>
        /// Sends the prefix argument to CurrentText the same way WriteText sends character data.
        /// </summary>
        public void WriteAttributeValue(string namespaceUri, string prefix)
        {
            if (base.LastError != null)
            {
                return;
            }
            this.CurrentText.Ym(prefix);
        }

        /// <summary>
        /// The remaining parser events are accepted and ignored, so they add nothing to the output.
        /// </summary>
        public void OnEvdefen(string text)
        {
        }
        public void OnWhitespace(int charVal, string entityRef)
        {
        }
        public void OnEntityList(string piName, string[] values)
        {
        }
        public void OnProcessingInstruction(string comments)
        {
        }

        public void OnDeclaration(string value)
        {
        }
        public void OnEntity(string entityRef)
        {
        }
        public void OnAttribute(string parentPath, string ancestorPath)
        {
        }
        public void OnComment(string directive)
        {
        }

        /// <summary>
        /// Writes each attribute of the current tag under a key of CurrentPath, "@" and the
        /// attribute name, such as "/a/b@id"; the parser's type-name slot supplies the value.
        /// </summary>
        protected internal virtual void WriteAttributes()
        {
            for (int i = 0; i < this.Parser.GetColumnCount(); i++)
            {
                string key = this.CurrentPath.ToString() + "@" + this.Parser.GetColumnLabelAt(i);
                this.EmitIndexedAttributes(key, i);
                this.EmitAttribute(key, this.Parser.GetColumnLabelAt(i), this.Parser.GetColumnTypeName(i));
            }
        }

        protected internal virtual void EmitIndexedAttributes(string parentpath, int i)
        {
            if (this.HasIndexedKeys && this.IndexedKeys.ContainsKey(parentpath))
            {
                for (int j = 0; j < this.Parser.GetColumnCount(); j++)
                {
                    bool flag2 = i == j;
                    if (!flag2)
                    {
                        string filter = "[@" + this.Parser.GetColumnLabelAt(j) + "=" + this.Parser.GetColumnTypeName(j) + "]";
                        string key = parentpath + filter;
                        flag2 = this.ConvertedValues.ContainsKey(key);
                        if (flag2)
                        {
                            this.EmitKeyValue(key, this.Parser.GetColumnLabelAt(i), this.Parser.GetColumnTypeName(i), true);
                        }
                    }
                }
            }
        }
        protected internal virtual void WriteValue(string nodeName)
        {
            this.EmitValue(nodeName, false);
        }
        /// <summary>
        /// With b set, only the configured-key lookup runs; the ArrayMode branch is skipped.
        /// </summary>
        protected internal virtual void EmitValue(string nodeName, bool b)
        {
            string path = this.CurrentPath.ToString();
            // Before the provider is ready, text at PreviousPath is captured for EnsureProvider.
            bool flag = !this.ProviderReady && !StringUtil.Xh(this.PreviousPath) && this.PreviousPath.Equals(path);
            if (flag)
            {
                this.SavedBasePath = this.CurrentText.ToString();
            }
            flag = (this.HasValues && this.ConvertedValues.ContainsKey(path));
            if (flag)
            {
                // Configured keys get the stored column name, and null in place of the text for
                // empty tags.
                this.Writer.AddPrefixedColumn(path, (string)this.ConvertedValues.W(path), this.OmitValue ? null : this.CurrentText.ToString());
            }
            else
            {
                flag = (this.ArrayMode && !b && this.Writer.HasCurrentNode());
                if (flag)
                {
                    flag = (this.HasRepeatedKeys && this.RepeatedKeys.Contains(path) && path.EndsWith("/" + XmlStreamBase.WildcardMarker));
                    if (flag)
                    {
                        // The trailing marker is swapped for the element name, so "/rows/%" with
                        // "row" is written as "/rows/row".
                        path = path.Substring(0, path.Length - 1) + nodeName;
                    }
                    this.Writer.AddColumn(path, this.CurrentText.ToString());
                }
            }
        }
        protected internal virtual void EmitAttribute(string parentpath, string attribute, string attributeValue)
        {
            this.EmitKeyValue(parentpath, attribute, attributeValue, false);
        }
        /// <summary>
        /// Writes one attribute: configured keys first, otherwise into an open group in ArrayMode;
        /// b set skips the ArrayMode branch.
        /// </summary>
        protected internal virtual void EmitKeyValue(string parentpath, string attribute, string attributeValue, bool b)
        {
            string columnName = null;
            bool flag = this.HasValues && this.ConvertedValues.ContainsKey(parentpath);
            if (flag)
            {
                this.Writer.AddPrefixedColumn(parentpath, (string)this.ConvertedValues.W(parentpath), attributeValue);
            }
            else
            {
                flag = (this.ArrayMode && !b && this.Writer.HasCurrentNode());
                if (flag)
                {
                    flag = (this.HasRepeatedKeys && parentpath.Contains(XmlStreamBase.WildcardMarker));
                    if (flag)
                    {
                        // An attribute directly on the repeated element keeps its bare name as
                        // column name; deeper ones pass null.
                        flag = parentpath.StartsWith(this.Writer.GetCurrentPath() + "@");
                        if (flag)
                        {
                            columnName = attribute;
                        }
                        parentpath = StringUtil.os(parentpath, XmlStreamBase.WildcardMarker, "");
                    }
                    this.Writer.AddPrefixedColumn(parentpath, columnName, attributeValue);
                }
            }
        }
        /// <summary>
        /// Records the builder state before the segment so PopPath can return to it.
        /// </summary>
        protected internal void PushPath(string tagName)
        {
            this.pathDepth++;
            this.pathOffsets[this.pathDepth] = this.CurrentPath.U();
            this.CurrentPath.Ym(tagName);
        }
        protected internal void PopPath()
        {
            // Popping an empty stack does nothing, so an extra closing call cannot drive pathDepth
            // below -1.
            bool flag = this.pathDepth < 0;
            if (!flag)
            {
                this.CurrentPath.C(this.pathOffsets[this.pathDepth]);
                this.pathDepth--;
            }
        }

        /// <summary>
        /// Drains the Writer one row at a time, wrapping each in a result item with the column map
        /// and passing it to ResponseHandler or, when none is set, to PushResult.
        /// </summary>
        protected internal virtual void FlushPending()
        {
            while (this.Writer.HasRows())
            {
                this.EnsureProvider();
                IValueNode item = this.ContextFactory.GetResultItem();
                item.SetFlag(true);
                item.SetValueRows(this.Writer.TakeRow());
                item.SetHashtable(this.Writer.GetColumnMap());
                if (this.ResponseHandler == null)
                {
                    this.ContextFactory.PushResult();
                }
                else
                {
                    this.ResponseHandler.ProcessResponse(this.ContextFactory);
                }
            }
        }
        /// <summary>
        /// Runs once: after ProviderReady is set, later flushes skip it and EmitValue stops
        /// capturing SavedBasePath.
        /// </summary>
        protected internal void EnsureProvider()
        {
            bool flag = this.ProviderReady || StringUtil.Xh(this.SavedBasePath);
            if (!flag)
            {
                IKeyedAction action = (IKeyedAction)this.ContextFactory.GetContextObject("PAGEPROVIDER");
                action.ApplyState(StringUtil.Kw(this.ProviderName, this.SavedBasePath));
                this.ProviderReady = true;
            }
        }
        /// <summary>
        /// Doubles capacity, 64 to 128, copying the entries up to pathDepth.
        /// </summary>
        private void GrowPathOffsets()
        {
            int num = this.pathOffsets.Length * 2;
            int[] array = new int[num];
            for (int i = 0; i <= this.pathDepth; i++)
            {
                array[i] = this.pathOffsets[i];
            }
            this.pathOffsets = array;
        }

        /// <summary>
        /// Returns the first RepeatedKeys pattern that StringUtil.Of accepts for the path, caching
        /// hits in ResolvedKeys; misses are not cached, so each one scans the list again.
        /// </summary>
        private string ResolveRepeatedKey(string qx)
        {
            bool flag = this.ResolvedKeys.ContainsKey(qx);
            string result;
            if (flag)
            {
                result = (string)this.ResolvedKeys.W(qx);
            }
            else
            {
                for (int i = 0; i < this.RepeatedKeys.F(); i++)
                {
                    bool flag2 = StringUtil.Of((string)this.RepeatedKeys.b(i), qx);
                    if (flag2)
                    {
                        // A pattern ending in the marker matches only a path with the same number
                        // of '/' characters.
                        flag2 = !(((string)this.RepeatedKeys.b(i)).EndsWith(XmlStreamBase.WildcardMarker) && !this.HasSameDepth(qx, (string)this.RepeatedKeys.b(i)));
                        if (flag2)
                        {
                            this.ResolvedKeys.o(qx, this.RepeatedKeys.b(i));
                            result = (string)this.RepeatedKeys.b(i);
                            return result;
                        }
                    }
                }
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Compares counts of '/' characters; "/rows/row" and "/rows/%" both have two and match,
        /// while "/rows/row/x" has three and does not.
        /// </summary>
        private bool HasSameDepth(string qx, string px)
        {
            int num = -1;
            int num2 = -1;
            for (int i = 0; i < qx.Length; i++)
            {
                if (qx[i] == '/')
                {
                    num++;
                }
            }
            for (int i = 0; i < px.Length; i++)
            {
                if (px[i] == '/')
                {
                    num2++;
                }
            }
            bool result = num == num2;
            return result;
        }
        /// <summary>
        /// These four methods map interface calls onto ParseBuffer, Finish and Close.
        /// </summary>
        public void WriteChars(char[] c)
        {
            this.ParseBuffer(c, 0, c.Length);
        }
        public void WriteBuffer(char[] c, int start, int len)
        {
            this.ParseBuffer(c, start, len);
        }
        public void ResetState()
        {
            this.Finish();
        }
        public void Complete()
        {
            this.Close();
        }

        public static int DefaultStyle = ColumnWriter.NullOmit;

        public static int AlternateStyle = ColumnWriter.NullWrite;
    }
}
