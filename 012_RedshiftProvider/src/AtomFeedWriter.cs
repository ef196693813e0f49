/*
 * Writes query results as an Atom XML feed, or as one entry with its own XML declaration when
 * IsCollection is set. Initialize has to run before any writing method: it reads the request's
 * Query into shared state (BaseUri, EntitySetName, ColumnMappings, SelectedColumns, Expansions,
 * key columns, SelectAll, Top), and every later step reads that state. WriteEntry starts the feed
 * header on the first row, then EmitEntry renders each row through writeEntry, and WriteFeed with
 * WriteFeedFooter close the output and flush. Flush and HandleError set the response status code
 * once, before the first output goes out, and GetNextLink builds the paging link.
 */
using System;

namespace RedshiftProvider {
    // Atom feed writer
    internal class AtomFeedWriter : ODataWriterBase {
        // Writing Methods
        public override void WriteFeed(RequestContext tb) {
            // bnj is set by initEntryMode, so the header is written only once; when no row ever
            // arrived, it is written here, so an empty feed still gets its header before the
            // footer closes it. In collection mode no header is written at all.
            if (!bnj && !IsCollection) {
                this.initEntryMode(tb, null);
            }

            WriteFeedFooter(tb);
        }

        public override void Initialize(RequestContext req) {
            base.Initialize(req);

            OperationResult table = null;
            String opName = null;
            
            // When StringHelper2.j holds for "FormatAsEntry" with req.bsi, collection mode is
            // turned on: EmitEntry then accepts at most one row, and WriteFeedFooter writes that
            // lone entry instead of a feed.
            if (StringHelper2.j("FormatAsEntry", req.bsi)) {
                IsCollection = true;
            }

            // Query is taken from the request only when it is not already set, so a value assigned
            // before Initialize is kept.
            if (this.Query == null) {
                this.Query = req.C();
            }

            operation = this.Query.a("data:httpmethod");
            // E comes from the OperationResult in req.bsi.e when that holds items, otherwise from
            // req.bsi.n looked up by the _opname query value; if neither path yields one, E stays
            // unset and key columns can only come from odata:key below.
            if (req.bsi.e.i() > 0) {
                table = (OperationResult) req.bsi.e.w();
                if (table != null) {
                    E = table.K();
                }
            } else {
                opName = this.Query.UT("_opname", false);
                if (opName != null) {
                    E = (OperationInfo) req.bsi.n.v(opName);
                }
            }

            if (this.Query != null && this.Query.a("odata:title") != null) {
                this.EntitySetName = this.Query.a("odata:title");

                BaseUri = this.Query.a("odata:link");
                if (BaseUri == null) {
                    BaseUri = "";
                }

                // The end position given to StringUtil3.x, schemaPathIndex + 4, lies just past the
                // four characters of ".rsc", and a slash is appended after it.
                int schemaPathIndex = BaseUri.IndexOf(".rsc");
                if (schemaPathIndex > -1) {
                    BaseUri = StringUtil3.x(BaseUri, 0, schemaPathIndex + 4) + "/";
                }

                // Add host state if exists
                string hostID = ProviderIdentity.i(HostContext.u());
                // When StringHelper.Ro does not hold for the host ID, BaseUri gains an "@id/"
                // segment, which then appears in every id, Location and paging link built from
                // BaseUri.
                if (!StringHelper.Ro(hostID)) {
                    BaseUri += $"@{hostID}/";
                }
            }

            // Set XML namespaces in an attribute value
            if (this.IsCollection && writeNSBuf != null) {
                // writeNSBuf is filled only in collection mode; writeEntry copies its text into
                // the opening entry tag, because a lone entry has no enclosing feed element to
                // carry these namespace values.
                writeNSBuf.IT("").IT(B()).IT("\"");
                writeNSBuf.IT("").IT("http://www.w3.org/2005/Atom").IT("\"");
                writeNSBuf.IT("").IT(g()).IT("\"");
                writeNSBuf.IT("").IT("http://ops.example/ns/v2/").IT("\"");
                writeNSBuf.IT("").IT(StringHelper2.e(BaseUri)).IT("\"");
            }

            // priv:columninfo holds comma-separated entries of the form name@type@label; each must
            // split into at least three parts on "@", or reading info[2] throws
            // IndexOutOfRangeException. For example "id@int@ID" stores key "id" with label "ID"
            // and type "int".
            if (!StringHelper.Ro(this.Query.a("priv:columninfo"))) {
                // Parse out the column names, types and labels into the column mappings.
                string[] infos = StringHelper.uk(this.Query.a("priv:columninfo"), ",");
                for (int i = 0; i < infos.Length; i++) {
                    string[] info = StringHelper.uk(infos[i], "@");
                    string dCName = info[0];
                    string dType = info[1];
                    string dLabel = info[2];

                    if (StringHelper.Ro(dLabel))
                        dLabel = dCName;

                    // pick lower case CName
                    ColumnMappings.SetValue(dCName.ToLower(), new ColumnMapping(dLabel, dType));
                }
            }

            // Add Select Expression. Handle both star expressions and arrays of column set names.
            string selectExpression = this.Query.UT("odata:select", true);
            if (!StringHelper2.j(selectExpression)) {
                string[] columns = StringHelper.uT(selectExpression, true);

                for (int i = 0; i < columns.Length; i++) {
                    // SelectedColumns is keyed by the lowercased mapped label, falling back to the
                    // column as given when StringHelper2.j holds for the lookup result, and keeps
                    // the column as given as its value; writeEntry later checks lowercased mapped
                    // labels against these keys.
                    string mapCol = GetColumnName(columns[i].ToLower());
                    if (StringHelper2.j(mapCol))
                        mapCol = columns[i];
                    SelectedColumns.SetValue(mapCol.ToLower(), columns[i]);
                }
            }

            // Add Expand Select Expression. First part is the name of a navigation property on the target entity, 
            // i.e., this is the name of the relationship.The second part is a selection for the properties to expand.
            selectExpression = this.Query.UT("odata:expand_select", true);
            if (!StringHelper2.j(selectExpression)) {
                string[] columns = StringHelper.uT(selectExpression, true);

                for (int i = 0; i < columns.Length; i++) {
                    // Each expand_select item must contain a colon, since IndexOf returning -1
                    // makes Substring throw ArgumentOutOfRangeException. Items are grouped by the
                    // part before the first colon, and the whole rel:prop item is stored, which is
                    // the form writeEntry checks against.
                    string cname = columns[i].Substring(0, columns[i].IndexOf(':'));
                    if (!Expansions.ContainsKey(cname))
                        Expansions.SetValue(cname, new TypedList<string>());
                    TypedList<string> eSelArray = (TypedList<string>) Expansions.GetValue(cname);
                    eSelArray.Add(columns[i]);
                }
            }

            // SelectAll holds only when no columns were selected and ODataWriterBase.N accepts E;
            // it makes writeEntry iterate the row's own columns rather than ColumnMappings keys.
            SelectAll = SelectedColumns.GetCount() <= 0 && ODataWriterBase.N(E);

            // Without SelectAll, ColumnMappings gets an entry for each item of E.D, keyed by the
            // lowercased value read into cname, and items whose blu is set join key. The odata:key
            // list, read with 1-based indexes, is used only when this branch is not taken.
            if (E != null && !SelectAll) {
                for (int i = 0; i < E.D.GetCount(); i++) {
                    ColumnInfo2 cic = (ColumnInfo2) E.D.GetItemAt(i);
                    string cname = cic.D;
                    string dLabel = cic.W;
                    if (StringHelper.Ro(dLabel))
                        dLabel = cname;
                    string dType = cic.l;
                    ColumnMappings.SetValue(cname.ToLower(), new ColumnMapping(dLabel, dType));

                    // Key columns
                    if (cic.blu) {
                        key.Add(cname);
                    }
                }
            } else if (this.Query.v("odata:key") > 0) {
                int keysize = this.Query.v("odata:key");
                for (int i = 1; i <= keysize; i++) {
                    key.Add(this.Query.i("odata:key", i));
                }
            }

            // Parse out versions of keys with colon separators
            for (int i = 0; i < key.GetCount(); i++) {
                string item = key.GetItem(i);
                // A key name containing a colon is replaced by the result of StringUtil3.N from
                // the position just after its first colon; names without a colon are kept as they
                // are.
                if (item != null && item.IndexOf(':') > -1) {
                    key.SetAt(StringUtil3.N(item, item.IndexOf(':') + 1), i);
                }
            }

            // Top falls back to -1 through StringHelper.uw; WriteEntry acts only on the value 0,
            // which suppresses every entry.
            Top = StringHelper.uw(this.Query.a("odata:top"), -1);
        }

