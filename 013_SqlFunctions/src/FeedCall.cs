using System;
using System.IO;

namespace SqlFunctions
{
	/// <summary> This class defines the mirorel:call keyword and its corresponding semantics.</summary>
	internal sealed class FeedCall:IDataBinding, IQueryVisitor, IEventListener
	{
        /// <summary>
        /// Catch children collected by Visit, in the order they were visited; HandleError tries
        /// them in this order, and SerializeDefault writes them into the generated processException
        /// method.
        /// </summary>
        protected internal ObjectList ExceptionHandlers;
        protected internal FormatTemplate ReturnParam;
        protected internal FormatTemplate PageParam;
        protected internal FormatTemplate PageSizeParam;
        /// <summary>
        /// Cleared by PrepareOperation and set by HandleChange when any record arrives; after the
        /// operation it decides between the last section (records were seen) and the else branch
        /// (none were).
        /// </summary>
        protected internal bool IsRunning;
        protected internal MirorelItem InputReference;
        protected internal FormatTemplate InputParam;
        protected internal MirorelItem MetaData;
        protected internal FormatTemplate MetaParam;
        protected internal FormatTemplate HttpMethodParam;
        protected internal ScriptNode ScriptContext;
        protected internal MirorelItem OutputMetaBag;
        protected internal MirorelItem OutputBag;
        protected internal MirorelItem ResponseBag;
        protected internal FormatTemplate OutputParam;
		/// <summary>The name of operation to invoke. </summary>
		public FormatTemplate OperationParam;
        protected internal FormatTemplate HttpHeadersParam;
        protected internal FormatTemplate PasswordParam;
        /// <summary>
        /// NeedsSave, HasInputReference, NeedsCommit and HasResponseBag record which pushes
        /// PrepareOperation made onto the context (callback, input, output and meta), so
        /// RunOperation's finally block pops only those.
        /// </summary>
        protected internal bool NeedsSave;
        protected internal bool HasInputReference;
        protected internal bool NeedsCommit;
        protected internal bool HasResponseBag;
        protected internal FormatTemplate UserParam;
        protected internal FormatTemplate AuthTokenParam;
        /// <summary>
        /// Raw comma-separated text of the ignoreprefix attribute; PrepareOperation splits it and
        /// sets the parts as values on the response bag.
        /// </summary>
        private string ignorePrefix;
        private string keywordName = null;
        protected internal string MetaKey = null;
        protected internal string OutputKey = null;
        protected internal FormatTemplate AuthTypeParam = null;
        protected internal FinallyElement FinallySection = null;
        private bool outputEnabled = false;
        /// <summary>
        /// When set, HandleChange only saves records through SaveFeedState until the operation
        /// ends; RunOperation then writes CacheUri into OperationBag under this name, marks the
        /// call Cached and runs HandleChange once on the response bag.
        /// </summary>
        public string CacheParamName = null;
        protected internal bool Cached = false;
        protected internal IDataBinding ElseBranch = null;
        /// <summary>
        /// Guards RunRecord so the first section runs once per operation; PrepareOperation resets
        /// it.
        /// </summary>
        protected internal bool FirstDone = false;
        protected internal string FeedName = null;
        protected internal FirstElement FirstSection = null;
        protected internal IDisplayFormatter Formatter = null;
        protected internal FormatTemplate FormatParam = null;
        protected internal bool NoPaging = false;
        /// <summary>
        /// One-based count of records seen by HandleChange in the current run, since it is
        /// incremented before use; it drives the paging window and the optional "_index" attribute.
        /// </summary>
        protected internal int RecordIndex = 0;
        protected internal LastClause LastSection = null;
        /// <summary>
        /// Copied from the script node in the constructor and passed to SetDepth at each Execute2.
        /// </summary>
        protected internal int NestingLevel = 1;
		/// <summary>
		/// Holds "_op" (the evaluated operation name), optionally "_index", and the cache
		/// attribute; PrepareOperation adds it as the first child of the response bag on every run.
		/// </summary>
		protected internal MirorelItem OperationBag = new MirorelItem("mirorel:call magicattrs", false,false);
        /// <summary>
        /// Prefix handed to NextFreeName to pick an unused item name for the meta bag; OutputPrefix
        /// below does the same for the response bag.
        /// </summary>
        public string MetaPrefix = "_meta";
        public IColumnMapper CurrentOperation = null;
        protected internal string ExtraName = null;
        public string OutputPrefix = "_out";
        protected internal int PageCount = 1;
        /// <summary>
        /// Stays -1 until PrepareOperation configures paging, which then sets 10 or a positive page
        /// size.
        /// </summary>
        protected internal int PageSize = -1;
        protected internal bool IsPaged = false;
        /// <summary>
        /// An error recorded by HandleError instead of being thrown at once; RunRecord's and
        /// RunOperation's finally blocks throw it later, so cleanup runs first.
        /// </summary>
        protected internal DetailedException PendingError = null;
        protected internal StreamWrapper Response = null;
        /// <summary>
        /// Layout built by SaveFeedState: index 0 is a snapshot of the output item taken on the
        /// first save, and each later entry is a copy of the header item at one record.
        /// </summary>
        protected internal ObjectList SavedFeedItems = null;
        protected internal string CacheUri = null;
        /// <summary>
        /// The context's auth token captured at preparation; RunOperation's finally block restores
        /// it, because an authtoken attribute replaces it for the duration of the call.
        /// </summary>
        private string savedAuthToken = null;
        /// <summary>
        /// Reused across runs; PrepareOperation fills it from the templates and adds it to the
        /// context, and RunOperation's finally removes it again if its operation field was set.
        /// </summary>
        private RequestSettings requestSettings = new RequestSettings();
        private FormatTemplate separatorParam = null;
        private string workingDirectory = null;
        private string fileBeingParsed = null;
        private FormatTemplate proxyHostParam = null;
        private FormatTemplate proxyPortParam = null;
        private FormatTemplate proxyUserParam = null;
        private FormatTemplate proxyPasswordParam = null;
        private FormatTemplate proxyAuthTypeParam = null;
        private FormatTemplate proxySslTypeParam = null;
        private FormatTemplate sslProtocolsParam = null;
        /// <summary>
        /// Optional delegates; when set, each replaces the matching default behaviour of RunFirst,
        /// RunLast, RunElse, RunChildren and HandleError.
        /// </summary>
        private RowHandler firstHandler = null;
        private RowHandler lastHandler = null;
        private RowHandler elseHandler = null;
        private RowHandler childrenHandler = null;
        private RowPredicate errorHandler = null;

