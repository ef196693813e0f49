/*
 * Turns delimited text held in one source column into a small table: the first record gives column
 * names and later records give rows. The delimiter is argument 1 of the function, a comma by
 * default. IsPrimaryKey loads on first use and advances, IsIdentity steps back, SetNullable
 * rewinds (with true also forcing a reload from the current source row), and SetName returns the
 * current row's value for a column name.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class DelimitedListCursor : ISqlColumnBuilder
  {
    private IResultSet resultSet;
    private int columnIndex;
    private SqlCrossApply crossApply;
    private bool loaded;
    private DelimitedListCursor.ResultBuffer buffer;

    public DelimitedListCursor(IResultSet resultSet, int columnIndex, SqlCrossApply crossApply)
    {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      this.crossApply = crossApply;
    }

    /// <summary>
    /// A reset only clears loaded; the old buffer is replaced when the next IsPrimaryKey reloads.
    /// </summary>
    public void SetNullable(bool reset)
    {
      if (reset)
      {
        loaded = false;
      }
      if (buffer != null)
      {
        buffer.ResetGroup();
      }
    }

    public bool IsIdentity()
    {
      if (buffer != null)
      {
        return buffer.MovePreviousGroup();
      }
      return false;
    }

    public bool IsPrimaryKey()
    {
      if (!loaded)
      {
        Load();
      }
      if (buffer != null)
      {
        return buffer.MoveNextGroup();
      }
      return false;
    }

    public String SetName(String name)
    {
      if (buffer != null)
      {
        return buffer.GetValue(name);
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
      loaded = true;
      String v = (String) resultSet.GetValue(columnIndex);
      buffer = new DelimitedListCursor.ResultBuffer();
      if (!StringUtil.Xh(v))
      {
        CsvWriter2 writer = new CsvWriter2(buffer, GetDelimiter(), true);
        writer.Write(v);
        writer.Complete();
      }
    }

    /// <summary>
    /// Receives parsed values through the IFileCleaner callbacks: values before the first Clear are
    /// header names registered with their position, later values collect into a pending row that
    /// Clear appends to rows.
    /// </summary>
    private sealed class ResultBuffer : IFileCleaner
    {
      private bool headerDone;
      private ColumnCollection columnIndexes;
      private GrowList<GrowList<String>> rows;
      private GrowList<String> currentRow;
      /// <summary>
      /// -1 is before the first row, so the first MoveNextGroup lands on row 0.
      /// </summary>
      private int position;

      public ResultBuffer()
      {
        headerDone = false;
        columnIndexes = new ColumnCollection();
        rows = new GrowList<GrowList<String>>();
        position = -1;
      }

      public int GetGroupCount()
      {
        return rows.I();
      }

      public bool MoveNextGroup()
      {
        position++;
        return position < GetGroupCount();
      }

      public bool MovePreviousGroup()
      {
        position--;
        return position >= 0;
      }

      public void ResetGroup()
      {
        position = -1;
      }

      // Returns the value of the named column in the current row.
      public String GetValue(String name)
      {
        // Out-of-range positions, unknown names and a header position beyond the row's values all
        // give null rather than an error.
        if (position < 0 || position >= GetGroupCount())
        {
          return null;
        }
        GrowList<String> val = rows.W(position);
        name = StringUtil.Xu(name);
        if (columnIndexes.ContainsKey(name))
        {
          int i = (int) columnIndexes.W(name);
          if (i >= 0 && i < val.I())
          {
            return val.W(i);
          }
        }
        return null;
      }

      public void DeleteFile(String value)
      {
        if (!headerDone)
        {
          columnIndexes.o(StringUtil.Xu(value), columnIndexes.e());
        }
        else
        {
          if (currentRow == null)
          {
            currentRow = new GrowList<String>();
          }
          currentRow.Add(value);
        }
      }

      public void Clear()
      {
        headerDone = true;
        if (currentRow != null && currentRow.I() > 0)
        {
          rows.Add(currentRow);
        }
        currentRow = null;
      }
    }
  }
}
