/*
 * Evaluates JSON_EXTRACT, returning text found at a path inside JSON. With a JsonParser2 first
 * argument, the path gets a root prefix and ExtractFromParser renders what it names, recursing
 * through arrays and objects. Otherwise the path is rewritten once into a slash-separated form
 * kept in pathCache, and the JSON text is handed to a new JsonParser2 built with this object as
 * its options. HandleStart, SetValue and HandleValue build a JsonNode tree from rootNode through
 * currentNode. FindNodeText walks that tree segment by segment, using ApplyIndex for bracketed
 * indexes and NodeToText for the found node.
 */
using System;

using EvdeFen.Sql;
namespace MongoDbProvider
{
    internal class JsonExtractFunction : SqlFunctionBase, ConnectionOptions, ITreeWriter
    {
        /// <summary>
        /// These fields hold state for one evaluation and are shared with the tree-building
        /// methods; parser is reset at the start of Evaluate, and rootNode and currentNode just
        /// before the text is parsed.
        /// </summary>
        private JsonParser2 parser;
        private string pathExpression;
        private string currentValue = null;
        /// <summary>
        /// Kind of the latest value from SetValue: i when it was quoted, akn otherwise; HandleValue
        /// stores it on the nodes it fills.
        /// </summary>
        private int valueKind = NodeKind<JsonNode>.akn;

        private JsonNode currentNode = null;
        private JsonNode rootNode;

        public JsonExtractFunction() : base("JSON_EXTRACT", 16, 2, 2) { }

        /// <summary>
        /// Maps a raw path expression to its slash form; being static, its entries are shared by
        /// every instance, and it is first read outside the lock below.
        /// </summary>
        static private TypedHashtable<string, string> pathCache = new TypedHashtable<string, string>();

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            u(passedArgs);
            parser = null;
            string[] values = new string[passedArgs.Length];
            for (int i = 0; i < passedArgs.Length; i++)
            {
                object arg = passedArgs[i];
                if (i == 0 && (arg is JsonParser2))
                {
                    parser = (JsonParser2)arg;
                }
                else
                {
                    values[i] = SqlFunctionBase.r.GetValueAsString(arg, null);
                }
            }

            if (values.Length < 2)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must set at least two parameters."));
            }
            
            string jsonP = values[0];
            pathExpression = values[1];

