/*
 * Base class for writers that turn result records into output. Configure must run before rows are
 * written, because it fills the shared column state. When the request sets odata:restrictcolumns,
 * it loads the column names with their alias and label, either from the priv:columninfo attribute
 * or from stored column info. It then records any odata:select list in selectedColumns. Subclasses
 * read this state through GetColumns, GetAlias and GetLabel, and use FormatValue to render typed
 * values.
 */
namespace SqlFunctions
{
  using System;
  using System.Globalization;

  internal abstract class ResultWriter : IRowSink, IRowWriter
  {
    public abstract void Handle(RequestContext context, AttributeItem item);

    public abstract void Fail(RequestContext context, LogException error);

    public abstract void Flush(RequestContext context);

    /// <summary>
    /// Maps each lowercased column name to its ColumnMapping; GetAlias and GetLabel look names up
    /// only here.
    /// </summary>
    protected internal ColumnCollection columnMap = new ColumnCollection();
    /// <summary>
    /// Lowercased column names in load order; GetColumns returns this list itself.
    /// </summary>
    protected internal ValueList columns = new ValueList();
    protected internal AttributeItem request = null;
    /// <summary>
    /// True only when no columns are selected and HasAllColumns finds a "*" entry.
    /// </summary>
    protected internal bool allColumns = false;
    /// <summary>
    /// Keys are lowercased aliases, and values are the names as written in odata:select.
    /// </summary>
    protected internal ColumnCollection selectedColumns = new ColumnCollection();
    protected internal bool useSelection = true;
    protected internal ColumnInfo2 columnInfo = null;


    protected internal sealed class ColumnMapping
    {
      public string Alias;
      public string Label;
      public ColumnMapping(string alias, string label)
      {
        Alias = alias;
        Label = label;
      }
    }


    public virtual void Configure(RequestContext context)
    {
      // The request item is taken from the context only once and reused on later calls.
      if (request == null)
        request = context.q();
      useSelection = true;
      if (StringUtil.sI(request.GetAttr("odata:restrictcolumns"), false))
      {
        LoadColumnInfo(context);
      }
      else
        useSelection = false;
      // Without restricted columns, the odata:select list is ignored and allColumns keeps its
      // previous value.
      if (useSelection)
      {
        string select = request.TryGetAttr("odata:select", true);
        if (!TextUtil2.l(select))
        {
          string[] names = StringUtil.Ku(select, true);
          for (int index = 0; index < names.Length; index++)
          {
            // Example: selecting "Name" where columnMap maps name to alias "FullName" stores the
            // key "fullname"; a name without an alias is stored under its own lowercased form.
            string alias = GetAlias(names[index].ToLower());
            if (TextUtil2.l(alias))
              alias = names[index];
            selectedColumns.o(alias.ToLower(), names[index]);
          }
        }
        allColumns = selectedColumns.e() <= 0 && HasAllColumns(this.columnInfo);
      }
    }


    private void LoadColumnInfo(RequestContext context)
    {
      string info = request.TryGetAttr("priv:columninfo", true);
      if (!StringUtil.Xh(info))
      {
        // Entries are comma-separated, each as column@alias@label, so "Id@ID@Integer" maps id to
        // alias ID with label Integer; every entry needs at least three parts for the indexing to
        // succeed.
        string[] entries = StringUtil.KI(info, ',');
        for (int index = 0; index < entries.Length; index++)
        {
          string[] parts = StringUtil.KI(entries[index], '@');
          columns.Add(parts[0].ToLower());
          columnMap.o(parts[0].ToLower(), new ResultWriter.ColumnMapping(parts[1], parts[2]));
        }
      }
      else
      {
        // Without the attribute, the column info comes from context.bwj.c when it has entries, and
        // otherwise from context.bwj.f by the request's _opname.
        if (context.bwj.c.l() > 0)
        {
          ScriptElement element = (ScriptElement)context.bwj.c.r();
          if (element != null)
          {
            this.columnInfo = element.GetInfo();
          }
        }
        else
        {
          string operation = request.TryGetAttr("_opname", false);
          if (operation != null)
          {
            this.columnInfo = (ColumnInfo2)context.bwj.f.W(operation);
          }
        }
        if (this.columnInfo != null && this.columnInfo.bvo.T() > 0)
        {
          for (int index = 0; index < this.columnInfo.bvo.T(); index++)
          {
            QueryOptions option = (QueryOptions)this.columnInfo.bvo.S(index);
            string column = option.Where;
            string alias = option.Tag;
            // An empty alias falls back to the column name.
            if (StringUtil.Xh(alias))
            {
              alias = column;
            }
            string label = option.Group;
            columns.Add(column.ToLower());
            columnMap.o(column.ToLower(), new ResultWriter.ColumnMapping(alias, label));
          }
        }
      }
    }
    protected internal ValueList GetColumns()
    {
      return columns;
    }
    protected internal string GetAlias(string column)
    {
      // Keys are stored lowercased, so a caller must pass a lowercase name; empty or unknown names
      // give "".
      if (TextUtil2.l(column) || !columnMap.ContainsKey((object)column))
      {
        return "";
      }
      ResultWriter.ColumnMapping mapping = (ResultWriter.ColumnMapping)columnMap.W(column);
      return mapping.Alias;
    }
    protected internal string GetLabel(string column)
    {
      if (TextUtil2.l(column) || !columnMap.ContainsKey((object)column))
      {
        return "";
      }
      ResultWriter.ColumnMapping mapping = (ResultWriter.ColumnMapping)columnMap.W(column);
      return mapping.Label;
    }
    public static string FormatValue(string value, string type)
    {
      // Dates are written with four fraction digits and the UTC offset, for example
      // 2020-01-02T03:04:05.0000+00:00.
      return FormatTyped(value, type, "yyyy-MM-dd'T'HH:mm:ss.ffffzzz");
    }
    public static string FormatTyped(string value, string type, string format)
    {
      // When StringUtil.st matches the type against Date or datetime, the value is parsed with the
      // invariant culture and reformatted. A Boolean type becomes "true" or "false" through
      // StringUtil.su, and any other type leaves the value unchanged.
      if (StringUtil.st(type, "Date") || StringUtil.st(type, "datetime"))
      {
        FlexibleDateTime date = FlexibleDateTime.ParseWithCulture(value, false, CultureInfo.InvariantCulture);
        value = date.Format(format);
      }
      else
      {
        if (StringUtil.st(type, "Boolean"))
        {
          value = StringUtil.su(value, false) ? "true" : "false";
        }
      }
      return value;
    }
    public static bool HasAllColumns(ColumnInfo2 info)
    {
      if (info == null)
      {
        return false;
      }
      // This scans info.bvn, while LoadColumnInfo reads info.bvo; a single "*" entry is enough to
      // return true.
      for (int index = 0; index < info.bvn.T(); index++)
      {
        QueryOptions option = (QueryOptions)info.bvn.S(index);
        if (option.Where.Equals("*"))
        {
          return true;
        }
      }
      return false;
    }
  }
}
