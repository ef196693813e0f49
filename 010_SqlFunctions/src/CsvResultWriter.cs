/*
 * Writes result items as CSV or TSV text to the response. Configure sets the delimiter, the
 * attachment file name and an optional column list from the request options. The first Handle call
 * builds a header once, and that header fixes the column order of every later row. Each row, and
 * each error row from Fail, is flushed straight away through Flush3, which writes the buffer and
 * then starts a new one.
 */
namespace SqlFunctions
{
  using System;

  internal sealed class CsvResultWriter : ResultWriter
  {
    /// <summary>
    /// Stays a comma for the "csv" format; Configure switches it to a tab for every other format.
    /// </summary>
    private char delimiter = ',';
    /// <summary>
    /// Holds text not yet written; Flush3 replaces it after each write attempt that does not throw.
    /// </summary>
    private SqlTextBuilder buffer = new SqlTextBuilder();
    /// <summary>
    /// Set by the ex_non_rss option; when true, BuildHeader drops columns whose type is "rss".
    /// </summary>
    private bool excludeRssColumns = false;
    /// <summary>
    /// Null until the first Handle; that null is the signal to write the header. After that it
    /// lists, in order, the raw column names every row emits.
    /// </summary>
    private ValueList headerColumns = null;

    /// <summary>
    /// Configure may fill this from the columnnames option, but BuildHeader replaces it with either
    /// the selection columns or the first item's names.
    /// </summary>
    private ValueList columnNames;
    private string lineBreak = "\r\n";

    /// <summary>
    /// Non-zero means something was already written, so the next row or error row is preceded by a
    /// line break; the output therefore has no trailing line break.
    /// </summary>
    private int rowCount = 0;

