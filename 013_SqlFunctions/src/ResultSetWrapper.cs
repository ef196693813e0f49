/*
 * Adapts an inner result set to a parsed statement's select list. Construction binds each
 * statement column to an ordinal in the inner result, or to -1, and snapshots each column's
 * metadata. ReadValue then either reads the bound inner column or computes the value locally from
 * a formula or SQL constant. Cursor moves, Close and paging go to the inner result, with errors
 * wrapped in DetailedException. currentRowIndex follows the cursor so that reads before the first
 * successful move are refused.
 */
using System;
namespace SqlFunctions
{
  internal class ResultSetWrapper : ResultSetBase2, EvdeFen.Sql.IPageResult
  {
    protected internal EvdeFen.Sql.IResultSet innerResult;
    protected internal ResultSetWrapper.ColumnBinding[] columnBindings;
    private bool useAliases;
    private EvdeFen.Sql.SqlColumnMeta[] columnMetas;
    /// <summary>
    /// -1 until a Next or Absolute call succeeds; ReadValue throws while it is -1.
    /// </summary>
    protected internal int currentRowIndex = -1;

    public ResultSetWrapper(EvdeFen.Sql.IResultSet innerResult, EvdeFen.Sql.SqlStatement statement, IConnectionExt connection) : this(innerResult, statement, connection, false)
    {}

    public ResultSetWrapper(EvdeFen.Sql.IResultSet innerResult, EvdeFen.Sql.SqlStatement statement, IConnectionExt connection, bool useAliases) : base(statement, connection, (DataStatementBase) null)
    {
      this.useAliases = useAliases;
      this.innerResult = innerResult;
      // This is a virtual call made after innerResult is set, so an override such as
      // FormulaResultSet's replaces the name-based matching entirely.
      this.BuildColumnBindings();
      this.columnMetas = this.BuildColumnMetas();
    }

    public override void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
    {
      this.innerResult.AddNextPageWatcher(watcher);
    }

    public override object GetValueByIndex(int index)
    {
      // -99 means the caller asks for no specific type, so ReadValue uses the column's declared
      // type.
      return this.ReadValue(index, -99);
    }

    public override object GetTypedValue(int index, int dataType)
    {
      return this.ReadValue(index, dataType);
    }

    public override bool Previous()
    {
      try
      {
        bool moved = this.innerResult.Previous();
        // The index changes only when the inner result actually moved, so failing at the edges
        // leaves it in place.
        if (moved)
          this.currentRowIndex--;
        return moved;
      }
      catch (Exception ex)
      {
        throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
      }
    }

    public override bool Next()
    {
      try
      {
        bool moved = this.innerResult.Next();
        if (moved)
          this.currentRowIndex++;
        return moved;
      }
      catch (Exception ex)
      {
        throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
      }
    }

    public override bool Absolute(int row)
    {
      try
      {
        bool moved = this.innerResult.Absolute(row);
        if (moved)
          this.currentRowIndex = row;
        return moved;
      }
      catch (Exception ex)
      {
        throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
      }
    }

    public override void Close()
    {
      try
      {
        this.innerResult.Close();
      }
      catch (Exception ex)
      {
        throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
      }
    }

    public override int CurrentRow()
    {
      return this.currentRowIndex;
    }

    public override int GetRowsAffected()
    {
      if (this.innerResult != null)
        return this.innerResult.GetRowsAffected();
      return -1;
    }

    private static DetailedException NotSupported(string methodName)
    {
      return new DetailedException("WrapperResultSet", ErrorFactory.Format("The method '{0}' is not supported yet.", new object[] { methodName }));
    }

    public bool SetIndexWithinPage(int index)
    {
      if (this.innerResult is EvdeFen.Sql.IPageResult)
        return ((EvdeFen.Sql.IPageResult) this.innerResult).SetIndexWithinPage(index);
      // Each paging method forwards only when the inner result implements IPageResult and throws a
      // not-supported error otherwise. IsPagingSupport instead returns false.
      throw NotSupported("setIndexWithinPage");
    }

    public void SetCacheSize(int size)
    {
      if (this.innerResult is EvdeFen.Sql.IPageResult)
      {
        ((EvdeFen.Sql.IPageResult) this.innerResult).SetCacheSize(size);
        return;
      }
      throw NotSupported("setCacheSize");
    }

    public int GetRowsInPage()
    {
      if (this.innerResult is EvdeFen.Sql.IPageResult)
        return ((EvdeFen.Sql.IPageResult) this.innerResult).GetRowsInPage();
      throw NotSupported("getRowsInPage");
    }

    public int GetCacheSize()
    {
      if (this.innerResult is EvdeFen.Sql.IPageResult)
        return ((EvdeFen.Sql.IPageResult) this.innerResult).GetCacheSize();
      throw NotSupported("getCacheSize");
    }

    public bool MoveToFirstPage()
    {
      if (this.innerResult is EvdeFen.Sql.IPageResult)
        return ((EvdeFen.Sql.IPageResult) this.innerResult).MoveToFirstPage();
      throw NotSupported("moveToFirstPage");
    }

