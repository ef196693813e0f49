/*
 * A shared base for writers that turn result rows into a response. OnFinish uses the current row,
 * or the context's top item when none is set, to decide whether column info applies. It applies
 * when an explicit priv:columninfo list is given, or when odata:restrictcolumns is true, in which
 * case the entity's column definitions are used. Then the odata:select names fill selectedColumns,
 * and selectAll holds only when nothing was selected and the entity has a "*" field. Subclasses
 * read the result through GetColumnNames, GetColumnAlias and GetColumnFormat, and use FormatValue
 * for date and boolean output.
 */
using System;
using System.Globalization;

namespace SqlFunctions {
  internal abstract class ResponseWriterBase : IResultHandler, IEventListener {
    /// <summary>
    /// Keys are lowercased source column names; values are ColumnAlias entries holding the display
    /// name and the format.
    /// </summary>
    protected internal PropertyMap columnAliases = new PropertyMap();
    protected internal MirorelItem currentRow = null;
    protected internal bool selectAll = false;
    protected internal PropertyMap selectedColumns = new PropertyMap();
    protected internal bool useColumnInfo = true;
    protected internal EntityDefinition columnInfo = null;

    protected ResponseWriterBase() {
    }

    public abstract void HandleChange(RequestContext p0, MirorelItem p1);

    public abstract void OnData(RequestContext p0, DetailedException p1);

    public abstract void OnStart(RequestContext p0);

    public virtual void OnFinish(RequestContext msep) {
      if (currentRow == null) {
        currentRow = msep.PeekItem();
      }
      // Reset on each call and cleared again below when neither source of column info is present.
      useColumnInfo = true;

      if (!Utilities.IsNullOrEmpty(currentRow.GetAttribute("priv:columninfo"))) {
        CreateColsToPath(currentRow.GetAttribute("priv:columninfo"));
      }
      else if (Utilities.ParseBoolOrDefault(currentRow.GetAttribute("odata:restrictcolumns"), false)) {
        CreateColsToPath(msep);
      }
      else {
        useColumnInfo = false;
      }

      if (useColumnInfo) {
        string s = currentRow.TryGetAttr("odata:select", true);
        if (!MelmeTroUtils.IsEmpty(s)) {
          string[] sa = Utilities.SplitComma(s, true);
          for (int c = 0; c < sa.Length; c++) {
            // Each selected name is mapped through its alias when one exists; the key is the
            // lowercased alias and the value is the name as written. Example: with
            // odata:select=Name and name aliased to FullName, the map stores fullname pointing to
            // Name.
            string name = GetColumnAlias(sa[c].ToLower());
            if (MelmeTroUtils.IsEmpty(name))
              name = sa[c];
            selectedColumns.ReplaceValue(name.ToLower(), sa[c]);
          }
        }
        this.selectAll = (selectedColumns.GetCount() <= 0 && HasWildcardColumn(columnInfo));
      }
    }

    /// <summary>
    /// Parses comma-separated entries of the form name@format@alias, and an empty alias falls back
    /// to the name. Example: id@Date@Created stores key id with alias Created and format Date. Each
    /// entry needs at least three parts, or indexing nam[2] throws.
    /// </summary>
    private void CreateColsToPath(string cols) {
      if (Utilities.IsNullOrEmpty(cols)) columnAliases = null;
      string[] toks = Utilities.SplitString(cols, ",");
      for (int c = 0; c < toks.Length; c++) {
        string[] nam = Utilities.SplitString(toks[c], "@");
        string dy = nam[0];
        string ty = nam[1];
        string na = nam[2];
        if (Utilities.IsNullOrEmpty(na))
          na = dy;
        columnAliases.ReplaceValue(dy.ToLower(), new ResponseWriterBase.ColumnAlias(na, ty));
      }
    }