        public override void WriteEntry(RequestContext tb, EntityReader row) {
            // The first row in feed mode starts the header through initEntryMode, which sets bnj,
            // so later rows skip this; the header is written even when Top is 0, giving a feed
            // with no entries.
            bool startEntry = (bnj || IsCollection);
            if (!startEntry) {
                this.initEntryMode(tb, row);
            }

            bool addEntry = true;
            if (Top == 0)
                addEntry = false;

            if (addEntry) {
                this.EmitEntry(tb, row);
            }
        }

        /// <summary>
        /// Rebuilds KeyPredicate and KeyValues for one row from the key columns. With one key only
        /// the value appears, e.g. "(5)"; with several, name=value pairs: keys Id (int) and Name
        /// (string) holding 5 and Bob give KeyValues "5,Bob" and (Id=5,Name='Bob'), with Bob passed
        /// through StringHelper2.e. A key with no value in the row takes EntryIndex instead.
        /// </summary>
        protected internal void AppendKeyPredicate(EntityReader row) {
            this.KeyPredicate.y(0);
            this.KeyPredicate.IT("(");

            this.KeyValues = "";

            // count the key columns that are set
            int key_count = 0;
            // key_count counts only non-null names, so it picks between the single-value and
            // name=value forms even when the list holds nulls.
            for (int i = 0; i < key.GetCount(); i++) {
                if (key.GetItem(i) != null)
                    key_count++;
            }

            if (key_count > 0) {
                for (int i = 0; i < key.GetCount(); i++) {
                    string key_value = key.GetItem(i);
                    if (key_value != null) {
                        string value = row.a(key_value);
                        if (value == null)
                            value = EntryIndex.ToString();
                        // KeyValues doubles as a first-item flag: once it holds a value, each
                        // further key puts a comma before its part in both KeyValues and the
                        // predicate.
                        if (!StringHelper2.j(this.KeyValues))  {
                            this.KeyValues += ",";
                            this.KeyPredicate.IT(",");
                        }
                        this.KeyValues += value;

                        string dValueType = GetColumnType(key_value.ToLower());

                        if (key_count > 1)
                            this.KeyPredicate.IT(key_value + "=");
                        // Values are quoted when their type is "string" in any case or when
                        // StringHelper2.j holds for the type; other types are written bare.
                        if (StringHelper2.j(dValueType) || dValueType.ToLower().Equals("string")) {
                            this.KeyPredicate.IT("'" + StringHelper2.e(value) + "'");
                        } else {
                            this.KeyPredicate.IT(value);
                        }
                    }
                }
            } else {
                // Without key columns the entry index identifies the entry
                this.KeyValues = EntryIndex.ToString();
                // EntryIndex is raised in EmitEntry before writeEntry runs, so the third row
                // written gets "(3)".
                this.KeyPredicate.IT(this.KeyValues);
            }

            this.KeyPredicate.IT(")");
        }