    private string BuildHeader(AttributeItem item)
    {
      SqlTextBuilder header = new SqlTextBuilder();
      // With a column selection the header follows the configured columns; otherwise it follows
      // the values of the first item handled.
      if (useSelection)
      {
        this.columnNames = GetColumns();
      }
      else
      {
        this.columnNames = item.MatchValues(null, false);
      }
      bool first = true;
      for (int index = 0; index < this.columnNames.T(); index++)
      {
        string column = (string)this.columnNames.J(index);
        AttributeInfo info = TextUtil2.GX(column);
        // Example: a column whose info.t is "rss" is dropped only while excludeRssColumns is true;
        // a column for which GX returns null is always dropped.
        bool include = info != null && (info.t == null || !info.t.Equals("rss") || !excludeRssColumns);
        if (!include)
        {
          continue;
        }
        // The column passes when selectedColumns.e() is not positive, or when the selection holds
        // info.v or "*".
        if (!(selectedColumns.e() <= 0 || selectedColumns.ContainsKey((object)info.v) || selectedColumns.ContainsKey((object)"*")))
          continue;
        if (!first)
        {
          header.Ym(delimiter);
        }
        else
          first = false;
        // The raw column name is stored, not the display name, so BuildRow can look values up by
        // the same key.
        headerColumns.Add(column);
        this.AppendHeaderColumn(header, info, index);
      }
      header.Ym(this.lineBreak);
      return header.ToString();
    }
    private void AppendHeaderColumn(SqlTextBuilder builder, AttributeInfo info, int index)
    {
      string name = info.v;
      // Aliases replace the column name only while the output is not in all-columns mode.
      if (!allColumns)
        name = StringUtil.sR(GetAlias(info.v), name);
      // index is the position in columnNames, not in the header, so the lowercasing applies only
      // when the very first candidate column survives the filters; for example "ID_ORDER" becomes
      // "id_order".
      if (index == 0 && (name.Equals("ID") || name.StartsWith("ID_")))
      {
        name = name.ToLower();
      }
      builder.Ym(Quote(name));
    }
    /// <summary>
    /// Emits one cell per header column in header order, separated by the delimiter; Handle adds
    /// the line break.
    /// </summary>
    private string BuildRow(AttributeItem item)
    {
      SqlTextBuilder row = new SqlTextBuilder();
      for (int index = 0; index < headerColumns.T(); index++)
      {
        if (index != 0)
        {
          row.Ym(delimiter);
        }
        string column = (string)headerColumns.J(index);
        string cell = this.FormatCell(item, column);
        row.Ym(cell);
      }
      return row.ToString();
    }
    private string FormatCell(AttributeItem item, string column)
    {
      string label = GetLabel(column);
      string value = this.JoinValues(item.FindValues(column, true));
      // FormatValue is applied only when TextUtil2.l is false for both the label and the value.
      if (!(TextUtil2.l(label) || TextUtil2.l(value)))
      {
        value = ResultWriter.FormatValue(value, label);
      }
      return this.Quote(value);
    }
    /// <summary>
    /// Wraps the value in double quotes only when it contains the delimiter or a double quote,
    /// doubles each inner quote and removes CR and LF; for example a"b,c becomes "a""b,c".
    /// </summary>
    private string Quote(string value)
    {
      string result = "";
      bool hasDelimiter = false;
      bool hasQuote = false;
      if (value.IndexOf(delimiter) != -1)
        hasDelimiter = true;
      if (value.IndexOf('"') != -1)
        hasQuote = true;
      if (hasDelimiter || hasQuote)
      {
        result += "\"";
      }
      for (int index = 0; index < value.Length; index++)
      {
        char ch = value[index];
        if (ch == '"')
        {
          result += "\"\"";
        }
        else if (ch == '\r' || ch == '\n')
        {
          continue;
        }
        else
        {
          result = string.Concat(result, ch);
        }
      }
      if (hasDelimiter || hasQuote)
      {
        result += "\"";
      }
      return result;
    }
    public override void Handle(RequestContext context, AttributeItem item)
    {
      // The break comes before the header check, so the header on the first row never gets a
      // leading break.
      if (rowCount != 0)
      {
        buffer.Ym(this.lineBreak);
      }
      if (headerColumns == null)
      {
        headerColumns = new ValueList();
        string header = this.BuildHeader(item);
        buffer.Ym(header);
      }
      string row = this.BuildRow(item);
      buffer.Ym(row);
      rowCount++;
      // Flushing after every row streams the output; Flush itself does nothing.
      this.Flush3(context);
    }
    public override void Flush(RequestContext context)
    {}
    protected internal void Flush3(RequestContext context)
    {
      try
      {
        byte[] data = ByteConverter.G(buffer.ToString());
        // When context.bwp is null nothing is written, but the buffer is still replaced, so that
        // text is dropped.
        if (context.bwp != null)
        {
          context.bwp.mA(data);
          context.bwp.mk();
        }
        buffer = new SqlTextBuilder();
      }
      catch (System.Exception error)
      {
        throw new LogException("mirorel:console_repsonse", "Unable to write csv/tsv to the response." + "The write failed because of the following error." + ExceptionFormatter.T(error));
      }
    }
    /// <summary>
    /// Null gives "", one value is returned as it stands, and several values are joined with single
    /// spaces, so ["a","b"] becomes "a b".
    /// </summary>
    private string JoinValues(ValueList values)
    {
      string result = "";
      if (values != null)
      {
        if (values.T() == 1)
        {
          result = (string)values.J(0);
        }
        else
        {
          for (int index = 0; index < values.T(); index++)
          {
            if (index != 0)
            {
              result += " ";
            }
            result += (string)values.J(index);
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Writes one quoted code cell and one quoted message cell, then flushes. It neither writes the
    /// header nor increments rowCount.
    /// </summary>
    public override void Fail(RequestContext context, LogException error)
    {
      if (rowCount != 0)
      {
        buffer.Ym(this.lineBreak);
      }
      buffer.Ym(Quote("mirorel:ecode:: " + error.GetSource()));
      buffer.Ym(delimiter);
      buffer.Ym(Quote("mirorel:emessage:: " + error.GetBaseMessage()));
      this.Flush3(context);
    }
    public override void Configure(RequestContext context)
    {
      base.Configure(context);
      // Any format other than exactly "csv" takes the TSV branch.
      string format = context.bwj.t;
      if (TextUtil2.G("ex_non_rss", context.bwj))
      {
        excludeRssColumns = true;
      }
      string fileName = null;
      string title = null;
      if (TextUtil2.G("filename", context.bwj))
      {
        string options = context.bwj.u;
        // The value starts right after "filename" plus one separator character (8 + 1 = 9) and
        // ends at the next tab, or runs to the end of the options when no tab follows.
        int start = options.IndexOf("filename") + 9;
        int end = options.IndexOf('\t', start);
        if (end > start)
        {
          fileName = StringUtil2.U(options, start, end);
        }
        else
        {
          fileName = StringUtil2.d(options, start);
        }
      }
      else
      {
        // The item title is looked up only when no filename option is given, and then it names the
        // attachment with the format's extension.
        AttributeItem requestItem = context.q();
        title = requestItem.GetAttr("rss:title");
      }
      if (format.Equals("csv"))
      {
        string attachment = "melmetro.csv";
        if (fileName != null)
        {
          attachment = fileName;
        }
        else
        {
          if (title != null)
          {
            attachment = title + ".csv";
          }
        }
        // The Content-Disposition header is set only when context.r("") returns an object.
        if (context.r("") != null)
        {
          context.r("").it("Content-Disposition", "attachment; filename=" + attachment);
        }
        delimiter = ',';
      }
      else
      {
        string attachment = "melmetro.tsv";
        if (fileName != null)
        {
          attachment = fileName;
        }
        else
        {
          if (title != null)
          {
            attachment = title + ".tsv";
          }
        }
        if (context.r("") != null)
        {
          context.r("").it("Content-Disposition", "attachment; filename=" + attachment);
        }
        delimiter = '\t';
      }
      string columnList = null;
      if (TextUtil2.G("columnnames", context.bwj))
      {
        string options = context.bwj.u;
        // The same parse as for filename: skip the key and one separator, then stop at the next
        // tab.
        int start = options.IndexOf("columnnames") + "columnnames".Length + 1;
        int end = options.IndexOf('\t', start);
        if (end > start)
        {
          columnList = StringUtil2.U(options, start, end);
        }
        else
        {
          columnList = StringUtil2.d(options, start);
        }
      }
      if (!StringUtil.Xh(columnList))
      {
        this.columnNames = new ValueList();
        // The comma-separated names are lowercased so they match the lowercased keys in
        // ResultWriter.
        string[] names = StringUtil.oU(columnList, true, ',');
        for (int index = 0; index < names.Length; index++)
        {
          string name = names[index];
          this.columnNames.Add(name.ToLower());
        }
      }
    }
  }
}
