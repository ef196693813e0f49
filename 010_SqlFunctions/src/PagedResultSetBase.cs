/*
 * Base for result sets that wrap an inner result set and add column metadata, per-column value
 * converters and type codes read from the ignoretypeerrors connection property. Paging, count and
 * row-number calls go to the inner result set when it implements the matching interface and
 * otherwise return fixed defaults (0, false or -1). Subclasses must fill metadata before
 * BuildColumnHandlers, and Close drops all three arrays.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal abstract class PagedResultSetBase : ResultSetBase, IPageResult, IRowCounter
  {
    protected internal ColumnInfo[] metadata;
    protected internal ValueConverter2[] columnHandlers;
    protected internal int[] ignoredTypeCodes;
    protected internal bool closed;
    protected internal IDataSession connection;
    protected internal ILogger logger;

    protected internal PagedResultSetBase(IDataSession session, IResultSet resultSet) : base(resultSet)
    {
      closed = false;
      connection = session;
      logger = session.GetLogger();
      // Any exception from reading or parsing the property is swallowed, so a bad value does not
      // stop construction.
      try
      {
        ParseIgnoredTypes(session.GetConnectionProperty("ignoretypeerrors"));
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Once the arrays are dropped, GetColumnCount falls back to the base count.
    /// </summary>
    public override void Close()
    {
      closed = true;
      metadata = null;
      columnHandlers = null;
      ignoredTypeCodes = null;
      base.Close();
    }

    public override ColumnInfo[] GetMetadata()
    {
      return metadata;
    }

    public override int GetColumnCount()
    {
      if (metadata != null)
      {
        return metadata.Length;
      }
      return base.GetColumnCount();
    }

    public virtual int GetCount()
    {
      if (_innerRS is IRowCounter)
      {
        return ((IRowCounter) _innerRS).GetCount();
      }
      return 0;
    }

    public override int GetRow()
    {
      // Takes the current row number from the inner result set, whatever its type; one
      // without row tracking gives -1, as ResultSetBase does.
      if (_innerRS is ResultSetBase)
      {
        return ((ResultSetBase) _innerRS).GetRow();
      }
      return -1;
    }

    public virtual bool SetIndexWithinPage(int i)
    {
      if (_innerRS is IPageResult)
      {
        return ((IPageResult) _innerRS).SetIndexWithinPage(i);
      }
      return false;
    }

    public virtual int GetRowsInPage()
    {
      if (_innerRS is IPageResult)
      {
        return ((IPageResult) _innerRS).GetRowsInPage();
      }
      return 0;
    }

    public virtual void SetCacheSize(int i)
    {
      if (_innerRS is IPageResult)
      {
        ((IPageResult) _innerRS).SetCacheSize(i);
      }
    }

    public virtual int GetCacheSize()
    {
      if (_innerRS is IPageResult)
      {
        return ((IPageResult) _innerRS).GetCacheSize();
      }
      return 0;
    }

    public virtual bool MoveToFirstPage()
    {
      if (_innerRS is IPageResult)
      {
        return ((IPageResult) _innerRS).MoveToFirstPage();
      }
      return false;
    }

    public virtual bool NextPage()
    {
      if (_innerRS is IPageResult)
      {
        return ((IPageResult) _innerRS).NextPage();
      }
      return false;
    }

    public virtual bool IsPagingSupport()
    {
      if (_innerRS is IPageResult)
      {
        return ((IPageResult) _innerRS).IsPagingSupport();
      }
      return false;
    }

    /// <summary>
    /// Splits value with StringUtil.KI on ',' and maps each token through GetDataTypeCode; a "*"
    /// token anywhere replaces the array with an empty one, which IsIgnoredType reads as every
    /// type, and a value for which Xh holds leaves null, meaning no type.
    /// </summary>
    public void ParseIgnoredTypes(String value)
    {
      ignoredTypeCodes = null;
      if (!StringUtil.Xh(value))
      {
        String[] tokens = StringUtil.KI(value, ',');
        ignoredTypeCodes = new int[tokens.Length];
        for (int i = 0; i < tokens.Length; i++)
        {
          String token = tokens[i];
          if (token.Equals("*"))
          {
            ignoredTypeCodes = new int[0];
            break;
          }
          ignoredTypeCodes[i] = SqlSchemaHelper.GetDataTypeCode(token);
        }
      }
    }

    /// <summary>
    /// null ignores nothing, an empty array ignores everything, otherwise only listed codes match.
    /// </summary>
    protected internal bool IsIgnoredType(int type)
    {
      if (ignoredTypeCodes == null)
      {
        return false;
      }
      if (ignoredTypeCodes.Length == 0)
      {
        return true;
      }
      foreach (int i in ignoredTypeCodes)
      {
        if (i == type)
        {
          return true;
        }
      }
      return false;
    }

    protected internal void BuildColumnHandlers()
    {
      // metadata must be set first; codes 5, 6 and 17 get a DateTimeConverter and every other code
      // a TextConverter, one per column in metadata order.
      int count = metadata.Length;
      columnHandlers = new ValueConverter2[count];
      for (int i = 0; i < count; i++)
      {
        ColumnInfo column = metadata[i];
        switch (column.GetDataType())
        {
          case 5:
          case 6:
          case 17:
            columnHandlers[i] = DateTimeConverter.Create(connection, column);
            break;
          default:
            columnHandlers[i] = TextConverter.Create(connection, column);
            break;
        }
      }
    }
  }
}
