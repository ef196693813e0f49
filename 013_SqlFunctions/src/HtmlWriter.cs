/*
 * Renders items as one HTML table streamed to the response. The first call to HandleChange, OnData
 * or OnStart emits the document head. HandleChange opens the table once and builds the column list
 * and header row from the first item, and every item then adds one row in that column order.
 * OnStart closes any open table and ends the document. Each of these calls finishes with Flush,
 * which passes the buffer text through Utf8Encoder.xt to a.a and starts a new buffer.
 */
namespace SqlFunctions {
    using System;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class HtmlWriter : ResponseWriterBase {
        private bool tableOpen=false;
        private bool excludeNonRss=false;
        private TextBuilder buffer=new TextBuilder();
        /// <summary>
        /// Chosen column names in header order. It stays null until the first item and is then
        /// fixed, so attributes first seen on later items get no column.
        /// </summary>
        private ObjectList columns=null;
        private ObjectList allColumns=null;
        private bool headerWritten=false;
        /// <summary>
        /// Candidate columns come from column info when useColumnInfo is set, and otherwise from
        /// the item's own values. They are sorted before filtering.
        /// </summary>
        private string BuildHeaderRow(MirorelItem a) {
            TextBuilder b=new TextBuilder();
            b.uS("<tr>");
            bool d= !this.useColumnInfo;
            if (!d) {
                this.allColumns=this.GetColumnNames();
            }
            else {
                this.allColumns=a.ResolveAllValues(null,false);
            }
            d= !(this.allColumns.GetCount()>0);
            if (!d) {
                this.allColumns.Sort();
            }
            for (int c=0; c<this.allColumns.GetCount(); c++) {
                string f=(string)this.allColumns.GetAt(c);
                FieldInfo2 l=MelmeTroUtils.ParseItemName(f);
                // Names that ParseItemName cannot parse are always skipped. With excludeNonRss
                // set, names whose parsed f equals "rss" are also skipped.
                d= l!=null && (l.f==null || !l.f.Equals("rss") || !this.excludeNonRss);
                if (!d) {
                    continue;
                }
                // When selectedColumns has entries, a name is kept only if its parsed N, or "*",
                // is among them. An empty selectedColumns keeps every candidate.
                d= !(this.selectedColumns.K()>0 && !this.selectedColumns.ContainsKey((object)l.N) && !this.selectedColumns.ContainsKey((object)"*"));
                if (!d) {
                    continue;
                }
                this.columns.Add((object)f);
                this.AppendHeaderCell(b,l);
            }
            b.uS("");
            string n=b.ToString();
            return n;
        }
        private void AppendHeaderCell(TextBuilder a, FieldInfo2 b) {
            string d=b.N;
            // The label starts as N. Unless selectAll is set, it becomes Utilities.FirstNonEmpty
            // of the column alias and N. The label is attribute-encoded either way.
            bool f= this.selectAll;
            if (!f) {
                d=Utilities.FirstNonEmpty(this.GetColumnAlias(b.N),d);
            }
            a.uS("<th>").uS(Utilities.EncodeXmlAttribute(d)).uS("");
        }
        private string BuildDataRow(MirorelItem a) {
            TextBuilder b=new TextBuilder();
            b.uS("<tr>");
            // A null columns list gives a row with no cells.
            for (int c=0; this.columns!=null && c<this.columns.GetCount(); c++) {
                string f=(string)this.columns.GetAt(c);
                string l=this.FormatCell(a,f);
                b.uS("<td>").uS(Utilities.EncodeXmlAttribute(l)).uS("");
            }
            b.uS("");
            string m=b.ToString();
            return m;
        }
        private string FormatCell(MirorelItem a, string b) {
            string d=this.GetColumnFormat(b);
            string f=this.JoinValues(a.FindValues(b,true));
            // Formatting applies only when both the column's format and the joined value are
            // non-empty.
            bool m= MelmeTroUtils.IsEmpty(d) || MelmeTroUtils.IsEmpty(f);
            if (!m) {
                f=ResponseWriterBase.FormatValue(f,d);
            }
            string l=f;
            return l;
        }
        private void WriteDocumentHead(RequestContext a) {
            string b=null;
            this.buffer.uS("<html>\n");
            this.buffer.uS("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
            bool d=true;
            // The _profile item's attribute with the empty name is used as a stylesheet link, and
            // any exception while reading it is ignored. The inline table style is used when there
            // is no context, no profile or no link.
            bool m= !(a!=null);
            if (!m) {
                MirorelItem f=a.FindItem("_profile");
                m= !(f!=null);
                if (!m) {
                    try {
                        b=MelmeTroUtils.XmlEscape(f.GetAttribute(""));
                        m= !(b!=null);
                        if (!m) {
                            d=false;
                            this.buffer.uS("<link href=\""+b+"\" rel=\"stylesheet\" type=\"text/css\"></link>");
                        }
                    }
                    catch (Exception) {
                    }
                }
            }
            m= !d;
            if (!m) {
                this.buffer.uS("<style>table, td, th { font-family:verdana, arial; font-size:.85em; padding: 3; border:1px solid gainsboro; border-collapse: collapse} </style>\n");
            }
            this.buffer.uS("</head>\n");
            this.buffer.uS("<body>\n");
        }
        public override void HandleChange(RequestContext a, MirorelItem b) {
            bool d= this.headerWritten;
            if (!d) {
                this.WriteDocumentHead(a);
                this.headerWritten=true;
            }
            d=this.tableOpen;
            if (!d) {
                this.buffer.uS("<table>");
                this.tableOpen=true;
            }
            // columns is built only for the first item, so that item sets the header row for the
            // whole table.
            d=!(this.columns==null);
            if (!d) {
                this.columns=new ObjectList();
                this.buffer.uS(this.BuildHeaderRow(b));
            }
            this.buffer.uS(this.BuildDataRow(b));
            this.Flush(a);
        }
        public override void OnStart(RequestContext a) {
            bool b= this.headerWritten;
            if (!b) {
                this.WriteDocumentHead(a);
                this.headerWritten=true;
            }
            // Closes the table only if one is open, then ends the document, writing the head first
            // if nothing else has.
            b=!this.tableOpen;
            if (!b) {
                this.buffer.uS("</table>");
            }
            this.tableOpen=false;
            this.buffer.uS("</body>\n");
            this.buffer.uS("</html>\n");
            this.Flush(a);
        }
        protected internal void Flush(RequestContext a) {
            try {
                byte[] b=Utf8Encoder.xt(this.buffer.ToString());
                // When a.a is null, the bytes are not written but the buffer is still replaced, so
                // that text is lost.
                bool f= !(a.a!=null);
                if (!f) {
                    a.a.Write(b);
                    a.a.Flush();
                }
                this.buffer=new TextBuilder();
            }
            catch (Exception d) {
                throw new DetailedException("mirorel:html_repsonse","Unable to write HTML to the response.The write failed because of the following error."+ExceptionFormatter.L(d));
            }
        }
        /// <summary>
        /// A null list gives "" and a single value is XmlEscape'd. With several values, each ',' is
        /// replaced by '/' and the values are joined with ','. Example: ["a,b", "c"] gives "a/b,c".
        /// </summary>
        private string JoinValues(ObjectList a) {
            string b="";
            bool l= !(a!=null);
            if (!l) {
                l= !(a.GetCount()==1);
                if (!l) {
                    b=MelmeTroUtils.XmlEscape((string)a.GetAt(0));
                }
                else {
                    for (int d=0; d<a.GetCount(); d++) {
                        l= !(d!=0);
                        if (!l) {
                            b=b+',';
                        }
                        b=b+MelmeTroUtils.ReplaceAnyChars((string)a.GetAt(d),new char[]{','},'/');
                    }
                }
            }
            string f=b;
            return f;
        }
        /// <summary>
        /// Writes a caption row and then an error code and description row, opening the head and
        /// the table first if needed. Each call repeats the caption row.
        /// </summary>
        public override void OnData(RequestContext a, DetailedException b) {
            string d="";
            d+=b.GetMessage();
            bool f= this.headerWritten;
            if (!f) {
                this.WriteDocumentHead(a);
                this.headerWritten=true;
            }
            f=this.tableOpen;
            if (!f) {
                this.buffer.uS("<table>\n");
                this.tableOpen=true;
            }
            this.buffer.uS("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
            this.buffer.uS("<tr><td>"+MelmeTroUtils.XmlEscape(b.GetContext())+"</td>");
            this.buffer.uS("<td>"+MelmeTroUtils.XmlEscape(d)+"</td></tr>");
            this.Flush(a);
        }
        /// <summary>
        /// excludeNonRss affects only columns chosen after this call, because columns are fixed at
        /// the first item.
        /// </summary>
        public override void OnFinish(RequestContext a) {
            base.OnFinish(a);
            bool b= !(a.GetItem("")!=null);
            if (!b) {
                a.GetItem("").SetAttr("Content-Type","text/html");
            }
            b= !MelmeTroUtils.ContainsText("ex_non_rss",a.bol);
            if (!b) {
                this.excludeNonRss=true;
            }
        }
    }
}
