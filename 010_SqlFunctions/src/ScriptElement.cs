/*
 * Models one script section of a parsed document: it runs the section against a request and also
 * turns it into source text for three kinds of code builder. The constructor reads the section's
 * attributes, and SetElseBranch then sorts each nested node into catch handlers, the info block,
 * child sections, the cache, allow directives, the finally block or include content. At run time,
 * Visit hands off to RunScript. RunScript checks the allow directives and the request method, may
 * write info in place of running, binds parameters, and runs either the child nodes in process or
 * an external entry point given by Language, with cache handling and a finally step around the
 * run. Compile picks the writer for the builder's type. When a section has no info and exactly one
 * child node that is itself a ScriptElement, GetDelegate makes running and most writers forward to
 * that inner section.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Used both as a document node that can run against a RequestContext and as a node that can
    /// write itself into a CodeBuilder.
    /// </summary>
    internal sealed class ScriptElement : IDocumentVisitor, IExpressionVisitor
    {
        /// <summary>
        /// Shared by every instance. Both constructors take the section's name from it, and that
        /// name then prefixes the qualified keywords built with KeywordDefinition.Qualify, such as
        /// restrict, info, cache, finally and connector.
        /// </summary>
        internal static KeywordDefinition ScriptTagDescriptor = new KeywordDefinition("script", "mirorel:script", "api:script", "arc:script", new string[0]);

        /// <summary>
        /// The parsed node this section was built from. It stays null for the parameterless
        /// constructor, and then ExecuteChildren returns at once, GetCache returns null and GetInfo
        /// returns the info field as it stands.
        /// </summary>
        private ElementNode element;

        /// <summary>
        /// Set once by a constructor and returned by GetName. It is used as a message prefix, as
        /// the config key for external source and as the generated constructor argument.
        /// </summary>
        private string name = null;

        /// <summary>
        /// At most one cache per section, set through SetElseBranch; a second cache node raises a
        /// ScriptException. RunScript visits it before running and completes its write afterwards.
        /// </summary>
        private CacheElement cache = null;

        /// <summary>
        /// CatchKeyWord objects in the order SetElseBranch received them. HandleException tries
        /// them in this order and the compiled processException emits them in the same order.
        /// </summary>
        private ValueList exceptionHandlers = new ValueList();

        /// <summary>
        /// Include content keyed by language name. Repeated includes for one language are
        /// concatenated in arrival order, and AppendExternFiles reads them back by that exact key.
        /// </summary>
        private ColumnCollection externFiles = new ColumnCollection();

        // When false, the parameters of the request are not bound before execution.
        private bool bindParameters = true;

        /// <summary>
        /// Defaults to "*", which lets RunScript run the section whatever its location. Any other
        /// value must equal sourcePath unless one of the other conditions in that check holds.
        /// </summary>
        public string Operation = "*";

        /// <summary>
        /// Inline source from a js or python attribute. When non-empty, it replaces the text of the
        /// print children as the source passed to the external entry point.
        /// </summary>
        private string scriptSource = null;

        /// <summary>
        /// Nested ScriptElement sections registered by SetElseBranch. Their method attributes are
        /// joined into the method list kept in info.
        /// </summary>
        public ValueList Children = new ValueList();

        /// <summary>
        /// Null means the child nodes run in process. Any other value, even an empty string from a
        /// lang attribute, sends RunScript down the external entry point path.
        /// </summary>
        public string Language = null;

        /// <summary>
        /// RequestHelper directives kept by AddAllowDirective. When there are none, access is not
        /// restricted at all.
        /// </summary>
        private ValueList allowDirectives = new ValueList();

        /// <summary>
        /// Lowercased comma-separated list taken from the method attribute. RunScript uses it to
        /// skip runs for other request methods, and the ASPX and JSP writers use it to wrap their
        /// output in an if statement.
        /// </summary>
        private string method = null;

        /// <summary>
        /// Either taken from an ElementRules child in SetElseBranch or created by RunScript the
        /// first time the section runs. Being non-null also keeps GetDelegate from forwarding to an
        /// inner section.
        /// </summary>
        private ColumnInfo2 info = null;

        /// <summary>
        /// At most one finally block. ExecuteAfter visits it, unless finallyCallback is set, after
        /// every run that reaches the main try block.
        /// </summary>
        private FinallyElement finallyElement = null;

        /// <summary>
        /// Read from the node in the constructor and replaceable through SetSourcePath. After
        /// passing through TextUtil2.Gl, it serves as the info display name, the registry key for
        /// info and the emitted Execute argument.
        /// </summary>
        private string sourcePath = null;

        private string target = null;

        /// <summary>
        /// When set, replaces the visit of the child nodes in ExecuteChildren.
        /// </summary>
        private RowCallback executeCallback = null;

        /// <summary>
        /// When set, replaces the visit of finallyElement in ExecuteAfter.
        /// </summary>
        private RowCallback finallyCallback = null;

        /// <summary>
        /// When set, its result decides whether an exception counts as handled, and the catch
        /// handlers are not consulted.
        /// </summary>
        private RowPredicate exceptionCallback = null;


        /// <summary>
        /// Builds a section with no parsed node, so methods that need element take their
        /// element-free branches.
        /// </summary>
        public ScriptElement()
        {
            name = ScriptTagDescriptor.NameFor(""); // Initialize the name.
        }

        /// <summary>
        /// Builds the section from its parsed node. It rejects placement under a node that is not a
        /// script section, and it parses every attribute, throwing on any name it does not
        /// recognise.
        /// </summary>
        public ScriptElement(ElementNode node)
        {
            element = node;
            name = ScriptTagDescriptor.ResolveName(node);
            sourcePath = element.cgq.chu; // filename
            // element.K() is the node AppendExternFiles treats as the parent. When it exists, that
            // node's cgp must already be a ScriptElement after StatementFactory.Create has run on
            // it; otherwise the section is rejected as misplaced.
            bool skip = element.K() == null;
            if (!skip)
            {
                StatementFactory.Create(element.K());
                skip = element.K().cgp is ScriptElement;
                if (!skip)
                {
                    throw new ScriptException(this.GetName(), GetName() + " can not be used here.", element);
                }
            }

            int index = 0;
            IValueSource attributes = element.cgh.x();
            // Attribute names are tested in a fixed order, and the first test that matches wins.
            // That order matters because "lang" and "python" are prefix tests: an attribute named
            // "language" is handled as lang, and one named "python3" sets Language to "python3".
            while (attributes.YO())
            {
                AttributeNode attribute = (AttributeNode)attributes.Yi();
                string attrName = attribute.J(); // Name
                string attrValue = attribute.q(); // Value
                skip = !(StringUtil2.J(attrName, "method"));
                if (!skip)
                {
                    // Example: method="GET,Post" is stored as "get,post". RunScript compares its
                    // entries with case-sensitive Equals, so the value it compares against must
                    // also be lowercase to match.
                    method = attrValue.ToLower(); // e.g., get,post
                }
                else
                {
                    skip = !attrName.StartsWith("lang");
                    if (!skip)
                    {
                        Language = attrValue; // May be ""
                    }
                    else
                    {
                        // An exact match only: "js" sets both the inline source and Language,
                        // while an attribute such as "jsx" falls through and ends in the
                        // unknown-attribute exception.
                        skip = !(attrName.Equals("js"));
                        if (!skip)
                        {
                            scriptSource = attrValue;
                            Language = "js";
                        }
                        else
                        {
                            skip = !(attrName.StartsWith("python"));
                            if (!skip)
                            {
                                scriptSource = attrValue;
                                Language = attrName;
                            }
                            else
                            {
                                skip = !(StringUtil2.J(attrName, "operation"));
                                if (!skip)
                                { // for SOAP
                                    this.Operation = attrValue;
                                }
                                else
                                {
                                    // Any attribute not matched above stops construction, so a
                                    // typo in an attribute name fails while the document is being
                                    // built rather than when it runs.
                                    throw new ScriptException(this.GetName(), "Unknown attribute \"" + attrName + "\".", element);
                                }
                            }
                        }
                    }
                }
                index++;
            }

            skip = cache == null;
            if (!skip)
            {
                index = 0;
                while (index < Children.T())
                {
                    ScriptElement child = (ScriptElement)Children.J(index);
                    skip = !(child.cache == null);
                    if (!skip)
                    {
                        child.cache = cache;
                    }
                    index++;
                }

                skip = index <= 0;
                if (!skip)
                {
                    cache = null;
                }
            }
        }

        public void AddAllowDirective(RequestHelper directive)
        {
            bool skip = !(directive.I == 0);
            if (!skip)
            {
                allowDirectives.h(directive);
            }
        }

        /// <summary>
        /// Entry point when the document is walked at run time. A wrapper section forwards to its
        /// single inner section, so only the innermost section registers itself and runs.
        /// </summary>
        public void Visit(RequestContext context)
        {
            ScriptElement inner = GetDelegate();
            bool skip = inner == null;
            if (!skip)
            {
                inner.Visit(context);
            }
            else
            {
                // context.o(this) and context.G(this) bracket the run. G sits in the finally block
                // so it is paired with o on every exit path, including exceptions.
                context.eG(element.P);
                context.o(this);
                try
                {
                    RunScript(this, context);
                }
                catch (LogException caughtEx)
                {
                    // A LogException is reported to the context with this section as its source
                    // and is then rethrown unchanged; other exception types pass through without
                    // being reported.
                    context.F((IDocumentVisitor)this, caughtEx);
                    throw;
                }
                finally
                {
                    context.G(this);
                }
            }
        }

        /// <summary>
        /// Static, with the section passed in explicitly. The steps run in order: prepare info,
        /// check access, filter by request method, then either write info or run with cache and
        /// finally. Several checks end the call by throwing, and the method filter and operation
        /// check end it by returning silently.
        /// </summary>
        public static void RunScript(ScriptElement script, RequestContext context)
        {
            bool skip = !(script.info == null);
            if (!skip)
            {
                // Created only when the section has none, named after the section and the
                // normalised source path. Binding is switched off at the same time, so such a
                // section runs without parameter binding.
                script.info = new ColumnInfo2(script.GetName(), TextUtil2.Gl(script.sourcePath));
                script.info.bwc = true;
                script.bindParameters = false;
            }

            skip = script.info.m != null && !script.info.m.Equals("");
            if (!skip) // display name
            {
                script.info.m = TextUtil2.Gl(script.sourcePath);
            }

            // The first info registered under a given path stays: later sections with the same
            // path leave the registry entry as it is.
            skip = !(context.bwj.f.W(TextUtil2.Gl(script.sourcePath)) == null);
            if (!skip)
            {
                context.bwj.f.o(TextUtil2.Gl(script.sourcePath), script.info);
            }

            // allowed stays true only when there are no directives. Otherwise it becomes true when
            // one directive's x(context) accepts the request. unrestricted becomes false as soon
            // as any directive has l set to false.
            bool allowed = true;
            bool unrestricted = true;
            skip = script.allowDirectives.T() <= 0;
            if (!skip)
            { // access restricted
                allowed = false;
            }

            string restrictMessage = "";
            string restrictDetail = "";
            IValueSource items = script.allowDirectives.x();
            // Stops at the first accepting directive. When none accepts, restrictMessage ends up
            // as the non-empty C() of the last directive that had one. Example: directives giving
            // "x" and then "" produce the message "x".
            while (items.YO())
            {
                RequestHelper directive = (RequestHelper)items.Yi();
                skip = !(directive.x(context));
                if (!skip)
                { // found
                    allowed = true;
                    break;
                }

                skip = TextUtil2.l(directive.C());
                if (!skip)
                {
                    restrictMessage = directive.C();
                }
                skip = TextUtil2.l(directive.r());
                if (!skip)
                {
                    restrictDetail = directive.r();
                }
            }

            items = script.allowDirectives.x(); // check "allow"
            while (items.YO())
            {
                RequestHelper directive = (RequestHelper)items.Yi();
                skip = directive.l;
                if (!skip)
                {
                    unrestricted = false;
                    break;
                }
            }

            IPathInfo session = NullConnectors.Empty(); // session info
            // When access is denied, three outcomes are possible. If there is no session or
            // session.x() is null, a generic restrict exception is thrown. If t() is null or K()
            // is false, an authentication-required exception is thrown. Otherwise the status is
            // set to 403 and an exception naming the user is thrown.
            skip = allowed;
            if (!skip)
            {
                skip = session == null || session.x() == null;
                if (!skip)
                {
                    skip = session.t() != null && session.K();
                    if (!skip)
                    {
                        // The status is overwritten with 418 unless it is already 400 or above and
                        // not 401. Example: an existing 500 is left as it is, while an existing
                        // 401 is replaced. The wrapped exception is thrown in both cases.
                        skip = session.x().a() >= 400 && !(session.x().a() == 401);
                        if (!skip)
                        {
                            session.x().R(418, "Access denied. " + restrictMessage);
                        }
                        throw new WrappedRssException(new ScriptException(KeywordDefinition.Qualify(script.GetName(), "restrict"), "Authentication is required for access to this resource. " + restrictMessage, script.element));
                    }

                    session.x().R(403, "Forbidden.");
                    // An empty or null user name is shown as "No User" in the message.
                    throw new ScriptException(KeywordDefinition.Qualify(script.GetName(), "restrict"), "User [" + (TextUtil2.l(session.t()) ? "No User" : session.t()) + "] is not allowed to access to this resource. " + restrictMessage, script.element);
                }

                throw new ScriptException(KeywordDefinition.Qualify(script.GetName(), "restrict"), "This user is not allowed access to the requested resource." + restrictMessage, script.element);
            }

            // Unlike the check above, this one never throws. When the session's owner value,
            // lowercased, equals the lowercased source path, it sets 401 and calls L(), and the
            // run carries on.
            skip = unrestricted;
            if (!skip)
            {
                string owner = "";
                skip = session == null || session.e() == null;
                if (!skip)
                {
                    owner = TextUtil2.Gl(session.e().E()).ToLower();
                    skip = !(TextUtil2.Gl(script.sourcePath.ToLower()).Equals(owner));
                    if (!skip)
                    {
                        session.x().R(401, "Access denied");
                        session.x().L();
                    }
                }
            }

            string httpMethod = context.M().GetAttr("");
            // Both the method list and the value read from the request must be present for
            // filtering to apply. On no match the call returns before the main try block, so
            // neither the cache nor the finally step runs.
            skip = script.method == null || httpMethod == null;
            if (!skip)
            {
                string[] methods = ByteConverter.T(script.method, ",", true, false);
                bool found = false;

                int index = 0;
                while (index < methods.Length)
                {
                    skip = !methods[index].Equals(httpMethod);
                    if (!skip)
                    { // found
                        found = true;
                        break;
                    }

                    index++;
                }

                skip = found;
                if (!skip)
                {
                    return;
                }
            }

            // Fills the info's method list from the child sections when StringUtil.Xh reports it
            // unset. Example: children with methods "get", "" and "post" give "get, post", because
            // empty entries are skipped and the separator is only added after the first name.
            skip = !StringUtil.Xh(script.info.G()); // Parameters are not set.
            if (!skip)
            {
                string methodList = "";
                int childIndex = 0;
                while (childIndex < script.Children.T())
                {
                    ScriptElement child = (ScriptElement)script.Children.J(childIndex);
                    skip = child.method == null || child.method.Equals("");
                    if (!skip)
                    {
                        skip = methodList.Equals("");
                        if (!skip)
                        {
                            methodList += ", ";
                        }
                        methodList += child.method;
                    }
                    childIndex++;
                }

                script.info.p(methodList);
            }

            // The section runs or writes info only when at least one of these holds: there is no
            // element or no parent; the parent's x() is the qualified connector keyword; Operation
            // is "*"; or sourcePath equals Operation. When none holds, RunScript ends here without
            // doing anything.
            skip = script.element != null && script.element.K() != null && !(script.element.K().x().Equals(KeywordDefinition.Qualify(script.GetName(), "connector"))) && !(script.Operation.Equals("*")) && !(script.sourcePath.Equals(script.Operation));
            if (!skip)
            {
                // An "info" request writes the section's info to the context in place of running
                // it. The flag is cleared afterwards, so it applies to one section only.
                skip = context.bwj.I == null || !context.bwj.I.Equals("info");
                if (!skip)
                {
                    skip = script.info == null;
                    if (!skip)
                    {
                        script.info.y(context);
                    }
                    else
                    {
                        string contentType = context.bwj.t; // content type
                        skip = contentType == null || !(contentType.Equals("iqy")) && !(contentType.Equals("wsdl"));
                        if (!skip)
                        {
                            ColumnInfo2 defaultInfo = new ColumnInfo2(script.GetName(), "rsbscript");
                            defaultInfo.y(context);
                        }
                        else
                        {
                            throw new ScriptException(script.GetName(), "Info is not available for the called operation.", script.element);
                        }
                    }

                    context.bwj.I = null;
                }
                else
                {
                    // Everything from the cache lookup to the end of the run sits in this try, so
                    // the finally step runs on success, on failure and when the result is served
                    // from the cache.
                    try
                    {
                        skip = script.cache == null;
                        if (!skip)
                        { // cache
                            script.cache.Visit(context);
                            // A cache hit ends the run before binding and execution.
                            // CompleteCacheWrite is not called on this path, but ExecuteAfter
                            // still runs.
                            skip = !(script.cache.IsServedFromCache());
                            if (!skip)
                            {
                                return;
                            }
                        }

                        skip = !(script.bindParameters);
                        if (!skip)
                        {
                            AttributeItem parameters = null;
                            // Paths ending in .rsd or .rsc take their parameters through info.G,
                            // and any other path uses info.S. Both receive context.y() and the
                            // context.
                            skip = script.sourcePath == null || !(script.sourcePath.EndsWith(".rsd")) && !(script.sourcePath.EndsWith(".rsc"));
                            if (!skip)
                            {
                                parameters = script.info.G(context.y(), context); // This step permits default parameters defined.
                            }
                            else
                            {
                                parameters = script.info.S(context.y(), context);
                            }

                            AttributeItem input = context.d("_input");
                            AttributeItem request = context.M();
                            // info.O holds names and info.t holds values at the same indexes. The
                            // loop walks them from the last index down to 0 and copies each pair
                            // onto the request item.
                            int paramIndex = script.info.O.T() - 1;
                            while (paramIndex >= 0 && paramIndex < script.info.O.T())
                            {
                                string paramName = (string)script.info.O.J(paramIndex);
                                string paramValue = (string)script.info.t.J(paramIndex);
                                request.SetProperty(paramName, paramValue);
                                paramIndex--;
                            }

                            // When the context's Jk().b is set, the _input item is emptied of
                            // attributes and children first, so it then holds only the parameters
                            // bound now; otherwise they are added next to earlier content.
                            skip = !(context.Jk().b);
                            if (!skip)
                            {
                                input.ClearAttr((string)null); // Clear columns.
                                input.ClearChildren(); // Clear rows and child tables.
                            }

                            input.AddChild(parameters); // Add data
                        }

                        skip = !(script.Language == null);
                        if (!skip)
                        {
                            try
                            {
                                // A BreakException ends execution early but counts as a normal
                                // finish: the cache write below still completes with no error.
                                script.ExecuteChildren(context);
                            }
                            catch (BreakException)
                            {
                                // Do nothing.
                            }
                            catch (LogException ex)
                            {
                                // Rethrown only when neither the exception callback nor any catch
                                // handler reports it as caught.
                                skip = script.HandleException(ex, context);
                                if (!skip)
                                {
                                    throw;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // Any other exception is turned into a LogException tagged
                                // "system" so the same handlers can see it. When it is unhandled,
                                // the wrapped exception is thrown and the original exception is
                                // not rethrown.
                                LogException wrapped = new LogException("system", ExceptionFormatter.T(ex));
                                skip = script.HandleException(wrapped, context);
                                if (!skip)
                                {
                                    throw wrapped;
                                }
                            }
                        }
                        else
                        {
                            skip = !(script.element == null);
                            if (!skip)
                            {
                                // External-language execution builds its source from the element's
                                // children, so a section without an element is rejected here.
                                throw new LogException(script.GetName(), "Compiled script doesn't support language attribute.");
                            }

                            // A language name with no dot gets "Execute" appended, and a dotted
                            // name is used as given. Example: "js" becomes "jsExecute", while
                            // "a.b" stays "a.b".
                            string entryPoint = script.Language;
                            skip = !(script.Language.IndexOf('.') == -1);
                            if (!skip)
                            {
                                entryPoint = script.Language + "Execute";
                            }

                            SqlTextBuilder source = new SqlTextBuilder(); // extern files.
                            // Include content of enclosing sections comes first, then this
                            // section's own, and the script body follows.
                            script.AppendExternFiles(source, script.Language);
                            ValueList nodes = script.element.W();
                            // With no inline source, the body is the text of the PrintKeyword
                            // children in document order. Each is marked literal and read with no
                            // context, and every other kind of child is ignored.
                            skip = script.scriptSource != null && !(script.scriptSource.Equals(""));
                            if (!skip)
                            {
                                items = nodes.x();
                                while (items.YO())
                                {
                                    ElementNode node = (ElementNode)items.Yi();
                                    skip = !(node.cgp is PrintKeyword);
                                    if (!skip)
                                    {
                                        PrintKeyword print = (PrintKeyword)node.cgp;
                                        print.IsLiteral = true;
                                        string text = PrintKeyword.GetText(print, (RequestContext)null);
                                        source.Ym(text);
                                    }
                                }
                            }
                            else
                            {
                                source.Ym(script.scriptSource);
                            }

                            // The entry point receives the source under the section's name, the
                            // config file under _rsbfile, the default prefix when info exists, and
                            // the request item as a child.
                            AttributeItem config = new AttributeItem();
                            config.PutAttr(script.GetName(), source.ToString());
                            config.PutAttr("_rsbfile", context.bwj.g); // config file.
                            skip = script.info == null;
                            if (!skip)
                            {
                                config.PutAttr(KeywordDefinition.Qualify(script.GetName(), "defaultprefix"), script.info.x());
                            }

                            AttributeItem requestItems = context.M();
                            config.AddChild(requestItems);
                            context.F(entryPoint, (AttributeItem)null, (IRowWriter)null, (AttributeItem)null, config);
                        }

                        // Reached only after a successful run, so the cache write is completed
                        // with a null error.
                        skip = script.cache == null;
                        if (!skip)
                        { // cache
                            script.cache.CompleteCacheWrite(context, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // On failure, the cache is told about the exception before it is rethrown
                        // unchanged.
                        skip = script.cache == null;
                        if (!skip)
                        { // cache
                            script.cache.CompleteCacheWrite(context, ex);
                        }
                        throw;
                    }
                    finally
                    {
                        script.ExecuteAfter(context);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the section's body: either the execute callback or each child node's cgp in
        /// document order. Nodes with a null cgp are skipped, and a cgp that is not an
        /// IDocumentVisitor makes the cast throw.
        /// </summary>
        protected internal void ExecuteChildren(RequestContext context)
        {
            bool skip = this.executeCallback == null;
            if (!skip)
            {
                this.executeCallback.Invoke(context);
            }
            else
            {
                skip = !(element == null);
                if (!skip)
                {
                    return;
                }
                ValueList nodes = element.W();
                IValueSource items = nodes.x();
                while (items.YO())
                {
                    ElementNode node = (ElementNode)items.Yi();
                    IDocumentVisitor visitor = (IDocumentVisitor)node.cgp;
                    skip = visitor == null;
                    if (!skip)
                    {
                        visitor.Visit(context);
                    }
                }
            }
        }

        /// <summary>
        /// Called from RunScript's finally block. The callback, when set, takes the place of the
        /// finally element; with neither set, nothing happens.
        /// </summary>
        protected internal void ExecuteAfter(RequestContext context)
        {
            bool skip = finallyCallback == null;
            if (!skip)
            {
                finallyCallback.Invoke(context);
            }
            else
            {
                skip = finallyElement == null;
                if (!skip)
                {
                    finallyElement.Visit(context);
                }
            }
        }


        /// <summary>
        /// Returns true when the exception counts as handled. Handlers are tried in registration
        /// order, each given the pending exception and then visited, and the first that reports it
        /// caught ends the search. With no callback and no handlers, the result is false.
        /// </summary>
        protected internal bool HandleException(LogException exception, RequestContext context)
        {
            bool handled = exceptionCallback != null;
            if (handled)
            {
                return exceptionCallback(exception, context);
            }
            handled = false;
            int index = 0;
            while (index < this.exceptionHandlers.T())
            {
                CatchKeyWord handler = (CatchKeyWord)this.exceptionHandlers.J(index);
                handler.SetPendingException(exception);
                handler.Visit(context);
                handled = handler.IsCaught();
                if (handled)
                {
                    break;
                }
                index += 1;
            }

            return handled;
        }

        /// <summary>
        /// Recursion reaches the outermost enclosing script section first, so outer include content
        /// is written before inner content. Example: outer js content "A" and inner js content "B"
        /// give "AB" for the inner section.
        /// </summary>
        private void AppendExternFiles(SqlTextBuilder source, string language)
        {
            bool skip = element.K() == null;
            if (!skip)
            {
                ElementNode parent = element.K();
                skip = parent.cgp == null || !(parent.cgp is ScriptElement);
                if (!skip)
                {
                    ScriptElement parentScript = (ScriptElement)parent.cgp;
                    parentScript.AppendExternFiles(source, language); // recursive
                }
            }

            // Only content stored under exactly the requested language name is added; other
            // languages are ignored.
            skip = externFiles.W(language) == null;
            if (!skip)
            {
                source.Ym((string)externFiles.W(language));
            }
        }

        /// <summary>
        /// Follows single-child wrappers downwards while this level has no cache of its own,
        /// returning the first cache found, or null at the innermost level.
        /// </summary>
        public CacheElement GetCache()
        {
            bool skip = !(element == null);
            if (!skip)
            {
                return null;
            }

            ValueList nodes = element.W();
            skip = !(this.cache == null && nodes.T() == 1 && ((ElementNode)nodes.J(0)).cgp is ScriptElement);
            if (!skip)
            {
                ScriptElement inner = (ScriptElement)((ElementNode)nodes.J(0)).cgp;
                return inner.GetCache();
            }
            else
            {
                return this.cache;
            }
        }


        /// <summary>
        /// Follows single-child wrappers while this level has no info. At a non-wrapper level with
        /// no info it returns null.
        /// </summary>
        public ColumnInfo2 GetInfo()
        {
            bool skip = !(element == null);
            if (!skip)
            {
                return this.info;
            }

            ValueList nodes = element.W();
            skip = !(this.info == null && nodes.T() == 1 && ((ElementNode)nodes.J(0)).cgp is ScriptElement);
            if (!skip)
            {
                ScriptElement inner = (ScriptElement)((ElementNode)nodes.J(0)).cgp;
                return (inner.GetInfo());
            }
            else
            {
                skip = !(this.info == null);
                if (!skip)
                {
                    return this.info;
                }
                // When info exists, every call registers each child's method and element with it
                // again and resets the joined method list. Example: children "get" and "post" give
                // "get, post".
                string methodList = "";
                int index = 0;
                while (index < Children.T())
                {
                    ScriptElement child = (ScriptElement)Children.J(index);
                    skip = child.method == null || child.method.Equals("");
                    if (!skip)
                    {
                        skip = methodList.Equals("");
                        if (!skip)
                        {
                            methodList += ", ";
                        }
                        methodList += child.method;
                        this.info.h(child.method, child.element);
                    }
                    index++;
                }
                this.info.p(methodList);
                return this.info;
            }
        }

        public string GetLocation()
        {
            return sourcePath;
        }

        /// <summary>
        /// Called with each nested node. It dispatches on the type of node.cgp, and types that
        /// match no branch are ignored. Catch, info, cache, allow and finally nodes are also passed
        /// to element.F; child sections and includes are not.
        /// </summary>
        public void SetElseBranch(ElementNode node)
        {
            bool skip = !(node.cgp is CatchKeyWord);
            if (!skip)
            {
                element.F(node);
                this.exceptionHandlers.h(node.cgp);
            }
            else
            {
                skip = !(node.cgp is ElementRules);
                if (!skip)
                {
                    skip = !(info == null);
                    if (!skip)
                    {
                        info = ((ElementRules)node.cgp).T();
                        skip = info == null || TextUtil2.l(info.N) && TextUtil2.l(info.U);
                        if (!skip)
                        {
                            AddAllowDirective(new RequestHelper(info.N, info.U, GetSourcePath()));
                        }
                    }
                    else
                    {
                        // A second info block in one section is rejected, just as a second cache
                        // or finally block is further down.
                        throw new ScriptException(this.GetName(), KeywordDefinition.Qualify(GetName(), "info") + " can not be repeated within a " + GetName() + " section.", element);
                    }

                    element.F(node);
                }
                else
                {
                    skip = !(node.cgp is ScriptElement);
                    if (!skip)
                    {
                        ScriptElement child = (ScriptElement)node.cgp;
                        Children.h(child);
                    }
                    else
                    {
                        skip = !(node.cgp is CacheElement);
                        if (!skip)
                        {
                            skip = !(cache == null);
                            if (!skip)
                            {
                                cache = (CacheElement)node.cgp;
                            }
                            else
                            {
                                throw new ScriptException(this.GetName(), KeywordDefinition.Qualify(GetName(), "cache") + " can not be repeated within a " + GetName() + " section.", element);
                            }

                            element.F(node);
                        }
                        else
                        {
                            skip = !(node.cgp is RequestHelper);
                            if (!skip)
                            {
                                AddAllowDirective((RequestHelper)node.cgp);
                                element.F(node);
                            }
                            else
                            {
                                skip = !(node.cgp is FinallyElement);
                                if (!skip)
                                {
                                    skip = !(finallyElement == null);
                                    if (!skip)
                                    {
                                        finallyElement = (FinallyElement)node.cgp;
                                    }
                                    else
                                    {
                                        throw new ScriptException(this.GetName(), KeywordDefinition.Qualify(GetName(), "finally") + " can not be repeated within a " + GetName() + " section.", element);
                                    }

                                    element.F(node);
                                }
                                else
                                {
                                    skip = !(node.cgp is IncludeDirective);
                                    if (!skip)
                                    {
                                        IncludeDirective include = (IncludeDirective)node.cgp;
                                        string language = include.GetLanguage();
                                        skip = language == null;
                                        if (!skip)
                                        {
                                            string content = include.GetContent();
                                            skip = content == null;
                                            if (!skip)
                                            {
                                                // Include content is only stored when both language
                                                // and content are non-null. Content for a language
                                                // that is already present is appended to what is
                                                // there, not substituted for it.
                                                skip = !(this.externFiles.ContainsKey((object)language));
                                                if (!skip)
                                                {
                                                    externFiles.o(language, (string)externFiles.W(language) + content);
                                                }
                                                else
                                                {
                                                    externFiles.o(language, content);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Treats this section as a plain wrapper when it has no info and exactly one child node
        /// whose cgp is a ScriptElement. Visit and the writers use the result to pass all work to
        /// that inner section.
        /// </summary>
        private ScriptElement GetDelegate()
        {
            ValueList nodes = element.W();
            bool skip = !(this.info == null && nodes.T() == 1 && ((ElementNode)nodes.J(0)).cgp is ScriptElement);
            if (!skip)
            {
                ScriptElement inner = (ScriptElement)((ElementNode)nodes.J(0)).cgp;
                return inner;
            }
            else
            {
                return null;
            }
        }

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Picks the writer from the builder's runtime type, testing default, then ASPX, then JSP.
        /// Any other builder is reported as unsupported under the section's name.
        /// </summary>
        public void Compile(CodeBuilder builder)
        {
            bool skip = !(builder is DefaultCodeBuilder);
            if (!skip)
            {
                CompileDefault((DefaultCodeBuilder)builder);
                return;
            }

            skip = !(builder is AspxCodeBuilder);
            if (!skip)
            {
                CompileAspx((AspxCodeBuilder)builder);
                return;
            }

            skip = !(builder is JspCodeBuilder);
            if (!skip)
            {
                CompileJsp((JspCodeBuilder)builder);
                return;
            }
            builder.NotSupported(this.GetName());
        }


        /// <summary>
        /// Emits a variable holding the section's name, method, language, inline source and
        /// operation, then attaches the file, working directory, info, cache and allow directives
        /// to it. The Exec call comes last, so all of that is set before the section runs.
        /// </summary>
        private void CompileDefault(DefaultCodeBuilder builder)
        {
            ScriptElement inner = GetDelegate();
            bool skip = inner == null;
            if (!skip)
            {
                inner.CompileDefault(builder);
            }
            else
            {
                builder.LineComment(this.GetName()).NewLine();
                string variable = builder.DeclareVariable("MIRORELRootKeyWord", new object[] { GetName(), method, Language, scriptSource, this.Operation });
                ValueList nodes = element.W();
                // When the section has child nodes, catch handlers or a finally block, the
                // declaration is continued with a body holding exec, processException and
                // execFinally. That order must be kept because each writer fills one fixed
                // argument position. With none of the three, three null markers fill those
                // positions.
                skip = nodes.T() <= 0 && this.exceptionHandlers.T() <= 0 && finallyElement == null;
                if (!skip)
                {
                    builder.Backtrack(1).Append("/*@*/) {/*@*/").NewLine().Indent();
                    this.WriteExec(builder, true);
                    WriteProcessException(builder, true);
                    WriteExecFinally(builder, true);
                    builder.Outdent().Append("/*@*/}/*@*//*#)#*/");
                }
                else
                {
                    builder.Backtrack(1).Append("/*#, null, null, null#*/)");
                }
                builder.EndStatement();
                builder.Append(variable).Append(".setFileBeingParsed(getFileBeingParsed())").EndStatement();
                builder.Append(variable).Append(".setWorkingDirectory(getWorkingDirectory())").EndStatement();

                skip = GetInfo() == null;
                if (!skip)
                {
                    WriteInfo(builder, variable);
                }
                skip = cache == null;
                if (!skip)
                {
                    WriteCache(builder, variable);
                }
                skip = allowDirectives.T() <= 0;
                if (!skip)
                {
                    WriteAllowDirectives(builder, variable);
                }
                builder.AppendFormat("MIRORELRootKeyWord.Exec({0}, {1})", new string[] { variable, builder.ResolveContext() }).EndStatement();
            }
        }

        /// <summary>
        /// Emits the section's children inline for an ASPX page. When a method list is set, they
        /// are wrapped in an if statement that compares the request method case-insensitively with
        /// each entry, uppercased and joined with ||. Example: "get,post" tests "GET" and then
        /// "POST" on the next line.
        /// </summary>
        private void CompileAspx(AspxCodeBuilder builder)
        {
            string[] methods;
            int index;
            bool skip = StringUtil.Xh(method);
            if (!skip)
            { // Method is specified
                methods = StringUtil2.v(method, ",");
                skip = methods == null || !(methods.Length > 0);
                if (!skip)
                {
                    builder.Append("if (");
                    index = 0;
                    while (index < methods.Length)
                    {
                        skip = index <= 0;
                        if (!skip)
                        {
                            builder.NewLine().Append(" || ");
                        }
                        builder.Append("Request.HttpMethod.Equals(\"" + methods[index].ToUpper() + "\", StringComparison.InvariantCultureIgnoreCase)");
                        index++;
                    }
                    builder.Append(") {").NewLine().Indent();
                }
            }
            WriteExecuteBlock(builder, true);
            skip = StringUtil.Xh(method);
            if (!skip)
            { // Method is specified
                builder.Outdent().Append("}").NewLine();
            }
        }

        /// <summary>
        /// Same shape as the ASPX writer, but it emits a JSP test with
        /// request.getMethod().equalsIgnoreCase and wraps the children through WriteCallbackBlock.
        /// </summary>
        private void CompileJsp(JspCodeBuilder builder)
        {
            string[] methods;
            int index;
            bool skip = StringUtil.Xh(method);
            if (!skip)
            { // Method is specified
                methods = StringUtil2.v(method, ",");
                skip = methods == null || !(methods.Length > 0);
                if (!skip)
                {
                    builder.Append("if (");
                    index = 0;
                    while (index < methods.Length)
                    {
                        skip = index <= 0;
                        if (!skip)
                        {
                            builder.NewLine().Append(" || ");
                        }
                        builder.Append("request.getMethod().equalsIgnoreCase(\"" + methods[index].ToUpper() + "\")");
                        index++;
                    }
                    builder.Append(") {").NewLine().Indent();
                }
            }
            WriteCallbackBlock(builder, true);
            skip = StringUtil.Xh(method);
            if (!skip)
            { // Method is specified
                builder.Outdent().Append("}").NewLine();
            }
        }

        /// <summary>
        /// Emits the exec method that holds the child nodes' code. In delegate form it is written
        /// as an argument of the declaration and the context name is declared and later released
        /// here. In override form it also gets the CSRF and frame-options prologue.
        /// </summary>
        public void WriteExec(DefaultCodeBuilder builder, bool asDelegate)
        { // Method Delegates
            ScriptElement inner = GetDelegate();
            bool skip = inner == null;
            if (!skip)
            {
                inner.WriteExec(builder, asDelegate);
            }
            else
            {
                ValueList nodes = element.W();
                skip = nodes.T() <= 0;
                if (!skip)
                {
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*#, delegate#*//*@*/"); // delegate method
                    }
                    else
                    {
                        builder.Append("/*#override#*/").NewLine();
                    }
                    builder.Append("protected void exec");
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*@*/");
                        builder.DeclareContext();
                    }
                    builder.Append("(MIRORELIntContext ");
                    builder.AppendContext().Append(") throws MIRORELException {").NewLine().Indent();
                    skip = asDelegate;
                    if (!skip)
                    { // CSRF prevention
                        // Without info, the CSRF check is left out; with info, PreventCSRF is read
                        // with "true" as its default. The emitted check only acts while at most
                        // one script is executing, and on a detected case it sets 403 and returns.
                        string preventCsrf = this.info != null ? this.info.y("PreventCSRF", "true") : "false";
                        skip = !(StringUtil2.J(preventCsrf, "true"));
                        if (!skip)
                        {
                            builder.Append("MIRORELHttpContext context = WebHttpContext.current();\n    if (context != null && ctx.eitem.executingScript.size() <= 1) {\n      MIRORELHttpRequest request = context.getRequest();\n      if (request != null) {\n        if (checkIsCSRF(request.getHeaderValue(\"referer\"), request.getHeaderValue(\"host\"))) {\n          MIRORELHttpResponse response = context.getResponse();\n          if (response != null) {\n            response.setStatusCode(403);\n          }\n          return;\n        }\n      }\n    }");
                            builder.NewLine();
                        }
                        string frameOptions = this.info != null ? this.info.y("X-Frame-Options", "SAMEORIGIN") : "SAMEORIGIN";
                        // The header code is emitted with SAMEORIGIN when there is no info. With
                        // info, it is left out when the value is empty or "Any", and otherwise the
                        // configured value is written. Example: "DENY" emits DENY.
                        skip = this.info != null && (TextUtil2.l(frameOptions) || StringUtil2.J(frameOptions, "Any"));
                        if (!skip)
                        {
                            builder.Append("MIRORELHttpContext context2 = WebHttpContext.current();\n    if (context2 != null && ctx.eitem.executingScript.size() <= 1) {\n      MIRORELHttpResponse response = context2.getResponse();\n      response.appendHeader(\"X-Frame-Options\", \"" + frameOptions + "\");\n    }");
                            builder.NewLine();
                        }
                    }
                    IValueSource items = nodes.x();
                    while (items.YO())
                    {
                        ElementNode node = (ElementNode)items.Yi();
                        IDocumentVisitor visitor = (IDocumentVisitor)node.cgp;
                        skip = visitor == null;
                        if (!skip)
                        {
                            visitor.Compile(builder);
                        }
                    }
                    builder.Outdent().Append("}").NewLine().NewLine();
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.ReleaseContext();
                    }
                }
                else
                {
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        // Keeps the delegate argument position filled when the section has no
                        // child nodes.
                        builder.Append("/*#, null#*/");
                    }
                }
            }
        }

        /// <summary>
        /// With nested false, the children are wrapped in a context Execute call that takes the
        /// normalised source path and an inline delegate, whose context name is declared before the
        /// children and released after them. With nested true, only the children are written.
        /// </summary>
        public void WriteExecuteBlock(AspxCodeBuilder builder, bool nested)
        {
            ScriptElement inner = GetDelegate();
            bool skip = inner == null;
            if (!skip)
            {
                inner.WriteExecuteBlock(builder, nested);
            }
            else
            {
                skip = nested;
                if (!skip)
                {
                    builder.Append(builder.ResolveContext()).Append(".Execute(\"" + TextUtil2.Gl(sourcePath) + "\", delegate(MIRORELContext ").Append(builder.DeclareContext()).Append(") {").NewLine().Indent();
                }

                IValueSource items = element.W().x();
                while (items.YO())
                {
                    ElementNode node = (ElementNode)items.Yi();
                    IDocumentVisitor visitor = (IDocumentVisitor)node.cgp;
                    skip = visitor == null;
                    if (!skip)
                    {
                        visitor.Compile(builder);
                    }
                }
                skip = nested;
                if (!skip)
                {
                    builder.ReleaseContext();
                    builder.Outdent().Append("})").EndStatement();
                }
            }
        }

        /// <summary>
        /// The JSP form of the execute block: the children go inside the callback method of an
        /// anonymous MIRORELCallback, so two closing levels are emitted when nested is false.
        /// </summary>
        public void WriteCallbackBlock(JspCodeBuilder builder, bool nested)
        {
            ScriptElement inner = GetDelegate();
            bool skip = inner == null;
            if (!skip)
            {
                inner.WriteCallbackBlock(builder, nested);
            }
            else
            {
                skip = nested;
                if (!skip)
                {
                    builder.Append(builder.ResolveContext() + ".execute(\"" + TextUtil2.Gl(sourcePath) + "\", new MIRORELCallback() {").NewLine().Indent();
                    builder.Append("public void callback(MIRORELContext " + builder.DeclareContext() + ") throws Exception {").NewLine().Indent();
                }
                IValueSource items = element.W().x();
                while (items.YO())
                {
                    ElementNode node = (ElementNode)items.Yi();
                    IDocumentVisitor visitor = (IDocumentVisitor)node.cgp;
                    skip = visitor == null;
                    if (!skip)
                    {
                        visitor.Compile(builder);
                    }
                }
                skip = nested;
                if (!skip)
                {
                    builder.ReleaseContext();
                    builder.Outdent().Append("}").NewLine();
                    builder.Outdent().Append("})").EndStatement();
                }
            }
        }

        /// <summary>
        /// Emits processException, which starts caughtEx at false, writes every catch handler in
        /// order and returns caughtEx. The exr and caughtEx names are declared before the handlers
        /// compile and released after the method closes.
        /// </summary>
        public void WriteProcessException(DefaultCodeBuilder builder, bool asDelegate)
        { // Method Delegates
            ScriptElement inner = GetDelegate();
            bool skip = inner == null;
            if (!skip)
            {
                inner.WriteProcessException(builder, asDelegate);
            }
            else
            {
                skip = this.exceptionHandlers.T() <= 0;
                if (!skip)
                {
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*#, delegate#*//*@*/"); // delegate method
                    }
                    else
                    {
                        builder.Append("/*#override#*/").NewLine();
                    }
                    builder.Append("protected boolean processException");
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*@*/");
                        builder.DeclareContext();
                    }
                    builder.Append("(MIRORELException " + builder.DeclareName("exr") + ", MIRORELIntContext ");
                    builder.AppendContext().Append(") throws MIRORELException {").NewLine().Indent();
                    builder.Append("boolean ").Append(builder.DeclareName("caughtEx")).Append(" = false").EndStatement();
                    builder.Append("/*##if !OFFICE365#*/").NewLine();
                    int index = 0;
                    while (index < this.exceptionHandlers.T())
                    {
                        CatchKeyWord handler = (CatchKeyWord)this.exceptionHandlers.J(index);
                        handler.Compile(builder);
                        index++;
                    }
                    builder.Append("/*##endif#*/").NewLine();
                    builder.Append("return caughtEx").EndStatement();
                    builder.Outdent().Append("}").NewLine().NewLine();
                    builder.ReleaseName("caughtEx");
                    builder.ReleaseName("exr");
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.ReleaseContext();
                    }
                }
                else
                {
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*#, null#*/");
                    }
                }
            }
        }

        /// <summary>
        /// Emits execFinally around the finally element's code, or a null marker in delegate form
        /// when the section has no finally block.
        /// </summary>
        public void WriteExecFinally(DefaultCodeBuilder builder, bool asDelegate)
        { // Method Delegates
            ScriptElement inner = GetDelegate();
            bool skip = inner == null;
            if (!skip)
            {
                inner.WriteExecFinally(builder, asDelegate);
            }
            else
            {
                skip = finallyElement == null;
                if (!skip)
                {
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*#, delegate#*//*@*/"); // delegate method
                    }
                    else
                    {
                        builder.Append("/*#override#*/").NewLine();
                    }
                    builder.Append("protected void execFinally");
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*@*/");
                        builder.DeclareContext();
                    }
                    builder.Append("(MIRORELIntContext ");
                    builder.AppendContext().Append(") throws MIRORELException {").NewLine().Indent();
                    finallyElement.Compile(builder);
                    builder.Outdent().Append("}").NewLine().NewLine();
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.ReleaseContext();
                    }
                }
                else
                {
                    skip = !(asDelegate);
                    if (!skip)
                    {
                        builder.Append("/*#, null#*/");
                    }
                }
            }
        }


        /// <summary>
        /// Emits an info object built from info.F() and info.q(), restores its serialised form and
        /// method list, turns on default validation and attaches it to the script variable.
        /// </summary>
        private void WriteInfo(DefaultCodeBuilder builder, string scriptVariable)
        {
            bool skip = GetInfo() == null;
            if (!skip)
            {
                string variable = builder.DeclareVariable("MIRORELInfoImpl", new object[] { this.info.F(), this.info.q() });
                builder.EndStatement();
                builder.Append(variable).Append(".setDefaultValidate(true)").EndStatement();
                builder.Append(variable).Append(".deserializeFromString(").AppendQuoted(this.info.I()).Append(")").EndStatement();
                builder.Append(variable).Append(".setMethods(").AppendQuoted(this.info.G()).Append(")").EndStatement();
                builder.AppendFormat("{0}.setInfo({1})", new string[] { scriptVariable, variable }).EndStatement();
            }
        }

        private void WriteCache(DefaultCodeBuilder builder, string scriptVariable)
        {
            bool skip = cache == null;
            if (!skip)
            {
                // Only the expression text returned by the cache's Evaluate is emitted; the cache
                // decides what that expression contains.
                builder.AppendFormat("{0}.setCache({1})", new string[] { scriptVariable, cache.Evaluate(builder) }).EndStatement();
            }
        }

        private void WriteAllowDirectives(DefaultCodeBuilder builder, string scriptVariable)
        {
            // Each directive writes its own expression through J(builder), and the calls are
            // emitted in registration order.
            IValueSource items = allowDirectives.x();
            while (items.YO())
            {
                RequestHelper directive = (RequestHelper)items.Yi();
                builder.AppendFormat("{0}.addAllowDirective({1})", new string[] { scriptVariable, directive.J(builder) }).EndStatement();
            }
        }

        public void SetTarget(string value)
        {
            target = value;
        }

        public string GetSourcePath()
        {
            return sourcePath;
        }

        /// <summary>
        /// Also pushes the new path into the cache and every allow directive present now. A cache
        /// or directive added after this call keeps whatever path it had before.
        /// </summary>
        public void SetSourcePath(string path)
        {
            sourcePath = path;
            int index;
            bool skip = cache == null;
            if (!skip)
            {
                cache.SetSourcePath(path);
            }
            skip = allowDirectives == null;
            if (!skip)
            {
                index = 0;
                while (index < allowDirectives.T())
                {
                    RequestHelper directive = (RequestHelper)allowDirectives.S(index);
                    directive.F(path);
                    index++;
                }
            }
        }
    }
}
