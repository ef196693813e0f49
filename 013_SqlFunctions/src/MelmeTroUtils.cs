/*
 * Static helpers for a request engine that turn names, paths, URLs and query strings into the
 * forms other parts of the engine expect, and pick a resource object for a call URL.
 * ResolveUrlResource looks at the URL's prefix or extension and returns one of several
 * IColumnMapper implementations, relying on the path resolvers for local files. The path helpers
 * (ResolvePath, ResolvePathWithBase, NormalizePath) resolve "~" through
 * NullProviderFactory.Create() when that returns a model, and otherwise fall back to base paths
 * held on the RequestContext. ParseItemNameCore is a small state machine that splits an item name
 * into prefix, name and index parts, using the static state fields declared at the end of the
 * class.
 */
using System;
using System.IO;
using System.Security.Authentication;

namespace SqlFunctions {
    internal sealed class MelmeTroUtils
    {
        /// <summary>
        /// OR'd into the ParseSslProtocols result for "tls1.3" and "tlsv1.3", alongside the
        /// SslProtocols enum flags used for the other names.
        /// </summary>
        private const int Tls13Protocol = 12288;
        private const string FormatterPrefix = "MelmeTro.Formatters.";
        /// <summary>
        /// Fallback namespace URI that AddNamespaceDeclarations writes for any prefix that has no
        /// URI of its own, and for the shared "x" prefix.
        /// </summary>
        private const string AnonymousNamespace = "http://www.melmetro.example/ns?MirorelOps/v2/anonymous/";
        /// <summary>
        /// Used in two places: AddNamespaceDeclarations writes it for every prefix when asked to,
        /// and ApplyPostData treats attributes whose prefix maps to it as OData properties.
        /// </summary>
        private const string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

        public static bool IsEmpty(string text)
        {
            // True for null and for the zero-length string only; a string of spaces counts as not
            // empty.
            return text == null || !(text.Length > 0);
        }

        public static bool EqualsOrBothNull(string first, string second)
        {
            // A null first argument is equal only to a null second argument; otherwise the
            // comparison is left to StringSlicer.t.
            if (first == null)
            {
                return second == null;
            }
            return StringSlicer.t(first, second);
        }

        public static bool IsMatch(string first, string second)
        {
            return Utilities.EqualsInvariant(first, second);
        }

        public static string NormalizeToken(string text)
        {
            return Utilities.ToLowerInvariantCulture(text);
        }

        public static string MapToOpsName(string name)
        {
            return MapOperationName(name, OpsModeFunction);
        }

        public static string MapToTypeName(string name)
        {
            return MapOperationName(name, OpsModeType);
        }

        /// <summary>
        /// Accepts only a non-empty name with no '.' whose first character is not an ASCII capital,
        /// and splits it before its first capital letter. For "getItems" split is 3, and the head
        /// "get" becomes "Get" because the first character is shifted down by 32. Mode 0 gives
        /// "Get" + "Ops." + StringSlicer.c(name, 3); mode 1 joins the lowered head and the lowered
        /// StringSlicer.c result with ':'. Any other mode, a name with a dot, or a name with no
        /// capital letter gives null.
        /// </summary>
        internal static string MapOperationName(string name, int mode)
        {
            if (name == null || name.Length == 0)
            {
                return null;
            }
            int dot = name.LastIndexOf('.');
            char[] chars = name.ToCharArray();
            // Returns null when the name contains a dot or starts with A-Z; only names with no dot
            // that start with some other character go on.
            if (!(dot == -1 && (chars[0] < 'A' || chars[0] > 'Z')))
            {
                return null;
            }
            int split = -1;
            for (int index = 0; index < chars.Length; index++)
            {
                char ch = chars[index];
                if (ch >= 'A' && ch <= 'Z')
                {
                    split = index;
                    break;
                }
            }
            if (split == -1 || split == 0)
            {
                return null;
            }
            // Subtracting 32 turns an ASCII lowercase letter into its capital; only the copy in
            // chars changes, so the tail is still taken from the unchanged name.
            chars[0] = (char)(chars[0] - 32);
            if (mode == OpsModeFunction)
            {
                return new string(chars, 0, split) + "Ops." + StringSlicer.c(name, split);
            }
            if (mode == OpsModeType)
            {
                return NormalizeToken(new string(chars, 0, split)) + ":" + NormalizeToken(StringSlicer.c(name, split));
            }
            return null;
        }

        /// <summary>
        /// If the second-to-last of the pieces returned by StringSlicer.g contains "Ops", the text
        /// before "Ops" must be at least two characters long and start with a capital letter. In
        /// that case its first letter is lowered and the last piece is appended. With pieces
        /// "GetOps" and "Items" the result is "getItems". For kinds 2, 3 and 4, a result containing
        /// FormatterPrefix is then replaced by StringSlicer.c at the index just past the prefix,
        /// lowercased.
        /// </summary>
        public static string NormalizeFormatterName(string name, int kind)
        {
            string result = name;
            string[] parts = StringSlicer.g(name, ".");
            if (parts.Length > 1)
            {
                int opsIndex = parts[parts.Length - 2].IndexOf("Ops");
                if (opsIndex != -1)
                {
                    char[] prefix = parts[parts.Length - 2].Substring(0, opsIndex).ToCharArray();
                    if (!(prefix.Length <= 1 || prefix[0] < 'A' || prefix[0] > 'Z'))
                    {
                        // Adding 32 lowers an ASCII capital; the earlier check guarantees
                        // prefix[0] is in A-Z here.
                        prefix[0] = (char)(prefix[0] + 32);
                        result = new string(prefix) + parts[parts.Length - 1];
                    }
                }
            }
            int formatterIndex;
            if ((kind == 2 || kind == 3 || kind == 4) && (formatterIndex = result.IndexOf(FormatterPrefix)) != -1)
            {
                result = StringSlicer.c(result, formatterIndex + FormatterPrefix.Length).ToLower();
            }
            return result;
        }

