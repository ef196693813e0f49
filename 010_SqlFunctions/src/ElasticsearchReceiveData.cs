/*
 * Three classes send requests to an Elasticsearch endpoint through the shared
 * ElasticsearchConnection2 base: one reads search or document results into rows, one samples
 * documents to find array fields and dotted field names, and one writes data with POST or PUT.
 * Each Apply reads its options from the script context, builds the URL from index, type, id and
 * command items, signs the request, sets up a response reader with path mappings, and runs an
 * HttpRequestEngine whose secondary sink is the object itself. ProcessResponse turns error fields
 * into a stored Failure, which Apply throws once the request ends. Field discovery instead
 * collects tokens through PushPathPart and PopPathPart and pushes one summary result after its
 * request.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Reads rows from a search, count or single-document request, optionally buffering early rows
    /// so column types can be worked out before any row is pushed.
    /// </summary>
    internal class ElasticsearchReceiveData: ElasticsearchConnection2, ITextSource, IScriptVisitor
    {
        /// <summary>
        /// Created lazily in ProcessResponse the first time a non-internal column is seen while
        /// Mode is not 0; it collects per-column types and is handed to WriteColumnMetadata.
        /// </summary>
        protected internal SettingsRegistry AttributeTypes;

        /// <summary>
        /// Returns an empty string; the other two classes implement GetText the same way.
        /// </summary>
        public string GetText()
        {
            string text = "";
            return text;
        }
        /// <summary>
        /// Builds and sends the request, then relies on ProcessResponse for each result row; a
        /// Failure recorded there is thrown here only after the engine has been reset.
        /// </summary>
        public void Apply(IScriptContext context)
        {
            this.Request = context;

            // Elapsed holds the esversion setting and is later compared with Version7 to choose
            // where the search total is read from.
            this.Elapsed = StringUtil.sf(this.Request.GetItemText("esversion"), DefaultVersion);
            string esIndex = StringUtil.sR(this.Request.GetItemText("esindex"), "");
            string esType = StringUtil.sR(this.Request.GetItemText("estype"), "");
            string docId = StringUtil.sR(this.Request.GetItemText("docid"), "");
            string apiCommand = StringUtil.sR(this.Request.GetItemText("apicommand"), "");
            // With querypassthrough the raw hit parser is used and rows go through the
            // PendingColumns path in ProcessResponse instead of the reader-driven path.
            this.QueryPassthrough = StringUtil.su(this.Request.GetItemText("querypassthrough"), false);
            // RowScanDepth is the number of passthrough rows whose values feed type resolution; 0
            // or less makes every column a string.
            this.RowScanDepth = StringUtil.sv(this.Request.GetItemText("rowscandepth"), 100);
            // Mode taken from pushschema: 1 buffers passthrough rows until types are known, 0
            // pushes each row at once; PushPendingRows resets it to 0.
            this.Mode = StringUtil.sv(this.Request.GetItemText("pushschema"), 0);
            this.FlattenObjects = StringUtil.su(this.Request.GetItemText("flattenobjects"), true);
            FlattenArrays = StringUtil.sv(this.Request.GetItemText("flattenarrays"), 0);
            // No default is applied to either id setting; ProcessResponse copies the IdColumn
            // value into IdColumnMap only when IdColumnMap is not null.
            IdColumn = this.Request.GetItemText("idcolumn");
            IdColumnMap = this.Request.GetItemText("idcolumnmap");
            LogFile = StringUtil.sR(this.Request.GetItemText("logfile"), null);
            Verbosity = StringUtil.sv(this.Request.GetItemText("verbosity"), 1);
            HttpRequestSettings settings = new HttpRequestSettings(this.Request.GetOutputItem());
            // The URL starts from the base URL of the output item; the pieces below are added in a
            // fixed order: prefix, index, type, then id or command.
            settings.ContentType("application/json"); SqlTextBuilder url = new SqlTextBuilder(GetBaseUrl(this.Request.GetOutputItem()));
            // The prefix is used only when Xh is false for searchurlprefix and the api command
            // contains _search, so a prefix given with _count or a document id is left out.
            if (!(StringUtil.Xh(this.Request.GetItemText("searchurlprefix")) || !StringUtil.sR(apiCommand, "").Contains("_search"))) {
                url.Ym(this.Request.GetItemText("searchurlprefix")).Ym("/");
            }
            if (!StringUtil.Xh(esIndex)) {
                url.Ym(StringUtil.XI(esIndex)).Ym("/");
            }
            if (!StringUtil.Xh(esType)) {
                url.Ym(StringUtil.XI(esType)).Ym("/");
            }
            // A document id takes precedence over the api command: when both are set only the id
            // branch runs, and no slash follows the id.
            if (!StringUtil.Xh(docId)) {
                url.Ym(StringUtil.XI(docId));
            } else if (!StringUtil.Xh(apiCommand)) {
                url.Ym(apiCommand);
            }
            // Names and values are matched by position, so the counts must agree; two names with
            // one value throws before any request is made.
            if (context.GetItemCount("QueryParamName") != context.GetItemCount("QueryParamValue"))
            {
                throw new LogException("ElasticsearchReceiveData", "You must specify an QueryParamName for each QueryParamValue, and vice versa.");
            }
            // For i = 0 the pieces are ?, name, =, value, and for later i the separator is &, so
            // two pairs a=1 and b=2 give ?a=1&b=2; values are passed as given.
            for (int i = 0; i < context.GetItemCount("QueryParamName"); i++)
            {
                if (i == 0)
                {
                    url.Ym("?");
                }
                else
                {
                    url.Ym("&");
                }
                url.Ym(context.GetItemTextAt("QueryParamName", i)).Ym("=").Ym(context.GetItemTextAt("QueryParamValue", i));
            }
            settings.Url(url.ToString());
            string requestData = StringUtil.sR(this.Request.GetItemText("requestdata"), "");
            // POST is signed when requestdata is set, GET otherwise; the same test picks
            // PostRequest or GetRequest below, so the signed method matches the one sent.
            SignAwsRequest(settings, this.Request.GetOutputItem(), url.ToString(), !StringUtil.Xh(requestData) ? "POST" : "GET", requestData);
            // Each call pairs path items with name items from the context into ResponsePathMap.
            this.AddParallelPairs(context, ResponsePathMap, "JSONResponsePath", "JSONResponseAttrName");
            this.AddParallelPairs(context, ResponsePathMap, "JSONResponseAggPath", "JSONResponseAggAttrName");
            this.AddParallelPairs(context, ResponsePathMap, "JSONResponseDocPath", "JSONResponseDocAttrName");
            // The fixed internal: names let ProcessResponse detect an error response and expose
            // the scroll id next to ordinary columns.
            ResponsePathMap.o("/json/status", "internal:ErrorStatus");
            ResponsePathMap.o("/json/error/root_cause/type", "internal:ErrorType");
            ResponsePathMap.o("/json/error/root_cause/reason", "internal:ErrorReason");
            ResponsePathMap.o("/json/_scroll_id", "internal:ScrollId");
            // Add/override built-in response path(s)
            if (this.Elapsed >= Version7)
            {
                // From Version7 the total sits one level deeper, under hits/total/value, instead
                // of hits/total.
                ResponsePathMap.o("/json/hits/total/value", "internal:SearchTotal");
            }
            else
            {
                ResponsePathMap.o("/json/hits/total", "internal:SearchTotal");
            }
            if (context.GetItemCount("DateAttrName") != context.GetItemCount("DateAttrFormat"))
            {
                throw new LogException("ElasticsearchReceiveData", "You must specify an DateAttrName for each DateAttrFormat, and vice versa.");
            }
            // Every slot starts at -1, meaning the column position is not yet known;
            // ProcessResponse fills it from the first row where a position is found.
            this.DateAttrIndexes = new int[context.GetItemCount("DateAttrName")];
            for (int i = 0; i < context.GetItemCount("DateAttrName"); i++)
            {
                this.DateAttrNames.Add(context.GetItemTextAt("DateAttrName", i).ToLower());
                // The lowercased format text goes through StringUtil.KJ with || and the resulting
                // string array is kept at the same position as its name.
                this.DateAttrFormats.Add(StringUtil.KJ(StringUtil.sR(context.GetItemTextAt("DateAttrFormat", i), "").ToLower(), "||"));
                DateAttrIndexes[i] = -1;
                this.HasDateAttrFormats = true;
                // DEBUG
                if (Verbosity == 5 && !StringUtil.Xh(LogFile))
                {
                    LogSink.Peek(LogFile).LogMessage(5, "ReceiveData.hasDateAttrFormats = TRUE");
                }
            }
            if (context.GetItemCount("MissingValueAttrName") != context.GetItemCount("MissingValueAttrDefault"))
            {
                throw new LogException("ElasticsearchReceiveData", "You must specify an MissingValueAttrName for each MissingValueAttrDefault, and vice versa.");
            }
            // These three lists and the MissingValueNames list stay index-aligned: slot i in each
            // belongs to the i-th MissingValueAttrName.
            this.MissingValueIndexes = new int[context.GetItemCount("MissingValueAttrName")];
            this.MissingValueParsedArgs = new GrowList<string[]>(context.GetItemCount("MissingValueAttrName"));
            for (int i = 0; i < context.GetItemCount("MissingValueAttrName"); i++)
            {
                string name = context.GetItemTextAt("MissingValueAttrName", i).ToLower();
                this.MissingValueNames.Add(name);
                MissingValueDefaults.Add(context.GetItemTextAt("MissingValueAttrDefault", i));
                MissingValueIndexes[i] = -1;
                // A null placeholder keeps slot i in place when no date format matches this name.
                MissingValueParsedArgs.Add(null);
                // Date names are all loaded above before this loop, so a missing-value name can
                // pick up the format of a date attribute with the same lowercased name.
                if (HasDateAttrFormats)
                {
                    for (int j = 0; j < DateAttrNames.I(); j++)
                    {
                        if (DateAttrNames.W(j).Equals(name))
                        {
                            // The first matching date attribute's format array is handed to
                            // MissingValueParsedArgs.a for slot i; later matches are not looked
                            // at.
                            MissingValueParsedArgs.a(this.DateAttrFormats.W(j), i);
                            break;
                        }
                    }
                }
                HasMissingValues = true;
                // DEBUG
                if (Verbosity == 5 && !StringUtil.Xh(LogFile))
                {
                    LogSink.Peek(LogFile).LogMessage(5, "ReceiveData.hasMissingValues = TRUE");
                }
            }
            // The paths list tells the reader which JSON elements produce rows; /json/error is
            // always included so an error body reaches ProcessResponse.
            RecordList<string> paths = new RecordList<string>();
            paths.Add("/json/error");
            // Count and single-document responses are read as one object at /json, while searches
            // read hits and aggregations unless repeatelement items replace them.
            if (apiCommand.Equals("_count"))
            {
                paths.Add("/json");
            }
            else if (!StringUtil.Xh(docId))
            {
                paths.Add("/json");
            }
            else
            {
                if (this.Request.GetItemCount("repeatelement") == 0)
                {
                    paths.Add("/json/hits/hits/");
                    paths.Add("/json/aggregations");
                }
                else
                {
                    // Each repeatelement item is added as given, in context order, instead of the
                    // default search paths.
                    for (int i = 0; i < this.Request.GetItemCount("repeatelement"); i++)
                    {
                        paths.Add(this.Request.GetItemTextAt("repeatelement", i));
                    }
                }
            }
            if (QueryPassthrough)
            {
                // Passthrough reads rows under SourcePath with SearchHitParser, whose array depth
                // and index flags come from flattenarrays and flattenobjects.
                paths.Add(SourcePath);
                this.ResultBuffer = new SearchHitParser(Request);
                this.ResultBuffer.SetOutputHandler(this);
                this.ResultBuffer.InitializePaths(paths);
                this.ResultBuffer.SetNameMap(this.ResponsePathMap);
                ((SearchHitParser)this.ResultBuffer).SetMaxDepth(this.FlattenArrays);
                ((SearchHitParser)this.ResultBuffer).SetEmitArrayIndex(FlattenObjects);
                ((SearchHitParser)this.ResultBuffer).SetPathFlag(false);
                ((SearchHitParser)this.ResultBuffer).ClearPathFlag(false);
                this.ResultBuffer.SetNameFormat(context.GetItemText("pageTokenFormat"));
                this.ResultBuffer.SetRootPath(context.GetItemText("pageTokenPath"));
            }
            else
            {
                // Without passthrough, SearchResponseReader flattens results according to
                // datamodel, which defaults to DOCUMENT when the item is not given.
                this.ResultBuffer = new SearchResponseReader(Request);
                this.ResultBuffer.SetOutputHandler(this);
                this.ResultBuffer.SetNameCaching(false);
                this.ResultBuffer.SetNameMap(this.ResponsePathMap);
                ((SearchResponseReader)this.ResultBuffer).SetPathFlag(false);
                ((SearchResponseReader)this.ResultBuffer).ClearPathFlag(false);
                ((SearchResponseReader)this.ResultBuffer).AppendIndex(JsonStreamBase.DefaultNameMode);
                ((SearchResponseReader)this.ResultBuffer).SetFlattenMode(StringUtil.sR(context.GetItemText("datamodel"), "DOCUMENT"));
                this.ResultBuffer.SetNameFormat(context.GetItemText("pageTokenFormat"));
                this.ResultBuffer.SetRootPath(context.GetItemText("pageTokenPath"));
                // For any data model other than DOCUMENT (compared in upper case), index columns
                // are emitted and the id column is named ColumnSuffix plus keycolumnname, or
                // ColumnSuffix plus IdField when keycolumnname is not set.
                if (!StringUtil.sR(context.GetItemText("datamodel"), "DOCUMENT").ToUpper().Equals("DOCUMENT"))
                {
                    ((SearchResponseReader)this.ResultBuffer).SetEmitIndexes(true);
                    if (!StringUtil.Xh(context.GetItemText("keycolumnname")))
                    {
                        ((SearchResponseReader)this.ResultBuffer).SetIdName(ColumnSuffix + context.GetItemText("keycolumnname"));
                    }
                    else
                    {
                        ((SearchResponseReader)this.ResultBuffer).SetIdName(ColumnSuffix + IdField);
                    }
                }
                // A parent table adds its SourcePath-based path to the list before InitializePaths
                // runs below, so the reader also emits rows for it.
                if (!StringUtil.Xh(this.Request.GetItemText("parenttablename")))
                {
                    paths.Add(SourcePath + this.Request.GetItemText("parenttablepath"));
                    ((SearchResponseReader)this.ResultBuffer).SetIdElement(context.GetItemText("parenttablename"));
                    ((SearchResponseReader)this.ResultBuffer).AppendText(SourcePath + context.GetItemText("parenttablepath"));
                }
                // Paths are initialised last in this branch, after every reader option and the
                // parent path are in place.
                this.ResultBuffer.InitializePaths(paths);
            }
            // The engine's secondary sink is this object, so response handling is routed back to
            // it.
            HttpRequestEngine engine = new HttpRequestEngine(settings);
            engine.SetSecondarySink(this);
            // An engine LogException is replaced by the stored Failure when one exists, so the
            // caller sees the Elasticsearch error text rather than the transport error.
            try
            {
                if (!StringUtil.Xh(requestData))
                {
                    engine.LoadFile(requestData);
                    engine.PostRequest();
                }
                else
                {
                    engine.GetRequest();
                }
            }
            catch (LogException)
            {
                if (Failure != null)
                {
                    throw Failure;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Reset runs whether the request succeeded or threw.
                engine.ResetState();
            }
            // An error response may arrive without the engine throwing; this check still ends
            // Apply with that failure.
            if (Failure != null)
            {
                throw Failure;
            }
            if (QueryPassthrough)
            {
                // Flushes rows still buffered when fewer than RowScanDepth rows arrived; if Mode
                // is already 0 the call returns at once.
                PushPendingRows(PendingRows);
            }
        }
        /// <summary>
        /// Handles one result row: records an error on the first call, otherwise pushes the row
        /// either through the passthrough column map or after date and missing-value fixes.
        /// </summary>
        public void ProcessResponse(IScriptContext context)
        {
            IValueNode row = context.GetResultItem();
            // Only the first call is checked for an error status; once Failure is set the else
            // branch never runs again, so later rows are dropped.
            if (this.FirstCall && !StringUtil.Xh(row.GetValue("internal:errorstatus")))
            {
                this.Failure = new LogException("ElasticsearchOpsReceiveData", "Elasticsearch Request Failed - " + row.GetValue("internal:errorstatus") + " (" + StringUtil.sR(row.GetValue("internal:errortype"), "") + "): " + StringUtil.sR(row.GetValue("internal:errorreason"), ""));
            }
            else if (Failure == null)
            {
                // Support using doc id column
                if (IdColumnMap != null)
                {
                    // The value of IdColumn is copied into the IdColumnMap column, so a document
                    // id can also appear under another column name.
                    row.SetValue(IdColumnMap, row.GetValue(IdColumn));
                }
                if (QueryPassthrough)
                {
                    // RowCount counts passthrough rows from 1 and is compared with RowScanDepth
                    // both for type resolution and for when buffering ends.
                    RowCount++;
                    IValueNode item = context.CreateItem();
                    item.SetFlag(true);
                    // The column map is rebuilt when absent or when a row carries more fields than
                    // the map holds; for example a first row with 3 fields and a later one with 5
                    // causes a rebuild.
                    if ((PendingColumns == null) || (PendingColumns.GetCount() < row.GetHashtable().Count))
                    {
                        // Check to see if we need to generate the attribute index dictionary
                        PendingColumns = new TypedHashtable<string, int>();
                        if (NestedValues == null)
                        {
                            NestedValues = new TypedHashtable<string, TypedHashtable<string, string>>();
                        }
                        foreach (object entry in row.GetHashtable().Keys)
                        {
                            string columnName = (string)entry;
                            if (columnName.StartsWith("es:"))
                            {
                                // es: columns are stored under the name passed through
                                // StringUtil2.d with 3, the length of es:; the number from
                                // CountValues is later given to GetValueByIndex to fetch the
                                // value.
                                PendingColumns.Put(StringUtil2.d(columnName, 3), row.CountValues(columnName));
                            }
                            else if (columnName.StartsWith("internal:"))
                            {
                                // internal: and meta: names keep their full name; fields with none
                                // of the three prefixes get no entry and are never copied into the
                                // item.
                                PendingColumns.Put(columnName, row.CountValues(columnName));
                            }
                            else if (columnName.StartsWith("meta:"))
                            {
                                PendingColumns.Put(columnName, row.CountValues(columnName));
                            }
                        }
                    }
                    IValueSource keys = PendingColumns.GetKeyList();
                    while (keys.YO())
                    {
                        string key = (string)keys.Yi();
                        string value = row.GetValueByIndex(PendingColumns.GetItem(key));
                        // Types are only collected while Mode is not 0 and never for internal:
                        // columns.
                        if (Mode != 0 && !key.StartsWith("internal:"))
                        {
                            if (AttributeTypes == null)
                            {
                                AttributeTypes = new SettingsRegistry();
                            }
                            if (key.StartsWith("meta:"))
                            {
                                // The key is split through StringUtil.KJ with a colon; parts[1] is
                                // the name and parts[2] the group, so a meta: key must yield at
                                // least three parts or the indexing throws.
                                string[] parts = StringUtil.KJ(key, ":");
                                SetNestedValue(parts[2], parts[1], value);
                            }
                            else if (RowScanDepth <= 0)
                            {
                                // A RowScanDepth of 0 or less skips value inspection and marks the
                                // column as string.
                                AttributeTypes.SetValue(key, "string");
                            }
                            else if (RowCount <= RowScanDepth)
                            {
                                // Only rows up to RowScanDepth feed ResolveValue; later rows leave
                                // the collected types unchanged.
                                AttributeTypes.ResolveValue(key, value);
                            }
                        }
                        item.SetValue(key, value);
                    }
                    // Do a final push
                    if (this.Mode == 1)
                    {
                        // With RowScanDepth 100, rows 1 to 100 are only buffered; row 101 triggers
                        // the flush, which writes column metadata, pushes all 101 rows and sets
                        // Mode to 0, so later rows go through the Mode 0 branch.
                        PendingRows.Add(item);
                        if (RowCount <= 0 || RowCount > RowScanDepth)
                        {
                            PushPendingRows(PendingRows);
                        }

                    }
                    else if (this.Mode == 0)
                    {
                        // The row is cleared with the * wildcard before the item is passed to
                        // StringUtil.oQ with it, so fields outside the column map are not pushed.
                        row.RemoveField("*");
                        StringUtil.oQ(item, row, false);
                        context.PushResult();
                    }
                }
                else
                {
                    // Mode 1 here runs SysTableColumnsQuery once; Mode is set to 0 so no later row
                    // repeats it.
                    if (this.Mode == 1)
                    {
                        IValueNode item = context.CreateItem();
                        item.SetFlag(row.HasRecordData());
                        // The row is passed to oQ with a new item before the query, and the item
                        // back into the re-read result item after it, so this row's data is pushed
                        // along with the query.
                        StringUtil.oQ(row, item, false);
                        context.CallWithInput(new SysTableColumnsQuery(), context.GetOutputItem());
                        Mode = 0;
                        row = context.GetResultItem();
                        row.SetFlag(row.HasRecordData());
                        StringUtil.oQ(item, row, false);
                    }
                    // PendingIdScan stays on only while each row's _id contains a #; the text up
                    // to and including it is dropped, e.g. abc#123 gives hashIndex 3 and passes 4
                    // to StringUtil2.d.
                    if (this.PendingIdScan)
                    {
                        string id = row.GetValue("_id");
                        if (!StringUtil.Xh(id))
                        {
                            int hashIndex = id.IndexOf('#');
                            if (hashIndex >= 0)
                            {
                                row.SetValue("_id", StringUtil2.d(id, hashIndex + 1));
                            }
                            else
                            {
                                // Turned off for good by the first id without a #, so later ids
                                // are not checked.
                                this.PendingIdScan = false;
                            }
                        }
                        else
                        {
                            this.PendingIdScan = false;
                        }
                    }
                    // Column positions are looked up once and reused for every later row; a slot
                    // still negative is looked up again on the next row.
                    if (HasDateAttrFormats)
                    {
                        for (int i = 0; i < DateAttrIndexes.Length; i++)
                        {
                            if (DateAttrIndexes[i] < 0)
                            {
                                DateAttrIndexes[i] = row.CountValues(DateAttrNames.W(i));
                            }
                            if (DateAttrIndexes[i] >= 0)
                            {
                                // The value at the known position is replaced by
                                // ElasticQueryBuilder.b applied to it with the date format array
                                // of the same slot.
                                row.SetValueAt(DateAttrIndexes[i], ElasticQueryBuilder.b(row.GetValueByIndex(DateAttrIndexes[i]), this.DateAttrFormats.W(i)));
                            }
                        }
                    }
                    if (HasMissingValues)
                    {
                        for (int i = 0; i < MissingValueIndexes.Length; i++)
                        {
                            if (MissingValueIndexes[i] < 0)
                            {
                                MissingValueIndexes[i] = row.CountValues(MissingValueNames.W(i));
                            }
                            if (MissingValueIndexes[i] >= 0)
                            {
                                // A DATE-EPOCH default is turned once into the epoch start
                                // converted with the matching date formats; after that the stored
                                // default no longer reads DATE-EPOCH, so the conversion does not
                                // run again.
                                if (MissingValueDefaults.W(i).Equals("DATE-EPOCH"))
                                {
                                    MissingValueDefaults.a(ElasticQueryBuilder.b("1970-01-01T00:00:00.000Z", MissingValueParsedArgs.W(i)), i);
                                }
                                // A missing value is handled as an empty string, and a value equal
                                // to the configured default is set to null in the row.
                                if (StringUtil.sR(row.GetValueByIndex(MissingValueIndexes[i]), "").Equals(MissingValueDefaults.W(i)) == true)
                                {
                                    row.SetValueAt(MissingValueIndexes[i], null);
                                }
                            }
                        }
                    }
                    context.PushResult();
                }
            }
            // Cleared after every call, including the error case, so the error check above applies
            // only to the first row.
            FirstCall = false;
        }
        #region Private Methods
        /// <summary>
        /// Keeps the first usable value for each group and name: an entry is written when absent or
        /// when Xh is true for the stored text, and a value for which Xh is true is stored as an
        /// empty string. NestedValues must already exist, as ProcessResponse creates it first.
        /// </summary>
        private void SetNestedValue(string group, string name, string value)
        {
            if (!NestedValues.ContainsKey(group))
            {
                NestedValues.Put(group, new TypedHashtable<string, string>());
            }
            if (!(NestedValues.GetItem(group).ContainsKey(name) && !StringUtil.Xh(NestedValues.GetItem(group).GetItem(name))))
            {
                NestedValues.GetItem(group).Put(name, StringUtil.Xh(value) ? "" : value);
            }
        }
        /// <summary>
        /// Writes column metadata from the collected types and nested values, pushes each buffered
        /// row as a flagged result, then sets Mode to 0 so later calls do nothing.
        /// </summary>
        private void PushPendingRows(RecordList<IValueNode> rows)
        {
            // Mode 0 means metadata was already written or buffering was never on.
            if (Mode == 0)
            {
                return;
            }
            // DEBUG
            if (Verbosity == 5 && !StringUtil.Xh(LogFile))
            {
                LogSink.Peek(LogFile).LogMessage(5, "ReceiveData.pushRowScanDepthItems");
            }
            // Metadata is written before any buffered row so the columns are known when rows
            // arrive.
            this.WriteColumnMetadata(Request, AttributeTypes, NestedValues);
            if (rows.CountItems() > 0)
            {
                for (int i = 0; i < rows.CountItems(); i++)
                {
                    IValueNode row = Request.GetResultItem();
                    row.SetFlag(true);
                    StringUtil.oQ(rows.GetAt(i), row, false);
                    Request.PushResult();
                }
            }
            Mode = 0;
        }
        #endregion
        #region Protected Fields
        /// <summary>
        /// Maps JSON response paths to output column names; filled in Apply before the reader is
        /// built.
        /// </summary>
        private ColumnCollection ResponsePathMap = new ColumnCollection();
        internal bool HasDateAttrFormats = false;

        /// <summary>
        /// Lowercased date attribute names, index-aligned with DateAttrFormats and DateAttrIndexes.
        /// </summary>
        private GrowList<string> DateAttrNames = new GrowList<string>();
#pragma warning disable CA2235
        private GrowList<string[]> DateAttrFormats = new GrowList<string[]>();
#pragma warning restore CA2235
        internal bool HasMissingValues = false;

#pragma warning disable CA2227
        private GrowList<string> MissingValueNames = new GrowList<string>();
        /// <summary>
        /// Holds the default text per missing-value attribute; a DATE-EPOCH entry is overwritten
        /// with its converted form on first use.
        /// </summary>
        private GrowList<string> MissingValueDefaults = new GrowList<string>();
#pragma warning restore CA2227
        internal bool QueryPassthrough = false;
        internal bool FlattenObjects = true;
        internal int FlattenArrays = 0;
        internal string IdColumn = null;
        internal string IdColumnMap = null;
        // DEBUG
        private string LogFile = null;
        private int Verbosity = 1;
        /// <summary>
        /// Passthrough items buffered while Mode is 1, pushed by PushPendingRows.
        /// </summary>
        internal RecordList<IValueNode> PendingRows = new RecordList<IValueNode>();
        /// <summary>
        /// Maps each copied column name to the position used with GetValueByIndex; rebuilt when a
        /// row has more fields.
        /// </summary>
        protected internal TypedHashtable<string, int> PendingColumns = null;
        /// <summary>
        /// Group to name to value, filled from meta: columns and passed to WriteColumnMetadata.
        /// </summary>
        protected internal TypedHashtable<string, TypedHashtable<string, string>> NestedValues = null;
        internal int RowCount = 0;
        internal int RowScanDepth = 0;
        /// <summary>
        /// Column positions per date attribute, -1 until found in a row.
        /// </summary>
        internal int[] DateAttrIndexes = null;
        internal int[] MissingValueIndexes = null;
        internal GrowList<string[]> MissingValueParsedArgs = null;
        internal bool PendingIdScan = true;
        internal bool FirstCall = true;
        #endregion
    }

    /// <summary>
    /// Samples documents with a _search request and reports fields that hold arrays and field names
    /// that contain a period.
    /// </summary>
    internal class ElasticsearchFieldDiscovery : ElasticsearchConnection2, ITextSource, IListener, IEventHandler
    {
        #region SchemaReceiver Interface
        public string GetText()
        {
            string text = "";
            return text;
        }
        #endregion
        #region SAXReceiver Interface
        /// <summary>
        /// Posts a search for the first rowscandepth documents; the token callbacks fill the lists,
        /// and one result is pushed only if anything was found.
        /// </summary>
        public void Apply(IScriptContext context)
        {
            base.Request = context;
            EsIndex = StringUtil.sR(base.Request.GetItemText("esindex"), "");
            this.EsType = StringUtil.sR(base.Request.GetItemText("estype"), "");
            PathDelimiter = StringUtil.sR(base.Request.GetItemText("pathdelimiter"), ".");
            // The depth is read as text, default 50, and placed into the request body as written.
            string scanDepth = StringUtil.sR(base.Request.GetItemText("rowscandepth"), "50");
            HttpRequestSettings settings = new HttpRequestSettings(base.Request.GetOutputItem());
            SqlTextBuilder url = new SqlTextBuilder(GetBaseUrl(base.Request.GetOutputItem()));
            // Unlike ElasticsearchReceiveData, the prefix here does not depend on the api command,
            // as the path always ends in _search.
            if (!StringUtil.Xh(base.Request.GetItemText("searchurlprefix")))
            {
                url.Ym(base.Request.GetItemText("searchurlprefix")).Ym("/");
            }
            if (!StringUtil.Xh(EsIndex))
            {
                url.Ym(StringUtil.XI(EsIndex)).Ym("/");
            }
            if (!StringUtil.Xh(this.EsType))
            {
                url.Ym(StringUtil.XI(this.EsType)).Ym("/");
            }
            url.Ym("_search");
            settings.Url(url.ToString());
            settings.ContentType("application/json");
            // With rowscandepth 20 the body reads {"from": 0,"size": 20}; the same text is signed
            // and then loaded into the engine.
            string body = "{\"from\": 0,\"size\": " + scanDepth + "}";
            SignAwsRequest(settings, base.Request.GetOutputItem(), url.ToString(), "POST", body);
            // The document writer reports tokens back to this object through its listener
            // interface; its options are set before the request starts.
            this.DocumentWriter = new LineTextSession((IListener)this);
            this.DocumentWriter.SetFlag(false);
            this.DocumentWriter.Translate("CacheContent=False");
            this.DocumentWriter.Translate("FireEventsOnBrackets=True");
            // The lists are created fresh per Apply so results from an earlier call are not
            // carried over.
            ArrayColumns = new RecordList<string>();
            this.PeriodNotationColumns = new RecordList<string>();
            this.PeriodNotationPaths = new RecordList<string>();
            HttpRequestEngine engine = new HttpRequestEngine(settings);
            engine.SetSecondarySink(this);
            try
            {
                engine.LoadFile(body);
                engine.PostRequest();
            }
            finally
            {
                engine.ResetState();
            }
            // The result row is cleared, then array columns and period-notation columns are
            // written as indexed pairs; column i and path i belong together.
            if (ArrayColumns.CountItems() > 0 || this.PeriodNotationColumns.CountItems() > 0)
            {
                context.GetResultItem().RemoveField("*");
                for (int i = 0; i < ArrayColumns.CountItems(); i++)
                {
                    context.SetItemPair("arraycolumn", ArrayColumns.GetAt(i), i);
                }
                for (int i = 0; i < this.PeriodNotationColumns.CountItems(); i++)
                {
                    context.SetItemPair("periodnotationcolumn", this.PeriodNotationColumns.GetAt(i), i);
                    context.SetItemPair("periodnotationpath", this.PeriodNotationPaths.GetAt(i), i);
                }
                context.PushResult();
            }
        }
        public void OnString(string value)
        {
        }
        /// <summary>
        /// Ignores ] tokens, tokens for which Xh is true, and an empty stack; otherwise records a
        /// period-notation column when the token has a period after its first character, then drops
        /// the last path part.
        /// </summary>
        public void PopPathPart(string token)
        {
            if (!(token.Equals("]") || StringUtil.Xh(token) || PathParts.CountItems() <= 0))
            {
                // With delimiter . and parts user, ., first.name the column is user.first.name and
                // the path [user]/[first.name]: delimiter parts become a slash and others are
                // bracketed.
                if (token.IndexOf('.') > 0)
                {
                    SqlTextBuilder column = new SqlTextBuilder();
                    SqlTextBuilder path = new SqlTextBuilder();
                    for (int i = 0; i < PathParts.CountItems(); i++)
                    {
                        column.Ym(PathParts.GetAt(i));
                        path.Ym((PathParts.GetAt(i).Equals(PathDelimiter) ? "/" : "[" + PathParts.GetAt(i) + "]"));
                    }
                    this.PeriodNotationColumns.Add(column.ToString());
                    this.PeriodNotationPaths.Add(path.ToString());
                }
                PathParts.RemoveAt(PathParts.CountItems() - 1);
            }
        }
        public void OnNumber(string value)
        {
        }
        public void OnBoolean(string value)
        {
        }
        public void OnEndArray()
        {
        }
        public void OnEndObject()
        {
        }
        /// <summary>
        /// Acts only when the writer's position is at least 10 and the string at 7 is _source; at
        /// exactly position 10 the path stack is reset.
        /// </summary>
        public void PushPathPart(string token)
        {
            if (!(DocumentWriter.GetPosition() < 10 || !DocumentWriter.GetString(7).Equals("_source")))
            {
                if (this.DocumentWriter.GetPosition() == 10)
                {
                    this.PathParts = new RecordList<string>();
                }
                // A [ token records the current joined path as an array column, once per distinct
                // name.
                if (token.Equals("["))
                {
                    SqlTextBuilder column = new SqlTextBuilder();
                    for (int i = 0; i < PathParts.CountItems(); i++)
                    {
                        column.Ym(PathParts.GetAt(i));
                    }
                    if (!ArrayColumns.Contains(column.ToString()))
                    {
                        ArrayColumns.Add(column.ToString());
                    }
                }
                else if (token.Equals("{"))
                {
                    // A { token pushes the delimiter, so nested names join as parent.child.
                    PathParts.Add(PathDelimiter);
                }
                else
                {
                    PathParts.Add(token);
                }
            }
        }
        #endregion
        #region Private Fields
        internal string EsIndex = null;
        internal string EsType = null;
        private string PathDelimiter = ".";
        /// <summary>
        /// Filled during the request; null until Apply runs.
        /// </summary>
        internal RecordList<string> ArrayColumns = null;
        internal RecordList<string> PeriodNotationColumns = null;
        internal RecordList<string> PeriodNotationPaths = null;
        internal RecordList<string> PathParts = new RecordList<string>();
        internal int PathDepth = -1;
        #endregion
    }

    /// <summary>
    /// Sends data to Elasticsearch with POST or PUT and pushes the response rows, stopping on an
    /// error response.
    /// </summary>
    internal class ElasticsearchSendData: ElasticsearchConnection2, ITextSource, IScriptVisitor
    {
        public string GetText()
        {
            string text = "";
            return text;
        }
        public void Apply(IScriptContext context)
        {
            Request = context;
            string esIndex = StringUtil.sR(Request.GetItemText("esindex"), "");
            string esType = StringUtil.sR(Request.GetItemText("estype"), "");
            string docId = StringUtil.sR(Request.GetItemText("docid"), "");
            string apiCommand = StringUtil.sR(Request.GetItemText("apicommand"), "");
            // Any method that StringUtil2.J does not match with PUT is sent as POST.
            string method = StringUtil.sR(Request.GetItemText("httpmethod"), "POST");
            HttpRequestSettings settings = new HttpRequestSettings(Request.GetOutputItem());
            // The bulk API gets the newline-delimited JSON content type; every other command gets
            // application/json.
            if (apiCommand.Equals("_bulk"))
            {
                settings.ContentType("application/x-ndjson");
            }
            else
            {
                settings.ContentType("application/json");
            }
            SqlTextBuilder url = new SqlTextBuilder(GetBaseUrl(Request.GetOutputItem()));
            if (!StringUtil.Xh(esIndex))
            {
                url.Ym(StringUtil.XI(esIndex)).Ym("/");
            }
            if (!StringUtil.Xh(esType))
            {
                url.Ym(StringUtil.XI(esType)).Ym("/");
            }
            // Unlike the receive path, id and command can both be present here: the id is followed
            // by a slash and the command comes after it.
            if (!StringUtil.Xh(docId))
            {
                url.Ym(StringUtil.XI(docId)).Ym("/");
            }
            if (!StringUtil.Xh(apiCommand))
            {
                url.Ym(apiCommand);
            }
            // Names and values are matched by position, so unequal counts throw before the request
            // is built.
            if (context.GetItemCount("QueryParamName") != context.GetItemCount("QueryParamValue"))
            {
                throw new LogException("ElasticsearchSendData", "You must specify an QueryParamName for each QueryParamValue, and vice versa.");
            }
            for (int i = 0; i < context.GetItemCount("QueryParamName"); i++)
            {
                if (i == 0)
                {
                    url.Ym("?");
                }
                else
                {
                    url.Ym("&");
                }
                url.Ym(context.GetItemTextAt("QueryParamName", i)).Ym("=").Ym(context.GetItemTextAt("QueryParamValue", i));
            }
            settings.Url(url.ToString());
            string postData = StringUtil.sR(Request.GetItemText("postdata"), "");
            // The signed method is worked out with the same test as the send below, so the
            // signature matches the request.
            SignAwsRequest(settings, Request.GetOutputItem(), url.ToString(), StringUtil2.J(method, "PUT") ? "PUT" : "POST", postData);
            this.AddParallelPairs(context, ResponsePathMap, "JSONResponsePath", "JSONResponseAttrName");
            this.AddParallelPairs(context, ResponsePathMap, "JSONResponseAggPath", "JSONResponseAggAttrName");
            this.AddParallelPairs(context, ResponsePathMap, "JSONResponseDocPath", "JSONResponseDocAttrName");
            // _id is mapped from the top of the response so the id of a written document can be
            // returned.
            ResponsePathMap.o("/json/_id", "_id");
            ResponsePathMap.o("/json/status", "internal:ErrorStatus");
            ResponsePathMap.o("/json/error/root_cause/type", "internal:ErrorType");
            ResponsePathMap.o("/json/error/root_cause/reason", "internal:ErrorReason");
            RecordList<string> paths = new RecordList<string>();
            paths.Add("/json/error");
            // repeatelement items replace the default /json path, which reads the whole response
            // as one row.
            if (Request.GetItemCount("repeatelement") > 0)
            {
                for (int i = 0; i < Request.GetItemCount("repeatelement"); i++)
                {
                    paths.Add(Request.GetItemTextAt("repeatelement", i));
                }
            }
            else
            {
                paths.Add("/json");
            }
            base.ResultBuffer = new JsonStreamIndexed(Request);
            base.ResultBuffer.SetOutputHandler(this);
            base.ResultBuffer.SetNameMap(ResponsePathMap);
            base.ResultBuffer.InitializePaths(paths);
            HttpRequestEngine engine = new HttpRequestEngine(settings);
            engine.SetSecondarySink(this);
            try
            {
                // The post data is loaded even when empty, then sent with PUT or POST; no catch
                // here, so an engine exception reaches the caller as is.
                engine.LoadFile(postData);
                if (StringUtil2.J(method, "PUT"))
                {
                    engine.PutRequest();
                }
                else
                {
                    engine.PostRequest();
                }
            }
            finally
            {
                engine.ResetState();
            }
            // An error response recorded in ProcessResponse is thrown once the engine is reset.
            if (Failure != null)
            {
                throw Failure;
            }
        }
        /// <summary>
        /// Checks every row for an error status, not only the first; once Failure is set no row is
        /// pushed, and a later error row replaces the stored Failure.
        /// </summary>
        public void ProcessResponse(IScriptContext context)
        {
            IValueNode row = context.GetResultItem();
            if (!StringUtil.Xh(row.GetValue("internal:errorstatus")))
            {
                this.Failure = new LogException("ElasticsearchOpsReceiveData", "Elasticsearch Request Failed - " + row.GetValue("internal:errorstatus") + " (" + StringUtil.sR(row.GetValue("internal:errortype"), "") + "): " + StringUtil.sR(row.GetValue("internal:errorreason"), ""));
            }
            else if (Failure == null)
            {
                context.PushResult();
            }
        }
        #region Private Fields
#pragma warning disable CA2227
        private ColumnCollection ResponsePathMap = new ColumnCollection();

        internal RecordList<IValueNode> Rows = new RecordList<IValueNode>();
        protected internal TypedHashtable<string, int> PendingColumns = null;
#pragma warning restore CA2227        
        internal int ResultCount = 0;
        internal int ReservedCount = 0;
        #endregion
    }
}
