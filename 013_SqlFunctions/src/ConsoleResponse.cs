/*
 * Renders each record passed to HandleChange as text and flushes it to the context output. With
 * alignment 0 it writes an item banner followed by "name : values" lines for the sorted names that
 * ParseItemName does not parse. With alignment 1 it writes a fixed-width table whose column list
 * is chosen from the first record, and the header line is written only for that first record.
 * OnFinish sets alignment and columnWidth from context.bol, which affects only records formatted
 * after it runs.
 */
using System;

namespace SqlFunctions
{
    internal sealed class ConsoleResponse : Mid, IEventListener
    {
        private void AppendItem(MirorelItem record)
        {
            // The names are copied into an array and sorted, so both the list layout and the first
            // table row follow a stable alphabetical order.
            ObjectList names = record.ResolveAllValues(null, false);
            string[] array = new string[names.GetCount()];
            for (int i = 0; i < names.GetCount(); i++)
            {
                array[i] = (string)names.GetAt(i);
            }
            Array.Sort(array);
            if (this.alignment == 0)
            {
                this.row = this.row + "\n  ##### Item " + this.itemCount + "#####\n";
                for (int j = 0; j < array.Length; j++)
                {
                    string name = array[j];
                    FieldInfo2 field = MelmeTroUtils.ParseItemName(name);
                    // In list mode, only names that ParseItemName cannot parse are printed.
                    if (field == null)
                    {
                        this.row = this.row + "\n" + this.PadColumn(name) + " : " + this.JoinValues(record.FindValues(name, true));
                    }
                }
            }
            else
            {
                // Columns are fixed by the first record in table mode. Later records print exactly
                // these columns, so names that first appear later are never shown.
                if (this.columns == null)
                {
                    this.columns = new ObjectList();
                    for (int k = 0; k < array.Length; k++)
                    {
                        string name = array[k];
                        FieldInfo2 field = MelmeTroUtils.ParseItemName(name);
                        // Parsed names are kept unless their f member equals "rss".
                        if (field != null && (field.f == null || !field.f.Equals("rss")))
                        {
                            this.columns.Add(name);
                            this.header += this.PadColumn(field.N);
                            this.row += this.PadColumn(this.JoinValues(record.FindValues(name, true)));
                            this.columnCount++;
                        }
                    }
                    // If no name qualified, every sorted name becomes a column. The header uses
                    // the parsed N when a name parses and the raw name otherwise.
                    if (this.columnCount == 0)
                    {
                        for (int l = 0; l < array.Length; l++)
                        {
                            string name = array[l];
                            FieldInfo2 field = MelmeTroUtils.ParseItemName(name);
                            this.columns.Add(name);
                            this.header += this.PadColumn(field != null ? field.N : name);
                            this.row += this.PadColumn(this.JoinValues(record.FindValues(name, true)));
                            this.columnCount++;
                        }
                    }
                }
                else
                {
                    for (int m = 0; m < this.columns.GetCount(); m++)
                    {
                        string name = (string)this.columns.GetAt(m);
                        this.row += this.PadColumn(this.JoinValues(record.FindValues(name, true)));
                    }
                }
            }
        }

        public void HandleChange(RequestContext context, MirorelItem record)
        {
            // Header and row are rebuilt for each record. The header is written only for item 1;
            // in list mode it is empty, so only a blank line is written.
            this.columnCount = 0;
            this.itemCount++;
            this.header = "";
            this.row = "";
            this.AppendItem(record);
            if (this.itemCount == 1)
            {
                this.buffer.uS(this.header + "\n");
            }
            this.buffer.uS(this.row + "\n");
            this.Flush(context);
        }

        public void OnStart(RequestContext context)
        {
            this.Flush(context);
        }

        private void Flush(RequestContext context)
        {
            try
            {
                // The buffer is encoded and handed to context.a only when context.a is non-null.
                // In both cases a fresh buffer replaces the old one, and any exception is rethrown
                // as DetailedException.
                byte[] bytes = Utf8Encoder.xt(this.buffer.ToString());
                if (context.a != null)
                {
                    context.a.dY(bytes);
                    context.a.dG();
                }
                this.buffer = new TextBuilder();
            }
            catch (Exception ex)
            {
                throw new DetailedException("mirorel:console_repsonse", "Unable to write to the console." + "The write failed because of the following error." + ExceptionFormatter.L(ex));
            }
        }

        /// <summary>
        /// A null list gives "". A single value is returned unchanged. Multiple values are joined
        /// with commas, and each value is first passed to ReplaceAnyChars with ',' and '/'.
        /// </summary>
        private string JoinValues(ObjectList values)
        {
            string text = "";
            if (values != null)
            {
                if (values.GetCount() == 1)
                {
                    text = (string)values.GetAt(0);
                }
                else
                {
                    for (int i = 0; i < values.GetCount(); i++)
                    {
                        if (i != 0)
                        {
                            text += ',';
                        }
                        string value = (string)values.GetAt(i);
                        char[] delim = new char[]
                        {
                            ','
                        };
                        text = text + MelmeTroUtils.ReplaceAnyChars(value, delim, '/');
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Long text is shortened first. The format is then left-aligned in list mode and
        /// right-aligned in table mode. For example, a width of 20 in list mode gives "{0,-20}",
        /// which pads "abc" to 20 characters.
        /// </summary>
        private string PadColumn(string text)
        {
            if (text.Length > this.columnWidth - 1)
            {
                text = StringSlicer.g(text, 0, this.columnWidth - 6) + " ...";
            }
            string format = "{0,";
            if (this.alignment == 0)
            {
                format += "-";
            }
            format = format + this.columnWidth + "}";
            return string.Format(format, text);
        }

        public void OnData(RequestContext context, DetailedException error)
        {
            // Errors are rethrown without any console output.
            throw error;
        }

        public void OnFinish(RequestContext context)
        {
            if (context.bol.h)
            {
                this.alignment = 1;
            }
            string width = context.bol.bij;
            if (width != null)
            {
                // A parsed value of 0 keeps the current width. Any supplied width is then raised
                // to at least 10, so a parsed 5 becomes 10 while 30 stays 30.
                int parsed = MelmeTroUtils.ParseIntOrZero(width);
                if (parsed != 0)
                {
                    this.columnWidth = parsed;
                }
                if (this.columnWidth < 10)
                {
                    this.columnWidth = 10;
                }
            }
        }

        /// <summary>
        /// Defaults to 20 until OnFinish changes it.
        /// </summary>
        private int columnWidth = 20;

        /// <summary>
        /// 0 selects the list layout and 1 the table layout.
        /// </summary>
        private int alignment = 0;

        private int columnCount = 0;

        /// <summary>
        /// Stays null until the first record is formatted in table mode.
        /// </summary>
        private ObjectList columns = null;

        private TextBuilder buffer = new TextBuilder();

        /// <summary>
        /// Counts every HandleChange call. It numbers the list-mode banners, and its value of 1
        /// triggers the header line.
        /// </summary>
        private int itemCount = 0;

        private string header = "";

        private string row = "";
    }
}
