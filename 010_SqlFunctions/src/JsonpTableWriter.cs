/*
 * Renders rows as a JSONP call. Configure emits the callback name and opens a "data" array. Each
 * Handle call emits one row as an array of quoted, escaped values. Flush closes the data array and
 * adds "columnnames" and "columntypes" arrays, while Fail wraps the base error output in the
 * callback instead. Column order comes from columnNames, which is seeded from the column map in
 * Configure and, when that map holds "*", grows with the values each row brings.
 */
using System;
using System.Data.Common;
using System.Text;

namespace SqlFunctions
{
    /// <remarks>
    /// Internal helper class for implementing JSONP rendering
    /// </remarks>
    internal sealed class JsonpTableWriter : JsonResponseWriter, IRowSink, IRowWriter
    {
		public override void Handle(RequestContext context, AttributeItem item)
		{
			ValueList values;
			int i;
			// isFirstRow keeps the separating comma out before the first row, so two rows come out
			// as [...],[...].
			bool f = isFirstRow;
			if (!f)
			{
				output.Ym(",");
			}
			output.Ym("[");
			f = includeAllColumns;
			if (f)
			{
				// With "*" in the column map, each value from item.MatchValues(null, false) that
				// is not yet in columnNames is appended. A column first seen in a later row
				// therefore goes at the end of the order and is later looked up with GetAttr.
				values = item.MatchValues(null, false);
				i = 0;
				while (true)
				{
					f = i < values.T();
					if (!f) break;
					f = columnNames.Contains(values.S(i));
					if (!f)
					{
						columnNames.Add(values.S(i));
					}
					i++;
				}
			}
			bool first = true;
			i = 0;
			while (true)
			{
				f = i < columnNames.T();
				if (!f) break;
				// A column is written when selectedColumns.e() is at most zero, when
				// selectedColumns has the column name as a key, or when it has the key "*". Flush
				// applies the same test to both of its arrays.
				f = selectedColumns.e() <= 0 || selectedColumns.ContainsKey(columnNames.S(i)) || selectedColumns.ContainsKey("*");
				if (!f)
				{
					i++;
					continue;
				}
				// first puts commas between the values this row writes, but not before the first
				// value that passes the filter.
				f = first;
				if (!f)
				{
					output.Ym(",");
				}
				else
				{
					first = false;
				}
				output.Ym("\"");
				// Every value is written as a quoted, escaped JSON string, whatever the column's
				// type.
				output.Ym(EscapeJson(item.GetAttr((string) columnNames.S(i))));
				output.Ym("\"");
				i++;
			}
			output.Ym("]");
			// WriteResponse runs after every row, not only in Flush.
			isFirstRow = false;
			WriteResponse(context);
		}

        public override void Configure(RequestContext context)
	    {
		    // LoadColumnMappings must run before the first Handle, because Handle reads the
		    // columnNames and includeAllColumns fields that it fills.
		    context.q().SetAttr("jsonp", "true");
		    base.Configure(context);
		    LoadColumnMappings();
		    // The prefix becomes, for example, cb({"data":[ for a callback value of "cb". After
		    // Flush, the whole output reads
		    // cb({"data":[[...]],"columnnames":[...],"columntypes":[...]}).
		    output.Ym(CallbackName(context.bwj.bqw));
		    output.Ym("({\"data\":[");
	    }
   
