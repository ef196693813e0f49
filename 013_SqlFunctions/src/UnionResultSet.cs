/*
 * Reads a two-branch UNION as one result set. Both branch queries run together; all rows of the
 * top branch come first, then the bottom branch's rows, with each value converted to the top
 * column's type. Column metadata is merged by position and indexed by lowercase alias and name for
 * lookups. For plain UNION the hash of every top row is remembered, and bottom rows with a
 * matching hash are skipped; other accepted union types return all rows. Restarting a page rewinds
 * the bottom branch and clears the hashes, and release and page watching cover both result sets.
 */
using System;
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    class UnionResultSet : PushdownResultReader
    {
        private IResultSet topResults, bottomResults;
        private SqlQueryStatement topStatement, bottomStatement;
        /// <summary>
        /// Hashes of top rows, used only for UNION. It is null for other union types, which turns
        /// off the duplicate check in FetchRow.
        /// </summary>
        private TypedHashtable<int, object> seenRows;
        private ColumnInfo[] topColumns, bottomColumns;
        /// <summary>
        /// False once the bottom result set has run out, so Next is not called on it again until
        /// RestartPage resets it.
        /// </summary>
        bool hasBottomRows;
        internal UnionResultSet(IDataAccess dataAccess, IDataSession session,
            SqlSelectUnionStatement o, JoinType r)
            : base(dataAccess, session, o.GetLeft().GetTable(), r)
        {
            UnionType union = o.GetUnionType();
            // EXCEPT and INTERSECT are rejected at construction; the base reader is bound to the
            // top branch's table.
            if (union == UnionType.EXCEPT ||
                union == UnionType.INTERSECT)
                throw new Exception(union + " is not supported.");
            if (union == UnionType.UNION)
                seenRows = new TypedHashtable<int, object>();
            topStatement = o.GetLeft();
            bottomStatement = o.GetRight();
        }

        /// <summary>
        /// Maps a lowercase alias, or a name, to the columns it may refer to. MergeColumns fills it
        /// and BuildColumnMap hands it to the executor.
        /// </summary>
        private TypedHashtable<string, ItemList<ColumnInfo>> columnMap
            = new TypedHashtable<string, ItemList<ColumnInfo>>();

        protected override void ReleasePage(IResultSet resultSet)
        {
            base.ReleasePage(resultSet);
            if (bottomResults != null)
                bottomResults.Close();
        }
        /// <summary>
        /// Both branches run here with the same rs argument. Only the top result set goes back to
        /// the base reader; the bottom one is kept for FetchRow.
        /// </summary>
        protected override IResultSet OpenPage(IQueryExecutor ac, SqlTable at, ColumnInfo[] m, int rs)
        {
            if (ExecModel.TraceEnabled)
                Console.Out.WriteLine("*** Executing top union query *** ");
            topResults = ExecuteStatement(topStatement, rs, ac);
            if (ExecModel.TraceEnabled)
                Console.Out.WriteLine("*** Executing bottom union query *** ");
            bottomResults = ExecuteStatement(bottomStatement, rs, ac);
            IResultSet am = topResults;
            return am;
        }
        /// <summary>
        /// Must run after OpenPage, because it reads bottomResults metadata; the merged top columns
        /// become the union's columns.
        /// </summary>
        protected override ColumnInfo[] GetColumns(IResultSet resultSet, IQueryExecutor query)
        {
            topColumns = base.GetColumns(resultSet, query);
            bottomColumns = bottomResults.GetMetadata();
            MergeColumns();
            ColumnInfo[] chc = topColumns;
            return chc;
        }
        /// <summary>
        /// Column counts must match. At each position the top column keeps its metadata except its
        /// size. The size widens to the bottom's when the top size is non-negative and the bottom
        /// size is larger or negative: 10 and 20 give 20, 10 and -1 give -1, while -1 and 20 keep
        /// -1.
        /// </summary>
        void MergeColumns()
        {
            string m;

            if (topColumns.Length != bottomColumns.Length)
            {
                m = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";
                throw new Exception(string.Format(m, topColumns.Length, bottomColumns.Length));
            }

            TypedHashtable<string, ItemList<ColumnInfo>> aliases
                = new TypedHashtable<string, ItemList<ColumnInfo>>();
            for (int i = 0; i < topColumns.Length; i++)
            {
                ColumnInfo a = topColumns[i];
                ColumnInfo b = bottomColumns[i];
                ColumnInfo ma = a;
                int s1 = a.GetColumnSize();
                int s2 = b.GetColumnSize();
                if (s1 >= 0 && (s1 < s2 || s2 < 0))
                {
                    s1 = s2;
                    ma = new MetaInfo
                        (ma.GetOrdinal(),
                        ma.GetCatalogName(),
                        ma.GetSchemaName(),
                        ma.GetTableName(),
                        ma.GetTableAlias(),
                        ma.GetColumnName(),
                        ma.GetColumnAlias(),
                        ma.GetDataType(),
                        0,
                        s1,
                        ma.GetPrecision(),
                        ma.GetScale(),
                        ma.GetIsDbGenerated(),
                        ma.GetIsOwnedByDB(),
                        ma.GetIsHidden(),
                        ma.GetIsNullable(),
                        ma.GetIsReadonly(),
                        ma.GetIsKey(),
                        ma.GetIsAutoIncrement(),
                        ma.GetDescription(),
                        ma.GetReference(),
                        InfoUtilities.CloneExtraInfo(ma));
                }
                // Each column is registered under its lowercase alias, or under its name when the
                // alias is empty. If the name differs, it is also recorded as a fallback name key.
                string s = ma.GetColumnName();
                string snew = ma.GetColumnAlias();
                if (StringHelper.IsNullOrEmpty(snew))
                    snew = s;
                snew = snew.ToLower();
                s = s.ToLower();
                AddColumn(columnMap, snew, ma, true);
                if (!(StringHelper.EqualsIgnoreCase(s, snew)))
                    AddColumn(aliases, s, ma, false);
            }
            // Name keys are added only where no alias already uses that key, so an alias always
            // wins over another column's bare name.
            foreach (string i in aliases.GetKeys())
                if (!columnMap.ContainsKey(i))
                    columnMap.SetItem(i, aliases.GetItem(i));
        }

        /// <summary>
        /// With enforceColumnNames false, an existing key is left alone, so the first column wins.
        /// With it true, the column is appended unless one with the same name and alias, ignoring
        /// case, is already listed, so one key can map to several columns.
        /// </summary>
        void AddColumn(TypedHashtable<string, ItemList<ColumnInfo>> elem,
            string sp, ColumnInfo column, bool enforceColumnNames)
        {
            ItemList<ColumnInfo> columnList;
            if (elem.ContainsKey(sp))
            {
                if (!enforceColumnNames)
                    return;
                columnList = elem.GetItem(sp);
                SourceEnumerator<ColumnInfo> columnEnumerator = columnList.GetTypedEnumerator();
                try
                {
                    while (columnEnumerator.MoveNext())
                    {
                        ColumnInfo f = columnEnumerator.Current;
                        if (StringHelper.EqualsIgnoreCase(f.GetColumnName(),
                            column.GetColumnName()) &&
                            StringHelper.EqualsIgnoreCase(f.GetColumnAlias(),
                            column.GetColumnAlias()))
                            return;
                    }
                }
                finally
                {
                    if (columnEnumerator != null)
                        ((IDisposable)columnEnumerator).Dispose();
                }
            }
            else
            {
                columnList = new ItemList<ColumnInfo>();
                elem.SetItem(sp, columnList);
            }
            columnList.Add(column);
        }
        /// <summary>
        /// Resolves column references against columnMap for the union's single table.
        /// </summary>
        protected override void
            BuildColumnMap(SqlTable lt, IQueryExecutor ac, ColumnInfo[] m)
        {
            ItemList<SqlTable> t
                = new ItemList<SqlTable>();
            t.Add(lt);
            ac.ResolveAllColumns(false, false, t, columnMap, m, 0);
        }

        /// <summary>
        /// Rewinds the bottom branch to before its first row, re-enables it, and forgets the
        /// top-row hashes so duplicates are judged afresh.
        /// </summary>
        protected override void RestartPage(IResultSet resultSet)
        {
            base.RestartPage(resultSet);
            bottomResults.Absolute(ResultSetReader.BeforeFirstRow);
            hasBottomRows = true;
            if (seenRows != null)
            {
                seenRows.Clear();
            }
        }
        /// <summary>
        /// Top rows pass through and, for UNION, have their hash recorded. After the top is
        /// exhausted, n is cleared and refilled from the next bottom row, converted column by
        /// column. Under UNION the loop keeps reading while a bottom row's hash matches a recorded
        /// top-row hash. Null is returned once the bottom is exhausted.
        /// </summary>
        protected override IRowCollection FetchRow(IResultSet resultSet, IRowCollection n)
        {
            IRowCollection topRow = base.FetchRow(resultSet, n);
            if (topRow != null)
            {
                if (seenRows != null)
                    seenRows.SetItem(GetRowHash(topRow), RowMarker);
                return n;
            }
            do
            {
                n.Clear();
                if (!hasBottomRows || !bottomResults.Next())
                {
                    hasBottomRows = false;
                    return null;
                }
                int columnCount = bottomResults.GetColumnCount();
                for (int i = 0; i < columnCount; i++)
                {
                    n.AddItem(new LiteralValue(ConvertValue(i, bottomResults.GetValue(i)), topColumns[i].GetDataType()));
                }
            } while (seenRows != null && seenRows.ContainsKey(GetRowHash(n)));
            return n;
        }
        /// <summary>
        /// Column i must exist in both metadata arrays, which MergeColumns ensures by requiring
        /// equal counts.
        /// </summary>
        private object ConvertValue(int i, object value)
        {
            object converted;

            // Values of a different type are converted to the top column's type and scale, the
            // type they are tagged with.
            if (topColumns[i].GetDataType() == bottomColumns[i].GetDataType())
            {
                converted = value;
            }
            else
            {
                converted = QueryExecutionContext.GetConverter(true).K(QueryExecutionContext.GetConverter(true).AB(value), topColumns[i].GetDataType(),
                    topColumns[i].GetScale());
            }
            return converted;
        }
        /// <summary>
        /// Rows are compared only by this hash, so two rows count as duplicates exactly when their
        /// IRowCollection hash codes are equal.
        /// </summary>
        private int GetRowHash(IRowCollection row)
        {
            int hashCode = row.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Watches both branches so page events from either reach pageWatcher; the bottom branch is
        /// skipped if it has not been opened yet.
        /// </summary>
        protected override void
            AttachPageWatcher(IResultSet resultSet, INextPageWatcher pageWatcher)
        {
            resultSet.AddNextPageWatcher(pageWatcher);
            if (bottomResults != null)
                bottomResults.AddNextPageWatcher(pageWatcher);
        }

        /// <summary>
        /// Placeholder value stored in seenRows; only the keys are ever read.
        /// </summary>
        private static object RowMarker = new object();
    }
}
