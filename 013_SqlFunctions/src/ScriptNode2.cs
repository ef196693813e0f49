/*
 * Represents one script element in a parsed template and drives both running it and turning it
 * back into source code. The constructor reads the element's attributes, and Visit then sorts the
 * element's children into catch handlers, at most one info, cache and finally, restrictions,
 * per-language includes and nested ScriptNode2 children. At request time Execute2 hands off to the
 * static Run. Run registers the info, checks restrictions and the request method, answers info
 * requests, and runs the body through the cache, the children or a named language handler, with
 * catch and finally handling around it. Serialize writes the same structure out for one of three
 * builder kinds. Whenever info is null and the node holds exactly one ScriptNode2 child, running
 * and emitting are handed to that child.
 */
using System;
namespace SqlFunctions
{
    internal sealed class ScriptNode2 : IDataBinding, IQueryVisitor
    {
        /// <summary>
        /// Shared by all instances; both constructors get keywordName from it, and that name is the
        /// prefix that KeywordScope.Qualify uses for messages such as "restrict", "info" and
        /// "cache".
        /// </summary>
        internal static KeywordScope ScriptStrings = new KeywordScope("script", "mirorel:script", "api:script", "arc:script", new string[0]);
        public ScriptNode2()
        {
            // The node stays null here. Run and GenerateChildren check for a null node, but
            // Execute2, GetSingleChild and the emitters read node directly, so this instance
            // should only reach those paths once it has a node.
            this.keywordName = ScriptNode2.ScriptStrings.ResolveTarget("");
        }
        public ScriptNode2(ScriptNode element) : base()
        {
            this.node = element;
            this.keywordName = ScriptNode2.ScriptStrings.QualifiedName(element);
            this.scriptPath = this.node.bzo.cao;
            // When node.f() is non-null, OperationFactory.Create is called on it, and its bzn must
            // itself be a ScriptNode2. Otherwise construction fails with "can not be used here".
            if (this.node.f() != null)
            {
                OperationFactory.Create(this.node.f());
                if (!(this.node.f().bzn is ScriptNode2))
                {
                    throw new ParseFailure(this.GetKeywordName(), this.GetKeywordName() + " can not be used here.", this.node);
                }
            }
            // Each attribute is handled in turn, and the first branch that matches wins. A name
            // starting with "lang" (for example "language") only sets Language. "js" and any name
            // starting with "python" set both the inline source and Language; the python case
            // stores the attribute name itself as Language. Any other unmatched name throws a
            // ParseFailure.
            IObjectHolder attributes = this.node.bzh.CreateIterator();
            while (attributes.IsDirty())
            {
                TagAttribute attribute = ((TagAttribute)(attributes.GetObject()));
                string name = attribute.J();
                string value = attribute.y();
                if (StringSlicer.t(name, "method"))
                {
                    // Lowercased once here, so the method check in Run compares request methods
                    // against lowercase entries.
                    this.methods = value.ToLower();
                }
                else if (name.StartsWith("lang"))
                {
                    this.Language = value;
                }
                else if (name.Equals("js"))
                {
                    this.inlineScript = value;
                    this.Language = "js";
                }
                else if (name.StartsWith("python"))
                {
                    this.inlineScript = value;
                    this.Language = name;
                }
                else if (StringSlicer.t(name, "operation"))
                {
                    // Kept as "*" unless an operation attribute overrides it. Run compares it with
                    // the script path to decide whether to skip execution.
                    this.AllowedMethod = value;
                }
                else
                {
                    throw new ParseFailure(this.GetKeywordName(), "Unknown attribute \"" + name + "\".", this.node);
                }
            }
            if (this.cache != null)
            {
                for (int i = 0; i < this.Children.GetCount(); i++)
                {
                    ScriptNode2 child = ((ScriptNode2)(this.Children.GetAt(i)));
                    if (child.cache == null)
                    {
                        child.cache = this.cache;
                    }
                }
                if (this.Children.GetCount() > 0)
                {
                    this.cache = null;
                }
            }
        }
        /// <summary>
        /// Only filters whose Phase is 0 are stored; all others are dropped without notice. This
        /// also applies to the filter that Visit builds from info.
        /// </summary>
        public void AddAllowDirective(RestrictFilter filter)
        {
            if (filter.Phase == 0)
            {
                this.restrictions.AddItem(filter);
            }
        }
        /// <summary>
        /// When GetSingleChild finds a lone nested script, that child runs instead and this element
        /// adds no begin/end notifications of its own.
        /// </summary>
        public void Execute2(RequestContext context)
        {
            ScriptNode2 single = this.GetSingleChild();
            if (single != null)
            {
                single.Execute2(context);
                return;
            }
            // Depth is set before NotifyBegin so the context knows the nesting level for
            // everything Run does. NotifyEnd sits in finally, so it is paired with NotifyBegin
            // even on failure.
            context.SetDepth(this.node.I);
            context.NotifyBegin(this);
            try
            {
                ScriptNode2.Run(this, context);
            }
            catch (DetailedException ex)
            {
                // Only DetailedException is passed to ReportError before being rethrown; other
                // exception types pass through without being reported here.
                context.ReportError(this, ex);
                throw;
            }
            finally
            {
                context.NotifyEnd(this);
            }
        }
        /// <summary>
        /// The order of steps matters. Info registration comes first, then restrictions, then the
        /// method filter, then the operation filter, then the info-request shortcut. Only after
        /// these does the guarded body with cache, input, execution and finally run. Any early
        /// return before the try skips GenerateFinally.
        /// </summary>
        public static void Run(ScriptNode2 script, RequestContext context)
        {
            // When no info child was visited, a default info keyed by the resolved file name is
            // created. Clearing infoDeclared then skips the request-parsing block further down.
            if (script.info == null)
            {
                script.info = new EntityDefinition(script.GetKeywordName(), MelmeTroUtils.GetResolvedFileName(script.scriptPath));
                script.info.b = true;
                script.infoDeclared = false;
            }
            if (script.info.C == null || script.info.C.Equals(""))
            {
                script.info.C = MelmeTroUtils.GetResolvedFileName(script.scriptPath);
            }
            // The info is registered under the resolved file name only if nothing is stored for
            // that name yet, so the first registration for a path is kept.
            if (context.bol.q.p(MelmeTroUtils.GetResolvedFileName(script.scriptPath)) == null)
            {
                context.bol.q.y(MelmeTroUtils.GetResolvedFileName(script.scriptPath), script.info);
            }
            bool authorized = true;
            bool allPublic = true;
            // With no restrictions the script is authorized by default. With one or more, at least
            // one of them must authorize the context.
            if (script.restrictions.GetCount() > 0)
            {
                authorized = false;
            }
            string authUser = "";
            string authMessage = "";
            IObjectHolder iterator = script.restrictions.CreateIterator();
            // The loop stops at the first restriction that authorizes. Until then, authUser takes
            // the last non-empty GetAuthUser value from the restrictions that failed, and that
            // value is appended to the denial messages.
            while (iterator.IsDirty())
            {
                RestrictFilter restriction = ((RestrictFilter)(iterator.GetObject()));
                if (restriction.IsAuthorized(context))
                {
                    authorized = true;
                    break;
                }
                if (!MelmeTroUtils.IsEmpty(restriction.GetAuthUser()))
                {
                    authUser = restriction.GetAuthUser();
                }
                if (!MelmeTroUtils.IsEmpty(restriction.GetAuthMessage()))
                {
                    authMessage = restriction.GetAuthMessage();
                }
            }
            iterator = script.restrictions.CreateIterator();
            // allPublic becomes false as soon as any restriction is not public. With no
            // restrictions it stays true.
            while (iterator.IsDirty())
            {
                RestrictFilter restriction = ((RestrictFilter)(iterator.GetObject()));
                if (restriction.IsPublic == false)
                {
                    allPublic = false;
                    break;
                }
            }
            IDocumentModel provider = NullProviderFactory.Create();
            // A denial ends in one of three ways. With no provider or buffer it throws a plain
            // ParseFailure. With a null path or a provider that is not read-only it throws a
            // wrapped ParseFailure. Otherwise it sets a(403, "Forbidden.") and throws a
            // ParseFailure that names the user, or "No User".
            if (!authorized)
            {
                if (provider == null || provider.GetBuffer() == null)
                {
                    throw new ParseFailure(KeywordScope.Qualify(script.GetKeywordName(), "restrict"), "This user is not allowed access to the requested resource." + authUser, script.node);
                }
                if (provider.GetPath() == null || !provider.IsReadOnly())
                {
                    // The buffer is only changed when a() is below 400 or exactly 401. For
                    // example, 200 becomes 418, while 404 is left as it is.
                    if (provider.GetBuffer().a() < 400 || provider.GetBuffer().a() == 401)
                    {
                        provider.GetBuffer().a(418, "Access denied. " + authUser);
                    }
                    throw new WrappedMelmeTroException(new ParseFailure(KeywordScope.Qualify(script.GetKeywordName(), "restrict"), "Authentication is required for access to this resource. " + authUser, script.node));
                }
                provider.GetBuffer().a(403, "Forbidden.");
                throw new ParseFailure(KeywordScope.Qualify(script.GetKeywordName(), "restrict"), "User [" + (MelmeTroUtils.IsEmpty(provider.GetPath()) ? "No User" : provider.GetPath()) + "] is not allowed to access to this resource. " + authUser, script.node);
            }
            if (!allPublic)
            {
                // The config file name is lowercased after it is resolved, while the script path
                // is lowercased before. On a match, a(401, ...) and q() are called on the buffer,
                // and execution then carries on.
                string configName = "";
                if (provider != null && provider.GetConfig() != null)
                {
                    configName = MelmeTroUtils.GetResolvedFileName(provider.GetConfig().w()).ToLower();
                    if (MelmeTroUtils.GetResolvedFileName(script.scriptPath.ToLower()).Equals(configName))
                    {
                        provider.GetBuffer().a(401, "Access denied");
                        provider.GetBuffer().q();
                    }
                }
            }
            string requestMethod = context.GetOutputItem().GetAttribute("");
            // Both a declared method list and a request method value are needed for this filter to
            // apply. If no entry equals the request value exactly, Run returns quietly and the
            // body does not run. For example, with methods "get,post", the value "post" runs the
            // body and "delete" returns.
            if (script.methods != null && requestMethod != null)
            {
                string[] allowed = Utf8Encoder.N(script.methods, ",", true, false);
                bool matched = false;
                for (int i = 0; i < allowed.Length; i++)
                {
                    if (allowed[i].Equals(requestMethod))
                    {
                        matched = true;
                    }
                }
                if (!matched)
                {
                    return;
                }
            }
            // When the info has no methods yet, it gets the non-empty methods of the nested
            // children joined with ", ". For example, children with "get" and "post,put" give
            // "get, post,put".
            if (Utilities.IsNullOrEmpty(script.info.B()))
            {
                string methodList = "";
                for (int i = 0; i < script.Children.GetCount(); i++)
                {
                    ScriptNode2 child = ((ScriptNode2)(script.Children.GetAt(i)));
                    if (child.methods != null && !child.methods.Equals(""))
                    {
                        if (!methodList.Equals(""))
                        {
                            methodList += ", ";
                        }
                        methodList += child.methods;
                    }
                }
                script.info.I(methodList);
            }
            // A nested script whose node.f() has a g() other than the qualified "connector" name
            // only runs when AllowedMethod is "*" or equals its script path. In all other cases it
            // returns here.
            if (script.node != null && script.node.f() != null && !script.node.f().g().Equals(KeywordScope.Qualify(script.GetKeywordName(), "connector")) && !script.AllowedMethod.Equals("*") && !script.scriptPath.Equals(script.AllowedMethod))
            {
                return;
            }
            // In info mode, the info is written through D and the body is not run. Resetting k to
            // null makes sure later scripts in the same request run normally.
            if (context.bol.k != null && context.bol.k.Equals("info"))
            {
                if (script.info != null)
                {
                    script.info.D(context);
                }
                else
                {
                    string format = context.bol.v;
                    if (format == null || !format.Equals("iqy") && !format.Equals("wsdl"))
                    {
                        throw new ParseFailure(script.GetKeywordName(), "Info is not available for the called operation.", script.node);
                    }
                    EntityDefinition definition = new EntityDefinition(script.GetKeywordName(), "rsbscript");
                    definition.D(context);
                }
                context.bol.k = null;
                return;
            }
            try
            {
                // A cache that reports IsComplete after Execute2 ends the run early.
                // GenerateFinally in the finally block still runs, but SaveCache does not.
                if (script.cache != null)
                {
                    script.cache.Execute2(context);
                    if (script.cache.IsComplete())
                    {
                        return;
                    }
                }
                if (script.infoDeclared)
                {
                    MirorelItem parsed = null;
                    // Paths ending in .rsd or .rsc parse the request item with info.A; every other
                    // path uses info.U.
                    if (script.scriptPath != null && (script.scriptPath.EndsWith(".rsd") || script.scriptPath.EndsWith(".rsc")))
                    {
                        parsed = script.info.A(context.GetRequestItem(), context);
                    }
                    else
                    {
                        parsed = script.info.U(context.GetRequestItem(), context);
                    }
                    MirorelItem input = context.GetOrAddItem("_input");
                    MirorelItem output = context.GetOutputItem();
                    // Each name in bns is paired with the value at the same index in j. The pairs
                    // are added to the output item from the last index down to the first.
                    for (int i = script.info.bns.GetCount() - 1; i >= 0; i--)
                    {
                        string name = ((string)(script.info.bns.GetAt(i)));
                        string value = ((string)(script.info.j.GetAt(i)));
                        output.AddExtraAttr(name, value);
                    }
                    // When the binder's A flag is set, _input is emptied of attributes and
                    // children before the parsed item is added; otherwise the parsed item is added
                    // next to the earlier content.
                    if (context.GetBinder().A)
                    {
                        input.ClearAttr(null);
                        input.ClearChildren();
                    }
                    input.AddChild(parsed);
                }
                if (script.Language == null)
                {
                    try
                    {
                        // A BreakOutsideLoopException quietly ends the child run. A
                        // DetailedException goes to the catch handlers. Any other exception is
                        // first wrapped as a "system" DetailedException, so the catch handlers
                        // only ever see DetailedException.
                        script.GenerateChildren(context);
                    }
                    catch (BreakOutsideLoopException)
                    {
                    }
                    catch (DetailedException error)
                    {
                        script.HandleException(error, context);
                    }
                    catch (System.Exception exception)
                    {
                        DetailedException wrapped = new DetailedException("system", ExceptionFormatter.L(exception));
                        script.HandleException(wrapped, context);
                    }
                }
                else
                {
                    if (script.node == null)
                    {
                        throw new DetailedException(script.GetKeywordName(), "Compiled script doesn't support language attribute.");
                    }
                    // A language name with no dot gets "Execute" appended, so "js" calls
                    // "jsExecute". A name containing a dot is used as the handler name as it is.
                    string handlerName = script.Language;
                    if (script.Language.IndexOf('.') == -1)
                    {
                        handlerName = script.Language + "Execute";
                    }
                    TextBuilder source = new TextBuilder();
                    // Includes are added first, from the outermost enclosing script down to this
                    // one, and the script body follows them.
                    script.AppendIncludes(source, script.Language);
                    ObjectList children = script.node.L();
                    // Without an inline attribute, the source is put together from the literal
                    // content of PrintKeyword children only. All other children are ignored here.
                    if (script.inlineScript == null || script.inlineScript.Equals(""))
                    {
                        IObjectHolder childIterator = children.CreateIterator();
                        while (childIterator.IsDirty())
                        {
                            ScriptNode child = ((ScriptNode)(childIterator.GetObject()));
                            if (child.bzn is PrintKeyword)
                            {
                                PrintKeyword print = ((PrintKeyword)(child.bzn));
                                print.literal = true;
                                string content = PrintKeyword.GetContent(print, null);
                                source.uS(content);
                            }
                        }
                    }
                    else
                    {
                        source.uS(script.inlineScript);
                    }
                    // The handler gets the source under the keyword name, the file under _rsbfile
                    // and, when info exists, the default prefix. The current output item is added
                    // as a child so the handler can write to it.
                    MirorelItem args = new MirorelItem();
                    args.SetAttribute(script.GetKeywordName(), source.ToString());
                    args.SetAttribute("_rsbfile", context.bol.u);
                    if (script.info != null)
                    {
                        args.SetAttribute(KeywordScope.Qualify(script.GetKeywordName(), "defaultprefix"), script.info.J());
                    }
                    MirorelItem current = context.GetOutputItem();
                    args.AddChild(current);
                    context.BindNamed(handlerName, null, null, null, args);
                }
                if (script.cache != null)
                {
                    // A run that succeeds saves the cache with a null error. A failing run saves
                    // it with the exception and then rethrows that exception unchanged.
                    script.cache.SaveCache(context, null);
                }
            }
            catch (System.Exception failure)
            {
                if (script.cache != null)
                {
                    script.cache.SaveCache(context, failure);
                }
                throw;
            }
            finally
            {
                script.GenerateFinally(context);
            }
        }
        /// <summary>
        /// When childHandler is set it replaces the default walk completely. Otherwise each child
        /// node's bzn is run in order as an IDataBinding, and null ones are skipped.
        /// </summary>
        protected internal void GenerateChildren(RequestContext context)
        {
            if (this.childHandler != null)
            {
                this.childHandler(context);
                return;
            }
            if (this.node == null)
            {
                return;
            }
            ObjectList children = this.node.L();
            IObjectHolder iterator = children.CreateIterator();
            while (iterator.IsDirty())
            {
                ScriptNode child = ((ScriptNode)(iterator.GetObject()));
                IDataBinding binding = ((IDataBinding)(child.bzn));
                if (binding != null)
                {
                    binding.Execute2(context);
                }
            }
        }
        /// <summary>
        /// When finallyHandler is set it replaces finallyElement. Otherwise the finally element
        /// runs if one was visited.
        /// </summary>
        protected internal void GenerateFinally(RequestContext context)
        {
            if (this.finallyHandler != null)
            {
                this.finallyHandler(context);
                return;
            }
            if (this.finallyElement != null)
            {
                this.finallyElement.Execute2(context);
            }
        }
        /// <summary>
        /// Catch handlers are tried in the order they were visited, each given the error before it
        /// runs. The loop stops at the first one that reports IsCaught. With no catches, or none
        /// that catch, the same error object is thrown again.
        /// </summary>
        protected internal bool HandleException(DetailedException error, RequestContext context)
        {
            if (this.exceptionHandler != null)
            {
                return this.exceptionHandler(error, context);
            }
            bool caught = false;
            for (int i = 0; i < this.catches.GetCount(); i++)
            {
                CatchKeyword handler = ((CatchKeyword)(this.catches.GetAt(i)));
                handler.SetError(error);
                handler.Execute2(context);
                if ((caught = handler.IsCaught()))
                {
                    break;
                }
            }
            if (!caught)
            {
                throw error;
            }
            return true;
        }
        /// <summary>
        /// Recurses through node.f() for as long as its bzn is a ScriptNode2, so outer includes for
        /// the language are added before inner ones. Requires node to be set.
        /// </summary>
        private void AppendIncludes(TextBuilder builder, string language)
        {
            if (this.node.f() != null)
            {
                ScriptNode parent = this.node.f();
                if (parent.bzn != null && (parent.bzn is ScriptNode2))
                {
                    ScriptNode2 parentScript = ((ScriptNode2)(parent.bzn));
                    parentScript.AppendIncludes(builder, language);
                }
            }
            if (this.includes.GetValue(language) != null)
            {
                builder.uS((string)(this.includes.GetValue(language)));
            }
        }
        /// <summary>
        /// When this element has no cache of its own and exactly one ScriptNode2 child, the lookup
        /// goes on into that child, and so on down a chain of single nested scripts.
        /// </summary>
        public CacheTag GetCache()
        {
            if (this.node == null)
            {
                return null;
            }
            ObjectList children = this.node.L();
            if (this.cache == null && children.GetCount() == 1 && (((ScriptNode)(children.GetAt(0))).bzn is ScriptNode2))
            {
                ScriptNode2 single = ((ScriptNode2)(((ScriptNode)(children.GetAt(0))).bzn));
                return single.GetCache();
            }
            return this.cache;
        }
        /// <summary>
        /// Like GetCache, this goes down single-child chains. It also overwrites the info's method
        /// list from the nested children on every call that reaches it, whether or not the list was
        /// already set. With a null node, info is returned without that refresh.
        /// </summary>
        public EntityDefinition GetInfo()
        {
            if (this.node != null)
            {
                ObjectList children = this.node.L();
                if (this.info == null && children.GetCount() == 1 && (((ScriptNode)(children.GetAt(0))).bzn is ScriptNode2))
                {
                    ScriptNode2 single = ((ScriptNode2)(((ScriptNode)(children.GetAt(0))).bzn));
                    return single.GetInfo();
                }
                string methodList = "";
                for (int i = 0; i < this.Children.GetCount(); i++)
                {
                    ScriptNode2 child = ((ScriptNode2)(this.Children.GetAt(i)));
                    if (child.methods != null && !child.methods.Equals(""))
                    {
                        if (!methodList.Equals(""))
                        {
                            methodList += ", ";
                        }
                        methodList += child.methods;
                    }
                }
                if (this.info != null)
                {
                    this.info.I(methodList);
                }
            }
            return this.info;
        }
        public string GetLocation()
        {
            string location = this.scriptPath;
            return location;
        }
        /// <summary>
        /// Sorts one child node by the type of its bzn. Catch, info, cache, restriction and finally
        /// children are passed to node.g, while nested scripts go into Children. An include is
        /// added to the text stored for its language, in visit order, and any other kind is ignored
        /// here.
        /// </summary>
        public void Visit(ScriptNode element)
        {
            if (element.bzn is CatchKeyword)
            {
                this.node.g(element);
                this.catches.AddItem(element.bzn);
                return;
            }
            if (element.bzn is InfoCommand)
            {
                if (this.info == null)
                {
                    this.info = ((InfoCommand)(element.bzn)).GetResult();
                    // A non-empty bod or boe on the info adds a restriction built from the script
                    // path at visit time. It still goes through AddAllowDirective and its Phase
                    // check.
                    if (this.info != null && (!MelmeTroUtils.IsEmpty(this.info.bod) || !MelmeTroUtils.IsEmpty(this.info.boe)))
                    {
                        this.AddAllowDirective(new RestrictFilter(this.info.bod, this.info.boe, this.GetScriptPath()));
                    }
                }
                else
                {
                    throw new ParseFailure(this.GetKeywordName(), KeywordScope.Qualify(this.GetKeywordName(), "info") + " can not be repeated within a " + this.GetKeywordName() + " section.", this.node);
                }
                this.node.g(element);
                return;
            }
            if (element.bzn is ScriptNode2)
            {
                ScriptNode2 child = ((ScriptNode2)(element.bzn));
                this.Children.AddItem(child);
                return;
            }
            if (element.bzn is CacheTag)
            {
                if (this.cache == null)
                {
                    this.cache = ((CacheTag)(element.bzn));
                }
                else
                {
                    throw new ParseFailure(this.GetKeywordName(), KeywordScope.Qualify(this.GetKeywordName(), "cache") + " can not be repeated within a " + this.GetKeywordName() + " section.", this.node);
                }
                this.node.g(element);
                return;
            }
            if (element.bzn is RestrictFilter)
            {
                this.AddAllowDirective(((RestrictFilter)(element.bzn)));
                this.node.g(element);
                return;
            }
            if (element.bzn is FinallyElement)
            {
                if (this.finallyElement == null)
                {
                    this.finallyElement = ((FinallyElement)(element.bzn));
                }
                else
                {
                    throw new ParseFailure(this.GetKeywordName(), KeywordScope.Qualify(this.GetKeywordName(), "finally") + " can not be repeated within a " + this.GetKeywordName() + " section.", this.node);
                }
                this.node.g(element);
                return;
            }
            if (element.bzn is IncludeDirective)
            {
                IncludeDirective include = ((IncludeDirective)(element.bzn));
                string language = include.GetLanguage();
                if (language != null)
                {
                    string source = include.ReadSource();
                    if (source != null)
                    {
                        if (this.includes.ContainsKey(language))
                        {
                            this.includes.ReplaceValue(language, ((string)(this.includes.GetValue(language))) + source);
                        }
                        else
                        {
                            this.includes.ReplaceValue(language, source);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Delegation happens only when info is null and there is exactly one child node whose bzn
        /// is a ScriptNode2. For example, a script holding a single nested script and no info hands
        /// all running and emitting to that nested script.
        /// </summary>
        private ScriptNode2 GetSingleChild()
        {
            ObjectList children = this.node.L();
            if (this.info == null && children.GetCount() == 1 && (((ScriptNode)(children.GetAt(0))).bzn is ScriptNode2))
            {
                ScriptNode2 single = ((ScriptNode2)(((ScriptNode)(children.GetAt(0))).bzn));
                return single;
            }
            return null;
        }
        public string GetKeywordName()
        {
            string name = this.keywordName;
            return name;
        }
        /// <summary>
        /// Any builder type other than the three handled here is reported through Unsupported with
        /// this keyword name.
        /// </summary>
        public void Serialize(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.SerializeDefault(((DefaultCodeBuilder)(builder)));
            }
            else if (builder is AspxCodeBuilder)
            {
                this.SerializeAspx(((AspxCodeBuilder)(builder)));
            }
            else if (builder is JspCodeBuilder)
            {
                this.SerializeJsp(((JspCodeBuilder)(builder)));
            }
            else
            {
                builder.Unsupported(this.GetKeywordName());
            }
        }
        private void SerializeDefault(DefaultCodeBuilder builder)
        {
            ScriptNode2 single = this.GetSingleChild();
            if (single != null)
            {
                single.SerializeDefault(builder);
                return;
            }
            builder.WriteComment(this.GetKeywordName()).NewLine();
            // Builds the constructor call with the keyword, methods, language, inline source and
            // operation. Backtrack(1) then reopens that call so the three delegate arguments can
            // be added.
            string variable = builder.DeclareVariable("MIRORELRootKeyWord", new object[] { this.GetKeywordName(), this.methods, this.Language, this.inlineScript, this.AllowedMethod });
            ObjectList children = this.node.L();
            // With no children, catches or finally, three null arguments close the call. Otherwise
            // exec, processException and execFinally are written in that fixed order, and each
            // writes a null placeholder when it has nothing, so the argument positions stay the
            // same.
            if (children.GetCount() <= 0 && this.catches.GetCount() <= 0 && this.finallyElement == null)
            {
                builder.Backtrack(1).Write("/*#, null, null, null#*/)");
            }
            else
            {
                builder.Backtrack(1).Write("/*@*/) {/*@*/").NewLine().Indent();
                this.EmitExec(builder, true);
                this.EmitProcessException(builder, true);
                this.EmitExecFinally(builder, true);
                builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
            }
            builder.EndStatement();
            // These setters are emitted before info, cache and restrictions, and the Exec call
            // comes last, so the emitted root is fully set up before it runs.
            builder.Write(variable).Write(".setFileBeingParsed(getFileBeingParsed())").EndStatement();
            builder.Write(variable).Write(".setWorkingDirectory(getWorkingDirectory())").EndStatement();
            // Calling GetInfo here refreshes the info's method list from the nested children, so
            // the setMethods value that EmitInfo writes includes them.
            if (this.GetInfo() != null)
            {
                this.EmitInfo(builder, variable);
            }
            if (this.cache != null)
            {
                this.EmitCache(builder, variable);
            }
            if (this.restrictions.GetCount() > 0)
            {
                this.EmitAllowDirectives(builder, variable);
            }
            builder.WriteFormat("MIRORELRootKeyWord.Exec({0}, {1})", new string[2] {variable, builder.CurrentContextName()}).EndStatement();
        }
        private void SerializeAspx(AspxCodeBuilder builder)
        {
            // Each comma-separated method becomes a case-insensitive test in uppercase, joined by
            // " || " on new lines. For example, "get,post" gives one test for "GET" and one for
            // "POST" around the block.
            if (!Utilities.IsNullOrEmpty(this.methods))
            {
                string[] allowed = StringSlicer.g(this.methods, ",");
                if (allowed != null && allowed.Length > 0)
                {
                    builder.Write("if (");
                    for (int i = 0; i < allowed.Length; i++)
                    {
                        if (i > 0)
                        {
                            builder.NewLine().Write(" || ");
                        }
                        builder.Write("Request.HttpMethod.Equals(\"" + allowed[i].ToUpper() + "\", StringComparison.InvariantCultureIgnoreCase)");
                    }
                    builder.Write(") {").NewLine().Indent();
                }
            }
            this.EmitExecuteBlock(builder, true);
            if (!Utilities.IsNullOrEmpty(this.methods))
            {
                builder.Outdent().Write("}").NewLine();
            }
        }
        private void SerializeJsp(JspCodeBuilder builder)
        {
            // This mirrors SerializeAspx, but the test is written with
            // request.getMethod().equalsIgnoreCase for the JSP builder.
            if (!Utilities.IsNullOrEmpty(this.methods))
            {
                string[] allowed = StringSlicer.g(this.methods, ",");
                if (allowed != null && allowed.Length > 0)
                {
                    builder.Write("if (");
                    for (int i = 0; i < allowed.Length; i++)
                    {
                        if (i > 0)
                        {
                            builder.NewLine().Write(" || ");
                        }
                        builder.Write("request.getMethod().equalsIgnoreCase(\"" + allowed[i].ToUpper() + "\")");
                    }
                    builder.Write(") {").NewLine().Indent();
                }
            }
            this.EmitJavaCallback(builder, true);
            if (!Utilities.IsNullOrEmpty(this.methods))
            {
                builder.Outdent().Write("}").NewLine();
            }
        }
        /// <summary>
        /// With asDelegate the body is written as an anonymous delegate with a freshly allocated
        /// context name, which is released at the end. Without it, an override method is written
        /// that may start with the request checks below.
        /// </summary>
        public void EmitExec(DefaultCodeBuilder builder, bool asDelegate)
        {
            ScriptNode2 single = this.GetSingleChild();
            if (single != null)
            {
                single.EmitExec(builder, asDelegate);
                return;
            }
            ObjectList children = this.node.L();
            if (children.GetCount() <= 0)
            {
                if (asDelegate)
                {
                    builder.Write("/*#, null#*/");
                }
                return;
            }
            if (asDelegate)
            {
                builder.Write("/*#, delegate#*//*@*/");
            }
            else
            {
                builder.Write("/*#override#*/").NewLine();
            }
            builder.Write("protected void exec");
            if (asDelegate)
            {
                builder.Write("/*@*/");
                builder.NewContextName();
            }
            builder.Write("(MIRORELIntContext ");
            builder.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();
            if (!asDelegate)
            {
                // The referer check is only written when info exists and its PreventCSRF value,
                // which defaults to "true", matches "true". The emitted code sets 403 and returns
                // when the referer is empty or does not continue with "://" plus the host after
                // its scheme.
                string preventCsrf = "true";
                if (this.info != null)
                {
                    preventCsrf = this.info.W("PreventCSRF", "true");
                }
                if (this.info != null && StringSlicer.t(preventCsrf, "true"))
                {
                    builder.Write("MIRORELHttpContext context = WebHttpContext.current();\n    if (context != null && ctx.eitem.executingScript.size() <= 1) {\n      MIRORELHttpRequest request = context.getRequest();\n      if (request != null) {\n        String referer = request.getHeaderValue(\"referer\");\n        String host = request.getHeaderValue(\"host\");\n        if (CRSBUtils.isNullOrEmpty(referer) || !(referer + \"/\").startsWith(\"://\" + (host == null ? \"\" : host + \"/\"), referer.indexOf(\"://\"))) {\n          MIRORELHttpResponse response = context.getResponse();\n          if (response != null) {\n            response.setStatusCode(403);\n          }\n          return;\n        }\n      }\n    }");
                    builder.NewLine();
                }
                string frameOptions = "SAMEORIGIN";
                if (this.info != null)
                {
                    frameOptions = this.info.W("X-Frame-Options", "SAMEORIGIN");
                }
                // The header is written when there is no info, using SAMEORIGIN, or when the
                // configured value is non-empty and does not match "Any". For example, a
                // configured "DENY" is written as the header value.
                if (this.info == null || (!MelmeTroUtils.IsEmpty(frameOptions) && !StringSlicer.t(frameOptions, "Any")))
                {
                    builder.Write("MIRORELHttpContext context2 = WebHttpContext.current();\n    if (context2 != null && ctx.eitem.executingScript.size() <= 1) {\n      MIRORELHttpResponse response = context2.getResponse();\n      response.appendHeader(\"X-Frame-Options\", \"" + frameOptions + "\");\n    }");
                    builder.NewLine();
                }
            }
            IObjectHolder iterator = children.CreateIterator();
            while (iterator.IsDirty())
            {
                ScriptNode child = ((ScriptNode)(iterator.GetObject()));
                IDataBinding binding = ((IDataBinding)(child.bzn));
                if (binding != null)
                {
                    binding.Serialize(builder);
                }
            }
            builder.Outdent().Write("}").NewLine().NewLine();
            if (asDelegate)
            {
                builder.ReleaseContextName();
            }
        }
        /// <summary>
        /// With inline set, the children are written straight into the current scope. Otherwise
        /// they are wrapped in an Execute call on the resolved path with a new context name, which
        /// is released before the closing "})".
        /// </summary>
        public void EmitExecuteBlock(AspxCodeBuilder builder, bool inline)
        {
            ScriptNode2 single = this.GetSingleChild();
            if (single != null)
            {
                single.EmitExecuteBlock(builder, inline);
                return;
            }
            if (!inline)
            {
                builder.Write(builder.CurrentContextName()).Write(".Execute(\"" + MelmeTroUtils.GetResolvedFileName(this.scriptPath) + "\", delegate(MIRORELContext ").Write(builder.NewContextName()).Write(") {").NewLine().Indent();
            }
            ObjectList children = this.node.L();
            IObjectHolder iterator = children.CreateIterator();
            while (iterator.IsDirty())
            {
                ScriptNode child = ((ScriptNode)(iterator.GetObject()));
                IDataBinding binding = ((IDataBinding)(child.bzn));
                if (binding != null)
                {
                    binding.Serialize(builder);
                }
            }
            if (!inline)
            {
                builder.ReleaseContextName();
                builder.Outdent().Write("})").EndStatement();
            }
        }
        /// <summary>
        /// This is the JSP counterpart of EmitExecuteBlock. The non-inline form opens both an
        /// anonymous callback class and its callback method, so it closes two blocks.
        /// </summary>
        public void EmitJavaCallback(JspCodeBuilder builder, bool inline)
        {
            ScriptNode2 single = this.GetSingleChild();
            if (single != null)
            {
                single.EmitJavaCallback(builder, inline);
                return;
            }
            if (!inline)
            {
                builder.Write(builder.CurrentContextName()).Write(".execute(\"" + MelmeTroUtils.GetResolvedFileName(this.scriptPath) + "\", new MIRORELCallback() {").NewLine().Indent();
                builder.Write("public void callback(MIRORELContext ").Write(builder.NewContextName()).Write(") throws Exception {").NewLine().Indent();
            }
            ObjectList children = this.node.L();
            IObjectHolder iterator = children.CreateIterator();
            while (iterator.IsDirty())
            {
                ScriptNode child = ((ScriptNode)(iterator.GetObject()));
                IDataBinding binding = ((IDataBinding)(child.bzn));
                if (binding != null)
                {
                    binding.Serialize(builder);
                }
            }
            if (!inline)
            {
                builder.ReleaseContextName();
                builder.Outdent().Write("}").NewLine();
                builder.Outdent().Write("})").EndStatement();
            }
        }
        /// <summary>
        /// Writes a method that runs each catch in order and then rethrows the exception unless one
        /// of them set caughtEx, which matches how HandleException behaves at runtime. The exr and
        /// caughtEx names are allocated before the catches are written and released afterwards.
        /// </summary>
        public void EmitProcessException(DefaultCodeBuilder builder, bool asDelegate)
        {
            ScriptNode2 single = this.GetSingleChild();
            if (single != null)
            {
                single.EmitProcessException(builder, asDelegate);
                return;
            }
            if (this.catches.GetCount() <= 0)
            {
                if (asDelegate)
                {
                    builder.Write("/*#, null#*/");
                }
                return;
            }
            if (asDelegate)
            {
                builder.Write("/*#, delegate#*//*@*/");
            }
            else
            {
                builder.Write("/*#override#*/").NewLine();
            }
            builder.Write("protected boolean processException");
            if (asDelegate)
            {
                builder.Write("/*@*/");
                builder.NewContextName();
            }
            builder.Write("(MIRORELException " + builder.NextName("exr") + ", MIRORELIntContext ");
            builder.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();
            builder.Write("boolean ").Write(builder.NextName("caughtEx")).Write(" = false").EndStatement();
            // The catch handlers are written between these conditional markers, so a build with
            // that symbol defined drops them, and the emitted method then always rethrows.
            builder.Write("/*##if !OFFICE365#*/").NewLine();
            for (int i = 0; i < this.catches.GetCount(); i++)
            {
                CatchKeyword handler = ((CatchKeyword)(this.catches.GetAt(i)));
                handler.Serialize(builder);
            }
            builder.Write("/*##endif#*/").NewLine();
            builder.Write("if(!").Write(builder.CurrentName("caughtEx")).Write(") throw ").Write(builder.CurrentName("exr")).EndStatement();
            builder.Write("return true").EndStatement();
            builder.Outdent().Write("}").NewLine().NewLine();
            builder.ReleaseName("caughtEx");
            builder.ReleaseName("exr");
            if (asDelegate)
            {
                builder.ReleaseContextName();
            }
        }
        /// <summary>
        /// Uses the same delegate-or-override pattern as EmitExec. It writes a null placeholder in
        /// delegate mode when there is no finally element.
        /// </summary>
        public void EmitExecFinally(DefaultCodeBuilder builder, bool asDelegate)
        {
            ScriptNode2 single = this.GetSingleChild();
            if (single != null)
            {
                single.EmitExecFinally(builder, asDelegate);
                return;
            }
            if (this.finallyElement != null)
            {
                if (asDelegate)
                {
                    builder.Write("/*#, delegate#*//*@*/");
                }
                else
                {
                    builder.Write("/*#override#*/").NewLine();
                }
                builder.Write("protected void execFinally");
                if (asDelegate)
                {
                    builder.Write("/*@*/");
                    builder.NewContextName();
                }
                builder.Write("(MIRORELIntContext ");
                builder.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();
                this.finallyElement.Serialize(builder);
                builder.Outdent().Write("}").NewLine().NewLine();
                if (asDelegate)
                {
                    builder.ReleaseContextName();
                }
            }
            else
            {
                if (asDelegate)
                {
                    builder.Write("/*#, null#*/");
                }
                return;
            }
        }
        /// <summary>
        /// The emitted info object is validated by default, restored from the string that t()
        /// produces, and given the method list from B() before it is attached to the root variable.
        /// </summary>
        private void EmitInfo(DefaultCodeBuilder builder, string rootVariable)
        {
            if (this.GetInfo() != null)
            {
                string infoVariable = builder.DeclareVariable("MIRORELInfoImpl", new object[] { this.info.ah(), this.info.h() });
                builder.EndStatement();
                builder.Write(infoVariable).Write(".setDefaultValidate(true)").EndStatement();
                builder.Write(infoVariable).Write(".deserializeFromString(").WriteQuoted(this.info.t()).Write(")").EndStatement();
                builder.Write(infoVariable).Write(".setMethods(").WriteQuoted(this.info.B()).Write(")").EndStatement();
                builder.WriteFormat("{0}.setInfo({1})", new string[2] {rootVariable, infoVariable}).EndStatement();
            }
        }
        private void EmitCache(DefaultCodeBuilder builder, string rootVariable)
        {
            if (this.cache != null)
            {
                builder.WriteFormat("{0}.setCache({1})", new string[2] {rootVariable, this.cache.CompileToString(builder)}).EndStatement();
            }
        }
        /// <summary>
        /// One addAllowDirective call is emitted for each stored restriction, in the order they
        /// were added.
        /// </summary>
        private void EmitAllowDirectives(DefaultCodeBuilder builder, string rootVariable)
        {
            IObjectHolder iterator = this.restrictions.CreateIterator();
            while (iterator.IsDirty())
            {
                RestrictFilter restriction = ((RestrictFilter)(iterator.GetObject()));
                builder.WriteFormat("{0}.addAllowDirective({1})", new string[2] {rootVariable, restriction.CompileToString(builder)}).EndStatement();
            }
        }
        public void SetPendingName(string name)
        {
            this.pendingName = name;
        }
        public string GetScriptPath()
        {
            string path = this.scriptPath;
            return path;
        }
        /// <summary>
        /// The new path is passed to the cache and to every restriction stored so far. A
        /// restriction added later by Visit from info takes whatever GetScriptPath returns at that
        /// moment.
        /// </summary>
        public void SetScriptPath(string path)
        {
            this.scriptPath = path;
            if (this.cache != null)
            {
                this.cache.SetRootPath(path);
            }
            if (this.restrictions != null)
            {
                for (int i = 0; i < this.restrictions.GetCount(); i++)
                {
                    RestrictFilter restriction = ((RestrictFilter)(this.restrictions.GetItem(i)));
                    restriction.SetBasePath(path);
                }
            }
        }
        private ScriptNode node;
        private string keywordName = null;
        private CacheTag cache = null;
        private ObjectList catches = new ObjectList();
        private PropertyMap includes = new PropertyMap();
        /// <summary>
        /// Stays true while an info child supplied the info, which makes Run parse the request into
        /// _input. Run sets it to false when it has to make up a default info.
        /// </summary>
        private bool infoDeclared = true;
        public string AllowedMethod = "*";
        private string inlineScript = null;
        /// <summary>
        /// Holds only nested ScriptNode2 children collected by Visit. Their methods feed the info's
        /// method list.
        /// </summary>
        public ObjectList Children = new ObjectList();
        public string Language = null;
        private ObjectList restrictions = new ObjectList();
        private string methods = null;
        private EntityDefinition info = null;
        private FinallyElement finallyElement = null;
        private string scriptPath = null;
        private string pendingName = null;
        /// <summary>
        /// When set, these three delegates replace the default child walk, the default finally step
        /// and the default catch search.
        /// </summary>
        private RowHandler childHandler = null;
        private RowHandler finallyHandler = null;
        private RowPredicate exceptionHandler = null;
    }
}