	    public override void Flush(RequestContext context)
	    {
		    output.Ym("],");
		    output.Ym("\"columnnames\":[");
		    bool first = true;
		    int i = 0;
		    while (true)
		    {
			    bool hasMore = i < columnNames.T();
			    if (!hasMore) break;
			    bool f = selectedColumns.e() <= 0 || selectedColumns.ContainsKey(columnNames.S(i)) || selectedColumns.ContainsKey("*");
			    if (!f)
			    {
				    i++;
				    continue;
			    }
			    f = first;
			    if (!f)
			    {
				    output.Ym(",");
			    }
			    else
			    {
				    first = false;
			    }
			    output.Ym("\"");
			    // The header text is the result of StringUtil.sR over the column's alias from
			    // GetAlias and the column's own name.
			    output.Ym(EscapeJson(StringUtil.sR(GetAlias(columnNames.S(i).ToString()).ToString(), columnNames.S(i).ToString())));
			    output.Ym("\"");
			    i++;
		    }
		    output.Ym("],\"columntypes\":[");
		    bool firstType = true;
		    i = 0;
		    while (true)
		    {
			    bool hasMore = i < columnNames.T();
			    if (!hasMore) break;
			    bool selected = selectedColumns.e() <= 0 || selectedColumns.ContainsKey(columnNames.S(i)) || selectedColumns.ContainsKey("*");
			    if (!selected)
			    {
				    i++;
				    continue;
			    }
			    selected = firstType;
			    if (!selected)
			    {
				    output.Ym(",");
			    }
			    else
			    {
				    firstType = false;
			    }
   
			    // A column without an entry in columnTypes is reported as "string". Entries come
			    // from each mapping's Label in LoadColumnMappings.
			    string type = "string";
			    string name = (string) columnNames.S(i);
			    bool missing = !columnTypes.ContainsKey(name);
			    if (!missing)
			    {
				    type = (string) columnTypes.W(name);
			    }
			    output.Ym("\"");
			    output.Ym(EscapeJson(type));
			    output.Ym("\"");
			    i++;
		    }
		    output.Ym("]})");
		    WriteResponse(context);
	    }

        /// <summary>
        /// The error output from base.Fail is wrapped as callback(...). The open data array from
        /// Configure is not closed on this path.
        /// </summary>
        public override void Fail(RequestContext context, LogException error)
	    {
		    output.Ym(CallbackName(context.bwj.bqw));
		    output.Ym("(");
		    base.Fail(context, error);
		    output.Ym(")");
		    WriteResponse(context);
	    }

        /// <summary>
        /// When columnMap is null, nothing is loaded. The key "*" only sets includeAllColumns and
        /// is not added to columnNames. Every other key is added in the order it comes from
        /// columnMap.G(), and its mapping's Label is recorded as that column's type unless
        /// StringUtil.Xh returns true for it.
        /// </summary>
        private void LoadColumnMappings()
        {
	        bool f = columnMap == null;
	        if (!f)
	        {
		        IValueSource keys = columnMap.G();
		        while (keys.YO())
		        {
			        string name = keys.Yi().ToString();
			        bool notAll = !name.Equals("*");
			        if (!notAll)
			        {
				        includeAllColumns = true;
			        }
			        else
			        {
				        columnNames.Add(name);
				        ResultWriter.ColumnMapping mapping = (ResultWriter.ColumnMapping)columnMap.W(name);
				        f = StringUtil.Xh(mapping.Label);
				        if (!f)
				        {
					        columnTypes.o(name, mapping.Label);
				        }
			        }
		        }
	        }
        }

        /// <summary>
        /// Keeps only letters, digits, "_", "$" and ".". For example, "my-cb()" becomes "mycb", and
        /// a null callback returns null.
        /// </summary>
        private static string CallbackName(string callback)
        {
	        if (callback == null)
	        {
		        return null;
	        }
	        StringBuilder name = new StringBuilder(callback.Length);
	        foreach (char c in callback)
	        {
		        if (char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.')
		        {
			        name.Append(c);
		        }
	        }
	        return name.ToString();
        }

        public AttributeItem Output = null;
        /// <summary>
        /// Set by a "*" key in the column map; it makes Handle add columns from each row.
        /// </summary>
        private bool includeAllColumns = false;
        private ValueList columnNames = new ValueList();
        private ColumnCollection columnTypes = new ColumnCollection();
        /// <summary>
        /// Cleared after the first row so that later rows are preceded by a comma.
        /// </summary>
        private bool isFirstRow = true;
    }
}