    public bool NextPage()
    {
      if (this.innerResult is EvdeFen.Sql.IPageResult)
        return ((EvdeFen.Sql.IPageResult) this.innerResult).NextPage();
      throw NotSupported("nextPage");
    }

    public bool IsPagingSupport()
    {
      return this.innerResult is EvdeFen.Sql.IPageResult && ((EvdeFen.Sql.IPageResult) this.innerResult).IsPagingSupport();
    }

    private void LogError(Exception ex)
    {
      if (this.connection == null)
        return;
      EvdeFen.Sql.ILogger logger = this.connection.GetLogger();
      if (logger != null)
        logger.Log(0, "", "Error: " + ExceptionFormatter.GetMessage(ex));
    }

    private object ReadValue(int index, int dataType)
    {
      if (this.currentRowIndex == -1)
        throw new DetailedException("WrapperResultSet", ErrorFactory.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
      EvdeFen.Sql.SqlColumnMeta meta = this.columnMetas[index];
      if (meta == null || this.innerResult == null || this.currentRowIndex == -1)
        return null;

      int ordinal = this.columnBindings[index].GetOrdinal();
      object value = null;
      EvdeFen.Sql.ColumnInfo info;
      // Column backed by the inner result: a -99 request reads it with the metadata's data type,
      // or untyped when the metadata has no info.
      if (ordinal > -1)
      {
        try
        {
          if (dataType == -99)
          {
            info = meta.GetInfo();
            if (info != null)
              value = this.innerResult.GetValue(ordinal, info.GetDataType());
            else
              value = this.innerResult.GetValue(ordinal);
          }
          else
          {
            value = this.innerResult.GetValue(ordinal, dataType);
          }
        }
        catch (Exception ex)
        {
          throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
        }
      }
      else if (meta.Formula != null && meta.EvaluateFormula)
      {
        if (dataType == -99)
        {
          info = meta.GetInfo();
          if (info != null)
            dataType = info.GetDataType();
        }
        EvdeFen.Sql.IFunction function = meta.Formula.GetFunction();
        int returnType;
        if (function != null)
        {
          returnType = function.GetReturnDataType();
          // For stateless checked functions, the column's declared type stands in as the return
          // type, so their values are not reconverted to the declared type.
          if (function is ArgumentCheckedFunctionBase && ((ArgumentCheckedFunctionBase) function).IsStatelessFunction())
          {
            info = meta.GetInfo();
            if (info != null)
              returnType = info.GetDataType();
          }
        }
        else
        {
          returnType = 16;
        }
        try
        {
          value = meta.Formula.Evaluate(this.innerResult);
        }
        catch (Exception ex)
        {
          this.LogError(ex);
          throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
        }
        try
        {
          info = meta.GetInfo();
          // Example: the function returns type 16, but the column is declared as type 7. The value
          // is formatted to a string and converted to type 7 at the column's scale.
          if (dataType != -99 && dataType != returnType)
          {
            int scale = info.GetScale();
            value = ValueConverter.Default.FormatValue(value);
            value = ValueConverter.Default.ConvertValue((string) value, dataType, scale);
          }
        }
        catch (Exception ex)
        {
          // Conversion failures for types in the ignoretypeerrors list are logged and read as
          // null; all others propagate.
          if (!this.IsIgnoredType(dataType))
            throw;
          this.LogError(ex);
          return null;
        }
      }
      else if (meta.SqlConstant != null && meta.EvaluateConstant)
      {
        if (meta.SqlConstant.GetValueType() == EvdeFen.Sql.SqlValueType.NULL)
        {
          value = null;
        }
        else
        {
          value = meta.SqlConstant.GetValueAsString((string) null);
          info = meta.GetInfo();
          if (dataType == -99)
            dataType = info.GetDataType();
          int scale = info.GetScale();
          // Non-null constants are converted from their string form with the connection's primary
          // converter, using the column's type when the caller asked for -99.
          value = this.valueConverter.ConvertValue((string) value, dataType, scale);
        }
      }
      // Stays null when the column has no inner ordinal and neither its formula nor its constant
      // is to be evaluated.
      return value;
    }

    public override int GetInnerRowCount()
    {
      if (this.innerResult is PagedResultSet)
        return ((PagedResultSet) this.innerResult).GetInnerRowCount();
      return -1;
    }

    public override ResultSetBase2 GetInnerResult()
    {
      return null;
    }