        public static string GetTypeName(IQueryBuilder builder)
        {
            // Returns the simple runtime type name, without namespace, so two builder types with
            // the same name in different namespaces give the same string.
            return builder.GetType().Name;
        }

        /// <summary>
        /// Builds up flags.e as a tab-separated list: every line is prefixed with a tab, so the
        /// text starts with a tab once anything has been added. Nothing is added when either
        /// argument is null.
        /// </summary>
        public static void AppendHeaderLine(string line, FeatureFlags flags)
        {
            if (line != null && flags != null)
            {
                if (flags.e == null)
                {
                    flags.e = "";
                }
                flags.e = flags.e + "\t" + line;
            }
        }

        /// <summary>
        /// Does a case-insensitive substring search over everything AppendHeaderLine has gathered,
        /// so a match can run across the tab between two lines. Gives false when any input, or the
        /// gathered text, is null.
        /// </summary>
        internal static bool ContainsText(string text, FeatureFlags flags)
        {
            if (text == null || flags == null || flags.e == null)
            {
                return false;
            }
            string lines = flags.e.ToLower();
            return lines.IndexOf(text.ToLower()) != -1;
        }

        /// <summary>
        /// Puts the escape character before every special character and doubles any escape
        /// character already in the text. With specials {'%', '_'} and escape '!', "50%_off!"
        /// becomes "50!%!_off!!". The escape check runs first, so an escape character that is also
        /// in specials is prefixed only once.
        /// </summary>
        internal static string ReplaceAnyChars(string text, char[] specials, char escape)
        {
            string result = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                if (ch == escape)
                {
                    result = result + escape;
                }
                else
                {
                    for (int k = 0; k < specials.Length; k++)
                    {
                        if (ch == specials[k])
                        {
                            result = result + escape;
                            break;
                        }
                    }
                }
                result = result + ch;
            }
            return result;
        }

