/*
 * Streams result items to the response as an HTML table. The first call to Handle, Flush or Fail
 * writes the head and body opening, and headWritten and tableOpen keep each opening tag to one
 * emission. The first handled item fixes the header columns. Each row or error is written at once
 * through FlushToResponse, and Flush closes the table and body.
 */
using System;

namespace SqlFunctions
{
	internal sealed class HtmlRssWriter : ResultWriter {

		private bool tableOpen = false;
		private bool excludeNonRss = false;
		private bool headWritten = false;
		private ValueList headers = null;
		private ValueList columnList = null;
		private SqlTextBuilder html = new SqlTextBuilder();

		public HtmlRssWriter() {
		}

		private string BuildHeaderRow(AttributeItem item) {
			SqlTextBuilder row = new SqlTextBuilder();
			row.Ym("<tr>");
			// Columns come from GetColumns when useSelection is set, otherwise from the first
			// item's own values, so attributes that appear only in later items get no column.
			if (useSelection)
				columnList = GetColumns();
			else
				columnList = item.MatchValues(null, false);
			for (int d = 0; d < columnList.T(); d++) {
				string column = (string)columnList.J(d);
				AttributeInfo info = TextUtil2.GX(column);
				// A column is dropped when its info is null, or when info.t is "rss" while
				// excludeNonRss is set.
				if (info != null && (info.t == null || !info.t.Equals("rss") || !excludeNonRss)) {
					// It must also pass the selection test: selectedColumns.e() not positive, or
					// the map holding the column's info.v or "*".
					if (selectedColumns.e() <= 0 || selectedColumns.ContainsKey((object)info.v) || selectedColumns.ContainsKey((object)"*")) {
						headers.Add((object)column);
						AppendHeader(row, info);
					}
				}
			}
			row.Ym("");
			return row.ToString();
		}

		private void AppendHeader(SqlTextBuilder row, AttributeInfo info) {
			string label = info.v;
			if (!allColumns)
				label = StringUtil.sR(GetAlias(info.v), label);
			row.Ym("<th>").Ym(StringUtil.nA(label)).Ym("");
		}

		private string BuildRow(AttributeItem item) {
			SqlTextBuilder row = new SqlTextBuilder();
			row.Ym("<tr>");
			// Cells follow the order of headers, so every row lines up with the header row; while
			// headers is null no cells are written.
			for (int d = 0; headers != null && d < headers.T(); d++) {
				string column = (string)headers.J(d);
				string value = this.GetCellValue(item, column);
				row.Ym("<td>").Ym(StringUtil.nA(value)).Ym("");
			}
			row.Ym("");
			return row.ToString();
		}

		private string GetCellValue(AttributeItem item, string column) {
			string label = GetLabel(column);
			string value = JoinValues(item.FindValues(column, true));
			// Formatting applies only when neither the label nor the value passes the TextUtil2.l
			// test.
			if (!(TextUtil2.l(label) || TextUtil2.l(value)))
				value = ResultWriter.FormatValue(value, label);
			return value;
		}

		private void WriteHead(RequestContext context) {
			string stylesheet = null;
			html.Ym("");
			html.Ym("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
			bool useDefaultStyle = true;
			if (context != null) {
				AttributeItem profile = context.ee("_profile");
				if (profile != null) {
					try {
						stylesheet = TextUtil2.T(profile.GetAttr(""));
						if (stylesheet != null) {
							useDefaultStyle = false;
							html.Ym("<link href=\"" + stylesheet + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
						}
					} catch (System.Exception) {
					}
				}
			}
			// Exceptions while reading the profile are ignored; the default inline style is used
			// when no stylesheet link was chosen.
			if (useDefaultStyle)
				html.Ym("<style>table, td, th { font-family:verdana, arial; font-size:.85em; padding: 3; border:1px solid gainsboro; border-collapse: collapse} </style>\n");
			html.Ym("</head>\n");
			html.Ym("<body>\n");
		}

		public override void Handle(RequestContext context, AttributeItem item) {
			if (!headWritten) {
				this.WriteHead(context);
				headWritten = true;
			}
			if (!tableOpen) {
				html.Ym("<table>");
				tableOpen = true;
			}
			if (headers == null) {
				headers = new ValueList();
				html.Ym(BuildHeaderRow(item));
			}
			html.Ym(BuildRow(item));
			FlushToResponse(context);
		}

		public override void Flush(RequestContext context) {
			if (!headWritten) {
				this.WriteHead(context);
				headWritten = true;
			}
			if (tableOpen)
				html.Ym("</table>");
			tableOpen = false;
			html.Ym("</body>\n");
			html.Ym("");
			FlushToResponse(context);
		}

		protected internal void FlushToResponse(RequestContext context) {
			try {
				byte[] data = ByteConverter.G(html.ToString());
				// With no bwp the bytes are dropped, but the buffer is still replaced, so pending
				// HTML is never written twice.
				if (context.bwp != null) {
					context.bwp.Write(data);
					context.bwp.Flush();
				}
				html = new SqlTextBuilder();
			} catch (System.Exception ex) {
				throw new LogException("mirorel:html_repsonse", "Unable to write HTML to the response.The write failed because of the following error." + ExceptionFormatter.T(ex));
			}
		}

		private string JoinValues(ValueList values) {
			string result = "";
			if (values != null) {
				// A single value goes through TextUtil2.T alone; several are comma-joined, each
				// passed to TextUtil2.n first; a null list gives an empty cell.
				if (values.T() == 1) {
					result = TextUtil2.T((string)values.J(0));
				} else {
					for (int d = 0; d < values.T(); d++) {
						if (d != 0)
							result = result + ",";
						result = result + TextUtil2.n((string)values.J(d), new char[] { ',' }, '/');
					}
				}
			}
			return result;
		}

		public override void Fail(RequestContext context, LogException error) {
			string message = "";
			message += error.GetBaseMessage();
			if (!headWritten) {
				this.WriteHead(context);
				headWritten = true;
			}
			// Error rows go into an open table that is left unclosed, so a later Flush adds the
			// closing tag.
			if (!tableOpen) {
				html.Ym("<table>\n");
				tableOpen = true;
			}
			html.Ym("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
			html.Ym("<tr><td>" + TextUtil2.T(error.GetSource()) + "</td>");
			html.Ym("<td>" + TextUtil2.T(message) + "</td></tr>");
			FlushToResponse(context);
		}

		public override void Configure(RequestContext context) {
			base.Configure(context);
			if (context.r("") != null)
				context.r("").SetAttr("Content-Type", "text/html");
			if (TextUtil2.G("ex_non_rss", context.bwj))
				excludeNonRss = true;
		}
	}
}
