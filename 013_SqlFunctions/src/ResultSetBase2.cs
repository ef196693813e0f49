/*
 * Base for result sets that read values by column index. On construction it takes its value
 * converters and a list of type codes whose conversion errors are tolerated from the connection.
 * It also rebuilds one ColumnInfo per select-list column of the statement. Both GetValue overloads
 * route through virtual methods down to ConvertValue, which subclasses override. CopyStateTo
 * passes this state on to another instance.
 */
using System;
namespace SqlFunctions
{
  internal abstract class ResultSetBase2 : EvdeFen.Sql.IResultSet
  {
    protected internal IConnectionExt connection;
    protected internal DataStatementBase filterContext;
    protected internal EvdeFen.Sql.SqlStatement statement;
    protected internal EvdeFen.Sql.ColumnInfo[] columnInfos;
    protected internal ValueConverter valueConverter;
    protected internal ValueConverter fallbackConverter;
    /// <summary>
    /// Null means no type errors are ignored, an empty array means all are, and otherwise it lists
    /// the ignored type codes; IsIgnoredType reads it this way.
    /// </summary>
    protected internal int[] ignoredTypeCodes;

    public abstract bool Previous();

    public abstract bool Next();

    public abstract bool Absolute(int row);

    public abstract int CurrentRow();

    public abstract ResultSetBase2 GetInnerResult();

    public abstract void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher);

    protected internal ResultSetBase2(EvdeFen.Sql.SqlStatement statement, IConnectionExt connection, DataStatementBase filterContext)
    {
      this.statement = statement;
      this.connection = connection;
      this.filterContext = filterContext;
      this.ignoredTypeCodes = null;
      if (this.connection != null)
      {
        // GetCache2 becomes the primary converter and GetCache the fallback; without a connection
        // both are ValueConverter.Default.
        this.valueConverter = this.connection.GetCache2();
        this.fallbackConverter = this.connection.GetCache();
        string ignoredTypes = this.connection.GetConnectionProperty("ignoretypeerrors");
        if (!Utilities.IsNullOrEmpty(ignoredTypes))
        {
          // For "int,*", the first part is mapped to a code, and then the "*" replaces the whole
          // array with an empty one, which means every type is ignored.
          string[] parts = Utilities.SplitChar(ignoredTypes, ',');
          this.ignoredTypeCodes = new int[parts.Length];
          for (int i = 0; i < parts.Length; i++)
          {
            string part = parts[i];
            if (part.Equals("*"))
            {
              this.ignoredTypeCodes = new int[0];
              break;
            }
            this.ignoredTypeCodes[i] = SqlMetadataHelper.MapSqlTypeToCode(part);
          }
        }
      }
      else
      {
        this.valueConverter = ValueConverter.Default;
        this.fallbackConverter = ValueConverter.Default;
      }

      // With no statement there are zero columns. Otherwise every column must already carry
      // metadata, because GetMetadata().GetInfo() is dereferenced directly.
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.statement == null ? new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>() : this.statement.GetColumns();
      this.columnInfos = new EvdeFen.Sql.ColumnInfo[columns.Size()];
      for (int i = 0; i < columns.Size(); i++)
      {
        EvdeFen.Sql.SqlColumn column = columns.Get(i);
        EvdeFen.Sql.ColumnInfo info = column.GetMetadata().GetInfo();
        EvdeFen.Sql.SqlTable table = column.GetTable();
        string tableName = info.GetTableName();
        string tableAlias = table == null ? null : table.GetAlias();
        // Each column is renumbered to its select-list position, and its table alias is taken from
        // the query's table rather than from the stored info.
        this.columnInfos[i] = EvdeFen.Sql.MetaInfo.CreateFrom(i, tableName, tableAlias, info.GetColumnName(), info.GetColumnAlias(), info);
      }
    }

    protected internal ResultSetBase2()
    {}

    public EvdeFen.Sql.ColumnInfo[] GetMetadata()
    {
      return this.columnInfos;
    }

    public virtual void Close()
    {
      this.statement = null;
    }

    /// <summary>
    /// Routes through the virtual GetTypedValue, so subclasses such as ResultSetWrapper take over
    /// typed reads.
    /// </summary>
    public object GetValue(int index, int dataType)
    {
      return this.GetTypedValue(index, dataType);
    }

    public object GetValue(int index)
    {
      return this.GetValueByIndex(index);
    }

    public virtual object GetTypedValue(int index, int dataType)
    {
      int scale = 0;
      if (index > -1 && this.columnInfos != null)
      {
        switch (dataType)
        {
          // Only type codes 7, 8 and 15 take a scale from the column info; every other type
          // converts with scale 0.
          case 7:
          case 8:
          case 15:
            scale = this.columnInfos[index].GetScale();
            break;
        }
      }
      return this.ConvertValue(index, dataType, scale);
    }

    public virtual object GetValueByIndex(int index)
    {
      // Type code 16 and scale 0 are used when the index is negative or no column infos exist.
      int dataType = 16;
      int scale = 0;
      if (index > -1 && this.columnInfos != null)
      {
        EvdeFen.Sql.ColumnInfo info = this.columnInfos[index];
        dataType = info.GetDataType();
        switch (dataType)
        {
          case 7:
          case 8:
          case 15:
            scale = info.GetScale();
            break;
        }
      }
      return this.ConvertValue(index, dataType, scale);
    }

    public virtual int GetRowsAffected()
    {
      return -1;
    }

    public virtual int GetColumnCount()
    {
      return this.columnInfos.Length;
    }

    protected internal bool IsIgnoredType(int typeCode)
    {
      if (this.ignoredTypeCodes == null)
        return false;
      if (this.ignoredTypeCodes.Length == 0)
        return true;
      foreach (int code in this.ignoredTypeCodes)
      {
        if (code == typeCode)
          return true;
      }
      return false;
    }

    protected internal virtual object ConvertValue(int index, int dataType, int scale)
    {
      // Placeholder that yields null for every value; subclasses supply the actual conversion.
      return null;
    }

    public virtual int GetInnerRowCount()
    {
      return 0;
    }

    /// <summary>
    /// The target shares the connection, statement and column info array, but receives its own
    /// Clone() of each converter that is present.
    /// </summary>
    protected internal virtual void CopyStateTo(ResultSetBase2 target)
    {
      target.connection = this.connection;
      target.filterContext = this.filterContext;
      target.statement = this.statement;
      target.columnInfos = this.columnInfos;
      if (this.valueConverter != null)
        target.valueConverter = this.valueConverter.Clone();
      if (this.fallbackConverter != null)
        target.fallbackConverter = this.fallbackConverter.Clone();
    }
  }
}