            if (parser != null)
            {
                string path = pathExpression;

                // A path lacking "$" and "/json" gets a prefix: one containing '.' gets "$" (plus
                // '.' if it does not start with one), else one containing '/' gets "/Json". A path
                // with neither, such as "name", passes unchanged. '.' is tested first, so "a.b/c"
                // takes the "$" form.
                if (!(path.StartsWith("$") || path.StartsWith("/json")))
                {
                    TextBuffer builder = null;
                    if (path.IndexOf('.') >= 0)
                    {
                        builder = new TextBuffer("$");
                        if (path[0] != '.')
                        {
                            builder.lz(".");
                        }
                        builder.lz(path);
                        path = builder.ToString();
                    }
                    else if (path.IndexOf('/') >= 0)
                    {
                        builder = new TextBuffer("/Json");
                        if (path[0] != '/')
                        {
                            builder.lz('/');
                        }
                        builder.lz(path);
                        path = builder.ToString();
                    }
                }

                return ExtractFromParser(parser, path);
            }
            else
            {
                if (jsonP == null)
                {
                    return jsonP;
                }

                // The cache is probed without the lock and again inside it, so only one thread at
                // a time builds an entry. The literal "" is interned, so any other lock on "" in
                // the process shares this monitor.
                if (!pathCache.ContainsKey(pathExpression))
                {
                    lock ("")
                    {
                        if (!pathCache.Contains(pathExpression))
                        {
                            // The prefixes "$" and "x." go through NameEquality.u with 1, "/json"
                            // with 5 (its length), and then a leading '/' with 1; after this the
                            // loop treats '.' as the separator.
                            string path = pathExpression;
                            if (path.StartsWith("$"))
                            {
                                path = NameEquality.u(pathExpression, 1);
                            }
                            else if (path.StartsWith("x."))
                            {
                                path = NameEquality.u(pathExpression, 1);
                            }
                            else if (path.StartsWith("/json"))
                            {
                                path = NameEquality.u(path, 5);
                            }
                            if (path.StartsWith("/"))
                            {
                                path = NameEquality.u(path, 1);
                            }
                            // normalized starts from "/"; inBracket marks text between '[' and
                            // ']', which goes into bracketContent instead of normalized; previous
                            // is the last character seen, starting as '/'.
                            TextBuffer normalized = new TextBuffer("/");
                            bool inBracket = false;
                            TextBuffer bracketContent = new TextBuffer();
                            char previous = '/';
                            for (int i = 0; i < path.Length; i++)
                            {
                                // Outside brackets a '.' calls normalized.lz("/") only when x(n()
                                // - 1) of normalized is not '/'. Inside brackets it joins
                                // bracketContent, so "['a.b']" keeps "a.b" together as one piece.
                                if (path[i] == '.')
                                {
                                    if (inBracket)
                                    {
                                        bracketContent.lz(".");
                                    }
                                    else if (normalized.x(normalized.n() - 1) != '/')
                                    {
                                        normalized.lz("/");
                                    }
                                }
                                else if (path[i] == '[')
                                {
                                    inBracket = true;
                                }
                                else if (path[i] == '\'' && inBracket)
                                {
                                    // quotes inside brackets are dropped
                                }
                                else if (path[i] == ']')
                                {
                                    // For "['first name']" both quotes are skipped, bracketContent
                                    // collects "first name", and previous is '\'' when ']'
                                    // arrives, so the quoted case below runs.
                                    inBracket = false;
                                    string nodeB = bracketContent.ToString();
                                    // A bracket that closed right after a quote held a quoted key,
                                    // so it becomes a plain name segment. Numeric, "last()", "@"
                                    // and "*" contents keep their brackets; anything else is
                                    // appended without brackets.
                                    if (previous == '\'')
                                    {
                                        if (normalized.x(normalized.n() - 1) != '/')
                                        {
                                            normalized.lz("/");
                                        }
                                        normalized.lz(nodeB);
                                    }
                                    else
                                    {
                                        if (StringUtil.Pt(nodeB) || nodeB.StartsWith("last()") || nodeB.StartsWith(   "@") || nodeB.Equals("*"))
                                        {
                                            normalized.lz("[").lz(bracketContent).lz("]");
                                        }
                                        else
                                        {
                                            normalized.lz(nodeB);
                                        }
                                    }
                                    bracketContent = new TextBuffer();
                                }
                                else
                                {
                                    if (inBracket)
                                    {
                                        bracketContent.lz(path[i]);
                                    }
                                    else
                                    {
                                        normalized.lz(path[i]);
                                    }
                                }
                                previous = path[i];
                            }

                            if (normalized.ToString().Equals("/"))
                            {
                                normalized.F(0);
                                normalized.lz("/*");
                            }

                            pathCache.Replace(pathExpression, normalized.ToString());
                        }
                    }
                }

                // rootNode is assigned only in HandleStart, so clearing it here lets the check
                // after l(jsonP) show whether HandleStart ran during parsing; clearing currentNode
                // makes that first HandleStart create the root.
                rootNode = null;
                currentNode = null;
                // The parser gets this object as its ConnectionOptions, and the setting strings
                // "CacheContent=False" and "FireEventsOnBrackets=True" go through L before
                // l(jsonP) receives the text.
                parser = new JsonParser2((ConnectionOptions)this);
                parser.j(false);
                parser.L("CacheContent=False");
                parser.L("FireEventsOnBrackets=True");
                parser.l(jsonP);

                if (rootNode == null)
                {
                    return null;
                }

                // The cached form is lowercased before StringUtil.kv gets it with "/". HandleStart
                // passes every property name through ToLower, so names and segments are compared
                // in lower case.
                string[] pathN = StringUtil.kv(pathCache.Get(pathExpression).ToLower(), true, "/");
                string nodeX = null;
                try
                {
                    nodeX = FindNodeText(rootNode, pathN, 0);
                }
                catch (ResolverException)
                {
                    // ResolverException, thrown by FindNodeText and ApplyIndex for an unreadable
                    // or out-of-range index, becomes a null result rather than an error.
                    return null;
                }

                if (nodeX == null)
                {
                    return null;
                }

                return nodeX;
            }
        }

        private string FindNodeText(JsonNode Util, string[] path, int step)
        {
            // Callers in this class keep step below path.Length, since recursion to step + 1
            // happens only when step is not the last index.
            if (path == null || path.Length == 0 || step > path.Length)
            {
                return null;
            }

            String resN = null;

            string nodeN = path[step];
            
            string indNV = "";
            // The bracket's trimmed, lowercased content becomes indNV, and the name before '['
            // stays in nodeN. "last()" content goes through StringUtil.ka with " " and "", after
            // which only '-' may follow "last()". Anything else, or any exception while reading
            // the bracket, throws ResolverException.
            if (nodeN.IndexOf('[') >= 0)
            {
                try
                {
                    indNV = NameEquality.p(nodeN, nodeN.IndexOf('[') + 1, nodeN.IndexOf(']')).ToLower().Trim();

                    if (indNV.StartsWith("last()"))
                    {
                        indNV = StringUtil.ka(indNV, " ", "");
                        if (indNV.Length > 6 && indNV[6] != '-')
                        {
                            throw new ResolverException("JSON_EXTRACT", "Invalid index value specified.");
                        }
                    }

                    nodeN = NameEquality.p(nodeN, 0, nodeN.IndexOf('['));
                }
                catch (Exception)
                {
                    throw new ResolverException("JSON_EXTRACT", "Invalid index value specified.");
                }
            }

            // At step 0 the index applies to Util itself, without matching a child name, when the
            // segment is "*" and Util has kind akm (set in HandleStart for "[") or when the name
            // is empty but a bracket index exists.
            if (step == 0 && (nodeN.Equals("*") && Util.L() == NodeKind<JsonNode>.akm || nodeN.Length == 0 && indNV.Length > 0))
            {
                Util = ApplyIndex(Util, indNV);

                if (path.Length == 1)
                {
                    return NodeToText(Util);
                }

                String ins = FindNodeText(Util, path, step + 1);
                if (ins != null)
                {
                    if (resN != null)
                    {
                        resN += ins;
                    }
                    else
                    {
                        resN = ins;
                    }
                }
            }
            else
            {
                // Children are scanned in order; anyFind ends the loop after the first child that
                // matches by name, so only that match is followed.
                bool anyFind = false;
                for (int i = 0; !anyFind && i < Util.a().B(); i++)
                {
                    // When Util has kind akm and the child has kind g (used for "{" and the root
                    // in HandleStart), the same segment is tried inside that element without
                    // moving to the next step. anyFind stays false, so every such element is
                    // visited, and a comma is added once resN is non-empty.
                    if (Util.L() == NodeKind<JsonNode>.akm && Util.a().O(i).L() == NodeKind<JsonNode>.g)
                    {
                        if (resN != null && resN.Length > 0)
                        {
                            resN += ",";
                        }
                        string ins = FindNodeText(Util.a().O(i), path, step);
                        if (ins != null)
                        {
                            if (resN != null)
                            {
                                resN += ins;
                            }
                            else
                            {
                                resN = ins;
                            }
                        }
                    }
                    else if (nodeN.Equals(Util.a().O(i).e()) || nodeN.Equals("*"))
                    {
                        // A name equal to the child's e(), or a "*" segment, selects the child;
                        // ApplyIndex then picks inside it, and on the last segment NodeToText of
                        // that node is the result.
                        anyFind = true;

                        Util = Util.a().O(i);
                        Util = ApplyIndex(Util, indNV);

                        if (step == path.Length - 1)
                        {
                            return NodeToText(Util);
                        }

                        String ins = FindNodeText(Util, path, step + 1);
                        if (ins != null)
                        {
                            if (resN != null)
                            {
                                resN += ins;
                            }
                            else
                            {
                                resN = ins;
                            }
                        }
                    }
                }
            }

            return resN;
        }

        /// <summary>
        /// Returns Util unchanged for an empty or "*" index, else Util.Y of a checked position.
        /// "last()" starts from Util.a().B() - 1, and "last()-N" subtracts StringUtil.cm of the
        /// text from character 7 on, just past "last()-". With B() at 5, "last()" gives 4, and
        /// "last()-1" gives 3 if cm returns 1. Other text goes through cm whole. A result below 0
        /// or at least B(), which includes "last()" when B() is 0, throws ResolverException.
        /// </summary>
        private JsonNode ApplyIndex(JsonNode Util, string indNV)
        {
            if (StringUtil.IsEmpty(indNV) || indNV.Equals("*"))
            {
                return Util;
            }

            int indexV = -1;
            if (indNV.StartsWith("last()"))
            {
                indexV = Util.a().B() - 1;
                if (indNV.Length > 6)
                {
                    try
                    {
                        indexV -= StringUtil.cm(NameEquality.u(indNV, 7));
                    }
                    catch (Exception)
                    {
                        throw new ResolverException("JSON_EXTRACT", "Invalid index value specified.");
                    }
                }
            }
            else
            {
                try
                {
                    indexV = StringUtil.cm(indNV);
                }
                catch (Exception)
                {
                    throw new ResolverException("JSON_EXTRACT", "Invalid index value specified.");
                }
            }

            if (indexV < 0 || indexV >= Util.a().B())
            {
                throw new ResolverException("JSON_EXTRACT", "Invalid index value specified.");
            }

            return Util.Y(indexV);
        }

        /// <summary>
        /// Renders by kind. O gives k(), and g gives what B("", buffer, false) writes. akm gives
        /// its children's k() joined by "," when the first child has kind O, otherwise B's output
        /// for the whole node, and "" when it has no children. Any other kind gives null.
        /// </summary>
        private string NodeToText(JsonNode Util)
        {
            string text = null;

            if (Util.L() == NodeKind<JsonNode>.O)
            {
                if (text == null)
                {
                    text = "";
                }
                text += Util.k();
            }
            else if (Util.L() == NodeKind<JsonNode>.g)
            {
                if (text == null)
                {
                    text = "";
                }
                TextBuffer buffer = new TextBuffer();
                Util.B("", buffer, false);
                text += buffer.ToString();
            }
            else if (Util.L() == NodeKind<JsonNode>.akm)
            {
                if (text == null)
                {
                    text = "";
                }

                if (Util.a().B() > 0)
                {
                    if (Util.Y(0).L() == NodeKind<JsonNode>.O)
                    {
                        foreach (JsonNode nodeB in Util.a())
                        {
                            if (text.Length > 0)
                            {
                                text += ",";
                            }
                            text += nodeB.k();
                        }
                    }
                    else
                    {
                        TextBuffer obj = new TextBuffer();
                        Util.B("", obj, false);
                        text += obj.ToString();
                    }
                }
            }
            else
            {
                return null;
            }
            return text;
        }

        /// <summary>
        /// Returns null when Json.i(path) is false. Otherwise Json.a(path) is called and Json.N()
        /// picks the form. 1 builds "[" and "]" around the texts for path[0] to path[F() - 1],
        /// separated by ", ". 0 builds "{" and "}" around key: value pairs, with keys from
        /// Json.u(i) and child paths from Json.R() plus "['key']". 2 to 5 return Json.M(). Any
        /// other value throws ResolverException.
        /// </summary>
        private string ExtractFromParser(JsonParser2 Json, string path)
        {
            if (Json.i(path))
            {
                Json.a(path);

                int type = Json.N();
                if (type == 1)
                {
                    TextBuffer resN = new TextBuffer();
                    resN.lz("[");
                    bool notFirstA = true;
                    int size = Json.F();

                    for (int i = 0; i < size; i++)
                    {
                        if (notFirstA)
                        {
                            notFirstA = false;
                        }
                        else
                        {
                            resN.lz(", ");
                        }

                        // Each recursive call runs Json.a on a deeper path, so a(path) is called
                        // again before the next child is handled; the object branch below does the
                        // same.
                        Json.a(path);

                        string ins = ExtractFromParser(Json, path + "[" + i + "]");
                        resN.lz(ins);
                    }

                    resN.lz("]");
                    return resN.ToString();
                }
                else if (type == 2)
                {
                    return Json.M();
                }
                else if (type == 0)
                {
                    TextBuffer resN = new TextBuffer();
                    resN.lz("{");
                    bool notFirst = true;
                    int size = Json.F();

                    for (int i = 0; i < size; i++)
                    {
                        if (notFirst)
                        {
                            notFirst = false;
                        }
                        else
                        {
                            resN.lz(", ");
                        }

                        Json.a(path);

                        string key = Json.u(i);
                        // The key is quoted inside the child path but is passed to resN without
                        // quotes.
                        string nextPath = Json.R() + "['" + key + "']";

                        string ins = ExtractFromParser(Json, nextPath);
                        resN.lz(key).lz(": ").lz(ins);
                    }

                    resN.lz("}");

                    return resN.ToString();
                }
                else if (type == 3 || type == 5 || type == 4)
                {
                    return Json.M();
                }
                else
                {
                    throw new ResolverException("JSON_EXTRACT", "Unsupported json type");
                }
            }

            return null;
        }

        // ITreeWriter implementation
        public void SetValue(string value)
        {
            // A value wrapped in double quotes gets kind i and NameEquality.p(value, 1,
            // value.Length - 1); any other value gets kind akn. StringUtil.og of the result
            // becomes currentValue for the next HandleValue. value must be non-empty, since
            // value[0] is read.
            if (value[0] == '"' && value[value.Length - 1] == '"')
            {
                valueKind = NodeKind<JsonNode>.i;
                value = NameEquality.p(value, 1, value.Length - 1);
            }
            else
            {
                valueKind = NodeKind<JsonNode>.akn;
            }
            currentValue = StringUtil.og(value);
        }

        public void HandleValue(string key)
        {
            // An empty key adds a new kind-O node holding currentValue and valueKind to
            // currentNode. "}" moves to currentNode.o() only when that node has kind akm. Any
            // other key except "]" stores valueKind and currentValue on currentNode through w and
            // n, then moves to currentNode.o(). ResolverException is ignored.
            try
            {
                if (StringUtil.IsEmpty(key))
                {
                    currentNode.L(new JsonNode(NodeKind<JsonNode>.O, "", currentValue, valueKind));
                }
                else if (key.Equals("}"))
                {
                    if (currentNode.o() != null && currentNode.o().L() == NodeKind<JsonNode>.akm)
                    {
                        currentNode = currentNode.o();
                    }
                }
                else if (!key.Equals("}") && !key.Equals("]"))
                {
                    currentNode.w(valueKind);
                    currentNode.n(currentValue);
                    currentNode = currentNode.o();
                }
            }
            catch (ResolverException)
            {
            }
        }

        public void HandleStart(string type)
        {
            // The first call after Evaluate clears currentNode creates rootNode with kind g and
            // name "json", whatever type is, and makes it current. After that, "[" calls
            // currentNode.a(akm). "{" inside an akm node creates a kind-g child, gives it
            // currentNode through R, passes it to L and makes it current; elsewhere it calls
            // currentNode.a(g). Any other type creates a kind-O child named type.ToLower() and
            // links it the same way. ResolverException is ignored.
            try
            {
                if (currentNode == null)
                {
                    rootNode = new JsonNode(NodeKind<JsonNode>.g, "json", "");
                    currentNode = rootNode;
                    return;
                }

                if (type.Equals("["))
                {
                    currentNode.a(NodeKind<JsonNode>.akm);
                }
                else if (type.Equals("{"))
                {
                    if (currentNode.L() == NodeKind<JsonNode>.akm)
                    {
                        JsonNode child = new JsonNode(NodeKind<JsonNode>.g);
                        child.R(currentNode);
                        currentNode.L(child);
                        currentNode = child;
                    }
                    else
                    {
                        currentNode.a(NodeKind<JsonNode>.g);
                    }
                }
                else
                {
                    JsonNode child = new JsonNode(NodeKind<JsonNode>.O, type.ToLower());
                    child.R(currentNode);
                    currentNode.L(child);
                    currentNode = child;
                }
            }
            catch (ResolverException)
            {
            }
        }

        /// <summary>
        /// These members are empty; the tree is built only in SetValue, HandleValue and
        /// HandleStart.
        /// </summary>
        public void OnLocation(int index, string value)
        {
        }

        public void OnString(string parentName)
        {
        }

        public void OnProperty(string parentName)
        {
        }

        public void OnEnd()
        {
        }

        public void OnStart()
        {
        }
    }
}