        /// <summary>
        /// Passes no explicit type, so ResolveEdmType reads the type from ColumnMappings.
        /// </summary>
        protected internal string ResolveEdmTypeOf(string ocName) {
            string retVal = ResolveEdmType(ocName, null);
            return retVal;
        }

        /// <summary>
        /// Type names are compared lowercased, so "DateTime" and "datetime" match alike, and each
        /// case picks one of two constants depending on whether bnh is below ODataWriterBase.O. An
        /// unmapped column gets "" from GetColumnType, not null; "" matches no case and lands in
        /// the final else, which gives the same result as string.
        /// </summary>
        protected internal string ResolveEdmType(string ocName, string dataType) {
            string retVal;
            
            if (dataType == null)
                dataType = GetColumnType(ocName);
            if (dataType == null || dataType.ToLower().Equals("string")) {
                retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.m : 
                    ODataWriterBase.v);
            } else {
                dataType = dataType.ToLower();
                // Map the type name to the EDM type name of the target protocol
                if (bnh >= ODataWriterBase.O && dataType.Equals("date")) {
                    retVal = (ODataWriterBase.C);
                } else if (dataType.Equals("datetime") || dataType.Equals("date")) {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.e : ODataWriterBase.t);
                } else if (dataType.Equals("int") || dataType.Equals("integer")) {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.bmy : ODataWriterBase.A);
                } else if (dataType.Equals("bool") || dataType.Equals("boolean")) {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.y : ODataWriterBase.D);
                } else if (dataType.Equals("double")) {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.bmz : ODataWriterBase.bna);
                } else if (dataType.Equals("decimal")) {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.k : ODataWriterBase.bnb);
                } else if (dataType.Equals("binary")|| dataType.Equals("base64binary")
                    || dataType.Equals("hexbinary")) {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.U : 
                    ODataWriterBase.X);
                } else if (dataType.Equals("guid")) {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.H : ODataWriterBase.bnc);
                } else {
                    retVal = (bnh < ODataWriterBase.O ? ODataWriterBase.m : ODataWriterBase.v);
                }
            }
            return retVal;
        }

        protected internal override void Flush(RequestContext tb) {
            // The status is applied once, before the first base flush; HeaderWritten stops later
            // flushes, including those EmitEntry makes every 151 entries, from setting it again.
            if (!HeaderWritten) {
                this.ApplyStatus(tb);
                HeaderWritten = true;
            }
            base.Flush(tb);
        }

        protected internal void ApplyStatus(RequestContext tb) {
            this.ApplyStatusCode(tb, false);
        }
        /// <summary>
        /// Does nothing unless RuntimeFlags.y(0) holds. With error set, statuscode 400 is written
        /// unless HostContext.u() gives a reader whose q().u() is already 400 or above. Otherwise
        /// the operation read in Initialize decides: post without query:keyword, or keyword insert,
        /// gets 201 and a Location of BaseUri, EntitySetName and KeyPredicate; put, patch and merge
        /// get 200 or 204 only when bnh equals ODataWriterBase.O; delete gets 204.
        /// </summary>
        protected internal virtual void ApplyStatusCode(RequestContext tb, bool error) {
            if (RuntimeFlags.y(0)) {
                if (error) {
                    IConfigReader ex = HostContext.u();
                    if (ex == null || ex.q().u() < 400) {
                        tb.d("_response").Us("statuscode", "400");
                    } 
                }
                else if ((StringHelper.uO(operation, "post") && StringHelper.Ro(this.Query.a("query:keyword"))) || StringHelper.uO(this.Query.a("query:keyword"), "insert")) {
                    if (tb.d("") != null) {
                        // KeyPredicate still holds the key of the row most recently rendered by
                        // writeEntry, so the Location names that entry; it is added only when Q()
                        // on it is positive.
                        if (KeyPredicate != null && KeyPredicate.Q() > 0)
                            tb.d("").Us("Location", BaseUri + EntitySetName + KeyPredicate);
                        tb.d("_response").Us("statuscode", "201");
                    }
                } else if (StringHelper.uO(operation, "put") || StringHelper.uO(operation, "patch") || StringHelper.uO(operation, "merge")) {
                    if (tb.d("") != null) {
                        if (bnh == ODataWriterBase.O) {
                            // The choice rests on bni's Q() at the time of the first flush, since
                            // the status is applied only once.
                            if (this.bni != null && this.bni.Q() > 0)
                                tb.d("_response").Us("statuscode", "200");
                            else
                                tb.d("_response").Us("statuscode", "204");
                        }
                    }
                } else if (StringHelper.uO(operation, "delete")) {
                    if (tb.d("") != null)
                        tb.d("_response").Us("statuscode", "204");
                }
            }
        }

        protected internal override void HandleError(RequestContext tb, MirorelException cgn) {
            // Any exception while setting the status is swallowed, so base.HandleError still runs.
            // Setting IsCollection afterwards makes WriteEntry skip the header and WriteFeedFooter
            // skip the feed closing, writing XMLResponse only when an entry was already buffered.
            try {
                if (!HeaderWritten) {
                    this.ApplyStatusCode(tb, true);
                    HeaderWritten = true;
                }
            } catch (System.Exception) { }

            base.HandleError(tb, cgn);
            IsCollection = true;
        }

        /// <summary>
        /// Writes the start of the feed into bni and leaves the feed element open for
        /// WriteFeedFooter to close. The updated value comes from atom:updated when present, else
        /// from StringHelper2.R(), and E's x() text is added unless StringHelper.uD reports
        /// odata:atomdisablersbinfo as set.
        /// </summary>
        protected internal virtual void WriteFeedHeader(RequestContext req, EntityReader row) {
            this.bni.IT("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            this.bni.IT("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            this.bni.IT("xml:base=\"" + StringHelper2.e(BaseUri) + "\" ");
            this.bni.IT("xmlns:m=\"" + g() + "\" ");
            this.bni.IT("xmlns:info=\"http://ops.example/ns/v2/\" ");
            this.bni.IT("").IT(B()).IT("\"");
            this.bni.IT(">\n");
            this.bni.IT(ODataWriterBase.bnd + "<title type=\"text\">");
            this.bni.IT(StringHelper2.e(this.EntitySetName));
            this.bni.IT("</title>\n");
            this.bni.IT(ODataWriterBase.bnd + "<id>" + StringHelper2.e(BaseUri) + StringHelper2.e(this.EntitySetName) + "/</id>\n");
            this.bni.IT(ODataWriterBase.bnd + "<updated>");
            if (this.Query.UT("atom:updated", true) == null)
                this.bni.IT(StringHelper2.R());
            else
                this.bni.IT(this.Query.UT("atom:updated", true));
            this.bni.IT("</updated>\n");
            bool disableInfo = StringHelper.uD(this.Query.UT("odata:atomdisablersbinfo", true), false);
            if (!disableInfo && E != null)
                this.bni.IT(ODataWriterBase.bnd).IT(E.x()).IT("\n");

            this.bni.IT(ODataWriterBase.bnd + "<link rel=\"self\" title=\"" + StringHelper2.e(this.EntitySetName) + "\" href=\"" + StringHelper2.e(this.EntitySetName) + "\" />\n");
            string emptyRes = "";
            string returnCount = Query.UT("odata:return_count", true);
            // A count element is written only on request: below ODataWriterBase.O when
            // odata:inlinecount matches "allpages", otherwise when uE accepts odata:count or
            // odata:return_count is present. Its value is odata:return_count, or "0" when that is
            // null.
            if (bnh < ODataWriterBase.O) {
                string inCount = this.Query.UT("odata:inlinecount", true);
                if (StringHelper.uO(inCount, "allpages")) {
                    emptyRes = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
                }
            } else {
                if (StringHelper.uE(this.Query.UT("odata:count", true), false) || !StringHelper.Ro(this.Query.UT("odata:return_count", false))) {
                    emptyRes = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
                }
            }

            if (!StringHelper.Ro(emptyRes))
                this.bni.IT(ODataWriterBase.bnd + emptyRes);
        }

        protected internal virtual void EmitEntry(RequestContext req, EntityReader row) {
            // EntryIndex is raised before rendering, so it is 1-based. In collection mode the
            // single entry is buffered in XMLResponse behind its own XML declaration for
            // WriteFeedFooter, and a second row sets bnk and throws. In feed mode each entry goes
            // straight to bni, and EntryCount above 150 triggers a flush after every 151 entries,
            // then restarts at 0.
            EntryIndex++;
            if (IsCollection) {
                if (!uniqueRowMode) {
                    XMLResponse = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
                    XMLResponse += this.writeEntry(req, row);
                    uniqueRowMode = true;
                } else {
                    bnk = true;
                    throw new MirorelException("mirorel:dataservices", "Multiple entries found for key-based query.");
                }
            } else {
                this.bni.IT(this.writeEntry(req, row));

                EntryCount++;
                if (EntryCount > 150) {
                    this.Flush(req);
                    EntryCount = 0;
                }
            }
        }

        protected internal virtual void WriteFeedFooter(RequestContext tb) {
            if (!IsCollection) {
                String nextLink = GetNextLink(tb);
                if (nextLink != null) {
                    // Ampersands in the next link are written as &amp; because the link sits
                    // inside an XML attribute.
                    this.bni.IT("<link rel=\"next\" href=\"").IT(nextLink.Replace("&", "&amp;")).IT("\" />\n");
                }

                this.bni.IT("</feed>\n");
                this.Flush(tb);
            } else {
                // In collection mode nothing is written unless EmitEntry buffered an entry, so a
                // query that matched no row writes no entry from here.
                if (uniqueRowMode)
                {
                    this.bni.IT(XMLResponse);
                    this.Flush(tb);
                }
            }
        }

        /// <summary>
        /// Two paging modes. With prov:usepagingtoken set, the link carries prov:skiptoken and is
        /// omitted when Ro holds for that token. Otherwise paging applies only when
        /// odata:serverpagingsize is positive: a full page yields $skip of skip plus count, e.g.
        /// page size 50, skip 100 and prov:count 50 give $skip=150, while a shorter page returns
        /// null.
        /// </summary>
        protected internal String GetNextLink(RequestContext tb) {
            String retString;
            if (StringHelper.uE(tb.C().UT("prov:usepagingtoken", true), false)) {
                String skiptoken = tb.C().UT("prov:skiptoken", true);
                if (StringHelper.Ro(skiptoken)) {
                    retString = null;
                } else {
                    retString = addToRequestPathQuery("$skiptoken", skiptoken);
                }
            } else {
                int pSize = StringHelper.uw(tb.C().UT("odata:serverpagingsize", true), 0);
                if (pSize > 0) {
                    int skip = StringHelper.uw(tb.C().UT("odata:skip", true), 0);
                    int cntr = StringHelper.uw(tb.C().UT("prov:count", true), 0);
                    if (cntr >= pSize) {
                        retString = addToRequestPathQuery("$skip", "" + (skip + cntr));
                    } else {
                        retString = null;
                    }
                } else {
                    retString = null;
                }
            }

            return retString;
        }

        /// <summary>
        /// Returns a new ColumnMapping with empty label and type, rather than null, when the name
        /// is unmapped or StringHelper2.j holds for it, so callers can read its fields directly;
        /// names must be passed lowercased, as stored.
        /// </summary>
        protected internal ColumnMapping FindColumnMapping(string cName) {
            ColumnMapping evdeFen;
            if (StringHelper2.j(cName) || !this.ColumnMappings.ContainsKey(cName))
                evdeFen = new ColumnMapping("", "");
            else
                evdeFen = (ColumnMapping) this.ColumnMappings.GetValue(cName);
            return evdeFen;
        }

        /// <summary>
        /// Returns the mapped label, or an empty string for an unmapped name; the lookup needs the
        /// lowercased name.
        /// </summary>
        protected internal string GetColumnName(string cName) {
            ColumnMapping evdeFen;
            string retVal;
            
            if (StringHelper2.j(cName) || !this.ColumnMappings.ContainsKey(cName))
                retVal = "";
            else {
                evdeFen = (ColumnMapping) this.ColumnMappings.GetValue(cName);
                retVal = evdeFen.TargetName;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the mapped type name, or an empty string rather than null for an unmapped name,
        /// which ResolveEdmType then sends to its default case.
        /// </summary>
        protected internal string GetColumnType(string cName) {
            ColumnMapping evdeFen;
            string retVal;
            
            if (StringHelper2.j(cName) || !this.ColumnMappings.ContainsKey(cName))
                retVal = "";
            else {
                evdeFen = (ColumnMapping) this.ColumnMappings.GetValue(cName);
                retVal = evdeFen.TypeName;
            }
            return retVal;
        }

        /// <summary>
        /// bnj is set before the header is written, so WriteFeed and WriteEntry do not try again
        /// even if WriteFeedHeader throws; a MirorelException is handed to Ul along with the
        /// request.
        /// </summary>
        private void initEntryMode(RequestContext req, EntityReader row) {
            bnj = true;
            try {
                this.WriteFeedHeader(req, row);
            } catch (MirorelException ex) {
                Ul(req, ex);
            }
        }

        // Paging (next link)
        private String addToRequestPathQuery(String name, String value) {
            // Builds the next link from BaseUri and EntitySetName, both passed through
            // StringHelper2.e. If name already occurs after the first character, StringUtil3.x and
            // StringUtil3.N pick the text that is kept; otherwise the whole path is used. "&;" is
            // added when the text holds a "?", else "?", then name=value, so a path without "?"
            // ends in "?$skip=150".
            SqlTextBuilder urlStr = new SqlTextBuilder();
            String path = StringHelper2.e(BaseUri) + StringHelper2.e(this.EntitySetName);
            int pInd = path.IndexOf(name);
            if (pInd > 0) {
                int sInd = path.IndexOf("&;", pInd + 1);
                urlStr.IT(StringUtil3.x(path, 0, pInd - 1));
                if (sInd > pInd) {
                    urlStr.IT(StringUtil3.N(path, sInd));
                }
            } else {
                urlStr.IT(path);
            }

            if (urlStr.ToString().IndexOf('?') > -1) {
                urlStr.IT("&;");
            } else {
                urlStr.IT("?");
            }

            urlStr.IT(name).IT("=").IT(value);

            return urlStr.ToString();
        }

        /// <summary>
        /// Renders one row into local_WriteBuffer, which is reused on every call, and returns it as
        /// a string. AppendKeyPredicate runs first because the id, the edit link and every
        /// relationship href reuse KeyPredicate.
        /// </summary>
        private string writeEntry(RequestContext req, EntityReader row) {
            this.local_WriteBuffer.y(0);
            AppendKeyPredicate(row);
            
            // A collection-mode entry has no enclosing feed, so its opening tag carries
            // writeNSBuf's namespace text itself.
            if (this.IsCollection) {
                this.local_WriteBuffer.IT(ODataWriterBase.bnd + "<entry");
                this.local_WriteBuffer.IT(writeNSBuf.ToString());
                this.local_WriteBuffer.IT(">\n");
            } else {
                this.local_WriteBuffer.IT(ODataWriterBase.bnd + "<entry>\n");
            }

            this.local_WriteBuffer.IT(ODataWriterBase.w + "<title>").IT(StringHelper.CK(KeyValues)).IT("</title>\n");
            this.local_WriteBuffer.IT(ODataWriterBase.w + "<id>").IT(StringHelper2.e(BaseUri) + StringHelper2.e(this.EntitySetName) + KeyPredicate.ToString()).IT("</id>\n");

            if (this.p != null && this.p.Length > 0) {
                this.local_WriteBuffer.IT(ODataWriterBase.w + "<category term=\"" + this.p + "." + StringHelper2.e(this.EntitySetName) + "\" scheme=\"").IT(x()).IT("\"/>\n");
            }

            bool isEditable = false;
            // The edit link is added only when at least one key column has a value in this row for
            // which StringHelper2.j does not hold; the loop stops at the first such key.
            for (int i = 0; i < key.GetCount() && !isEditable; i++) {
                isEditable = !StringHelper2.j(key.GetItem(i)) && !StringHelper2.j(row.a(key.GetItem(i)));
            }
                
            if (isEditable)
                this.local_WriteBuffer.IT(ODataWriterBase.w + "<link rel=\"edit\" title=\"").IT(StringHelper2.e(this.EntitySetName)).IT("\" href=\"").IT(StringHelper2.e(this.EntitySetName)).IT(KeyPredicate.ToString()).IT("\"/>\n");

            EntityReader romTable = req.C();
            // Relationships are numbered from 1 to row.v("relationship:name"). Each becomes a link
            // with an inline feed; the feed's header and its entries go into separate buffers, so
            // an inline feed without values can be shortened afterwards.
            for (int i = 1; i <= row.v("relationship:name"); i++) {
                String relName = row.i("relationship:name", i);
                String relName_LL = StringHelper.Rl(relName);
                String rTable = row.i("relationship:table", i);
                String relType = row.i("relationship:type", i);
                this.local_WriteBuffer.IT(ODataWriterBase.w + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").IT(StringHelper2.e(relName)).IT("\" type=\"application/atom+xml;type=feed\" ");
                this.local_WriteBuffer.IT("title=\"").IT(StringHelper2.e(relName)).IT("\" href=\"").IT(StringHelper2.e(this.EntitySetName)).IT(KeyPredicate.ToString()).IT("/").IT(StringHelper2.e(relName)).IT("\">\n");

                TypedList<string> eSelArray = (TypedList<string>) Expansions.GetValue(relName_LL);
                SqlTextBuilder header_WriteBuffer = new SqlTextBuilder();
                SqlTextBuilder inline_WriteBuffer = new SqlTextBuilder();
                bool isEmptyCollection = true;

                header_WriteBuffer.IT(ODataWriterBase.n).IT("<inline>\n");
                header_WriteBuffer.IT(ODataWriterBase.bne).IT("<feed>\n");
                header_WriteBuffer.IT(ODataWriterBase.i).IT("<id>").IT(StringHelper2.e(BaseUri) + StringHelper2.e(this.EntitySetName) + KeyPredicate.ToString()).IT("/" + StringHelper2.e(relName)).IT("</id>\n");
                header_WriteBuffer.IT(ODataWriterBase.i).IT("<title>").IT(StringHelper2.e(relName)).IT("</title>\n");
                header_WriteBuffer.IT(ODataWriterBase.i).IT("<updated>");
                if (this.Query.UT("atom:updated", true) == null)
                    header_WriteBuffer.IT(StringHelper2.R());
                else
                    header_WriteBuffer.IT(this.Query.UT("atom:updated", true));
                header_WriteBuffer.IT("</updated>\n");
                header_WriteBuffer.IT(ODataWriterBase.i).IT("<link rel=\"self\" ");
                header_WriteBuffer.IT("title=\"").IT(StringHelper2.e(relName)).IT("\" href=\"").IT(StringHelper2.e(this.EntitySetName)).IT(KeyPredicate.ToString()).IT("/").IT(StringHelper2.e(rTable)).IT("\"/>\n");

                // expSelKeys holds what romTable.w returns for the relationship's "name:*"
                // pattern; when it is empty, no inline entries are written. The entry count comes
                // from the row's "<rel>_count" value, forced to 1 when StringHelper.RS gives 1 for
                // the relationship type.
                ObjectList expSelKeys = romTable.w(relName_LL + ":*");
                if (expSelKeys.GetCount() > 0) {
                    int entryTotal = StringHelper.uw(row.a(relName_LL + "_count"), 0);
                    if (StringHelper.RS(relType) == 1)
                        entryTotal = 1;

                    for (int idx = 0; idx < entryTotal; idx++) {
                        // Keys are read with 1-based indexes (idx + 1), while values use a 0-based
                        // suffix: for relationship orders at idx 0 the key is item 1 of
                        // "orders_key" and an amount value is read from "orders:amount_0". Keys
                        // whose type uf matches to "string" are quoted, and every key is wrapped
                        // in parentheses, e.g. "(7)".
                        String relKey = row.i(relName_LL + "_key", idx + 1);
                        String relKeyClause = "";
                        if (!StringHelper.Ro(relKey)) {
                            relKeyClause = StringHelper2.e(relKey);
                            if (StringHelper.uf(row.i(relName_LL + "_key_type", idx + 1), "string"))
                                relKeyClause = "'" + relKeyClause + "'";
                            relKeyClause = "(" + relKeyClause + ")";
                        }

                        inline_WriteBuffer.IT(ODataWriterBase.i).IT("<entry>\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd).IT("<id>").IT(StringHelper2.e(BaseUri) + StringHelper2.e(relName) + relKeyClause).IT("</id>\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd).IT("<title type=\"text\">").IT(StringHelper2.e(relKey)).IT("</title>\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd).IT("<updated>");
                        if (this.Query.UT("atom:updated", true) == null)
                            inline_WriteBuffer.IT(StringHelper2.R());
                        else
                            inline_WriteBuffer.IT(this.Query.UT("atom:updated", true));
                        inline_WriteBuffer.IT("</updated>\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd).IT("<link rel=\"edit\" title=\"").IT(StringHelper2.e(relName)).IT("\" href=\"").IT(StringHelper2.e(rTable) + relKeyClause).IT("\"/>\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").IT(StringHelper2.e(this.EntitySetName)).IT("\" type=\"application/atom+xml;type=entry\" ");
                        inline_WriteBuffer.IT("title=\"").IT(StringHelper2.e(this.EntitySetName)).IT("\" href=\"").IT(StringHelper2.e(rTable) + relKeyClause).IT("/").IT(StringHelper2.e(this.EntitySetName)).IT("\"/>\n");

                        // Every other relationship of the row gets a link from the inline entry;
                        // the one being expanded is skipped when uf matches its name against
                        // relName_LL.
                        for (int r = 1; r <= row.v("relationship:name"); r++) {
                            String otherName = row.i("relationship:name", r);
                            String otherTable = row.i("relationship:table", r);
                            if (!StringHelper.uf(otherName, relName_LL)) {
                                inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").IT(StringHelper2.e(otherTable)).IT("\" type=\"application/atom+xml;type=entry\" ");
                                inline_WriteBuffer.IT("title=\"").IT(StringHelper2.e(this.EntitySetName)).IT("\" href=\"").IT(StringHelper2.e(rTable) + relKeyClause).IT("/").IT(StringHelper2.e(otherTable)).IT("\"/>\n");
                            }
                        }

                        if (this.p != null && this.p.Length > 0) {
                            inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd).IT("<category term=\"" + this.p + "." + StringHelper2.e(relName) + "\" scheme=\"").IT(x()).IT("\"/>\n");
                        }

                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd).IT("<content type=\"application/xml\">\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.w).IT("<m:properties>\n");

                        for (int col = 0; col < expSelKeys.GetCount(); col++) {
                            String selKey = expSelKeys.GetItemAt(col).ToString();
                            // When expand_select named fields for this relationship, only those
                            // rel:prop items pass; when it named none, eSelArray is null and all
                            // items pass.
                            if (eSelArray != null && !eSelArray.Contains(selKey))
                                continue;
                            if (selKey.StartsWith(relName_LL + ":")) {
                                String cName = romTable.a(selKey);
                                String value = row.a(selKey + "_" + idx);
                                // propName is what StringUtil3.N gives from just after the "rel:"
                                // prefix, and its type is read from romTable under
                                // "<rel>_<prop>_type" before ResolveEdmType runs.
                                String propName = StringUtil3.N(selKey, relName_LL.Length + 1);
                                String dLabel_type = romTable.a(relName_LL + "_" + propName + "_type");
                                dLabel_type = this.ResolveEdmType(propName, dLabel_type);
                                inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.n).IT("<d:").IT(cName);
                                if (!StringHelper2.j(dLabel_type)) {
                                    // An empty value becomes m:null unless the resolved type is
                                    // the string constant for the current bnh.
                                    if ("".Equals(value) && !dLabel_type.Equals(bnh < ODataWriterBase.O ? ODataWriterBase.m : ODataWriterBase.v))
                                        value = null;

                                    inline_WriteBuffer.IT(" m:type=\"").IT(dLabel_type).IT("\"");
                                    if (value == null)
                                        inline_WriteBuffer.IT(" m:null=\"true\"");
                                    else
                                        value = FormatValue(value, dLabel_type, bnh, h());
                                }

                                //close tag or add element value
                                if (value == null)
                                    inline_WriteBuffer.IT("/>\n");
                                else {
                                    // Only a non-null value clears isEmptyCollection, so when
                                    // every property in the entries is null they count as empty
                                    // and are dropped below.
                                    if (isEmptyCollection)
                                        isEmptyCollection = false;
                                    inline_WriteBuffer.IT(">").IT(StringHelper2.e(value)).IT("</d:").IT(cName).IT(">\n");
                                }
                            }
                        }
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.w).IT("</m:properties>\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i + ODataWriterBase.bnd).IT("</content>\n");
                        inline_WriteBuffer.IT(ODataWriterBase.i).IT("</entry>\n");
                    }
                }
                inline_WriteBuffer.IT(ODataWriterBase.bne).IT("</feed>\n");
                inline_WriteBuffer.IT(ODataWriterBase.n).IT("</inline>\n");
                // With no value written, a relationship whose type RS gives as 1 gets an empty
                // inline element, and others get an inline feed holding only the header; otherwise
                // header and entries are joined.
                if (isEmptyCollection) {
                    if (StringHelper.RS(relType) == 1)
                        this.local_WriteBuffer.IT(ODataWriterBase.n).IT("<inline/>\n");
                    else {
                        this.local_WriteBuffer.IT(header_WriteBuffer).IT("</feed>\n");
                        this.local_WriteBuffer.IT(ODataWriterBase.n).IT("</inline>\n");
                    }
                } else {
                    this.local_WriteBuffer.IT(header_WriteBuffer).IT(inline_WriteBuffer);
                }

                this.local_WriteBuffer.IT(ODataWriterBase.w).IT("</link>\n");
            }

            this.local_WriteBuffer.IT(ODataWriterBase.w).IT("<content type=\"application/xml\">\n");
            this.local_WriteBuffer.IT(ODataWriterBase.n).IT("<m:properties>\n");

            IBoxedValue columnSet = null;
            // With SelectAll the row's own columns are listed through row.w(null); otherwise only
            // ColumnMappings keys are listed, so a row column without a mapping is not written.
            if (this.SelectAll)
               columnSet = row.w((string) null).GetIterator();
            else
               columnSet = this.ColumnMappings.GetKeys();
            while (columnSet.HasNext()) {
                String selKey = (String) columnSet.Next();
                // A "*" key passes every listed column; otherwise a column passes only when its
                // lowercased mapped label is a SelectedColumns key, the form Initialize stored.
                // With no selection at all, every listed column is written.
                if (SelectedColumns.GetCount() > 0) {
                    String value_key_low = GetColumnName(selKey).ToLower();
                    if (SelectedColumns.ContainsKey("*")) {
                        this.setColumnInfo(row, selKey);
                    } else {
                        if (SelectedColumns.ContainsKey(value_key_low)) {
                            this.setColumnInfo(row, selKey);
                        } else {
                            continue;
                        }
                    }
                } else {
                    // There's no select expression, default set
                    this.setColumnInfo(row, selKey);
                }

                this.local_WriteBuffer.IT("\n");
            }
            this.local_WriteBuffer.IT(ODataWriterBase.n).IT("</m:properties>\n");
            this.local_WriteBuffer.IT(ODataWriterBase.w).IT("</content>\n");
            this.local_WriteBuffer.IT(ODataWriterBase.bnd).IT("</entry>\n");
            String returnValue = this.local_WriteBuffer.ToString();
            return returnValue;
        }

        /// <summary>
        /// Reads the value by the key first, then by its mapped label. The element is named by the
        /// key under SelectAll and by the mapped label otherwise, matching the list writeEntry
        /// iterated. As in inline entries, an empty value becomes m:null unless the type is the
        /// string constant, and non-null values go through FormatValue.
        /// </summary>
        private void setColumnInfo(EntityReader row, String selKey) {
            String value = row.a(selKey);
            if (value == null) {
                value = row.a(GetColumnName(selKey));
            }

            String dValueType = ResolveEdmTypeOf(selKey);
            if (!SelectAll)
                selKey = GetColumnName(selKey);
            this.local_WriteBuffer.IT(ODataWriterBase.bne).IT("<d:").IT(selKey);
            if (!StringHelper2.j(dValueType)) {
                if ("".Equals(value) && !dValueType.Equals(bnh < ODataWriterBase.O ? ODataWriterBase.m : ODataWriterBase.v))
                    value = null;
                this.local_WriteBuffer.IT(" m:type=\"").IT(dValueType).IT("\"");
                if (value == null)
                    this.local_WriteBuffer.IT(" m:null=\"true\"");
                else
                    value = FormatValue(value, dValueType, bnh, h());
            }

            //close tag or add element value
            if (value == null)
                this.local_WriteBuffer.IT("/>");
            else
                this.local_WriteBuffer.IT(">").IT(StringHelper2.e(value)).IT("</d:").IT(selKey).IT(">");
        }

        // Static Methods
        public static String FormatValue(String value, String dataType, double pr_protocol, String dFormat) {
            // Date types are parsed with the invariant culture and written with dFormat, or as
            // yyyy-MM-dd for ODataWriterBase.C; boolean types become exactly "true" or "false"
            // through StringHelper.uE with a false second argument; other values pass unchanged.
            // pr_protocol picks between the two constant sets the same way bnh does in
            // ResolveEdmType.
            if (dataType.Equals((pr_protocol < ODataWriterBase.O ? ODataWriterBase.e : ODataWriterBase.t)) || dataType.Equals(ODataWriterBase.C)) {
                DateConverter d = DateConverter.d(value, false, System.Globalization.CultureInfo.InvariantCulture);
                value = d.fn(dataType.Equals(ODataWriterBase.C) ? "yyyy-MM-dd" : 
                    dFormat);
            } else if (dataType.Equals((pr_protocol < ODataWriterBase.O ? ODataWriterBase.y : ODataWriterBase.D))) {
                value = StringHelper.uE(value, false) ? "true" : "false";
            }

            return value;
        }

        // Fields
        private bool uniqueRowMode = false;
        /// <summary>
        /// Request settings read by Initialize and by every writing method; taken from req.C() when
        /// not assigned before Initialize.
        /// </summary>
        protected internal EntityReader Query = null;
        /// <summary>
        /// Holds the lone collection-mode entry, with its XML declaration, until WriteFeedFooter
        /// writes it.
        /// </summary>
        private string XMLResponse = "";
        protected internal string BaseUri = "";
        protected internal string EntitySetName = "";
        /// <summary>
        /// Set when FormatAsEntry is requested or after HandleError; it switches header, entry and
        /// footer handling to the single-entry form.
        /// </summary>
        protected internal bool IsCollection = false;
        /// <summary>
        /// Value of data:httpmethod, used only to choose the status code.
        /// </summary>
        private string operation = null;
        /// <summary>
        /// Keyed by lowercased mapped label, valued by the column as selected; a "*" key selects
        /// every column.
        /// </summary>
        protected internal ObjectDictionary SelectedColumns = new ObjectDictionary();
        /// <summary>
        /// Maps the part of each expand_select item before its colon to a list of the full items.
        /// </summary>
        protected internal ObjectDictionary Expansions = new ObjectDictionary();
        private SqlTextBuilder local_WriteBuffer = new SqlTextBuilder();
        private SqlTextBuilder writeNSBuf = new SqlTextBuilder();
        /// <summary>
        /// Key part of the current row, e.g. "(5)", rebuilt by AppendKeyPredicate and used in ids,
        /// links and the Location value.
        /// </summary>
        protected internal SqlTextBuilder KeyPredicate = new SqlTextBuilder();
        /// <summary>
        /// Comma-joined key values of the current row, written as the entry title.
        /// </summary>
        internal string KeyValues = "";
        /// <summary>
        /// Keyed by lowercased source column name; each value pairs the output label with the type
        /// name.
        /// </summary>
        protected internal ObjectDictionary ColumnMappings = new ObjectDictionary();
        /// <summary>
        /// Key column names from E or odata:key; null items are skipped when predicates are built.
        /// </summary>
        private TypedList<string> key = new TypedList<string>();
        /// <summary>
        /// Entries written since the last periodic flush in feed mode.
        /// </summary>
        protected internal int EntryCount = 0;
        protected internal int EntryIndex = 0;
        /// <summary>
        /// Stays -1 unless odata:top is given; 0 suppresses every entry.
        /// </summary>
        protected internal int Top = -1;
        /// <summary>
        /// Set once the status code has been applied, by Flush or HandleError.
        /// </summary>
        protected internal bool HeaderWritten = false;
        protected internal bool SelectAll = false;

        /// <summary>
        /// Pairs the label a column is written under with its type name; FindColumnMapping hands
        /// out an empty pair instead of null for unknown names.
        /// </summary>
        protected internal sealed class ColumnMapping {
            public string TargetName;
            public string TypeName;
            public ColumnMapping(string b, string c) {
                TargetName = b;
                TypeName = c;
            }
        }
    }
}
