/*
 * Writes result rows to the response as comma-separated or tab-separated text. OnFinish extends
 * the base column setup: it picks the separator and the attachment file name from the request
 * format and query string, and the separator stays a comma until it is set. The first HandleChange
 * writes a header line and fixes the column list. Each later call writes one data line in that
 * same column order and flushes the text at once. An error passed to OnData becomes a line of two
 * fields, holding the code and the message.
 */
using System;
using System.Text;

namespace SqlFunctions {
  internal sealed class CsvResponseWriter : ResponseWriterBase {
    /// <summary>
    /// Candidate header names. OnFinish may fill this from a columnnames query value, and the first
    /// row replaces it with the alias names or the item's own names.
    /// </summary>
    private ObjectList allColumns;
    private char separator = ',';
    private TextBuilder output = new TextBuilder();
    /// <summary>
    /// Set from ex_non_rss in the request. When true, names with the rss prefix are left out of the
    /// header and so out of every row.
    /// </summary>
    private bool noResults = false;
    /// <summary>
    /// Stays null until the first row is handled, and being null is what marks the header as not
    /// yet written.
    /// </summary>
    private ObjectList columns = null;

    private string line = "\r\n";
    /// <summary>
    /// Rows written so far; every row after the first is preceded by a line break.
    /// </summary>
    private int row = 0;

    public CsvResponseWriter() {

    }

    /// <summary>
    /// Takes the names from the column aliases when column info applies, and otherwise from all the
    /// values of the first item, then sorts them. It drops names that cannot be parsed,
    /// rss-prefixed names when noResults is set, and names outside a non-empty selection unless
    /// that selection holds "*". Each kept name is recorded in columns for later rows.
    /// </summary>
    private string addColumnsOnFirstRow(MirorelItem cse) {
      TextBuilder buff = new TextBuilder();
      bool first;
      int count;

      if (useColumnInfo){
        allColumns = this.GetColumnNames();
      }
      else {
        allColumns = cse.ResolveAllValues(null, false);
      }

      if (allColumns.GetCount() > 0){
        allColumns.Sort();
      }

      first = true;
      for (count = 0; count < allColumns.GetCount(); count++){
        string colname = (string) allColumns.GetAt(count);
        FieldInfo2 col_nam = MelmeTroUtils.ParseItemName(colname);
        if ((col_nam == null) || ((col_nam.Prefix != null) && (col_nam.Prefix.Equals("rss")) && noResults)){
          continue;
        }
        if ((selectedColumns.GetCount() > 0) && (!selectedColumns.ContainsKey(col_nam.Name)) && (!selectedColumns.ContainsKey("*"))){
          continue;
        }
        if (!first){
          buff.Append(separator);
        }
        else {
          first = false;
        }

        columns.Add(colname);
        // The index passed is the position in the sorted candidate list, not in the output. So the
        // ID lowering below applies only when the first sorted name is kept.
        addColumn(buff, col_nam, count);
      }

      buff.Append(line);
      string result = buff.ToString();

      return result;
    }

    private void addColumn(TextBuilder buff, FieldInfo2 col_nam, int ct) {
      string prop_name = col_nam.Name;
      // Unless every column is selected, the name from GetColumnAlias is passed to FirstNonEmpty
      // ahead of the raw name.
      if (!this.selectAll){
        prop_name = Utilities.FirstNonEmpty(GetColumnAlias(col_nam.Name), prop_name);
      }

      // Example: as the first candidate, ID or ID_Order is written as id or id_order; the same
      // names elsewhere keep their case.
      if ((ct == 0) && (prop_name.Equals("ID") || prop_name.StartsWith("ID_"))){
        prop_name = prop_name.ToLower();
      }

      buff.Append(this.outputData(prop_name));
    }