    /// <summary>
    /// Takes the entity definition from the top of the request's script stack. When the stack is
    /// empty, it looks the definition up by the row's _opname. Each column's separator, key and
    /// name are read as source name, alias and format, and an empty key falls back to the source
    /// name.
    /// </summary>
    private void CreateColsToPath(RequestContext path) {
      ScriptNode2 model;
      if (path.Request.ScriptStack.Size() > 0) {
        model = (ScriptNode2) path.Request.ScriptStack.Peek();
        if (model != null) {
          columnInfo = model.GetInfo();
        }
      }
      else {
        string qname = currentRow.TryGetAttr("_opname", false);
        if (qname != null) {
          columnInfo = (EntityDefinition) path.Request.Entities.GetValue(qname);
        }
      }
      if (columnInfo != null && columnInfo.Columns.GetCount() > 0) {
        for (int c = 0; c < columnInfo.Columns.GetCount(); c++) {
          TemplateOptions attr = (TemplateOptions) columnInfo.Columns.GetItem(c);
          string dy = attr.separator;
          string na = attr.key;
          if (Utilities.IsNullOrEmpty(na))
            na = dy;
          string ty = attr.name;
          columnAliases.ReplaceValue(dy.ToLower(), new ResponseWriterBase.ColumnAlias(na, ty));
        }
      }
    }

    /// <summary>
    /// Returns the alias keys, that is the lowercased source names; the list is empty when there
    /// are no aliases.
    /// </summary>
    protected internal ObjectList GetColumnNames() {
      ObjectList onames = new ObjectList();
      if (columnAliases != null && columnAliases.GetCount() > 0) {
        IObjectHolder keys = columnAliases.GetKeys();
        while (keys.IsDirty()) {
          onames.Add(keys.GetObject().ToString());
        }
      }
      return onames;
    }

    /// <summary>
    /// Empty or unknown names give an empty string, and GetColumnFormat follows the same rule.
    /// </summary>
    protected internal string GetColumnAlias(string s) {
      if (MelmeTroUtils.IsEmpty(s) || !columnAliases.ContainsKey(s)) return "";
      ResponseWriterBase.ColumnAlias type = (ResponseWriterBase.ColumnAlias) columnAliases.GetValue(s);
      return type.Alias;
    }

    protected internal string GetColumnFormat(string s) {
      if (MelmeTroUtils.IsEmpty(s) || !columnAliases.ContainsKey(s)) return "";
      ResponseWriterBase.ColumnAlias type = (ResponseWriterBase.ColumnAlias) columnAliases.GetValue(s);
      return type.Format;
    }

    public static string FormatValue(string value, string type) {
      return FormatValueWithPattern(value, type, "yyyy-MM-dd'T'HH:mm:ss.ffffzzz");
    }

    /// <summary>
    /// Date and datetime values are parsed with the invariant culture and rewritten in the given
    /// pattern. Boolean values become the literal true or false according to ParseBoolStrict.
    /// Values of any other type pass through unchanged.
    /// </summary>
    public static string FormatValueWithPattern(string value, string type, string format) {
      if (Utilities.EqualsInvariant(type, "Date") || Utilities.EqualsInvariant(type, "datetime")) {
        FlexibleDateTime dt = FlexibleDateTime.ParseCulture(value, false, CultureInfo.InvariantCulture);
        value = dt.Format(format);
      }
      else if (Utilities.EqualsInvariant(type, "Boolean")){
        value = (Utilities.ParseBoolStrict(value, false) ? "true" : "false");
      }
      return value;
    }

    /// <summary>
    /// Scans Fields rather than Columns for an entry whose separator is "*"; a null definition
    /// gives false.
    /// </summary>
    public static bool HasWildcardColumn(EntityDefinition dp) {
      if (dp == null) return false;
      for (int c = 0; c < dp.Fields.GetCount(); c++) {
        if (((TemplateOptions) dp.Fields.GetItem(c)).separator.Equals("*")) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Pairs a display alias with a format name such as Date or Boolean.
    /// </summary>
    protected internal sealed class ColumnAlias {
      public string
        Alias;

      public string
        Format;

      public ColumnAlias(string alias, string format){
        Alias = alias;
        Format = format;
      }
    }
  }

}
