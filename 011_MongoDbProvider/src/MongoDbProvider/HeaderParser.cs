using System;

namespace MongoDbProvider
{
    /// <summary>
    /// Handles reading headers
    /// </summary>
    internal sealed class HeaderParser
    {
        internal HeaderParser()
        {
        }

        private static bool IsWhitespace(char c)
        {
            return c == ' ' || c == '\t';
        }

        /// <summary>
        ///  Returns the header name of the line, or an empty string if the name cannot be extracted
        /// </summary>
        internal static string GetHeaderName(string s)
        {
            if (s == null || s.Length == 0 || HeaderParser.IsWhitespace(s[0]))
                return "";
            int colon = s.IndexOf(':');
            if (colon == -1)
                colon = s.Length;
            return ByteUtilities.Substring(s, 0, colon);
        }

        /// <summary>
        ///  Returns the header value of the header, or an empty string if the header cannot be extracted
        /// </summary>
        internal static string GetHeaderValue(string s)
        {
            // A null, empty or folded line is passed to Substring as is, so a continuation line
            // yields its whole text as the value.
            if (s == null || s.Length == 0 || HeaderParser.IsWhitespace(s[0]))
                return ByteUtilities.Substring(s, 0);
            // The ": " form is tried first so the single space after the colon is dropped; "a: b"
            // gives "b", while "a:b" falls back to the bare colon and also gives "b".
            int colon = s.IndexOf(": ");
            if (colon != -1)
                return ByteUtilities.Substring(s, colon + 2);
            colon = s.IndexOf(':');
            return colon == -1 ? "" : ByteUtilities.Substring(s, colon + 1);
        }
        
        /// <summary>
        /// Parses the headers in the data into the given collection, replacing its contents
        /// </summary>
        public static void Parse(CertificateList headers, string data)
        {
            ParseHeaders(headers, data, null);
        }
        public static void ParseHeaders(CertificateList headers, string data, string[] err) {
            // The collection is cleared before the null or empty check, so a call with no data
            // still leaves it empty.
            headers.Clear();

            if (data == null || data.Length == 0)
                return;
            // the border is a 2-byte sequence starting with \r
            int from = 0;
            while (from < data.Length)
            {
                // Get one header (ending with a border not followed by a space)
                string h = "";
                // A line break followed by a space or tab continues the same header; the break is
                // kept inside h, and the last line may end without one.
                while (from < data.Length)
                {
                    int s = data.IndexOf("\r\n", from);
                    if (s == -1)
                    {
                        int fr = from;
                        from = data.Length;
                        h += ByteUtilities.Substring(data, fr);
                        break;
                    }
                    h += ByteUtilities.Substring(data, from, s);
                    from = s + 2;
                    // Reaching the end right after a break, or a next line starting with other
                    // text, ends the header.
                    if (from == data.Length || !HeaderParser.IsWhitespace(data[from]))
                        break;
                    h += "\r\n";
                }

                // An empty line, as between two consecutive breaks, is skipped rather than treated
                // as an error.
                if (h.Length == 0)
                    continue;

                // get the name/value
                int k = 0;
                // A colon inside double quotes does not end the name, so a quoted name may contain
                // one.
                bool quoted = false;
                for (; k < h.Length; k++)
                {
                    char c = h[k];
                    if (c == '"')
                        quoted = !quoted;
                    if (c == ':' && !quoted)
                        break;
                }
                // With no unquoted colon the line is dropped, and only the last such message is
                // kept in err[0].
                if (k >= h.Length)
                {
                    // invalid header line. Ignore
                    if (err != null)
                        err[0] = "Invalid header line '" + h + "'.";
                    continue;
                }

                // k++ moves past the colon before the leading spaces and tabs of the value are
                // skipped.
                string name = ByteUtilities.Substring(h, 0, k++).Trim();
                while (k < h.Length && HeaderParser.IsWhitespace(h[k]))
                    k++;

                string val = ByteUtilities.Substring(h, k).Trim();

                // A line whose name is empty after trimming, such as ": x", is added to the
                // previous header, or skipped when the collection holds none.
                if (name.Length == 0)
                {
                    // does not start with a header name, append to previous
                    if (headers.Count() > 0)
                        ((Header)headers.Last()).Append(val);
                }
                else
                {
                    // append a new header to the collection
                    headers.Add(new Header(name, val));
                }
            }
        }

        /// <summary>
        /// Searches the header collection for a header with the specified name. Returns null if not found
        /// </summary>
        public static Header FindHeader(CertificateList headers, string name)
        {
            if (headers == null)
                return null;
            // The first matching header wins when a name occurs more than once.
            for (int i = 0; i < headers.Count(); i++)
            {
                Header h = (Header)headers.Get(i);
                if (h.Matches(name))
                    return h;
            }
            return null;
        }

        /// <summary>
        /// Searches the header collection for a header with the specified name. Returns its value, or an empty string if not found
        /// </summary>
        public static string GetValue(CertificateList headers, string name)
        {
            Header header = FindHeader(headers, name);
            if (header != null) {
                return header.GetValue();
            } else {
                return "";
            }
        }

        /// <summary>
        /// A break followed by a space or tab is removed with no separator added, and any other
        /// break is kept; "a\r\n b" becomes "a b".
        /// </summary>
        public static string UnfoldLines(string s)
        {
            string ret = "";
            int i = 0;
            while (i < s.Length)
            {
                int k = s.IndexOf("\r\n", i);
                if (k < 0)
                {
                    ret += ByteUtilities.Substring(s, i);
                    i = s.Length;
                }
                else
                {
                    ret += ByteUtilities.Substring(s, i, k);
                    i = k + 2;
                    // A break at the very end of the text is dropped.
                    if (i < s.Length && !HeaderParser.IsWhitespace(s[i]))
                    {
                        ret += "\r\n";
                    }
                }
            }
            return ret;
        }
    }
}
