using System;
using System.Data;
using System.Data.SqlTypes;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class XmlPathCursor : ISqlColumnBuilder
  {
    private SqlCrossApply crossApply;
    private IResultSet resultSet;
    private String rootPath;
    private int columnIndex;
    private int flags;
    private bool finished;
    private int index;
    private bool loaded;
    private DirectoryAdapter document;

    public XmlPathCursor(IResultSet resultSet, int columnIndex, SqlCrossApply crossApply)
    {
      this.resultSet = resultSet;
      this.columnIndex = columnIndex;
      rootPath = CrossApplyRewriter.GetRootPathArgument(crossApply);
      this.crossApply = crossApply;
      flags = CrossApplyRewriter.GetFlagsArgument(crossApply);
      if (StringUtil.Xh(rootPath))
        rootPath = "/*/*";
    }

    public void SetNullable(bool reset)
    {
      if (reset)
      {
        document = null;
        loaded = false;
      }
      index = 0;
      finished = false;
    }

    public bool IsIdentity()
    {
      return false;
    }

    public bool IsPrimaryKey()
    {
      if (!loaded)
      {
        Load();
        return !finished;
      }
      MoveNext();
      return !finished;
    }

    public String SetName(String name)
    {
      if (document == null)
        return null;
      String v = null;
      if (!finished)
      {
        if (UsesElementMatch())
        {
          v = FindElement(name);
        }
        // The path query runs only when element matching is off or gave a value for which Xh
        // holds.
        if (UsesPathQuery() && StringUtil.Xh(v))
        {
          v = QueryPath(name);
        }
      }
      return v;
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

    private bool UsesElementMatch()
    {
      return (flags == 1 || flags == 0);
    }

    private bool UsesPathQuery()
    {
      return (flags == 2 || flags == 0);
    }

    // Matches an element name against the current position and returns its value.
    private String FindElement(String name)
    {
      for (int i = 0; i < document.GetCount(); i++)
      {
        if (StringUtil.st(name, document.GetNameAt(i)))
        {
          return document.GetTypeAt(i);
        }
      }
      return null;
    }

    // Evaluates a path against the document, then restores the current position.
    private String QueryPath(String path)
    {
      // Any exception from the evaluation yields null; the finally block runs on both paths.
      try
      {
        document.SetPattern(path);
        return document.GetPattern();
      }
      catch (Exception)
      {
        return null;
      }
      finally
      {
        document.SetPattern(IndexedPath(rootPath, index));
      }
    }

    private void Load()
    {
      loaded = true;
      if (columnIndex < 0)
      {
        return;
      }
      index = 0;
      finished = false;
      String data = (String) resultSet.GetValue(columnIndex);
      // Text for which Xh holds marks the cursor finished at once, so the first IsPrimaryKey
      // returns false.
      finished = StringUtil.Xh(data);
      if (!StringUtil.Xh(data))
      {
        document = new DirectoryAdapter();
        document.SetEnabled(true);
        document.SetIdentifier(data);
        document.Reset();
        MoveNext();
      }
    }

    private String IndexedPath(String path, int position)
    {
      return path + "[" + position + "]";
    }

    private void MoveNext()
    {
      index++;
      try
      {
        String path = IndexedPath(rootPath, index);
        document.SetPattern(path);
      }
      catch (Exception)
      {
        finished = true;
      }
    }
  }
}