        /// <summary>
        /// Replaces the five XML-special characters with entities and keeps tab, LF and CR as they
        /// are. Characters from 128 to 255 always become numeric entities; for example 'é' becomes
        /// "&amp;#233;". A character at or above 256 that is followed by its low surrogate is
        /// copied together with it as a pair. Any other character at or above 256, including one in
        /// the last position, becomes a decimal entity. Control characters other than tab, LF and
        /// CR reach the switch and are copied unchanged by its default case.
        /// </summary>
        internal static string XmlEscape(string text)
        {
            if (text == null)
            {
                return null;
            }
            TextBuilder builder = new TextBuilder(text.Length);
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                if (ch > 127)
                {
                    // This branch handles characters below 256 and the final character, neither of
                    // which can start a pair that is checked here.
                    if (!(ch >= 256 && index < text.Length - 1))
                    {
                        builder.uS("&#" + (int)ch + ";");
                    }
                    else
                    {
                        char next = text[index + 1];
                        if (char.IsSurrogatePair(ch, next))
                        {
                            builder.uS(ch).uS(next);
                            // Skips the low surrogate that has just been copied with its high
                            // surrogate.
                            index++;
                        }
                        else
                        {
                            builder.uS("&#" + (int)ch + ";");
                        }
                    }
                }
                else if (ch < ' ' && (ch == '\t' || ch == '\n' || ch == '\r'))
                {
                    builder.uS(ch);
                }
                else
                {
                    switch (ch)
                    {
                        case '<':
                            builder.uS("&lt;");
                            break;
                        case '>':
                            builder.uS("&gt;");
                            break;
                        case '\'':
                            builder.uS("&apos;");
                            break;
                        case '"':
                            builder.uS("&quot;");
                            break;
                        case '&':
                            builder.uS("&amp;");
                            break;
                        default:
                            builder.uS(ch);
                            break;
                    }
                }
            }
            return builder.ToString();
        }

        public static string ResolveResource(string name)
        {
            return ScriptRegistry.ForSnowflake().FindScript(name);
        }

        /// <summary>
        /// Returns the part of the URL before the first '?' and stores each query pair on item
        /// under the decoded key with "#" added. A pair with no '=' is stored with an empty value.
        /// A pair whose decoded key is empty is dropped. Only the first '=' splits, so "a=b=c"
        /// gives key "a" and value "b=c" before decoding.
        /// </summary>
        public static string ParseQueryInto(string url, MirorelItem item)
        {
            string path = url;
            int queryStart = url.IndexOf('?');
            if (queryStart != -1)
            {
                path = StringSlicer.g(url, 0, queryStart);
                string query = StringSlicer.c(url, queryStart + 1);
                string[] pairs = query.Split(new char[] { '&' });
                for (int index = 0; index < pairs.Length; index++)
                {
                    string[] parts = pairs[index].Split(new char[] { '=' }, 2);
                    string key = Utf8Encoder.N(3, parts[0]);
                    string value = "";
                    if (!key.Equals(""))
                    {
                        if (parts.Length > 1)
                        {
                            value = Utf8Encoder.x(3, parts[1]);
                        }
                        item.TrySetAttr(key + "#", value);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Uses local time with its UTC offset in "+hh:mm" form, so the same instant gives
        /// different strings on hosts in different time zones.
        /// </summary>
        internal static string GetIsoTimestamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
        }

        /// <summary>
        /// Gives a stable query string: the keys from item are sorted before joining, so the output
        /// does not depend on the order of insertion. Each key and value is passed through
        /// Utf8Encoder.W with argument 3, joined by '=', and the pairs are separated by '&amp;'. No
        /// leading '?' is added.
        /// </summary>
        internal static string BuildQueryString(MirorelItem item)
        {
            TextBuilder builder = new TextBuilder();
            ObjectList keys = item.ResolveAllValues(null, false);
            keys.Sort();
            for (int index = 0; index < keys.GetCount(); index++)
            {
                string key = (string)keys.GetAt(index);
                string value = item.TryGetAttr(key, false);
                if (index != 0)
                {
                    builder.uS('&');
                }
                builder.uS(Utf8Encoder.W(3, key));
                builder.uS('=');
                builder.uS(Utf8Encoder.W(3, value));
            }
            return builder.ToString();
        }

        /// <summary>
        /// The same as ResolveUrlResource with no context, so none of the binder-based lookups or
        /// counting variants apply.
        /// </summary>
        public static IColumnMapper CreateResource(string basePath, string url)
        {
            return ResolveUrlResource(null, basePath, url);
        }

        public static IColumnMapper CreateResourceByMode(RequestContext context, string path)
        {
            // When the binder's bim flag is set, the counting variant is built in place of the
            // plain ResourceOperation; a null context always gets the plain one.
            if (context != null && context.GetBinder().bim)
            {
                return new CountingResourceOperation(context, path);
            }
            return new ResourceOperation(context, path);
        }

        public static IColumnMapper CreateResourceWithArgs(RequestContext context, string path, string basePath)
        {
            if (context != null && context.GetBinder().bim)
            {
                return new CountingResourceOperation(context, path, basePath);
            }
            return new ResourceOperation(context, path, basePath);
        }

        public static IColumnMapper ResolveUrlResource(RequestContext context, string basePath, string url)
        {
            IColumnMapper resource;
            if (!(url != null && url.Length > 0))
            {
                throw new DetailedException("mirorel:url_check", "The URL was null or empty.");
            }
            int queryStart = url.IndexOf('?');
            string lowered = url.ToLower();
            if (queryStart != -1)
            {
                lowered = StringSlicer.g(lowered, 0, queryStart);
            }
            if (context != null && context.GetBinder().bik)
            {
                bool found = false;
                if (context.GetBinder().bil != null && context.GetBinder().bil.Length > 0)
                {
                    string localPath = ResolveRelativePath(context.GetBinder().bil, lowered);
                    FileHandle file = new FileHandle(localPath);
                    if (file.IsPresent())
                    {
                        found = true;
                    }
                }
                if (!found && ScriptRegistry.ForSnowflake().FindScript(lowered.ToUpper()) != null)
                {
                    url = "resource://" + url.ToUpper();
                    lowered = url.ToLower();
                }
            }
            // Remote URLs are rejected before any local branch can treat them as paths.
            if (lowered.StartsWith("http://") || lowered.StartsWith("https://"))
            {
                throw new DetailedException("mirorel:engine", "This version of the MelmeTro Engine does not support remote (http) calls.");
            }
            if (lowered.StartsWith("rsbcache://local/"))
            {
                resource = new CachedFeedCall(url);
            }
            else if (lowered.StartsWith("file://"))
            {
                string path = ResolvePathWithBase(context, basePath, StringSlicer.c(lowered, "file://".Length));
                resource = new FileFeedReader("file://" + path);
            }
            else if (lowered.StartsWith("resource://"))
            {
                if (lowered.EndsWith(".mirorel") || lowered.EndsWith(".rsd"))
                {
                    resource = CreateResourceByMode(context, url);
                }
                else
                {
                    throw new DetailedException("mirorel:call", "Only .mirorel resources can be executed using a resource:// call.");
                }
            }
            else if (lowered.StartsWith("compiled://") || lowered.StartsWith("template://") || lowered.EndsWith(".xlsx"))
            {
                resource = CreateResourceWithArgs(context, url, basePath);
            }
            else if (lowered.StartsWith("database://"))
            {
                resource = CreateResourceByMode(context, url);
            }
            else if (lowered.EndsWith(".mirorel") || lowered.EndsWith(".rst") || lowered.EndsWith(".rsd") || lowered.EndsWith(".rsc") || lowered.EndsWith(".rse"))
            {
                // Bare script file names are resolved against basePath using the original casing
                // before the operation is created.
                string path = ResolvePathWithBase(context, basePath, url);
                resource = CreateResourceByMode(context, path);
            }
            else
            {
                resource = new ExecutableOperation(url);
            }
            return resource;
        }

        /// <summary>
        /// Builds a class name from the root-relative path and asks the handler for it, applying
        /// ScriptIncluder only when that lookup is non-null. When NormalizePath empties the path,
        /// the raw path is used. Any DetailedException along the way is swallowed, and the method
        /// gives null or whatever provider had been found before the failure.
        /// </summary>
        public static IMetaProvider TryGetItem(RequestContext context, string path, string name, string value)
        {
            IMetaProvider provider = null;
            try
            {
                string relative = NormalizePath(path);
                if (IsEmpty(relative))
                {
                    relative = path;
                }
                string className = CodeBuilder.ToClassPath(relative) + "." + CodeBuilder.GetClassName(relative);
                if (context.GetHandler().TC(className, 5) != null)
                {
                    provider = context.FindSerializer(className);
                    ScriptIncluder.Apply(context, provider, name, value);
                }
            }
            catch (DetailedException)
            {
            }
            return provider;
        }

        /// <summary>
        /// Tries content that the context already holds for the path first, and otherwise a file at
        /// that path. Gives null when neither exists; an IOException while checking or parsing the
        /// file is also swallowed, so the result is null in that case too.
        /// </summary>
        public static ScriptParser OpenResource(RequestContext context, string path, string name)
        {
            ScriptParser parser = null;
            string content = context.ResolveValue(path);
            if (content != null)
            {
                parser = new ScriptParser((string)null);
                parser.ParseScript(name, path, content, null, null);
            }
            else if (!Utilities.IsNullOrEmpty(path))
            {
                try
                {
                    if (new FileStreamOpener(null).Exists(path, ""))
                    {
                        parser = new ScriptParser(path, name);
                        parser.Parse();
                    }
                }
                catch (IOException)
                {
                }
            }
            return parser;
        }

        /// <summary>
        /// Expands the directory part to an absolute path using the process's current directory. A
        /// path with no directory part comes back as null or empty without expansion.
        /// </summary>
        public static string GetDirectoryPath(string path)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                directory = Path.GetFullPath(directory);
            }
            return directory;
        }

        /// <summary>
        /// Rebuilds scheme, host, optional port and absolute path from the config section. The port
        /// is left out when UriParts reports the default one. Any failure gives the empty string
        /// rather than an exception.
        /// </summary>
        public static string GetCurrentRequestUrl()
        {
            string url = "";
            if (NullProviderFactory.Create() != null)
            {
                try
                {
                    IConfigReader config = NullProviderFactory.Create().GetConfig();
                    UriParts uri = new UriParts(config.GetSection());
                    string port = uri.IsDefaultPort() ? "" : ":" + uri.GetPort();
                    url = uri.GetScheme() + "://" + uri.GetHost() + port + uri.GetAbsolutePath();
                }
                catch (Exception)
                {
                }
            }
            return url;
        }

        /// <summary>
        /// Any exception from the store becomes null, so a missing file and a failed read look the
        /// same to the caller.
        /// </summary>
        public static string TryReadText(string path)
        {
            IFileStore store = new FileStreamOpener(null);
            try
            {
                return store.GetPath(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// raw selects an empty encoding name, which makes ReadFileWithEncoding use Utf8Encoder.xr
        /// instead of decoding with "utf-8".
        /// </summary>
        public static string ReadFileText(ISchemaEditor editor, string path, bool raw)
        {
            return ReadFileWithEncoding(editor, path, raw ? "" : "utf-8");
        }

        /// <summary>
        /// Reads the whole stream in 10240-byte chunks into a ByteBuffer before any decoding. An
        /// IOException is rethrown as a DetailedException naming the path. Errors while closing the
        /// stream are ignored so they cannot hide the first exception or the result. A non-null
        /// editor must be an OperationCall, because the cast fails for any other ISchemaEditor.
        /// </summary>
        public static string ReadFileWithEncoding(ISchemaEditor editor, string path, string encoding)
        {
            ByteBuffer buffer = new ByteBuffer();
            Stream stream = null;
            try
            {
                RequestContext context = null;
                if (editor != null)
                {
                    context = ((OperationCall)editor).GetContext();
                }
                IFileSystem fileSystem = new FileStreamOpener(context);
                stream = fileSystem.OpenRead(path, "r", false);
                byte[] chunk = new byte[10240];
                int count;
                while ((count = stream.Read(chunk, 0, 10240)) > 0)
                {
                    buffer.h(chunk, 0, count);
                }
            }
            catch (IOException ex)
            {
                throw new DetailedException("CRSBUtils", "Could not read the file " + path + ". " + ExceptionFormatter.L(ex));
            }
            finally
            {
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            // A null or empty encoding goes to Utf8Encoder.xr; any other name is passed through to
            // Utf8Encoder.FY.
            if (IsEmpty(encoding))
            {
                return Utf8Encoder.xr(buffer.x());
            }
            return Utf8Encoder.FY(buffer.x(), encoding);
        }

        public static string ReadFile(ISchemaEditor editor, string path)
        {
            return ReadFileText(editor, path, false);
        }

        /// <summary>
        /// A "~" path is expanded through the document model first, when one exists, so the file
        /// name comes from the resolved path. A null path throws at StartsWith.
        /// </summary>
        public static string GetResolvedFileName(string path)
        {
            IDocumentModel model = NullProviderFactory.Create();
            if (model != null && path.StartsWith("~"))
            {
                path = model.T(path);
            }
            return Path.GetFileName(path);
        }

        public static string GetAbsolutePath(string path)
        {
            return Path.GetFullPath(path);
        }

        /// <summary>
        /// Any parse failure, including null or overflow, gives 0, so callers cannot tell "0" from
        /// invalid text.
        /// </summary>
        internal static int ParseIntOrZero(string text)
        {
            int value = 0;
            try
            {
                value = int.Parse(text);
            }
            catch (Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// Returns null unless the resolved file name ends in ".mirorel".
        /// </summary>
        public static string ReplaceMirorelExtension(string path, string extension)
        {
            string fileName = GetResolvedFileName(path);
            if (fileName == null || !fileName.EndsWith(".mirorel"))
            {
                return null;
            }
            return StringSlicer.g(fileName, 0, fileName.Length - 4) + "." + extension;
        }

        public static string GetStackTrace(Exception ex)
        {
            return ex.StackTrace;
        }

        /// <summary>
        /// Keeps everything before the first '?'; a URL without one is returned unchanged.
        /// </summary>
        public static string StripQuery(string url)
        {
            int queryStart = url.IndexOf('?');
            if (queryStart != -1)
            {
                url = StringSlicer.g(url, 0, queryStart);
            }
            return url;
        }

        internal static string EncodeForUrl(string text)
        {
            return Utf8Encoder.W(8, text);
        }

        internal static string EncodeBytesToText(byte[] data)
        {
            return Utf8Encoder.xr(Utf8Encoder.c(8, data));
        }

        internal static string DecodeText(string text)
        {
            return Utf8Encoder.N(1, text);
        }

        internal static byte[] GetBytesFromText(string text)
        {
            return Utf8Encoder.Q(text);
        }

        /// <summary>
        /// Lowers ASCII capitals and keeps ASCII letters and digits. Any other character, including
        /// '_' or a non-ASCII letter, makes the whole result null. For example "Item42" gives
        /// "item42" and "item_1" gives null. An empty input gives "".
        /// </summary>
        public static string ToSafeIdentifier(string text)
        {
            if (text == null)
            {
                return null;
            }
            string result = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                if (ch >= 'A' && ch <= 'Z')
                {
                    result = result + (char)(ch + 32);
                }
                else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                {
                    result = result + ch;
                }
                else
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// int.Parse throws on null, overflow and non-numeric text, and each of those gives false;
        /// leading and trailing whitespace is accepted by the default number style.
        /// </summary>
        internal static bool IsInteger(string text)
        {
            bool valid = false;
            try
            {
                int.Parse(text);
                valid = true;
            }
            catch (Exception)
            {
            }
            return valid;
        }

        internal static bool HasValue(string text)
        {
            return !(text == null || text.Equals(""));
        }

        /// <summary>
        /// Lowers capitals outside an '@' name; ParseItemNameWithCase can keep them.
        /// </summary>
        internal static FieldInfo2 ParseItemName(string name)
        {
            return ParseItemNameWithCase(name, false);
        }

        internal static FieldInfo2 ParseItemNameWithCase(string name, bool preserveCase)
        {
            return ParseItemNameCore(name, preserveCase);
        }

        internal static FieldInfo2 ParseItemNameCore(string name, bool preserveCase)
        {
            if (name == null || name.Equals(""))
            {
                return null;
            }
            bool allowOtherChars = true;
            char[] buffer = new char[name.Length];
            int length = 0;
            FieldInfo2 info = new FieldInfo2();
            int state = StateStart;
            for (int index = 0; index < name.Length; index++)
            {
                char ch = name[index];
                if ((ch >= 'a' && ch <= 'z') || ch == '_' || ch == '-' || ch == '@')
                {
                    // Only an '@' in the first position switches to the '@' state; elsewhere '@'
                    // is copied like a letter.
                    if (index == 0 && ch == '@')
                    {
                        state = StateAsterisk;
                        info.w = true;
                    }
                    else
                    {
                        // After '#' only digits are allowed, so a letter here rejects the whole
                        // name.
                        if (state == StateAfterHash)
                        {
                            return null;
                        }
                        buffer[length++] = ch;
                    }
                }
                else if (ch >= 'A' && ch <= 'Z')
                {
                    if (state == StateAfterHash)
                    {
                        return null;
                    }
                    if (state == StateAsterisk)
                    {
                        buffer[length++] = ch;
                    }
                    else
                    {
                        buffer[length++] = preserveCase ? ch : (char)(ch + 32);
                    }
                }
                else if (ch >= '0' && ch <= '9')
                {
                    buffer[length++] = ch;
                }
                else if (ch == ':')
                {
                    // Only the first ':' splits off a prefix; a later ':' is copied into the name,
                    // so "a:b:c" gives prefix "a" and name "b:c".
                    if (state == StateStart || state == StateAsterisk)
                    {
                        info.f = length > 0 ? new string(buffer, 0, length) : null;
                        length = 0;
                        state = StateAfterColon;
                    }
                    else if (allowOtherChars)
                    {
                        buffer[length++] = ch;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (ch == '#')
                {
                    if (state == StateAsterisk)
                    {
                        buffer[length++] = ch;
                    }
                    else
                    {
                        // '#' needs a name before it, may occur only once, and is refused when the
                        // name contains '*'. So "#1", "a#1#2" and "a*#1" all give null.
                        if (length == 0)
                        {
                            return null;
                        }
                        if (state == StateAfterHash)
                        {
                            return null;
                        }
                        if (info.j)
                        {
                            return null;
                        }
                        // The text gathered so far becomes the name, and the characters after '#'
                        // are gathered next as the index.
                        info.N = new string(buffer, 0, length);
                        info.R = true;
                        length = 0;
                        state = StateAfterHash;
                    }
                }
                else if (ch == '*')
                {
                    if (state == StateAfterHash)
                    {
                        return null;
                    }
                    if (state != StateAsterisk)
                    {
                        // Marks the name as containing '*'; inside the '@' state the star is
                        // copied without setting info.j.
                        info.j = true;
                    }
                    buffer[length++] = ch;
                }
                else
                {
                    if (state == StateAsterisk || allowOtherChars)
                    {
                        buffer[length++] = ch;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            if (length > 0)
            {
                // The buffered text is parsed again without the '@', and only its info.N is used;
                // a prefix or index it yields is not copied. A null inner result rejects the outer
                // name.
                if (state == StateAsterisk)
                {
                    FieldInfo2 inner = ParseItemName(new string(buffer, 0, length));
                    if (inner == null)
                    {
                        return null;
                    }
                    info.N = "@" + inner.N;
                }
                else if (state == StateAfterHash)
                {
                    info.W = new string(buffer, 0, length);
                    try
                    {
                        // The index must be a non-zero integer; "a#0" or "a#x1" gives null. Digits
                        // that overflow int also give null.
                        info.q = int.Parse(info.W);
                        if (info.q == 0)
                        {
                            return null;
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    info.N = new string(buffer, 0, length);
                }
            }
            // A name that is only a prefix, such as "ns:", leaves info.N null and is rejected.
            if (info.N == null)
            {
                return null;
            }
            TextBuilder text = new TextBuilder((info.f != null ? info.f.Length : 0) + info.N.Length + 2);
            if (info.f != null)
            {
                text.uS(info.f).uS(':');
            }
            text.uS(info.N);
            // info.H keeps prefix and name without the index, and info.O adds "#" and the index
            // text when one was given.
            info.H = info.f == null ? info.N : text.ToString();
            if (info.W != null)
            {
                text.uS('#').uS(info.W);
            }
            info.O = text.ToString();
            return info;
        }

        /// <summary>
        /// Like ToSafeIdentifier but also keeps '_', and reports bad input by throwing a
        /// DetailedException instead of returning null. Null or empty names also throw.
        /// </summary>
        internal static string ToItemName(string name)
        {
            TextBuilder builder = new TextBuilder();
            if (!(name != null && !name.Equals("")))
            {
                throw new DetailedException("mirorel:name_check", "The item name was null or empty.");
            }
            for (int index = 0; index < name.Length; index++)
            {
                char ch = name[index];
                if (ch >= 'A' && ch <= 'Z')
                {
                    builder.uS((char)(ch + 32));
                }
                else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                {
                    builder.uS(ch);
                }
                else if (ch == '_')
                {
                    builder.uS(ch);
                }
                else
                {
                    throw new DetailedException("mirorel:name_check", "The item name '" + name + "' is not a valid MelmeTro item name.");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// A "~" path is resolved by the document model when one exists, and otherwise against the
        /// base from context.bou.r(). Other paths are combined with that base only when there is a
        /// context and the path is not an http or https URL. A result that is still relative and
        /// not a URL is made absolute against the process's current directory. A null or empty path
        /// gives "".
        /// </summary>
        public static string ResolvePath(RequestContext context, string path)
        {
            string result = path;
            if (!(result != null && result.Length > 0))
            {
                return "";
            }
            if (result[0] == '~')
            {
                IDocumentModel model = NullProviderFactory.Create();
                if (model != null)
                {
                    result = model.T(result);
                }
                else if (context != null)
                {
                    result = ResolvePathWithBase(context, (string)context.bou.r(), result);
                }
            }
            else if (!(context == null || path.StartsWith("http://") || path.StartsWith("https://")))
            {
                result = ResolvePathWithBase(context, (string)context.bou.r(), result);
            }
            // The URL test uses the original path while the rooted test uses the resolved result.
            if (!(path.StartsWith("http://") || path.StartsWith("https://") || Path.IsPathRooted(result)))
            {
                result = Path.GetFullPath(result);
            }
            return result;
        }

        /// <summary>
        /// Turns a path into one relative to the application root, using '/' as separator. With
        /// root "C:/site", the path "C:\site\api\x.rsd" becomes "C:/site/api/x.rsd", then
        /// "/api/x.rsd", and finally "api/x.rsd". The prefix test is case-sensitive, so a root in
        /// different casing is not removed. A leading '/' is removed only when a root was found.
        /// </summary>
        public static string NormalizePath(string path)
        {
            IDocumentModel model = NullProviderFactory.Create();
            if (!IsEmpty(path))
            {
                path = NormalizeSlashes(path);
                string root;
                if (model != null)
                {
                    root = model.T("~");
                }
                else
                {
                    root = EngineHost.GetVersion();
                }
                if (!IsEmpty(root))
                {
                    root = NormalizeSlashes(root);
                    if (path.StartsWith(root))
                    {
                        path = StringSlicer.c(path, root.Length);
                    }
                    if (path.StartsWith("/"))
                    {
                        path = path.Length > 1 ? StringSlicer.c(path, 1) : "";
                    }
                }
            }
            return path;
        }

        public static string ResolveRelativePath(string basePath, string path)
        {
            return ResolvePathWithBase(null, basePath, path);
        }

        /// <summary>
        /// A null path gives null, and an empty path gives basePath unchanged. A "~" path goes to
        /// the document model with any query string held back and then added again. Without a
        /// model, a context makes "~" alone resolve to context.bol.bir, and a longer "~" path is
        /// resolved again against that base. Other relative paths are combined with a non-empty
        /// basePath; for example "C:\data" and "feeds\a.rsd" give "C:\data\feeds\a.rsd".
        /// </summary>
        public static string ResolvePathWithBase(RequestContext context, string basePath, string path)
        {
            if (path == null)
            {
                return null;
            }
            if (path.Length == 0)
            {
                return basePath;
            }
            string result = path;
            if (result[0] == '~')
            {
                IDocumentModel model = NullProviderFactory.Create();
                if (model != null)
                {
                    string query = "";
                    int queryStart = result.IndexOf('?');
                    if (queryStart != -1)
                    {
                        query = StringSlicer.c(result, queryStart);
                        result = StringSlicer.g(result, 0, queryStart);
                    }
                    result = model.T(result);
                    result += query;
                    return result;
                }
                if (context != null)
                {
                    if (!(path.Length > 1))
                    {
                        return context.bol.bir;
                    }
                    // Replace removes every "~/" in the path, not only the leading one, before it
                    // is resolved again against context.bol.bir.
                    return ResolvePathWithBase(context, context.bol.bir, path.Replace("~/", ""));
                }
            }
            // A "~" path with neither a model nor a context reaches this check unchanged and is
            // combined with basePath like any other relative path.
            if (!(Path.IsPathRooted(path) || IsEmpty(basePath)))
            {
                result = Path.Combine(basePath, path);
            }
            return result;
        }

        public static string NormalizeSlashes(string path)
        {
            return path.Replace("\\", "/");
        }

        /// <summary>
        /// Builds a string of xmlns declarations for the prefixes used by item's attribute names,
        /// each preceded by a space. The declared map is shared with the caller, and each prefix
        /// already in it is skipped. A prefix is written with its URI from item, or with the
        /// data-services URI when useDataServices is set, or else with the anonymous URI. Names
        /// without a prefix add one "x" declaration, also only when it is not already in declared.
        /// The prefix "rss" is never declared here.
        /// </summary>
        public static string AddNamespaceDeclarations(MirorelItem item, PropertyMap declared, bool useDataServices)
        {
            string declarations = "";
            AttributeWriter writer = new AttributeWriter();
            ObjectList names = item.ResolveAllValues(null, false);
            for (int index = 0; index < names.GetCount(); index++)
            {
                string name = (string)names.GetAt(index);
                int colon = name.IndexOf(':');
                if (colon != -1)
                {
                    string prefix = StringSlicer.g(name, 0, colon);
                    if (!(prefix.Equals("rss") || declared.GetValue(prefix) != null))
                    {
                        string uri;
                        if (useDataServices)
                        {
                            uri = DataServicesNamespace;
                        }
                        else
                        {
                            uri = item.GetExtraAttr(prefix);
                        }
                        if (uri != null)
                        {
                            writer.N(prefix, uri);
                            // declared stores the full declaration text, and the non-null value is
                            // what stops the same prefix from being added again on later names or
                            // calls.
                            declared.ReplaceValue(prefix, writer.p);
                            declarations = declarations + " " + writer.p;
                        }
                        else
                        {
                            declared.ReplaceValue(prefix, "xmlns:" + prefix + "=\"" + AnonymousNamespace + "\"");
                            declarations = declarations + " xmlns:" + prefix + "=\"" + AnonymousNamespace + "\"";
                        }
                    }
                }
                else if (declared.GetValue("x") == null)
                {
                    declared.ReplaceValue("x", "xmlns:x=\"" + AnonymousNamespace + "\"");
                    declarations += " xmlns:x=\"" + AnonymousNamespace + "\"";
                }
            }
            return declarations;
        }

        /// <summary>
        /// Builds tokens from characters that are not delimiters and trims each one when it ends.
        /// Runs of delimiters give no empty tokens, so "a, b,,c" gives "a", "b" and "c" with the
        /// default delimiters of space, comma and tab. A token made only of other whitespace, such
        /// as a newline, is still added, as the empty string left after trimming. A null text
        /// throws.
        /// </summary>
        public static ObjectList SplitTrimmed(string text, string delimiters)
        {
            if (delimiters == null)
            {
                delimiters = " ,\t";
            }
            ObjectList result = new ObjectList();
            string token = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                int k;
                for (k = 0; k < delimiters.Length; k++)
                {
                    if (ch == delimiters[k])
                    {
                        if (!token.Equals(""))
                        {
                            result.Add(token.Trim());
                            token = "";
                        }
                        break;
                    }
                }
                // k reaches delimiters.Length only when the inner loop found no matching
                // delimiter, so only non-delimiter characters are added to the token.
                if (k == delimiters.Length)
                {
                    token = token + ch;
                }
            }
            if (!token.Equals(""))
            {
                result.Add(token.Trim());
            }
            return result;
        }

        /// <summary>
        /// Sets the Content-Type of the item returned for "" from the output format in
        /// context.bol.v. Nothing is done when there is no such item, when context.bol.n is already
        /// set, or when no format is set. Formats not listed here leave the header as it was.
        /// </summary>
        internal static void SetContentType(RequestContext context)
        {
            if (context.GetItem("") == null)
            {
                return;
            }
            if (context.bol.n != null)
            {
                return;
            }
            string format = context.bol.v;
            if (format == null)
            {
                return;
            }
            if (format.Equals("rss"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/xml");
            }
            else if (format.Equals("json") || format.Equals("odata_json") || format.Equals("dsdefault_json") || format.Equals("odata_action_json"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/json;charset=utf-8");
            }
            else if (format.Equals("jsonp"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/javascript");
            }
            else if (format.Equals("atom") || format.Equals("odata") || format.Equals("odata_action"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/atom+xml");
            }
            else if (format.Equals("html") || format.Equals("phone") || format.Equals("phoneinfo"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/html");
            }
            else if (format.Equals("csv"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/vnd.ms-excel");
            }
            else if (format.Equals("tsv"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/tsv");
            }
            else if (format.Equals("infoxml") || format.Equals("dsmetadata") || format.Equals("dsdefault"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/xml");
            }
            else if (format.Equals("iqy"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/force-download");
            }
            else if (format.Equals("wsdl"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/xml");
            }
            else if (format.Equals("soap"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/xml");
            }
        }

        /// <summary>
        /// Null and empty strings are returned as given without calling the encoder.
        /// </summary>
        public static string DecodeIfNotEmpty(string text)
        {
            if (!(text != null && text.Length > 0))
            {
                return text;
            }
            return Utf8Encoder.x(3, text);
        }

        public static string EncodeIfNotEmpty(string text)
        {
            if (!(text != null && text.Length > 0))
            {
                return text;
            }
            return Utf8Encoder.h(3, text);
        }

        /// <summary>
        /// Drops everything up to and including the first ':', so "a:b:c" gives "b:c"; names
        /// without a colon are returned as given.
        /// </summary>
        public static string StripPrefix(string name)
        {
            string result = name;
            int colon = name.IndexOf(':');
            if (colon > -1)
            {
                result = StringSlicer.c(name, colon + 1);
            }
            return result;
        }

        /// <summary>
        /// Reads "name(args)" and needs at least one character between the first '(' and the last
        /// ')', so "f()" or text without parentheses returns false and sets nothing. Quotes are
        /// removed and spaces or tabs outside quotes are dropped, then the text is split at commas.
        /// Each "key=value" piece sets a lowered key, and each other piece sets "_defaultVALUE".
        /// For example "f(A=1, 'x y')" sets "a" to "1" and "_defaultVALUE" to "x y". A later piece
        /// without '=' replaces the earlier default, if SetAttribute replaces.
        /// </summary>
        public static bool ParseFunctionArgs(string text, MirorelItem item)
        {
            if (text == null)
            {
                return false;
            }
            bool found = false;
            int open = text.IndexOf('(');
            int close = text.LastIndexOf(')');
            if (!(open == -1 || close == -1 || !(close > open + 1)))
            {
                found = true;
                text = StringSlicer.g(text, open + 1, close);
                TextBuilder builder = new TextBuilder();
                bool quoted = false;
                char quote = '\'';
                for (int index = 0; index < text.Length; index++)
                {
                    char ch = text[index];
                    // Inside quotes everything except the matching closing quote is kept,
                    // including spaces and the other kind of quote.
                    if (quoted)
                    {
                        if (ch == quote)
                        {
                            quoted = false;
                        }
                        else
                        {
                            builder.uS(ch);
                        }
                    }
                    else if (ch == '\'' || ch == '"')
                    {
                        quote = ch;
                        quoted = true;
                    }
                    else if (!(ch == ' ' || ch == '\t'))
                    {
                        builder.uS(ch);
                    }
                }
                string arguments = builder.ToString();
                string[] parts;
                if (arguments.IndexOf(',') > -1)
                {
                    parts = Utilities.SplitByCharOptions(arguments, true, ',');
                }
                else
                {
                    parts = new string[] { arguments };
                }
                for (int index = 0; index < parts.Length; index++)
                {
                    int equals = parts[index].IndexOf('=');
                    if (equals != -1)
                    {
                        item.SetAttribute(parts[index].Substring(0, equals).ToLower(), parts[index].Substring(equals + 1));
                    }
                    else
                    {
                        item.SetAttribute("_defaultVALUE", parts[index]);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Parses the POST body into item, with the MiN parser when useXmlParser is set and with
        /// MTV otherwise. A parse error is passed to context.S.O and does not stop the second step.
        /// That step moves attributes with an OData prefix to their local names, so "d:Name"
        /// becomes "Name" with the same values. A prefix counts as OData when it maps to either
        /// OData data namespace, or when it is literally "d" or "data". An empty or null body
        /// returns before anything is parsed.
        /// </summary>
        public static void ApplyPostData(RequestContext context, MirorelItem item, string data, bool useXmlParser)
        {
            if (data == null || data.Equals(""))
            {
                return;
            }
            try
            {
                if (useXmlParser)
                {
                    new MiN().p(item, data, context.GetOutputItem(), item.GetFlag());
                }
                else
                {
                    new MTV().p(item, data);
                }
            }
            catch (DetailedException ex)
            {
                context.S.O("InvalidPOSTData", ex);
            }
            try
            {
                ObjectList names = item.ResolveValues("*");
                for (int index = 0; index < names.GetCount(); index++)
                {
                    string name = (string)names.GetAt(index);
                    string localName = name;
                    string prefix = "";
                    int colon = name.IndexOf(":");
                    // A leading colon (index 0) is not treated as a prefix separator, so such
                    // names are looked up with the empty prefix.
                    if (colon > 0)
                    {
                        localName = StringSlicer.c(name, colon + 1);
                        prefix = StringSlicer.g(name, 0, colon);
                    }
                    string ns = (string)item.EnsureExtraAttrs().GetValue(prefix);
                    if ((ns != null && (ns.Equals(DataServicesNamespace) || ns.Equals("http://docs.oasis-open.org/odata/ns/data"))) || prefix.Equals("d") || prefix.Equals("data"))
                    {
                        ObjectList values = item.FindValues(name, false);
                        item.ClearAttr(name);
                        item.SetAttributeValues(localName, values);
                    }
                }
            }
            catch (DetailedException ex)
            {
                context.S.O("FailedToMapOdataProperties", ex);
            }
        }

        /// <summary>
        /// Both strings are lowered before WildcardMatcher.IsMatch, so case does not affect the
        /// result; a null argument throws.
        /// </summary>
        public static bool StringsEqualIgnoreCase(string text, string pattern)
        {
            return WildcardMatcher.IsMatch(text.ToLower(), pattern.ToLower());
        }

        public static bool GetFalse()
        {
            return false;
        }

        public static IObjectHolder GetDefaultCollection(PropertyMap map)
        {
            return map.GetKeys();
        }

        /// <summary>
        /// Runs the script through a fresh context cloned from the caller's, with the feature flags
        /// produced by FeatureFlags.x and their k cleared. Gives null without querying when the
        /// default gateway token or the script is empty. It also gives null when the query returns
        /// no rows or a null first row; otherwise it returns results[0].uT("data").
        /// </summary>
        public static string RunDatabaseScript(RequestContext context, string script)
        {
            if (Utilities.IsNullOrEmpty(GatewayClient.DefaultToken) || Utilities.IsNullOrEmpty(script))
            {
                return null;
            }
            RequestContext scriptContext = context.CloneFresh(context.GetCallback(), context.a, context.M);
            scriptContext.bol = FeatureFlags.x(context.bol);
            scriptContext.bol.k = null;
            ISchemaEditor editor = new OperationCall(scriptContext);
            ResultRow input = editor.CreateReadOnlyItem();
            input.Tn("type", "database");
            input.Tn("script", script);
            ResultRow[] results = editor.Query(GatewayClient.DefaultToken, input);
            if (results == null || results.Length <= 0 || results[0] == null)
            {
                return null;
            }
            return results[0].uT("data");
        }

        public static void AddServerFilter(MirorelItem item)
        {
            if (item != null)
            {
                item.ClearAttr("server:*");
            }
        }

        /// <summary>
        /// Gives -1 for empty input, for text whose integer parse fails, and for a name list with
        /// no recognised entry. Integer text is used as the protocol value directly. Otherwise
        /// names separated by comma, semicolon or whitespace are matched case-insensitively and
        /// OR'd together, and unknown names are ignored. For example "tls1.2, tls1.3" gives 3072 |
        /// 12288 = 15360.
        /// </summary>
        public static int ParseSslProtocols(string value)
        {
            int protocols = -1;
            if (!Utilities.IsNullOrEmpty(value))
            {
                if (Utilities.IsInteger(value))
                {
                    try
                    {
                        protocols = Utilities.ParseIntOrDefault(value, -1);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    int flags = 0;
                    string[] names = Utilities.SplitByChars(value, true, new char[] { ',', ';', ' ', '\t', '\n' }, false, true);
                    for (int index = 0; index < names.Length; index++)
                    {
                        string name = Utilities.ToLowerInvariantCulture(names[index]);
                        if (name.Equals("sslv2") || name.Equals("ssl2"))
                        {
                            flags |= (int)SslProtocols.Ssl2;
                        }
                        else if (name.Equals("sslv3") || name.Equals("ssl3"))
                        {
                            flags |= (int)SslProtocols.Ssl3;
                        }
                        else if (name.Equals("tlsv1.0") || name.Equals("tls1.0") || name.Equals("tls1") || name.Equals("tlsv1"))
                        {
                            flags |= (int)SslProtocols.Tls;
                        }
                        else if (name.Equals("tlsv1.1") || name.Equals("tls1.1"))
                        {
                            flags |= (int)SslProtocols.Tls11;
                        }
                        else if (name.Equals("tlsv1.2") || name.Equals("tls1.2"))
                        {
                            flags |= (int)SslProtocols.Tls12;
                        }
                        else if (name.Equals("tlsv1.3") || name.Equals("tls1.3"))
                        {
                            flags |= Tls13Protocol;
                        }
                    }
                    if (flags != 0)
                    {
                        protocols = flags;
                    }
                }
            }
            return protocols;
        }

        /// <summary>
        /// Parser states for ParseItemNameCore. These are mutable static fields rather than
        /// constants, so changing one at run time changes how names are parsed.
        /// </summary>
        internal static int StateAfterHash = 2;
        internal static int StateAfterColon = 1;
        internal static int StateAsterisk = 3;
        internal static int StateStart = 0;
        /// <summary>
        /// Modes accepted by MapOperationName: 0 gives the "Ops." form and 1 gives the lowered
        /// "head:tail" form.
        /// </summary>
        internal static int OpsModeFunction = 0;
        internal static int OpsModeType = 1;
        public static bool IsEnabled = false;
        internal static PropertyMap DefaultHeaders = new PropertyMap();
        internal static ObjectList DefaultParameters = new ObjectList();
    }
}
