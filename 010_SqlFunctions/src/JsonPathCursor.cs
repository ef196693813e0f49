/*
 * Steps through JSON held in one source column for a cross apply. Load parses the text and
 * positions at the root path (argument 1, default "$"); an array there yields one row per item,
 * addressed as rootPath[index], length code 0 yields no rows, and any other value yields a single
 * row. SetName reads a named member of the current position, passing length code 2 values through
 * StripQuotes.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class JsonPathCursor : ISqlColumnBuilder
  {
    private SqlCrossApply crossApply;
    private IResultSet resultSet;
    private String rootPath;
    private int columnIndex;
    private bool isArray;
    private int itemCount;
    private bool loaded;
    private TextSession document;
    private int index;

    public JsonPathCursor(IResultSet resultSet, int columnIndex, SqlCrossApply crossApply)
    {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      rootPath = CrossApplyRewriter.GetRootPathArgument(crossApply);
      this.crossApply = crossApply;
      if (StringUtil.Xh(rootPath))
        rootPath = "$";
      loaded = false;
    }

    /// <summary>
    /// reset true discards the parsed document so the next step reloads from the current source
    /// row; false only rewinds the position of an array.
    /// </summary>
    public void SetNullable(bool reset)
    {
      // A non-array value is loaded again so that its single row is reported again.
      if (reset || !isArray)
      {
        document = null;
        isArray = false;
        loaded = false;
        itemCount = 0;
      }
      index = -1;
    }

    /// <summary>
    /// The first call loads and reports no row without a document or for an empty array; later calls
    /// advance and report whether an item remains.
    /// </summary>
    public bool IsPrimaryKey()
    {
      // For a non-array value SetNullable leaves index -1 and itemCount 0, so the loading call
      // returns -1 < 0, true, and the next call moves index to 0 and returns false: exactly one
      // row.
      if (!loaded)
      {
        Load();
        return document != null && index < itemCount;
      }
      MoveNext();
      return index < itemCount;
    }

    public bool IsIdentity()
    {
      return false;
    }

    public String SetName(String name)
    {
      if (document == null)
        return null;
      if (index < itemCount)
      {
        if (document.Contains(name))
        {
          String value = null;
          switch (document.GetLength())
          {
            case 4:
              value = document.GetRaw();
              break;
            case 3:
              value = document.GetRaw();
              break;
            case 2:
              value = StripQuotes(document.GetRaw());
              break;
            default:
              value = null;
              break;
          }
          document.SetKey("..");
          return value;
        }
      }
      return null;
    }

    private String StripQuotes(String s)
    {
      if (s == null || s.Length == 0)
        return s;
      return StringUtil2.U(s, 1, s.Length - 1);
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

    private void Load()
    {
      loaded = true;
      // A negative column index leaves document null, so no rows are reported.
      if (columnIndex < 0)
      {
        return;
      }
      String text = (String) resultSet.GetValue(columnIndex);
      if (!StringUtil.Xh(text))
      {
        document = new TextSession();
        document.SetFlag(true);
        document.SetValue(text);
        document.Rewind();
        document.SetKey(rootPath);
        if (document.GetLength() == 1)
        {
          // MoveNext selects item 0 here, e.g. "$[0]" with the default root; an empty array gives
          // itemCount 0 and the check 0 < 0 reports no rows.
          isArray = true;
          itemCount = document.GetCount();
          index = -1;
          MoveNext();
        }
        else if (document.GetLength() == 0)
        {
          isArray = false;
          itemCount = 0;
          index = -1;
        }
      }
    }

    /// <summary>
    /// Only arrays change the key; for a single value the index alone records that its one row was
    /// used.
    /// </summary>
    private void MoveNext()
    {
      index++;
      if (isArray)
      {
        if (index < itemCount)
        {
          document.SetKey(rootPath + "[" + index + "]");
          return;
        }
      }
    }
  }
}