    /// <summary>
    /// Emits one field for each recorded header column, in header order, so rows line up with the
    /// header even when items carry extra values. A column with no values gives an empty field.
    /// </summary>
    private string nextLine(MirorelItem cse) {
      TextBuilder buff = new TextBuilder();

      int count = 0;
      while (count < columns.GetCount()){
        string col_name, native;
        if (count != 0){
          buff.Append(separator);
        }
        col_name = (string) columns.GetAt(count);

        native = parseSingleAttribute(cse, col_name);
        buff.Append(native);

        count++;
      }

      string result = buff.ToString();

      return result;
    }

    /// <summary>
    /// Multiple values are joined first. The column's declared format is applied only when both the
    /// format and the value are non-empty, and the result is then escaped.
    /// </summary>
    private string parseSingleAttribute(MirorelItem cse, string colname) {
      string type = GetColumnFormat(colname);
      string converted_value = combineValues(cse.FindValues(colname, true));
      if (!MelmeTroUtils.IsEmpty(type) && !MelmeTroUtils.IsEmpty(converted_value)){
        converted_value = ResponseWriterBase.FormatValue(converted_value, type);
      }

      string pdata = this.outputData(converted_value);

      return pdata;
    }

    /// <summary>
    /// Quotes the field when it holds the current separator or a double quote, doubles embedded
    /// quotes, and drops CR and LF so a field never spans lines. Example with a comma separator:
    /// a"b,c becomes "a""b,c". With a tab separator, a comma alone causes no quoting.
    /// </summary>
    private string outputData(string item) {
      string retval = "";

      bool surround = false;
      bool escaped = false;

      if (item.IndexOf(separator) != -1) {
        surround = true;
      }
      if (item.IndexOf('"') != -1) {
        escaped = true;
      }
      if (surround || escaped) {
        retval += "\"";
      }
      for(int s = 0;s < item.Length;s ++) {
        char c = item[s];
        if (c == '"') {
          retval += "\"\"";
        }
        else if (c == '\r') {
          continue;
        }
        else if (c == '\n') {
          continue;
        }
        else {
          retval += c;
        }
      }
      if (surround || escaped) {
        retval += "\"";
      }
      return retval;
    }

    /// <summary>
    /// A line break goes before every row except the first, and the header is written only on the
    /// first call, before that row's data.
    /// </summary>
    public override void HandleChange(RequestContext msep, MirorelItem attributes) {
      if (row != 0) {
        this.output.Append(line);
      }
      if (columns == null){
        // Created before the header is built, because addColumnsOnFirstRow adds each kept name to
        // it.
        columns = new ObjectList();
        this.output.Append(addColumnsOnFirstRow(attributes));
      }
      this.output.Append(this.nextLine(attributes));
      row ++;
      FlushOutput(msep);
    }

    public override void OnStart(RequestContext msep) {
    }

    /// <summary>
    /// Encodes the pending text as UTF-8, then writes and flushes it when an output stream exists.
    /// It then starts a fresh buffer either way, so without a stream the text is dropped. Any
    /// failure is rethrown as a DetailedException with the formatted original error appended.
    /// </summary>
    protected internal void FlushOutput(RequestContext msep) {
      try {
        byte[] data = Utf8Encoder.GetBytes(this.output.ToString());
        if (msep.Output != null) {
          msep.Output.Write(data);
          msep.Output.Flush();
        }
        this.output = new TextBuilder();
      }
      catch (Exception e) {
        throw new DetailedException("mirorel:console_repsonse", "Unable to write csv/tsv to the response.The write failed because of the following error." + ExceptionFormatter.Format(e));
      }
    }

    /// <summary>
    /// Strips control characters, double quotes and backslashes so the name cannot end the quoted
    /// filename early. Example: my"file.csv gives attachment; filename="myfile.csv".
    /// </summary>
    private static string attachmentHeader(string fileName) {
      StringBuilder sb = new StringBuilder();
      foreach (char c in fileName) {
        if (char.IsControl(c) || c == '"' || c == '\\') {
          continue;
        }
        sb.Append(c);
      }
      return "attachment; filename=\"" + sb.ToString() + "\"";
    }

