/*
 * Wraps two page providers, a cursor-backed one and a fetcher, behind one result-set interface,
 * and forwards each call to whichever one usePageFetcher selects. ReadPage is the main path. It
 * reads a page from the active provider and may substitute an empty page for certain errors. It
 * then works out the key columns of the underlying SELECT on first use, sends any page requests
 * that were deferred, and drops rows whose key hash appeared in the previous page. Page requests
 * go out as CLIENTPAGE= state strings whose offset moves by step after each request.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class ClientPageProvider : IResultSet2 , IKeyedAction
    {
        private int offset;
        private bool refillPending;
        private int step;
        private PageProviderBase pageFetcher;
        private PageProviderBase cursorPage;
        /// <summary>
        /// Chooses the provider that every delegating member uses; it starts false, so the cursor
        /// provider serves calls until it is set.
        /// </summary>
        private bool usePageFetcher = false;
        /// <summary>
        /// Row budget for duplicate checks: half is spent on the head of a page and half on its
        /// tail.
        /// </summary>
        private int duplicateCheckCount;
        /// <summary>
        /// Set only when ReadPage swallows an error and returns an empty page; GetError hands it
        /// out.
        /// </summary>
        private Exception lastError;
        /// <summary>
        /// Key column names used to hash rows; null disables duplicate removal, either because no
        /// keys were found or because a key column is not selected.
        /// </summary>
        private RecordList<string> keyColumns;
        private DataConnection connection;
        /// <summary>
        /// Holds only the hashes from the page read just before, so duplicates are detected between
        /// adjacent pages only.
        /// </summary>
        private TypedHashtable<string, string> seenKeys; // 중복체크 키 목록
        /// <summary>
        /// Stays null until LoadKeyColumns runs for a qualifying SELECT, so key loading is retried
        /// on every cursor read until then.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> statementSources;
        public ClientPageProvider( DataConnection conn, PageProviderBase page_fetcher, PageProviderBase cursor)
        {
            offset = 0;
            // A step of -1 makes successive page requests carry offsets 0, -1, -2 and so on; see
            // RequestPage.
            step = -1;

            pageFetcher = page_fetcher;
            pageFetcher.registry.SetContextValue("pageprovider", this);

            cursorPage = cursor;
            cursorPage.registry.SetContextValue ("pageprovider", this);

            connection = conn;
            seenKeys = new TypedHashtable<string, string> ();
            // The DUPLICATECHECKCOUNT connection property and a default of 100 are passed to
            // StringUtil.sv to set the duplicate-check budget.
            duplicateCheckCount = StringUtil.sv (connection.GetConnectionProperty("DUPLICATECHECKCOUNT")
                , DefaultDuplicateCheckCount);
        }

        public  void ApplyState (string resumeKey)
        {
            // When StringUtil.Xh accepts the key, nothing is requested; otherwise the cursor
            // provider gets a fresh batch of page requests that ignores the key's content, while
            // the fetcher receives the key itself.
            if (StringUtil.Xh (resumeKey)) {
                return;
            }
            if (!usePageFetcher) {
                RequestPages (cursorPage);
            } else {
                pageFetcher.ApplyState (resumeKey);
            }
        }

        public  void Close ()
        {
            pageFetcher.Close ();
            cursorPage.Close();
        }

        public bool TryFillBuffer ()
        {
            return usePageFetcher ?
                pageFetcher.TryFillBuffer () : cursorPage.TryFillBuffer();
        }

        public string GetCurrentToken ()
        {
            return usePageFetcher ?
                pageFetcher.GetCurrentToken () : cursorPage.GetCurrentToken();
        }

        public RecordList<IValueNode> ReadPage ()
        {
            RecordList<IValueNode> oa_retval;
            try {
                oa_retval = usePageFetcher ?
                    pageFetcher.ReadPage () : cursorPage.ReadPage();
            }
            catch (LogException ex)
            {
                // The exception is rethrown unless StringUtil.OJ returns true for it and
                // InternalError, and it is always rethrown when the connection's ThrowsKeyNotFound
                // property is true; otherwise one more buffer fill is tried, reading again through
                // this method on success or keeping the error for GetError.
                if (!StringUtil.OJ (ex
                    , typeof( InternalError)) || connection.GetBoolProperty ("ThrowsKeyNotFound"
                        , false)) {

                    throw;
                }
                // fetch 없을 경우 빈 결과 셋 리턴 
                if (TryFillBuffer()) {                
                    oa_retval = ReadPage();
                } else {
                    oa_retval = new RecordList<IValueNode> ();
                    lastError = ex;
                }
            }

            // Key columns are loaded on the first cursor read; if keyColumns is still null
            // afterwards, rows pass through untouched.
            if (statementSources == null && ! usePageFetcher) {
                LoadKeyColumns ();
            }

            // A batch that RequestPages could not send, because no worker slot was free, is
            // retried here after the page has been read.
            if (refillPending) {
                RequestPages(usePageFetcher ? pageFetcher : cursorPage);
                refillPending = false;
            }
            
            RemoveDuplicates (oa_retval);

            return oa_retval;
        }

        public  RecordList<IValueNode> ReadPageRows ()
        {
            return usePageFetcher ? pageFetcher.ReadPageRows () : cursorPage.ReadPageRows();
        }

        public  ColumnInfoCollection GetState ()
        {
            return usePageFetcher ? pageFetcher.GetState () : cursorPage.GetState ();
        }

        public System.Exception GetError ()
        {
            return lastError;
        }

        private void  RequestPages(PageProviderBase page)
        {
            if (cursorPage is PagedQueryProvider) {
                 PagedQueryProvider ps =  (PagedQueryProvider)page;
                    lock (ps) {
                        // Free slots are MaxThreads minus the tokens still pending, e.g. 4 threads
                        // with 1 pending sends 3 requests; with no free slot, refillPending defers
                        // the batch to the next ReadPage.
                        int count = ps.MaxThreads - ps.PendingTokens.Count;
                        if (count > 0) {
                            for (int i = 0; i < count; i++) {
                                RequestPage (page);
                            }
                        } else {                                                            
                            refillPending = true;                                                         
                        }
                    }
            }
            else {
                RequestPage(page);
            }
        }

        private void RequestPage (PageProviderBase page)
        {
            // The state string is what StringUtil.KM builds from the CLIENTPAGE= template with the
            // current offset and step; offset then moves by step for the next request.
            string pagingValue = StringUtil.KM (ClientPagePrefix + "{0}:{1}"
                , new string[] {
                        "" + offset
                        , "" + step});
            
            page.ApplyState(pagingValue);

            offset += step;
        }

        private void LoadKeyColumns()
        {
            bool retval = true;

            SqlStatement stmt = cursorPage.query.GetQuery().GetStatement ();
           
            // Keys are derived only for SELECT statements on connections without query
            // passthrough.
            if (stmt is SqlSelectStatement && !connection.IsQueryPassthrough() && stmt != null)
            {
                statementSources = connection.GetStatementSources (stmt);

                IValueSource its = statementSources.GetKeyList ();
                while ( its.YO() && retval) {
                    string tableName = (string)its.Yi ();
                    ColumnInfoCollection md = statementSources.GetItem(tableName);
                    GrowList<string> alias = new GrowList<string>();

                    // Collects the names of the columns each source table marks as key.
                    for (int i = 0; i < md.Count(); i++) {
                        if (md.IsKeyAt(i)) {
                            if (keyColumns == null) {
                                keyColumns = new RecordList<string>();
                            }

                            alias.Add(md.ColumnNameAt(i));
                        }
                    }
                    for (int i = 0; i < alias.I(); i++) {
                        bool hasColumn = false;
                        string cname = alias.W(i);

                        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> cols = stmt.GetColumns();

                        // A wildcard counts as selecting the key, but the scan goes on so that a
                        // later explicit column can still supply its alias.
                        for (int j = 0; j < cols.Size (); j++)
                        {
                            SqlColumn aa = cols.Get (j);
                            if (aa is SqlWildcardColumn) {
                                hasColumn = true;
                            } else {
                                if (aa is SqlGeneralColumn && StringUtil.sx(cname, aa.GetColumnName ())) {
                                    // With SourceResolvesAliases enabled, the alias is passed to
                                    // alias.a with the position and, unless StringUtil.Xh accepts
                                    // it, becomes the name used to read the key from rows.
                                    if (connection.IsDbOptionEnabled (DbOptions.SourceResolvesAliases)) {
                                        alias.a (aa.GetAlias (), i);
                                        if (!StringUtil.Xh (aa.GetAlias ())) {
                                            cname = aa.GetAlias ();
                                        }
                                    }
                                    hasColumn = true;
                                    break;
                                }
                            }
                        }
                        // A single key column missing from the select list disables duplicate
                        // removal for the whole statement.
                        if (!hasColumn)
                        {
                            keyColumns = null;
                            retval = false;
                            break;
                        }

                        keyColumns.Add (cname);
                    }
                }
            }
        }

        private void  RemoveDuplicates(RecordList<IValueNode> col)
        {
            if (keyColumns == null || col == null) {
                return;
            }
            TypedHashtable<string, string> pageKeys = new TypedHashtable<string, string> ();
            // With the default budget of 100, the first 50 rows are checked; when a row is
            // removed, the index steps back so the row that moved into its slot is not skipped.
            for (int i = 0; i < col.CountItems () && i < duplicateCheckCount /2; i++) {
                    int before = col.CountItems ();
                    CheckDuplicate (col, i, pageKeys);
                    if (col.CountItems () < before) {
                        i--;
                    }
            }
            int j = duplicateCheckCount / 2;

            // 뒷 부분 만큼만 중복 체크 
            if (col.CountItems () >= j) {
                // Tail start: for 120 rows j becomes 70, so rows 70 to 119 are checked and rows 50
                // to 69 are not; for 30 rows j stays 50 and the tail loop does not run.
                j = col.CountItems () - j;
            }

            for (int i = j; i < col.CountItems(); i++ ) {
                int before = col.CountItems ();
                CheckDuplicate (col, i, pageKeys);
                if (col.CountItems () < before) {
                    i--;
                }
            }
            // This page's hashes, including those of rows just removed, become the set the next
            // page is checked against.
            seenKeys = pageKeys;
        }

        private void CheckDuplicate (RecordList<IValueNode> col, int col_index, TypedHashtable<string, string> key)
        {
            IValueNode oc = col.GetAt (col_index);
            // Rows for which StringUtil.su accepts the @isschema value are neither removed nor
            // recorded.
            if (StringUtil.su (oc.GetValue("@isschema")
                        , false)) {
                return;
            }

            bool isValue = false;
            Hash128Builder key_value = new Hash128Builder ();

            // Each key value that StringUtil.Xh rejects is fed into the hash in key-column order;
            // values it accepts are skipped.
            for (int k = 0; k < keyColumns.CountItems (); k++) {
                string value = oc.GetValue(keyColumns.GetAt(k));

                if (!StringUtil.Xh (value)) {
                    isValue = true;
                    key_value.AddString(value);
                }
            }
            // Rows with no usable key value are kept and not recorded.
            if (!isValue) {
                return;
            }

            string ds = key_value.ComputeHashString ();

            // Only hashes from the previous page count, so a repeat within the same page is kept.
            if (seenKeys.ContainsKey (ds)) {
                // Removing a row shifts the indexes of the rows after it; the caller's loop steps
                // back when that happens.
                col.Remove (oc);
            }
            key.Put(ds, ds);
        }

        private static readonly string ClientPagePrefix = "CLIENTPAGE=";
        private static readonly int DefaultDuplicateCheckCount = 100;
    }
}