		/// <summary>
		/// Returns the qualified keyword name computed in the constructor; it is used in every
		/// error message and in generated code.
		/// </summary>
		public System.String GetKeywordName()
		{
			System.String rsbparm_sval;
			System.String rsbparm_defval = this.keywordName;
			rsbparm_sval = rsbparm_defval;
			return rsbparm_sval;
		}

        #region CallKeyWord Compile


        /// <summary>
        /// Dispatches on the concrete builder type; any other builder is reported through
        /// Unsupported with this keyword's name.
        /// </summary>
        public void Serialize(CodeBuilder a)
		{

			if (a is DefaultCodeBuilder)
				SerializeDefault((DefaultCodeBuilder) a);
			else if (a is AspxCodeBuilder)
				SerializeAspx((AspxCodeBuilder) a);
			else if (a is JspCodeBuilder)
				SerializeJsp((JspCodeBuilder) a);
			else
				a.Unsupported(GetKeywordName());
		}

		/// <summary>
		/// Emits an Exec call around a constructor call that carries every template, followed by
		/// either an anonymous body with one overriding method per present section or null
		/// placeholders, and finally the current context name.
		/// </summary>
		private void SerializeDefault(DefaultCodeBuilder q)
		{
			if (this.ScriptContext != null)
				q.WriteSource(this.ScriptContext).NewLine();
			q.Write("MIRORELCallKeyWord.Exec(");
            // The argument order here is the order the generated constructor receives; adding a
            // parameter means changing this array and the generated side together.
            q.WriteConstructorCall("MIRORELCallKeyWord", new object[] { GetKeywordName(), this.OperationParam , this.InputParam , this.OutputParam , this.MetaParam , this.ReturnParam , this.FormatParam , this.FeedName , this.PageParam , this.ignorePrefix , this.UserParam , this.AuthTokenParam , this.HttpMethodParam , this.PasswordParam , this.separatorParam , this.HttpHeadersParam , this.AuthTypeParam , this.PageSizeParam , "getWorkingDirectory()", "getFileBeingParsed()", this.proxyHostParam , this.proxyPortParam , this.proxyUserParam , this.proxyPasswordParam , this.proxyAuthTypeParam , this.proxySslTypeParam , this.outputEnabled , this.sslProtocolsParam });

			ObjectList children = this.ScriptContext.L();
			// Any one of first, children, last, else or catch forces the body form; a call without
			// them uses the short form below.
			if (this.FirstSection != null || children.GetCount() > 0 || this.LastSection != null || this.ElseBranch != null || this.ExceptionHandlers.GetCount() > 0)
			{
				// Steps back one character over what WriteConstructorCall wrote, so the body can
				// be attached to that call.
				q.Backtrack(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				if (this.FirstSection != null)
				{
					// Each section method gets a fresh context name that is released after the
					// section is written, so nested sections never reuse an enclosing name.
					q.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(q.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					this.FirstSection.Serialize(q);
					q.Outdent().Write("}").NewLine();
					q.ReleaseContextName();
				}
				else
					q.Write("/*#, null#*/");
				if (children.GetCount() > 0)
				{
					q.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(q.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					IObjectHolder iterator = children.CreateIterator();
					while (iterator.IsDirty())
					{
						ScriptNode child = (ScriptNode) iterator.GetObject();
						IDataBinding binding = (IDataBinding) child.bzn;
						// Children whose node carries no binding are skipped.
						if (binding != null)
							binding.Serialize(q);
					}
					q.Outdent().Write("}").NewLine();
					q.ReleaseContextName();
				}
				else
					q.Write("/*#, null#*/");
				if (this.LastSection != null)
				{
					q.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(q.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
					this.LastSection.Serialize(q);
					q.Outdent().Write("}").NewLine();
					q.ReleaseContextName();
				}
				else
					q.Write("/*#, null#*/");
                if (this.ElseBranch != null)
                {
                    q.Write("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").Write(q.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
                    this.ElseBranch.Serialize(q);
                    q.Outdent().Write("}").NewLine();
                    q.ReleaseContextName();
                }
                else
                    q.Write("/*#, null#*/");
                if (this.ExceptionHandlers.GetCount() > 0)
                {
                    // The generated handler starts with caughtEx false, lets each catch keyword
                    // write its own test, then rethrows the incoming exception when none caught it
                    // and otherwise returns true.
                    q.Write("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException " + q.NextName("exr") + ", MIRORELIntContext ").Write(q.NewContextName()).Write(") throws MIRORELException {").NewLine().Indent();
                    q.Write("boolean ").Write(q.NextName("caughtEx")).Write(" = false").EndStatement();
                    q.Write("/*##if !OFFICE365#*/").NewLine();
                    for (int index = 0; index < this.ExceptionHandlers.GetCount(); index++)
                    {
                        CatchKeyword handler = (CatchKeyword) this.ExceptionHandlers.GetAt(index);
                        handler.Serialize(q);
                    }
                    q.Write("/*##endif#*/").NewLine();
                    q.Write("if(!").Write(q.CurrentName("caughtEx")).Write(") throw ").Write(q.CurrentName("exr")).EndStatement();
                    q.Write("return true").EndStatement();
                    q.Outdent().Write("}").NewLine().NewLine();
                    // Names are released in reverse order of NextName: caughtEx, then exr, then
                    // the context name.
                    q.ReleaseName("caughtEx");
                    q.ReleaseName("exr");
                    q.ReleaseContextName();
                }
                else
                    q.Write("/*#, null#*/");
                q.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
				q.Backtrack(1).Write("/*#, null, null, null, null, null#*/)");
			// The enclosing context name is always the last argument of Exec.
			q.Write(", ").Write(q.CurrentContextName()).Write(")").EndStatement();
        }

		/// <summary>
		/// A plain operation name is evaluated at compile time with a null context and quoted; a
		/// formatted one is emitted as an Eval of the template text. The output flag is written as
		/// lowercase true or false.
		/// </summary>
		private void SerializeAspx(AspxCodeBuilder q)
		{
			if (!this.OperationParam.IsFormatted())
				q.Write(q.CurrentContextName()).Write(".Call(\"").Write(this.OperationParam.Evaluate(null)).Write("\", " + this.outputEnabled.ToString().ToLower()).Write(")");
			else
				q.Write(q.CurrentContextName()).Write(".Call(").Write(q.CurrentContextName()).Write("Eval(").Write(this.OperationParam.ToString()).Write("), " + this.outputEnabled.ToString().ToLower()).Write(")");
			q.EndStatement();
        }

		/// <summary>
		/// Same emission as SerializeAspx, using lowercase call and eval for the Java target.
		/// </summary>
		private void SerializeJsp(JspCodeBuilder q)
		{
			if (!this.OperationParam.IsFormatted())
				q.Write(q.CurrentContextName()).Write(".call(\"").Write(this.OperationParam.Evaluate(null)).Write("\", " + this.outputEnabled.ToString().ToLower()).Write(")");
			else
				q.Write(q.CurrentContextName()).Write(".call(").Write(q.CurrentContextName()).Write("eval(").Write(this.OperationParam.ToString()).Write("), " + this.outputEnabled.ToString().ToLower()).Write(")");
			q.EndStatement();
        }
        #endregion

		/// <summary>
		/// Parses the node's attributes into templates and fields, then enforces the
		/// cross-attribute rules; any violation throws ParseFailure with the script context.
		/// </summary>
		public FeedCall(ScriptNode node):base()
		{
			IsRunning = false;
			ScriptContext = node;
			this.keywordName = CallKeywords.QualifiedName(node);
			NestingLevel = ScriptContext.I;

			// The working directory is used later to resolve the operation; the parsed file is
			// read again by ExecuteRequest.
			workingDirectory = ScriptContext.bzo.cap;
			fileBeingParsed = ScriptContext.bzo.cao;
			ExceptionHandlers = new ObjectList();
			// Meta output defaults to an item named "_meta"; a meta attribute replaces it.
			MetaParam = new FormatTemplate("_meta", ScriptContext);
			IObjectHolder attributes = node.bzh.CreateIterator();
			while (attributes.IsDirty())
			{
				TagAttribute attribute = (TagAttribute) attributes.GetObject();
				System.String pName = attribute.J();
				System.String pVal = attribute.y();
				// Attributes with empty values are skipped before any name check, so they never
				// raise the unknown-parameter error.
				if (MelmeTroUtils.IsEmpty(pVal))
				{
					continue;
				}
				// Any normalized name beginning with "op" selects the operation, so this test runs
				// before every other branch.
				if (MelmeTroUtils.NormalizeToken(pName).StartsWith("op"))
				{
                    OperationParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "in") || StringSlicer.t(pName, "input"))
				{
					InputParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "out") || StringSlicer.t(pName, "output"))
				{
					OutputParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "meta"))
				{
					MetaParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "return") || StringSlicer.t(pName, "diff"))
				{
					ReturnParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "format"))
				{
					FormatParam = new FormatTemplate(pVal, ScriptContext);
                }
                else if (StringSlicer.t(pName, "cache") || StringSlicer.t(pName, "save"))
                {
                    // The value must parse as an item name without either flag set; only its O
                    // part is kept as the feed name.
                    FieldInfo2 tfp = MelmeTroUtils.ParseItemName(pVal);
                    if (tfp == null || tfp.R || tfp.j)
                    {
                        throw new ParseFailure(this.GetKeywordName(), "Invalid attribute name in feed parameter of " + this.GetKeywordName() + " Name used :" + FeedName, ScriptContext);
                    }
                    FeedName = tfp.O;
                }
				else if (StringSlicer.t(pName, "page"))
				{
					PageParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "ignoreprefix"))
				{
					ignorePrefix = pVal;
                }
                else if (StringSlicer.t(pName, "user"))
                {
                    UserParam = new FormatTemplate(pVal, ScriptContext);
                }
                else if (StringSlicer.t(pName, "authtoken"))
                {
                    AuthTokenParam = new FormatTemplate(pVal, ScriptContext);
                }
				else if (StringSlicer.t(pName, "httpMethod"))
				{
					HttpMethodParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "password"))
				{
					PasswordParam = new FormatTemplate(pVal, ScriptContext);
				}
                else if (pName.StartsWith("sep"))
                {
                    // Any raw name starting with "sep" is accepted; this test is a plain
                    // StartsWith on the unnormalized name.
                    separatorParam = new FormatTemplate(pVal, ScriptContext);
                }
				else if (StringSlicer.t(pName, "http_headers"))
				{
					HttpHeadersParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "authtype"))
				{
					AuthTypeParam = new FormatTemplate(pVal, ScriptContext);
					// Literal values are checked now; formatted values can only be checked after
					// evaluation in PrepareOperation.
					if (!AuthTypeParam.IsFormatted() && (!StringSlicer.t(pVal, "basic") && !StringSlicer.t(pVal, "digest")))
					{
						throw new ParseFailure("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ScriptContext);
					}
				}
				else if (StringSlicer.t(pName, "pagesize"))
				{
					PageSizeParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "item"))
				{
					// The clash is caught only when in or out came before item; an in or out
					// attribute after item replaces the value item set.
					if (InputParam != null || OutputParam != null)
					{
						throw new ParseFailure(this.GetKeywordName(), "Either parameters in & out or parameter item can be specified, not both.", ScriptContext);
					}
					InputParam = new FormatTemplate(pVal, ScriptContext);
					OutputParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "proxyHost"))
				{
					proxyHostParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "proxyPort"))
				{
					proxyPortParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "proxyuser"))
				{
					proxyUserParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "proxyPassword"))
				{
					proxyPasswordParam = new FormatTemplate(pVal, ScriptContext);
				}
				else if (StringSlicer.t(pName, "proxyAuthType"))
				{
					proxyAuthTypeParam = new FormatTemplate(pVal, ScriptContext);
					// A formatted value skips the literal check; PrepareOperation validates it
					// after evaluation.
					if (proxyAuthTypeParam.IsFormatted())
						continue;
					if (!(StringSlicer.t(pVal, "basic") || StringSlicer.t(pVal, "digest")))
						throw new ParseFailure("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ScriptContext);
				}
				else if (StringSlicer.t(pName, "proxySSLType"))
				{
					proxySslTypeParam = new FormatTemplate(pVal, ScriptContext);
					// Normalized before the prefix test, so "automatic" passes through its "auto"
					// prefix.
					pVal = MelmeTroUtils.NormalizeToken(pVal);
					if (!(proxySslTypeParam.IsFormatted() || pVal.StartsWith("auto") || pVal.StartsWith("always") || pVal.StartsWith("never") || pVal.StartsWith("tunnel")))
						throw new ParseFailure("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", ScriptContext);
				}
                else if (StringSlicer.t(pName, "sslEnabledProtocols"))
                {
                    sslProtocolsParam = new FormatTemplate(pVal, ScriptContext);
                }
                else
				{
                    // Every attribute name not matched above is rejected.
                    throw new ParseFailure(this.GetKeywordName(), "Unknown keyword parameter " + pName + ".", ScriptContext);
				}
			}
			// CurrentOperation is still null here, so a call without an op attribute always fails.
			if (CurrentOperation == null && OperationParam == null)
			{
				throw new ParseFailure(this.GetKeywordName(), "The parameter op must be specified.", ScriptContext);
			}
            // A custom HTTP method needs an input item to send.
            if (HttpMethodParam != null && InputParam == null)
            {
                throw new ParseFailure("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", ScriptContext);
            }
            // All-or-none rule: user and password without authtype fail, as does any other partial
            // set; none of the three is allowed.
            if ((UserParam == null || PasswordParam == null || AuthTypeParam == null) && (UserParam != null || PasswordParam != null || AuthTypeParam != null))
			{
				throw new ParseFailure("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", ScriptContext);
            }
            // Same all-or-none rule for proxyuser, proxyPassword and proxyAuthType.
            if ((proxyUserParam == null || proxyPasswordParam == null || proxyAuthTypeParam == null) && (proxyUserParam != null || proxyPasswordParam != null || proxyAuthTypeParam != null))
            {
                throw new ParseFailure("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", ScriptContext);
            }
        }

        /// <summary>
        /// Static initializers run before the first instance is built, so the constructor can call
        /// QualifiedName on this scope.
        /// </summary>
        internal static KeywordScope CallKeywords = new KeywordScope("call", "mirorel:call", "api:call", "arc:call", new string[0]);

        /// <summary>
        /// Does nothing unless a feed name or active paging exists and the cache has not been
        /// filled yet. The first call inserts a meta snapshot at index 0; every call appends the
        /// current header item.
        /// </summary>
        protected internal void SaveFeedState(RequestContext net)
        {
            if ((FeedName == null && (!IsPaged || NoPaging)) || Cached)
                return;
            MirorelItem item;
            if (SavedFeedItems.GetCount() == 0)
            {
                item = new MirorelItem(GetKeywordName() + " saved feed - meta");
                item.CopyFrom(net.GetOutputItem(), false);
                SavedFeedItems.InsertAt(0, item);
            }
            try
            {
                item = new MirorelItem(GetKeywordName() + " saved_feed");
                item.CopyFrom(net.GetHeaderItem(), false);
                SavedFeedItems.Add(item);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Controls whether RunChildren passes the header item to the top callback and is emitted
        /// as the last argument of the generated Call.
        /// </summary>
        public void SetOutputEnabled(bool value)
        {
            outputEnabled = value;
        }

        /// <summary>
        /// Sets "operation" on the output item only while the formatter renders it; the finally
        /// block clears it even when the write fails.
        /// </summary>
        protected internal void WriteFormattedOutput(RequestContext net)
        {
            if (Formatter == null || Response == null)
                return;
            MirorelItem output = net.GetOutputItem();
            output.SetAttribute("operation", OperationBag.TryGetAttr("_op", true));
            try
            {
                string text = Formatter.wq(new RssItem(net.GetOutputItem()), null);
                if (!MelmeTroUtils.IsEmpty(text))
                    Response.Write(Utf8Encoder.xM(text));
            }
            catch (System.IO.IOException ex)
            {
                throw new DetailedException(GetKeywordName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ExceptionFormatter.L(ex));
            }
            finally
            {
                output.SetAttributeValues("operation", (ObjectList)null);
            }
        }

        /// <summary>
        /// Writes the formatter's header text; RunOperation calls it after the records have been
        /// processed.
        /// </summary>
        protected internal void WriteFeedFormatterOutput()
        {
            if (Formatter == null || Response == null)
                return;
            try
            {
                string header = Formatter.GetHeader();
                if (!MelmeTroUtils.IsEmpty(header))
                    Response.Write(Utf8Encoder.xM(header));
            }
            catch (System.IO.IOException)
            {
                throw new DetailedException(GetKeywordName(), "Unable to write feed formatter output to template stream.");
            }
        }

        /// <summary>
        /// Brackets the call with NotifyBegin and NotifyEnd at this node's depth; a
        /// DetailedException is reported to the context and then rethrown.
        /// </summary>
        public void Execute2(RequestContext net)
        {
            net.SetDepth(NestingLevel);
            net.NotifyBegin(this);
            try
            {
                try
                {
                    RunOperation(this, net);
                }
                catch (DetailedException ex)
                {
                    net.ReportError(this, ex);
                    throw;
                }
            }
            finally
            {
                net.NotifyEnd(this);
            }
        }

        /// <summary>
        /// Static driver for one run. Preparation and formatted output come first, then the
        /// records, then the last or else section, then caching, and the finally block always
        /// restores the context.
        /// </summary>
        public static void RunOperation(FeedCall call, RequestContext net)
        {
            try
            {
                call.PrepareOperation(net);
                call.WriteFormattedOutput(net);
                try
                {
                    // A return attribute routes through ExecuteRequest, which runs the script file
                    // into a cache file instead of replaying the operation directly.
                    if (call.ReturnParam != null)
                    {
                        call.ExecuteRequest(net);
                    }
                    else
                    {
                        if (call.IsPaged)
                            call.BeginOperation(net);
                        // The resolved operation is replayed with this call registered as the
                        // context's callback by PrepareOperation.
                        if (!call.NoPaging)
                            call.CurrentOperation.Replay(net, false);
                    }
                }
                catch (BreakOutsideLoopException)
                {
                }
                catch (DetailedException ex)
                {
                    call.HandleError(ex, net);
                }
                catch (System.Exception ex)
                {
                    // The evaluated operation name goes into the message when present; for
                    // example, op "x" gives "Operation x failed with the error: ...".
                    string op = call.OperationBag.TryGetAttr("_op", true);
                    if (op == null)
                        op = "";
                    else
                        op += " ";
                    throw new ParseFailure(call.GetKeywordName(), "Operation " + op + "failed with the error: " + ExceptionFormatter.L(ex), call.ScriptContext);
                }
                call.WriteFeedFormatterOutput();
                try
                {
                    // After a stored error neither section runs. RunLast runs when a record was
                    // seen; RunElse when none was.
                    if (call.PendingError == null)
                    {
                        if (call.IsRunning)
                            call.RunLast(net);
                        if (!call.IsRunning)
                            call.RunElse(net);
                    }
                }
                catch (DetailedException ex)
                {
                    call.HandleError(ex, net);
                }
                // The cache is saved only when a feed name or active paging exists and no error is
                // pending.
                if (!((call.FeedName == null && (!call.IsPaged || call.NoPaging)) || call.PendingError != null))
                {
                    call.SaveFeedCache(net);
                }
                if (call.CacheParamName != null)
                {
                    call.OperationBag.SetAttr(call.CacheParamName, call.CacheUri);
                    call.Cached = true;
                    call.HandleChange(net, call.ResponseBag);
                }
            }
            finally
            {
                // Each pop is guarded by the flag PrepareOperation set at the matching push, so a
                // failure partway through preparation pops only what was pushed.
                if (call.NeedsSave)
                    net.PopCallback();
                if (call.HasInputReference)
                    net.PopRequestItem();
                if (call.HasResponseBag)
                    net.PopHeaderItem();
                if (call.OutputKey != null)
                    net.GetItems().Remove(call.OutputKey);
                if (call.MetaKey != null)
                    net.GetItems().Remove(call.MetaKey);
                if (call.NeedsCommit)
                    net.PopOutputItem();
                // Restores the auth token that an authtoken attribute may have replaced.
                net.bol.P = call.savedAuthToken;
                if (call.requestSettings.r != null)
                    net.RemoveItem(call.requestSettings);
                // During the run the output and meta names point at the wrapper bags, so here they
                // are rebound to the plain result bags the script sees afterwards.
                if (call.OutputParam != null && call.OutputBag != null)
                {
                    string itemName = MelmeTroUtils.ToItemName(call.OutputParam.Evaluate(net));
                    net.GetItems().y(itemName, call.OutputBag);
                }
                if (call.MetaParam != null && call.OutputMetaBag != null)
                {
                    string itemName = MelmeTroUtils.ToItemName(call.MetaParam.Evaluate(net));
                    net.GetItems().y(itemName, call.OutputMetaBag);
                }
                // Thrown last, after all context cleanup.
                if (call.PendingError != null)
                    throw call.PendingError;
            }
        }

        /// <summary>
        /// Runs the first section through the delegate when present, else through the FirstSection
        /// element.
        /// </summary>
        protected internal void RunFirst(RequestContext net)
		{
			if (firstHandler != null)
				firstHandler(net);
            else if (FirstSection != null)
                FirstSection.Execute2(net);
        }
		/// <summary>
		/// Runs the last section through the delegate when present, else through the LastSection
		/// element.
		/// </summary>
		protected internal void RunLast(RequestContext net)
		{
			if (lastHandler != null)
				lastHandler(net);
            else if (LastSection != null)
                LastSection.Execute2(net);
        }
		/// <summary>
		/// Runs the else branch through the delegate when present, else through ElseBranch.
		/// </summary>
		protected internal void RunElse(RequestContext net)
		{
			if (elseHandler != null)
				elseHandler(net);
            else if (ElseBranch != null)
                ElseBranch.Execute2(net);
        }
		/// <summary>
		/// Default path executes each child binding in list order, skipping nodes without a
		/// binding, then forwards the header item to the top callback when output is enabled.
		/// </summary>
		protected internal void RunChildren(RequestContext net)
		{
			if (childrenHandler != null)
			{
				childrenHandler(net);
			}
			else
			{
				if (ScriptContext != null)
				{
					ObjectList lst = ScriptContext.L();
					for (int index = 0; index < lst.GetCount(); index++)
					{
						ScriptNode tfbzo = (ScriptNode)lst.GetItem(index);
						IDataBinding val = (IDataBinding)tfbzo.bzn;
						if (val != null)
						{
							val.Execute2(net);
						}
					}
				}
				if (outputEnabled)
				{
					net.CallTopCallback(net.GetHeaderItem());
				}
			}
        }

        /// <summary>
        /// Per-record entry. It counts the record and marks the call as running before any filter,
        /// so skipped records still select the last section over the else branch.
        /// </summary>
        public void HandleChange(RequestContext net, MirorelItem item)
        {
            this.RecordIndex++;
            IsRunning = true;
            // Paging keeps records in the window (PageCount-1)*PageSize < RecordIndex <=
            // PageCount*PageSize. With PageCount 2 and PageSize 10, records 11 to 20 run and all
            // others return here.
            if (IsPaged && !(this.RecordIndex > (this.PageCount - 1) * PageSize && !(this.RecordIndex > this.PageCount * PageSize)))
                return;
            if (item == null)
                return;
            // With a cache name and no cache yet, the record is only saved; otherwise it runs.
            if (CacheParamName != null && !this.Cached)
                SaveFeedState(net);
            else
                RunRecord(net, item);
        }

        /// <summary>
        /// Runs one record with the item as both input and output. A BreakException ends only this
        /// record, and a DetailedException goes to HandleError.
        /// </summary>
        protected internal void RunRecord(RequestContext net, MirorelItem item)
        {
            // The "_index" attribute is set only when feature flag 10 is on.
            if (FeatureFlags.V(10))
            {
                OperationBag.SetAttr("_index", this.RecordIndex.ToString());
            }
            try
            {
                try
                {
                    net.SetInput(item);
                    net.SetOutput(item);
                    // The first section runs before the children of the first record that reaches
                    // this point; FirstDone keeps it from repeating.
                    if (!FirstDone)
                        RunFirst(net);
                    FirstDone = true;
                    RunChildren(net);
                    if (Formatter != null && Response != null)
                        WriteFormattedRecord(item);
                    // Runs after the children, so the saved snapshot includes their changes.
                    SaveFeedState(net);
                }
                catch (BreakException)
                {
                }
                catch (DetailedException ex)
                {
                    HandleError(ex, net);
                }
            }
            finally
            {
                // The nested finally makes the cleanup below run even if the finally section
                // throws.
                try
                {
                    if (FinallySection != null)
                        FinallySection.Execute2(net);
                }
                finally
                {
                    // Attributes are cleared unless the context's bol flag is set and feature flag
                    // 40 is off.
                    if (!(net.bol != null && net.bol.bin && !FeatureFlags.V(40)))
                        item.ClearAttr("*");
                    // These pops pair with the SetInput and SetOutput calls at the start of the
                    // record.
                    net.PopRequestItem();
                    net.PopHeaderItem();
                    // The stored error is cleared before it is thrown, so RunOperation's finally
                    // does not throw it a second time.
                    if (PendingError != null)
                    {
                        DetailedException error = PendingError;
                        PendingError = null;
                        throw error;
                    }
                }
            }
        }

        /// <summary>
        /// Formats a duplicate of the item, so the formatter works on its own copy of the record.
        /// </summary>
        protected internal void WriteFormattedRecord(MirorelItem item)
        {
            if (Formatter == null || Response == null)
                return;
            try
            {
                string text = Formatter.FormatValue(new RssItem(MirorelItem.Duplicate(item, false)));
                if (!MelmeTroUtils.IsEmpty(text))
                    Response.Write(Utf8Encoder.xM(text));
            }
            catch (System.IO.IOException ex)
            {
                throw new DetailedException(GetKeywordName(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ExceptionFormatter.L(ex));
            }
        }

        /// <summary>
        /// A custom error delegate decides alone. Otherwise catch children are tried in order and
        /// the first that reports caught stops the loop; an uncaught error is stored in
        /// PendingError. The default path always returns true.
        /// </summary>
        protected internal bool HandleError(DetailedException error, RequestContext net)
        {
            if (errorHandler != null)
                return errorHandler(error, net);
            bool caught = false;
            try
            {
                for (int index = 0; index < ExceptionHandlers.GetCount(); index++)
                {
                    CatchKeyword handler = (CatchKeyword)ExceptionHandlers.GetAt(index);
                    handler.SetError(error);
                    handler.Execute2(net);
                    caught = handler.IsCaught();
                    if (caught)
                        break;
                }
            }
            catch (DetailedException ex)
            {
                PendingError = ex;
            }
            if (!caught)
                PendingError = error;
            return true;
        }

		/// <summary>
		/// Resets all per-run state, then turns every template into context state. The order
		/// matters: request settings are added before the callback and named bags, and the input,
		/// output and meta pushes come last so their flags are set only after everything else
		/// succeeded.
		/// </summary>
		protected internal void PrepareOperation(RequestContext net)
		{
			FirstDone = false;
			IsRunning = false;
			PendingError = null;
            this.RecordIndex = 0;
			HasResponseBag = false;
			HasInputReference = false;
			NeedsCommit = false;
            this.NeedsSave = false;
            savedAuthToken = net.bol.P;

            string operation = OperationParam.Evaluate(net);
			try
			{
                OperationBag.SetAttribute("_op", operation);
                // Resolution failures are rethrown as ParseFailure with the operation name and the
                // underlying message.
                CurrentOperation = MelmeTroUtils.ResolveUrlResource(net, workingDirectory, operation);
			}
			catch (DetailedException ee)
			{
				throw new ParseFailure(this.GetKeywordName(), "Unable to load the operation " + operation + "." + ee.GetMessage(), ScriptContext);
			}

            // A cache name without a feed name uses the feed name "feed", which also enables feed
            // saving.
            if (this.CacheParamName != null && this.FeedName == null)
            {
                this.FeedName = "feed";
            }

            requestSettings.r = OperationParam.Evaluate(net);
            savedAuthToken = net.bol.P;

            if (UserParam != null)
            {
                requestSettings.x = UserParam.Evaluate(net);
            }
            if (PasswordParam != null)
            {
                requestSettings.H = PasswordParam.Evaluate(net);
            }
            if (AuthTokenParam != null)
            {
                requestSettings.A = AuthTokenParam.Evaluate(net);
                // The token is also placed on the context for the call's duration; RunOperation's
                // finally restores the saved one.
                net.bol.P = requestSettings.A;
            }
            if (HttpMethodParam != null)
            {
                requestSettings.v = HttpMethodParam.Evaluate(net);
            }
            if (AuthTypeParam != null)
            {
                string sc = AuthTypeParam.Evaluate(net);
                // Formatted values are checked here after evaluation: basic maps to 0, digest to
                // 1, anything else fails.
                if (StringSlicer.t(sc, "basic"))
                    requestSettings.F = 0;
                else if (StringSlicer.t(sc, "digest"))
                    requestSettings.F = 1;
                else
                    throw new ParseFailure("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ScriptContext);
            }
            if (HttpHeadersParam != null)
            {
                requestSettings.n = HttpHeadersParam.Evaluate(net);
            }
            if (proxyHostParam != null)
            {
                requestSettings.P = proxyHostParam.Evaluate(net);
            }
            if (proxyPortParam != null)
            {
                requestSettings.g = MelmeTroUtils.ParseIntOrZero(proxyPortParam.Evaluate(net));
            }
            if (proxyUserParam != null)
            {
                requestSettings.U = proxyUserParam.Evaluate(net);
            }
            if (proxyPasswordParam != null)
            {
                requestSettings.W = proxyPasswordParam.Evaluate(net);
            }
            if (proxyAuthTypeParam != null)
            {
                string sc = proxyAuthTypeParam.Evaluate(net);
                if (StringSlicer.t(sc, "basic"))
                    requestSettings.biy = 0;
                else if (StringSlicer.t(sc, "digest"))
                    requestSettings.biy = 1;
                else
                    throw new ParseFailure("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ScriptContext);
            }
            if (proxySslTypeParam != null)
            {
                string pType = proxySslTypeParam.Evaluate(net);
                pType = MelmeTroUtils.NormalizeToken(pType);
                // The normalized value is matched by prefix: auto is 0, always is 1, never is 2,
                // tunnel is 3.
                if (pType.StartsWith("auto"))
                    requestSettings.biz = 0;
                else if (pType.StartsWith("always"))
                    requestSettings.biz = 1;
                else if (pType.StartsWith("never"))
                    requestSettings.biz = 2;
                else if (pType.StartsWith("tunnel"))
                    requestSettings.biz = 3;
                else
                    throw new ParseFailure("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", ScriptContext);
            }
            if (net.bol != null)
            {                
                // SSL protocols default to the context's setting; an sslEnabledProtocols attribute
                // overrides it.
                requestSettings.bja = net.bol.S;
            }
            if (sslProtocolsParam != null)
            {
                requestSettings.bja = MelmeTroUtils.ParseSslProtocols(sslProtocolsParam.Evaluate(net));
            }

            // set HTTP options
            net.AddItem(requestSettings);

            // A page attribute enables paging only when it evaluates to an integer; a positive
            // page count sets PageSize to 10 or to a positive page size.
            if (PageParam != null)
            {
                string temp = PageParam.Evaluate(net);
                if (MelmeTroUtils.IsInteger(temp))
                {
                    this.PageCount = MelmeTroUtils.ParseIntOrZero(temp);
                    if (this.PageCount > 0)
                    {
                        PageSize = 10; // default
                        if (PageSizeParam != null)
                        {
                            string psize = PageSizeParam.Evaluate(net);
                            int spsize = MelmeTroUtils.ParseIntOrZero(psize);
                            if (spsize > 0)
                            {
                                PageSize = spsize;
                            }
                        }
                    }
                    IsPaged = true;
                }
            }
            // A pagesize attribute always enables paging. A missing or non-integer page counts as
            // page 1, and a non-positive size becomes 10; for example pagesize "25" without page
            // gives records 1 to 25.
            if (PageSizeParam != null)
            {
                string temp = PageParam != null ? PageParam.Evaluate(net) : "1";
                if (MelmeTroUtils.IsInteger(temp))
                {
                    this.PageCount = MelmeTroUtils.ParseIntOrZero(temp);
                }
                else
                {
                    this.PageCount = 1;
                }
                string psize = PageSizeParam.Evaluate(net);
                int spsize = MelmeTroUtils.ParseIntOrZero(psize);
                if (spsize > 0)
                {
                    PageSize = spsize;
                }
                else
                {
                    PageSize = 10;
                }
                IsPaged = true;
            }

            if (FormatParam != null)
            {
                // The format attribute selects a formatter from the context's providers; without
                // it nothing is written to the response stream.
                Formatter = net.FindProvider(FormatParam.Evaluate(net));
            }

            // Registers this call to receive records during replay; NeedsSave marks the push for
            // RunOperation's finally.
            net.SetCallback(this);
			this.NeedsSave = true;

			Response = net.GetSource();
            // Fresh names keep nested calls from sharing response or meta bags.
            OutputKey = net.NextFreeName(OutputPrefix);
            ResponseBag = net.GetOrAddItem(OutputKey);
            if (ignorePrefix != null)
            {
                ObjectList magicAttrs = MelmeTroUtils.SplitTrimmed(ignorePrefix, ",");
                if (magicAttrs.GetCount() > 0)
                    ResponseBag.SetValues(magicAttrs);
            }
            // The bag is emptied and refilled on every run, so children from an earlier run never
            // remain.
            ResponseBag.ClearChildren();
            ResponseBag.AddChild(OperationBag);
            MetaKey = net.NextFreeName(this.MetaPrefix);
            MetaData = net.GetOrAddItem(MetaKey);
            if (InputParam != null)
            {
                // Each listed item must exist. They are walked from last to first, so for a key
                // present in several items, the first-listed item is applied last.
                ObjectList itemNames = MelmeTroUtils.SplitTrimmed(InputParam.Evaluate(net), null);
                InputReference = new MirorelItem(GetKeywordName() + " input_reference");
                for (int i1 = itemNames.GetCount() - 1; i1 >= 0; --i1)
                {
                    MirorelItem item = net.TryGetItem((System.String)itemNames.GetAt(i1));
                    if (item == null)
                    {
                        throw new ParseFailure(this.GetKeywordName(), "Item " + InputParam.Evaluate(net) + " used as an input item does not exist.", ScriptContext);
                    }
                    ObjectList ptNames = item.ResolveAllValues("*", true);
                    int i2 = 0;
                    while (i2 < ptNames.GetCount())
                    {
                        System.String key = (System.String)ptNames.GetAt(i2);
                        ObjectList val = item.FindValues(key, true);
                        InputReference.SetAttributeValues(key, val);
                        ++i2;
                    }
                }
            }
            // While running, the output name points at the response bag, which holds the output
            // bag as a child; RunOperation's finally rebinds the name to the output bag.
            if (OutputParam != null)
            {
                System.String newitemref = MelmeTroUtils.ToItemName(OutputParam.Evaluate(net));
                OutputBag = net.GetOrAddItem(newitemref);
                ResponseBag.AddChild(OutputBag);
                net.GetItems().y(newitemref, ResponseBag);
            }
            // Meta output follows the same rebinding pattern as the output item, using the meta
            // bag.
            if (MetaParam != null)
            {
                System.String newitemref = MelmeTroUtils.ToItemName(MetaParam.Evaluate(net));
                OutputMetaBag = net.GetOrAddItem(newitemref);
                MetaData.AddChild(OutputMetaBag);
                net.GetItems().y(newitemref, MetaData);
            }

            // Feed saving and paging share a fresh list, and the cache URI is built from feed
            // name, operation and query.
            if (FeedName != null || IsPaged)
            {
                SavedFeedItems = new ObjectList();
                // Cache key is feed/operation, plus the request query string appended with ? or &,
                // URL-encoded under the in-memory cache scheme. Example: feed "f", op "x.mirorel",
                // query "a=1" become the encoded form of "f/x.mirorel?a=1".
                CacheUri = FeedName + "/" + OperationParam.Evaluate(net);
                string query = MelmeTroUtils.BuildQueryString(net.GetRequestItem());
                if (!query.Equals(""))
                {
                    int pos;
                    // If the operation already contains '?', the query is appended with '&'
                    // instead.
                    pos = CacheUri.IndexOf('?');
                    CacheUri = CacheUri + (pos == -1 ? "?" : "&") + query;
                }
                CacheUri = "rsbcache://local/mem/" + MelmeTroUtils.EncodeForUrl(CacheUri);
            }

            if (InputReference != null)
            {
                net.SetInput(InputReference);
                HasInputReference = true;
            }
            if (ResponseBag != null)
            {
                net.SetOutput(ResponseBag);
                HasResponseBag = true;
            }
            if (MetaData != null)
            {
                net.SetMeta(MetaData);
                NeedsCommit = true;
            }
            // The request item is always added last among the response bag's children.
            ResponseBag.AddChild(net.GetRequestItem());
        }
        protected internal void BeginOperation(RequestContext net)
        {
        }
		/// <summary>
		/// Runs the parsed file through a FeedCache that writes to the return path without output,
		/// then copies each result into the response bag starting from index 1. Each result is
		/// passed to the callback and its attributes are cleared before the next one.
		/// </summary>
		protected internal void ExecuteRequest(RequestContext net)
		{
			FeedCache m = new FeedCache(MelmeTroUtils.TryReadText(fileBeingParsed), OperationParam.Evaluate(net));
			m.mode = FeedCache.ModeNone;
			m.cacheMode = FeedCache.CacheToFile;
			m.fileName = MelmeTroUtils.ResolvePath(net, ReturnParam.Evaluate(net));
			m.suppressOutput = true;
			m.ExecuteAll(net);
			for (int i = 1; i < m.GetCount() ; ++i)
			{
				ResponseBag.CopyFrom(m.GetItem(i), false);
				net.CallCallback(ResponseBag);
				ResponseBag.ClearAttr("*");
			}
		}
		/// <summary>
		/// Records catch, else, first, last and finally children and passes each to
		/// ScriptContext.g. A repeated else, first or last replaces the earlier one; only a second
		/// finally is an error.
		/// </summary>
		public  void Visit(ScriptNode node)
		{
			if (node.bzn is CatchKeyword)
			{
				ScriptContext.g(node);
				ExceptionHandlers.AddItem(node.bzn);
			}
			else if (node.bzn is ElseBlock)
			{
				ScriptContext.g(node);
				ElseBranch = (ElseBlock) node.bzn;
			}
			else if (node.bzn is FirstElement)
			{				
                ScriptContext.g(node);
                FirstSection = (FirstElement)node.bzn;
            }
			else if (node.bzn is LastClause)
			{
				ScriptContext.g(node);
                LastSection = (LastClause)node.bzn;
            }
			else if (node.bzn is FinallyElement)
			{
				if (FinallySection == null)
				{
					FinallySection = (FinallyElement) node.bzn;
				}
				else
				{
					throw new ParseFailure(KeywordScope.Qualify(GetKeywordName(), "script"), KeywordScope.Qualify(GetKeywordName(), "finally") + " can not be repeated within a " + KeywordScope.Qualify(GetKeywordName(), "script") + " section.", ScriptContext);
				}
				ScriptContext.g(node);
			}
		}
		/// <summary>
		/// Only a named feed is stored: its parsed name maps to CacheUri in the "_feeds" item, and
		/// the saved list is stored under CacheUri.
		/// </summary>
		protected internal void SaveFeedCache(RequestContext net)
		{
			if (FeedName != null)
			{
				FieldInfo2 tfparms = MelmeTroUtils.ParseItemName(FeedName);
				MirorelItem m = net.GetOrAddItem("_feeds");
				m.TrySetAttr(tfparms.N, CacheUri);
                net.boj.y(CacheUri, SavedFeedItems);
			}
        }
    }
}