    /// <summary>
    /// Null gives an empty string, a single value is returned as is, and several values are joined
    /// by single spaces. Example: a, b, c gives "a b c".
    /// </summary>
    private string combineValues(ObjectList vc) {
      string result = "";
      if (vc != null) {
        if (vc.GetCount() == 1) {
          result = (string) vc.GetAt(0);
        }
        else {
          for (int c = 0; c < vc.GetCount(); c++) {
            if (c != 0) {
              result += " ";
            }
            result += (string) vc.GetAt(c);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Each part is escaped separately and joined by the separator; row is not incremented here.
    /// </summary>
    public override void OnData(RequestContext msep, DetailedException oe) {
      if (row != 0) {
        this.output.Append(line);
      }

      this.output.Append(this.outputData("mirorel:ecode:: " + oe.GetContext()));
      this.output.Append(separator);
      this.output.Append(this.outputData("mirorel:emessage:: " + oe.GetMessage()));

      FlushOutput(msep);
    }

    public override void OnFinish(RequestContext msep) {
      // The base setup runs first, so column aliases and the selection exist before any header is
      // built.
      base.OnFinish(msep);

      string tor = msep.Request.Format;
      if (MelmeTroUtils.ContainsText("ex_non_rss", msep.Request)){
        noResults = true;
      }

      string odatum = null;
      string rssbusquery = null;

      if (MelmeTroUtils.ContainsText("filename", msep.Request)){
        string query = msep.Request.QueryString;
        // The value starts one character past the key, skipping the character between key and
        // value, and runs to the next tab or to the end of the query string. Example:
        // filename=report.csv followed by a tab and x=1 yields report.csv.
        int s = query.IndexOf("filename") + "filename".Length + 1;
        int e = query.IndexOf('\t', s);
        if (e > s) {
          odatum = StringSlicer.Slice(query, s, e);
        }
        else {
          odatum = StringSlicer.SliceFrom(query, s);
        }
      }
      else {
        // With no filename value, the name is taken from the rss:title of the context's top item.
        MirorelItem at = msep.PeekItem();
        rssbusquery = at.GetAttribute("rss:title");
      }

      // Any format other than csv is written tab-separated. Without a filename or title, the
      // default name melmetro.csv or melmetro.tsv is used.
      if (tor.Equals("csv")){
        string sp = "melmetro.csv";
        if (odatum != null){
          sp = odatum;
        }
        else if (rssbusquery != null){
          sp = rssbusquery + ".csv";
        }
        // The Content-Disposition header is set only when an item is registered under the empty
        // name.
        if (msep.GetItem("") != null){
          msep.GetItem("").SetAttr("Content-Disposition", attachmentHeader(sp));
        }
        separator = ',';
      }
      else {
        string sp = "melmetro.tsv";
        if (odatum != null){
          sp = odatum;
        }
        else if (rssbusquery != null){
          sp = rssbusquery + ".tsv";
        }

        if (msep.GetItem("") != null){
          msep.GetItem("").SetAttr("Content-Disposition", attachmentHeader(sp));
        }
        separator = '\t';
      }

      string columnnames = null;
      if (MelmeTroUtils.ContainsText("columnnames", msep.Request)){
        string query = msep.Request.QueryString;
        int s = query.IndexOf("columnnames") + "columnnames".Length + 1;
        int e = query.IndexOf('\t', s);
        if (e > s) {
          columnnames = StringSlicer.Slice(query, s, e);
        }
        else {
          columnnames = StringSlicer.SliceFrom(query, s);
        }
      }
      // The columnnames value is split on commas and each name is lowercased into allColumns.
      if (!Utilities.IsNullOrEmpty(columnnames)){
        allColumns = new ObjectList();
        string[] colnames = Utilities.SplitByCharOptions(columnnames, true, ',');

        for (int c = 0; c < colnames.Length; c++){
          string s = colnames[c];
          allColumns.Add(s.ToLower());
        }
      }
    }
  }

}