    protected internal virtual void BuildColumnBindings()
    {
      PropertyMap ordinals = null;
      bool isJoin = this.statement.IsJoinQuery();
      if (this.innerResult != null)
      {
        try
        {
          EvdeFen.Sql.ColumnInfo[] metadata = this.innerResult.GetMetadata();
          if (metadata != null && metadata.Length > 0)
          {
            ordinals = new PropertyMap();
            int position = 0;
            foreach (EvdeFen.Sql.ColumnInfo info in metadata)
            {
              // Inner columns are keyed by lowercased alias, or by name when they have no alias.
              // In joins the key becomes "tablealias.name", using the statement's main table alias
              // when the inner info has none. For duplicate keys the first position is kept.
              string name = info.GetColumnAlias() != null ? info.GetColumnAlias().ToLower() : info.GetColumnName().ToLower();
              if (isJoin)
              {
                string tableAlias = info.GetTableAlias();
                if (Utilities.IsNullOrEmpty(tableAlias))
                {
                  EvdeFen.Sql.SqlTable table = this.statement.GetTable();
                  tableAlias = table != null ? table.GetAlias() : null;
                }
                string key = Utilities.IsNullOrEmpty(tableAlias) ? name : tableAlias.ToLower() + "." + name;
                if (!ordinals.ContainsKey((object) key))
                  ordinals.ReplaceValue(key, (object) position);
              }
              else if (!ordinals.ContainsKey((object) name))
              {
                ordinals.ReplaceValue(name, (object) position);
              }
              position++;
            }
          }
        }
        catch (Exception ex)
        {
          throw new DetailedException("WrapperResultSet", ExceptionFormatter.GetMessage(ex), ex);
        }
      }

      EvdeFen.Sql.SqlTable defaultTable = this.statement.GetTable();
      this.columnBindings = new ResultSetWrapper.ColumnBinding[this.statement.GetColumns().Size()];
      for (int i = 0; i < this.statement.GetColumns().Size(); i++)
      {
        object found = null;
        EvdeFen.Sql.SqlColumn column = this.statement.GetColumns().Get(i);
        EvdeFen.Sql.SqlColumnMeta meta = column.GetMetadata();
        string columnName = column.GetColumnName();
        if (ordinals != null)
        {
          if (column is EvdeFen.Sql.SqlGeneralColumn)
          {
            // General columns are looked up by name unless their formula is evaluated locally. In
            // joins the name is prefixed with the column's table alias, or the default table's, so
            // that it matches keys such as "o.total".
            if (meta == null || !meta.EvaluateFormula || meta.Formula == null)
            {
              // With useAliases the column's alias is looked up instead of its name, or its name
              // when it has no alias.
              string name = (this.useAliases && column.GetAlias() != null) ? column.GetAlias() : column.GetColumnName();
              if (isJoin)
              {
                EvdeFen.Sql.SqlTable table = column.GetTable();
                if (table == null)
                  table = defaultTable;
                if (table != null)
                {
                  string alias = table.GetAlias();
                  if (!Utilities.IsNullOrEmpty(alias))
                    name = alias.ToLower() + "." + name;
                }
              }
              if (name != null)
                found = ordinals.GetValue((object) name.ToLower());
            }
          }
          else if (column is EvdeFen.Sql.SqlConstantColumn)
          {
            string name = column.GetAlias();
            if (name != null)
              found = ordinals.GetValue((object) name.ToLower());
          }
          else if (column is EvdeFen.Sql.SqlFormulaColumn)
          {
            if (meta == null || meta.Formula == null || !meta.EvaluateFormula)
            {
              // Formula columns not evaluated locally are looked up by alias, which is prefixed
              // only with the default table's alias in joins.
              string name = column.GetAlias();
              if (isJoin && defaultTable != null)
              {
                string alias = defaultTable.GetAlias();
                if (!Utilities.IsNullOrEmpty(alias))
                  name = alias.ToLower() + "." + name;
              }
              found = ordinals.GetValue((object) name.ToLower());
            }
          }
          else if (column is EvdeFen.Sql.SqlSubQueryColumn)
          {
            found = ordinals.GetValue((object) column.GetAlias().ToLower());
          }
          else if (column is EvdeFen.Sql.SqlOperationColumn)
          {
            found = ordinals.GetValue((object) column.GetAlias().ToLower());
          }
        }
        // Columns with no match, or built when the inner result had no metadata, get -1, which
        // sends ReadValue to formula or constant evaluation.
        int ordinal = -1;
        if (found != null)
          ordinal = (int) found;
        this.columnBindings[i] = new ResultSetWrapper.ColumnBinding(ordinal, columnName);
      }
    }

    private EvdeFen.Sql.SqlColumnMeta[] BuildColumnMetas()
    {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.statement.GetColumns();
      EvdeFen.Sql.SqlColumnMeta[] metas = new EvdeFen.Sql.SqlColumnMeta[columns.Size()];
      for (int i = 0; i < metas.Length; i++)
        metas[i] = columns.Get(i).GetMetadata();
      return metas;
    }

    /// <summary>
    /// Pairs a select-list column with its position in the inner result; -1 means no inner column
    /// backs it. Only the ordinal is read back.
    /// </summary>
    protected internal sealed class ColumnBinding
    {
      private readonly int ordinal;
      private readonly string name;

      public ColumnBinding(int ordinal, string name)
      {
        this.ordinal = ordinal;
        this.name = name;
      }

      public int GetOrdinal()
      {
        return this.ordinal;
      }
    }
  }
}
