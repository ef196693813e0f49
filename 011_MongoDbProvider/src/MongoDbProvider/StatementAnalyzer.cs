/*
 * Resolves the columns of a parsed SQL statement to source column metadata and hands each result
 * to an IColumnVisitor. It collects the tables in scope from the FROM list and the joins. It
 * fetches each table's columns through the connection and caches them per table. Derived tables
 * and scalar subqueries are handled by child analyzers that share the connection and column cache.
 * Formula-like columns are typed by building a formula and asking it for its result type; the
 * table list, reader and evaluation context are built lazily and kept, so _stmt must be set before
 * any lookup runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal sealed class StatementAnalyzer
  {
    private IDataConnection provider;
    private SqlStatement _stmt;
    /// <summary>
    /// Passed to every lookup list this analyzer creates; it stays 0, which makes FindMatch run
    /// both of its match passes.
    /// </summary>
    private int analyzeFlags;
    private ColumnMetaReader metaReader;
    private FormulaEvaluationContext joinEvalContext;
    /// <summary>
    /// Matched by table catalog, schema and name and shared with child analyzers, so a table's
    /// columns are fetched from the connection once per analyzer tree.
    /// </summary>
    private ColumnInfoCache pathContext;
    private TableLookup tableLookup;

    public StatementAnalyzer(IDataConnection d, SqlStatement e)
    {
      provider = d;
      _stmt = e;
      pathContext = new ColumnInfoCache();
      analyzeFlags = 0;
    }

    /// <summary>
    /// Used only by stackContexts, which fills in the connection, the shared cache and later the
    /// statement.
    /// </summary>
    private StatementAnalyzer()
    {
      pathContext = new ColumnInfoCache();
      analyzeFlags = 0;
    }

    public SqlStatement GetStatement()
    {
      SqlStatement d = _stmt;
      return d;
    }

    public void VisitColumn(SqlColumn column, IColumnVisitor vxx0)
    {
      SqlTable table;
      TableLookup columnFollower;
      Int32 s;
      SqlTable sqlTable2;
      ColumnLookup binderHandler;
      ColumnInfo b3;
      IFormula someFormula;
      FormulaEvaluationContext newContext;
      ResultDataType resultDataType;
      SqlSubQueryExpression queryExpression;
      StatementAnalyzer base4;
      ItemList<MetaInfo> subQueryExprList;

      if (column is SqlWildcardColumn)
      {
        table = column.GetTable();

        // An unqualified * expands every table in scope, FROM tables first and then joined tables,
        // each in list order.
        if (table == null)
        {
          columnFollower = stackCols();
          for (s = 0; s < columnFollower.GetCount(); s++)
          {
            sqlTable2 = columnFollower.GetAt(s);
            binderHandler = findJoinedColumnBinder(sqlTable2);
            foreach (ColumnInfo streamInfo in binderHandler)
            {
              vxx0.Visit(provideCacheMetaInfo(), sqlTable2, column, streamInfo);
            }
          }
        }
        else
        {
          columnFollower = stackCols();
          // A qualified * such as o.* expands only the table whose alias, or nested join alias,
          // matches o.
          sqlTable2 = columnFollower.FindMatch(table.GetAlias());
          binderHandler = findJoinedColumnBinder(sqlTable2);
          foreach (ColumnInfo streamInfo in binderHandler)
          {
            vxx0.Visit(provideCacheMetaInfo(), sqlTable2, column, streamInfo);
          }
        }
      }
      else if (column is SqlGeneralColumn)
      {
        // An unqualified column is resolved against the statement's main table only, not against
        // joined tables.
        sqlTable2 = provideContext(column.GetTable() == null ? null : column.GetTable().GetAlias());
        binderHandler = findJoinedColumnBinder(sqlTable2);
        b3 = binderHandler.FindMatch(column.GetColumnName());

        // A column missing from its table's metadata raises an error instead of being skipped.
        if (b3 == null)
          throw MessageFormatter.Create("StatementAnalyze", "Unable to find the column '{0}' in the table '{1}'.", new object[] { column.GetColumnName(), sqlTable2.GetFullName() });
        vxx0.Visit(provideCacheMetaInfo(), sqlTable2, column, b3);
      }
      else if (column is SqlFormulaColumn || column is SqlConstantColumn || column is SqlOperationColumn)
      {
        // The result type is asked of the lazily built evaluation context, which resolves other
        // columns of this statement through GetMetadata.
        someFormula = ((MongoDbConnection2)provider).GetFormulaBuilder().Build(column);
        newContext = provideExpressionContext();
        resultDataType = someFormula.GetResultDataType(newContext);
        // The metadata has no catalog, schema or table, and takes the expression's name and alias
        // along with the type, size, precision and scale the formula reports.
        b3 = new ColumnInfo(-1, null, null, null, null, column.GetColumnName(), column.GetAlias(), resultDataType.DataType, -1, resultDataType.ColumnSize, resultDataType.Precision, resultDataType.Scale, false, false, false, true, true, false, false, null, null, (Hashtable)null);
        vxx0.Visit(provideCacheMetaInfo(), null, column, b3);
      }
      else if (column is SqlSubQueryColumn)
      {
        queryExpression = (SqlSubQueryExpression)((SqlSubQueryColumn)column).GetExpr();
        // A child analyzer shares the connection and column cache but builds its own table list
        // for the subquery.
        base4 = stackContexts();
        base4._stmt = queryExpression.GetQuery();
        subQueryExprList = base4.provideCacheMetaInfo().GetColumnMetas();

        // A scalar subquery must yield exactly one column; none or several raise an error.
        if (subQueryExprList != null && subQueryExprList.Count == 1)
        {
          b3 = subQueryExprList[0];
        }
        else
        {
          throw MessageFormatter.Create("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.", new object[] { column.GetColumnName() });
        }
        vxx0.Visit(provideCacheMetaInfo(), null, column, b3);
      }
      else
      {
        throw MessageFormatter.Create("StatementAnalyze", "Not Support the column type.", new object[0]);
      }
    }

    public void WalkStatement(SqlStatement d, IStatementVisitor e)
    {
      new StatementWalker(e).Walk(d);
    }

    /// <summary>
    /// Built once, so later changes to _stmt do not rebuild it. For a UNION, the tables of the
    /// leftmost SELECT are used, found by following GetLeft until a non-union statement is reached;
    /// any other statement kind is rejected.
    /// </summary>
    private TableLookup stackCols()
    {
      SqlStatement mySqlStatement;
      SqlCollection<SqlJoin> joinNode;
      Int32 numJoin;
      TableLookup k;

      if (tableLookup == null)
      {
        tableLookup = new TableLookup(analyzeFlags);
        mySqlStatement = _stmt;

        if (_stmt is SqlSelectUnionStatement)
        {
          while (mySqlStatement is SqlSelectUnionStatement)
          {
            mySqlStatement = ((SqlSelectUnionStatement)mySqlStatement).GetLeft();
          }
        }

        if (mySqlStatement is SqlSelectStatement)
        {
          tableLookup.AddRange(((SqlSelectStatement)mySqlStatement).GetTables());
        }
        else
          throw MessageFormatter.Create("StatementAnalyze", "Not Support.", new object[0]);

        // Joined tables are read from _stmt itself and appended after the FROM tables, which fixes
        // the order used by wildcard expansion.
        if (_stmt.IsJoinQuery())
        {
          joinNode = ((SqlQueryStatement)_stmt).GetJoins();
          numJoin = 0;
          while (numJoin < joinNode.Size())
          {
            tableLookup.Add(joinNode.Get(numJoin).GetTable());
            numJoin++;
          }
        }
      }
      k = tableLookup;
      return k;
    }

    private ColumnInfo[] getTableColumns(SqlTable d)
    {
      // A null result from the connection is stored too, but Find then reports a miss, so such a
      // table is fetched again on the next call.
      ColumnInfo[] e = pathContext.Find(d);
      if (e == null)
      {
        e = provider.GetColumns(d.GetCatalog(), d.GetSchema(), d.GetName());
        pathContext.Store(d, e);
      }
      return e;
    }

    private ColumnLookup findJoinedColumnBinder(SqlTable d)
    {
      // A fresh lookup is built on every call; only the underlying table columns are cached.
      ColumnLookup i3 = new ColumnLookup(analyzeFlags);

      // For a derived table such as FROM (SELECT a, b AS c ...) t, the subquery is analyzed in a
      // child analyzer and its output columns a and c become columns of t, typed from the subquery
      // metadata.
      SqlStatement mySqlStatement = d.GetQuery();
      if (mySqlStatement != null)
      {
        SqlQueryStatement thisJoinQuery = d.GetQuery();
        StatementAnalyzer dataScheamAnaly = stackContexts();
        dataScheamAnaly._stmt = thisJoinQuery;

        ItemList<MetaInfo> joinMetadata = dataScheamAnaly.provideCacheMetaInfo().GetColumnMetas();
        for (Int32 metaIndex = 0; metaIndex < joinMetadata.Count; metaIndex++)
        {
          MetaInfo meta = joinMetadata[metaIndex];
          i3.Add(new ColumnInfo(-1, null, null, d.GetAlias(), meta.GetColumnAlias(), meta.GetDataType(), meta.GetBinaryDataType(), meta.GetColumnSize(), meta.GetPrecision(), meta.GetScale(), false, false, false, true, true, false, false, meta.GetDescription(), meta.GetReference(), (IList<string>)null));
        }
      }
      else if (d.GetNestedJoin() != null)
      {
        i3.AddAll(getTableColumns(d.GetNestedJoin()));
      }
      else
      {
        i3.AddAll(getTableColumns(d));
      }
      return i3;
    }

    private SqlTable provideContext(String d)
    {
      SqlTable e;
      // A null alias selects the statement's main table; otherwise the alias is searched among all
      // tables in scope, and an unmatched alias yields null.
      if (d == null)
      {
        e = _stmt.GetTable();
      }
      else
      {
        e = stackCols().FindMatch(d);
      }
      return e;
    }

    private FormulaEvaluationContext provideExpressionContext()
    {
      SqlTable sqlTableObj;
      SqlCollection<SqlColumn> joinSQl;
      FormulaEvaluationContext newContext;

      if (joinEvalContext == null)
      {
        sqlTableObj = _stmt.GetTable();
        joinSQl = _stmt.GetColumns();
        joinEvalContext = new AnalyzerEvaluationContext(this, (IDbSession)provider, sqlTableObj, joinSQl);
      }
      newContext = joinEvalContext;
      return newContext;
    }

    private ColumnMetaReader provideCacheMetaInfo()
    {
      ColumnMetaReader cacheConlum;
      if (metaReader == null)
      {
        metaReader = new ColumnMetaReader(this);
      }
      cacheConlum = metaReader;
      return cacheConlum;
    }

    /// <summary>
    /// Only the connection and column cache are carried over; the caller sets _stmt before using
    /// the child.
    /// </summary>
    private StatementAnalyzer stackContexts()
    {
      StatementAnalyzer dbSchemaDs;
      dbSchemaDs = new StatementAnalyzer();
      dbSchemaDs.provider = provider;
      dbSchemaDs.pathContext = pathContext;
      StatementAnalyzer newDbContext = dbSchemaDs;
      return newDbContext;
    }

    /// <summary>
    /// FindMatch tests only the IgnoreCaseThenExact bit: when it is set, only the equality pass
    /// runs, and any other value, including 0 and IgnoreCaseOnly, runs the equality pass and then
    /// the pattern pass.
    /// </summary>
    public static class MatchFlags
    {
      public static readonly Int32 IgnoreCaseThenExact = 1;
      public static readonly Int32 IgnoreCaseOnly = 2;
    }

    internal sealed class ColumnInfoCache
    {
      private TableEntryLookup columnCacheInfo;
      private Boolean ignoreCase;

      public ColumnInfoCache()
      {
        // ignoreCase stays false, so the entry lookup is created with IgnoreCaseOnly and runs both
        // match passes.
        this.ignoreCase = false;
      }

      /// <summary>
      /// Entries are appended without checking for an existing match; Find returns the first
      /// matching entry.
      /// </summary>
      public void Store(SqlTable d, ColumnInfo[] e)
      {
        TableColumnEntry columnInfo;
        if (columnCacheInfo == null)
        {
          columnCacheInfo = new TableEntryLookup(this.ignoreCase ? MatchFlags.IgnoreCaseThenExact : MatchFlags.IgnoreCaseOnly);
        }
        columnInfo = new TableColumnEntry();
        columnInfo.Table = d;
        columnInfo.Columns = e;
        columnCacheInfo.Add(columnInfo);
      }

      public ColumnInfo[] Find(SqlTable d)
      {
        TableColumnEntry g;
        ColumnInfo[] y;
        if (columnCacheInfo == null)
        {
          y = null;
        }
        else
        {
          g = columnCacheInfo.FindMatch(d);

          if (g != null)
          {
            y = g.Columns;
          }
          else
            y = null;
        }

        return y;
      }
    }

    internal sealed class TableColumnEntry
    {
      public SqlTable Table;
      public ColumnInfo[] Columns;

      public TableColumnEntry()
      {
      }
    }

    /// <summary>
    /// Connection, converters, comparer and functions come from a ColumnEvaluationContext for the
    /// statement's main table and columns. Column metadata is answered by the analyzer's own
    /// reader, so formulas see the same resolution as VisitColumn.
    /// </summary>
    internal sealed class AnalyzerEvaluationContext : FormulaEvaluationContext
    {
      private StatementAnalyzer D;
      private ColumnEvaluationContext C;

      public AnalyzerEvaluationContext(StatementAnalyzer d, IDbSession e, SqlTable f, SqlCollection<SqlColumn> g)
      {
        D = d;
        C = new ColumnEvaluationContext(e, f, g, null);
      }

      public override IDataConnection GetConnection()
      {
        IDataConnection d = C.GetConnection();
        return d;
      }

      public override IValueConverter GetConverter()
      {
        IValueConverter d = C.GetConverter();
        return d;
      }

      public override IValueConverter GetClientConverter()
      {
        IValueConverter d = C.GetClientConverter();
        return d;
      }

      public override IValueComparer GetComparer()
      {
        IValueComparer d = C.GetComparer();
        return d;
      }

      public override ColumnInfo GetMetadata(SqlColumn d)
      {
        // Returns the first MetaInfo the analyzer yields for the column, or null when none is
        // produced.
        ColumnInfo e = D.provideCacheMetaInfo().GetColumnMeta(d);
        return e;
      }

      public override IFunction GetFunction(SqlFormulaColumn d)
      {
        IFunction e = C.GetFunction(d);
        return e;
      }

      public override Boolean GetAcceptSourceDateTimeString()
      {
        Boolean d = this._acceptSourceDateTimeString;
        return d;
      }
    }

    internal abstract class LookupList<TItem, TKey> : ItemList<TItem> where TItem : class
    {
      protected ItemList<TItem> Entries;
      protected Int32 Flags;

      protected LookupList(Int32 d)
      {
        Flags = d;
        Entries = new ItemList<TItem>();
      }

      /// <summary>
      /// Returns the first item in insertion order that matches. The equality pass covers the whole
      /// list before any pattern match is tried, so an exact name later in the list wins over an
      /// earlier pattern match. Returns null when nothing matches.
      /// </summary>
      public TItem FindMatch(TKey d)
      {
        Int32 e;
        TItem h;

        if ((Flags & MatchFlags.IgnoreCaseThenExact) > 0)
        {
          e = 0;
          while (e < GetCount())
          {
            h = GetAt(e);
            if (IsMatch(h, d, false))
            {
              return h;
            }
            e++;
          }
        }
        else
        {
          e = 0;
          while (e < GetCount())
          {
            h = GetAt(e);
            if (IsMatch(h, d, false))
            {
              return h;
            }
            e++;
          }
          e = 0;
          while (e < GetCount())
          {
            h = GetAt(e);
            if (IsMatch(h, d, true))
            {
              return h;
            }
            e++;
          }
        }

        return default(TItem);
      }

      /// <summary>
      /// The third argument selects pattern matching when true and case-insensitive equality when
      /// false.
      /// </summary>
      protected abstract Boolean IsMatch(TItem d, TKey e, Boolean h);

      public void AddAll(TItem[] d)
      {
        int e;
        // A null array adds nothing.
        if (d != null)
        {
          e = 0;
          while (e < d.Length)
          {
            Add(d[e]);
            e++;
          }
        }
      }

      public int GetCount()
      {
        Int32 d = Count;
        return d;
      }

      public TItem GetAt(Int32 d)
      {
        TItem e = this[d];
        return e;
      }
    }

    internal sealed class TableLookup : LookupList<SqlTable, String>
    {
      public TableLookup(Int32 d) : base(d)
      {
      }

      protected override Boolean IsMatch(SqlTable d, String e, Boolean h)
      {
        String j;
        // A table wrapping a nested join is matched by the join's alias instead of its own.
        if (d.GetNestedJoin() != null)
        {
          j = d.GetNestedJoin().GetAlias();
        }
        else
        {
          j = d.GetAlias();
        }

        if (!h)
        {
          return StringUtil.EqualsIgnoreCase(j, e);
        }
        else
        {
          return StringUtil.MatchesPattern(j, e);
        }
      }
    }

    internal sealed class ColumnLookup : LookupList<ColumnInfo, String>
    {
      public ColumnLookup(Int32 d) : base(d)
      {
      }

      protected override Boolean IsMatch(ColumnInfo d, String e, Boolean h)
      {
        if (!h)
        {
          return StringUtil.EqualsIgnoreCase(d.GetColumnName(), e);
        }
        else
        {
          return StringUtil.MatchesPattern(d.GetColumnName(), e);
        }
      }
    }

    internal sealed class TableEntryLookup : LookupList<TableColumnEntry, SqlTable>
    {
      public TableEntryLookup(Int32 d) : base(d)
      {
      }

      protected override Boolean IsMatch(TableColumnEntry d, SqlTable e, Boolean h)
      {
        if (!h)
        {
          // A null catalog or schema on the cached entry matches any value; for example, an entry
          // with no catalog, schema dbo and name Orders matches a lookup for schema DBO and name
          // orders in any catalog.
          if (d.Table.GetCatalog() != null && !StringUtil.EqualsIgnoreCase(d.Table.GetCatalog(), e.GetCatalog()))
          {
            return false;
          }
          if (d.Table.GetSchema() != null && !StringUtil.EqualsIgnoreCase(d.Table.GetSchema(), e.GetSchema()))
          {
            return false;
          }
          if (StringUtil.EqualsIgnoreCase(d.Table.GetName(), e.GetName()))
          {
            return true;
          }
        }
        else
        {
          if (d.Table.GetCatalog() != null && !StringUtil.MatchesPattern(d.Table.GetCatalog(), e.GetCatalog()))
          {
            return false;
          }
          if (d.Table.GetSchema() != null && !StringUtil.MatchesPattern(d.Table.GetSchema(), e.GetSchema()))
          {
            return false;
          }
          if (StringUtil.MatchesPattern(d.Table.GetName(), e.GetName()))
          {
            return true;
          }
        }

        return false;
      }
    }
  }
}
