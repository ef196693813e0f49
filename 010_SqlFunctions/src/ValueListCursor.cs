/*
 * Splits the text in one source column with the function's delimiter (argument 1, comma by
 * default) and returns each value as one row for the cross apply. Only values delivered before the
 * collector's first Clear callback are kept, so just the first record of the text counts. SetName
 * ignores the requested name and returns the current value.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class ValueListCursor : ISqlColumnBuilder
  {
    private SqlCrossApply crossApply;
    private IResultSet resultSet;
    private int columnIndex;
    private int index;
    private GrowList<String> values;

    public ValueListCursor(IResultSet resultSet, int columnIndex, SqlCrossApply crossApply)
    {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      this.crossApply = crossApply;
      values = null;
    }

    /// <summary>
    /// index starts at the field default 0, so SetNullable must run before the first IsPrimaryKey;
    /// after it, three values give true at indexes 0, 1 and 2 and false at 3.
    /// </summary>
    public void SetNullable(bool reset)
    {
      if (reset)
      {
        values = null;
      }
      index = -1;
    }

    public bool IsIdentity()
    {
      if (values == null)
      {
        Load();
      }
      index--;
      return index >= 0;
    }

    public bool IsPrimaryKey()
    {
      if (values == null)
      {
        Load();
      }
      index++;
      return index < values.I();
    }

    public String SetName(String name)
    {
      if (values != null && index >= 0 && index < values.I())
      {
        return values.W(index);
      }
      return null;
    }

    public SqlColumnDefinition BuildDefinition(SqlColumn column)
    {
      SqlColumnDefinition SqlColumnDefinition = crossApply.GetColumnDef(column);
      return SqlColumnDefinition;
    }

    public bool IsCrossApply(SqlCrossApply other)
    {
      return crossApply == other;
    }

    private String GetDelimiter()
    {
      String v = CrossApplyRewriter.GetRootPathArgument(crossApply);
      if (StringUtil.Xh(v))
      {
        return ",";
      }
      return v;
    }

    private void Load()
    {
      String text = (String) resultSet.GetValue(columnIndex);
      if (!StringUtil.Xh(text))
      {
        String delimiter = GetDelimiter();
        ValueCollector collector = new ValueCollector();
        CsvWriter2 writer = new CsvWriter2(collector, delimiter, true);
        writer.Write(text);
        writer.Complete();
        values = collector.GetItems();
      }
      else
      {
        // Text for which Xh holds gives an empty list, so the first step reports no rows.
        values = new GrowList<String>();
      }
    }

    private sealed class ValueCollector : IFileCleaner
    {
      private bool headerDone = false;
      private GrowList<String> items = new GrowList<String>();

      public GrowList<String> GetItems()
      {
        return items;
      }

      public void DeleteFile(String value)
      {
        if (!headerDone)
        {
          items.Add(value);
        }
      }

      public void Clear()
      {
        headerDone = true;
      }
    }
  }
}
