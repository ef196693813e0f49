/*
 * Runs another script, taken from a template path or from inline template data, in a child request
 * context and routes its output. The constructor reads the attributes and requires template or
 * templatedata; SetElseBranch collects catch and finally children. Render resolves the script and
 * creates the child context with an output stream chosen by saveas, to and onerror. It then shares
 * request state, global variables, input and output items, runs the script, and copies any
 * buffered bytes to the parent output or to an attribute. Errors from the run go to the catch
 * handlers, the finally body always runs, and an unhandled error is rethrown after it.
 */
using System;


namespace SqlFunctions
{
	/// <summary>
	/// This <code>K_Render</code> call the 'data service processor' to execute the request
	/// and return the data.
	/// </summary>
	sealed class RenderKeyword : IDocumentVisitor, IExpressionVisitor, IRowWriter
	{
		ElementNode element;
		AttributeValue input;
		AttributeValue output;
		AttributeValue target;

		string name = null;
		AttributeValue template = null;
		AttributeValue templateData = null;
		AttributeValue saveAs = null;

		internal FinallyElement FinallyScript = null;        // must be informal access

		ValueList catchHandlers = new ValueList();

		/// <summary>
		/// This holds the message SetElseBranch records for a child that is neither catch nor
		/// finally. The constructor throws it if it is already set.
		/// </summary>
		string parseError = null;

		/// <summary>
		/// Holds an unhandled LogException from the run until the finally body has executed. It is
		/// then cleared and thrown.
		/// </summary>
		LogException pendingError = null;

		/// <summary>
		/// There is one instance per keyword. It is added to every render's _input item and is used
		/// when expanding the template path.
		/// </summary>
		AttributeItem inputItem = new AttributeItem("mirorel:render input item");
		//members take from the attributes
		string onError = null;
		string basePath = null;
		bool runLocal = true; //for LOCATION =local, always runlocal=true, for LOCATION=server, default runlocal=false
		RowCallback finallyCallback = null;

		RowPredicate catchCallback = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node"> the XML element</param>
		public RenderKeyword(ElementNode node)
		{
			element = node;
			name = Info.ResolveName(node);
			this.basePath = element.cgq.w;

			catchHandlers = new ValueList();

			IValueSource attributes = node.cgh.x();
			while (attributes.YO())
			{
				AttributeNode attribute = (AttributeNode)attributes.Yi();
				string attrName = attribute.J();
				string attrValue = attribute.q();

				if (StringUtil2.J(attrName, "templatedata"))
				{
					templateData = new AttributeValue(attrValue, element);
				}
				else if (StringUtil2.J(attrName, "in") || StringUtil2.J(attrName, "input"))
				{
					input = new AttributeValue(attrValue, element);
				}
				else if (StringUtil2.J(attrName, "out") || StringUtil2.J(attrName, "output"))
				{
					output = new AttributeValue(attrValue, element);
				}
				else if (StringUtil2.J(attrName, "to"))
				{
					target = new AttributeValue(attrValue, element);
				}
				else if (StringUtil2.J(attrName, "saveas"))
				{
					saveAs = new AttributeValue(attrValue, element);
				}
				else if (attrName.StartsWith("runlocal"))
				{
					// Matched with a case-sensitive StartsWith, unlike the lowercase prefix tests.
					// Only "true" or "1", in any case, gives true.
					runLocal = attrValue.ToLower().Equals("true")
						|| attrValue.ToLower().Equals("1");
				}
				else if (StringUtil2.J(attrName, "onerror"))
				{
					onError = attrValue;
				}
				else if (attrName.ToLower().StartsWith("template"))
				{
					// "templatedata" is tested earlier as an exact name, otherwise this prefix
					// match would take it as a template.
					template = new AttributeValue(attrValue, element);
				}
				else
				{
					throw new ScriptException(this.GetName(), "Unknown keyword parameter " + attrName + ".", element);
				}
			}

			// verify the attributes, the template is required
			if (template == null && templateData == null) {
				// At least one of the two is required. When both are given, ResolveScript uses
				// templatedata.
				throw new ScriptException(this.GetName(), "The parameter template must be specified.", element);
			}

			if (parseError != null) {
				throw new ScriptException(this.GetName(), parseError, element);
			}
		}

		public void Visit(RequestContext context)
		{
			// setting debugger script item
			context.eG(element.P);

			// setting debugger script item
			context.o(this);
			try
			{
				Render(this, context);
			}
			catch (LogException ex)
			{
				context.F((IDocumentVisitor)this, ex); //rethrow the MIRORELException
				throw;
			}
			finally
			{
				context.G(this);
			}
		}

		public static void Render(RenderKeyword keyword, RequestContext context)
		{
			RequestContext parent = context;
			RequestContext child = null;

			StreamWrapper stream = null;
			try
			{
				IValueHolder script = keyword.ResolveScript(context);
				
				// Each run adds its run info to context.bwj.c before starting and removes it
				// afterwards. Once its l() count exceeds 200, the render is refused.
				if (context.bwj.c.l() > 200) //too many script redirections
					throw new ScriptException(keyword.GetName(), "Unable to render template because scripts circular references.", keyword.element);

				if (keyword.saveAs != null)
				{
					string baseDir = keyword.basePath;
					// The saveas path is resolved against the element's base path. Only
					// FileNotFoundException is converted to a ScriptException; other errors
					// propagate.
					string path = TextUtil2.r(context, baseDir, keyword.saveAs.a(context)); // file path of actual output
					try
					{
						stream = new FileSink(path);
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new ScriptException(keyword.GetName(), "Unable to render template because: " + ex.Message + ".", keyword.element);
					}

					child = context.e(keyword, null, stream);	// dumping the report into the output file
				}
				else
				{
					// A target, or an onerror value matched by StringUtil.st against "clear",
					// buffers output in a ByteSink. That output is copied only after Run returns
					// normally, so a failed run adds nothing to the parent. Otherwise the child
					// writes straight to parent.JD().
					if (keyword.target != null || (keyword.onError != null && StringUtil.st(keyword.onError, "clear"))) 
					{
						stream = new ByteSink();
						child = context.e(keyword, null, stream); //only prepare the data
					}
					else
 						child = context.e(keyword, null, parent.JD()); // dumping the report into the default output stream
				}
				// The child shares the parent's bwj and L. Each global variable named in bwj.bqs
				// that has a non-null value in the parent's bwl is copied into the child's bwl.
				child.bwj = parent.bwj;
				child.L = parent.L;

				//inherit the global variable
				for (int index = 0; index < child.bwj.bqs.T(); ++index)
				{
					string variable = (string)parent.bwj.bqs.S(index);
					if (parent.bwl.W(variable) != null)
					{
						child.bwl.o(variable, parent.bwl.W(variable));
					}
				}
				// The child's _input item receives inputItem first, then each item named by the
				// input attribute in order. A name with no item stops the render.
				AttributeItem inputs = child.d("_input");
				inputs.AddChild(keyword.inputItem);

				if (keyword.input != null)
				{
					ValueList names = TextUtil2.mR(StringUtil.Xu(keyword.input.a(context)), null);
					for (int index = 0; index < names.T(); ++index)
					{
						AttributeItem inItem = context.eb((string)names.J(index));
						if (inItem == null)
						{
							throw new ScriptException(keyword.GetName(), "Item " + (string)names.J(index) + " used as an input item does not exist.", keyword.element);
						}
						inputs.AddChild(inItem);
					}
				}

				if (keyword.output != null)
				{
					//split the output item
					ValueList names = TextUtil2.mR(StringUtil.Xu(keyword.output.a(context)), null);
					for (int index = 0; index < names.T(); ++index)
					{
						// Each named output item is found in the parent and registered in the
						// child's bwl under its own Name.
						AttributeItem outItem = parent.J((string)names.J(index));
						child.bwl.o(outItem.Name, outItem);
					}
				}
				context.bwj.c.d(script.GetRunInfo());
				try
				{
					try
					{
						script.Run(child);
						// Only a ByteSink needs copying afterwards; a FileSink or the parent
						// stream already received the output. Empty output is not copied.
						if (stream is ByteSink)
						{
							byte[] bytes = ((ByteSink)stream).b();
							try
							{
								if (bytes != null && bytes.Length > 0)
								{
									if (keyword.target == null)
									{
										parent.JD().Write(bytes);
									}
									else
									{
										string attrName = keyword.target.a(context);
										// A target such as "out.body" selects item out through
										// context.J and attribute body. A target with no dot, or
										// whose only dot is first, uses the current item from
										// context.l() with the whole text as the attribute name.
										int dot = attrName.IndexOf('.');
										AttributeItem targetItem = null;
										if (dot > 0)
										{
											targetItem = context.J(StringUtil2.U(attrName, 0, dot));
											attrName = StringUtil2.d(attrName, dot + 1);
										}
										else
										{
											targetItem = context.l();
										}
										targetItem.SetAttr(attrName, ByteConverter.n(bytes));
									}
								}
							}
							catch (System.Exception ex)
							{
								throw new ScriptException(keyword.GetName(), ExceptionFormatter.T(ex), keyword.element);
							}
						}
					}
					catch (BreakException)
					{
					}
					catch (LogException ex)
					{
						// A BreakException ends the run quietly. For a LogException, an error
						// thrown by a catch handler replaces it as the pending error, and if no
						// handler catches it the original error becomes pending.
						bool handled = false;
						try
						{
							handled = keyword.TryHandleError(ex, context);
						}
						catch (LogException inner)
						{
							keyword.pendingError = inner;
							handled = true;
						}
						if (!handled) {
							keyword.pendingError = ex;
						}
					}
				}
				finally
				{
					// The run info is removed even when the run failed, keeping the nesting count
					// in step.
					context.bwj.c.x();

					try
					{
						keyword.ExecuteBody(context);
					}
					finally
					{
						// The field is cleared before throwing, so the next render through this
						// keyword starts without a stale error.
						if (keyword.pendingError != null) {
							LogException error = keyword.pendingError;
							keyword.pendingError = null;
							throw error;
						}
					}
				}
			}
			finally
			{
				// make sure the output stream is closed
				if (stream != null)
				{
					try
					{
						// The stream is closed in the outer finally on every path. An IOException
						// on close is ignored.
						stream.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		protected internal void ExecuteBody(RequestContext context)
		{
			// A callback, when set, is used instead of the parsed finally element.
			if (finallyCallback != null) {
				finallyCallback(context);
			} else if (FinallyScript != null) {
				FinallyScript.Visit(context);
			}
		}

		//delegate method as callback
		protected internal bool TryHandleError(LogException error, RequestContext context)
		{
			// A callback, when set, decides on its own. Otherwise each catch handler in turn is
			// given the error and run, and the first one that reports IsCaught ends the search
			// with true.
			if (catchCallback != null) {
				return catchCallback(error, context);
			} else {
				for (int index = 0; index < catchHandlers.T(); index++) {
					CatchKeyWord handler = (CatchKeyWord)catchHandlers.J(index);
					handler.SetPendingException(error);
					handler.Visit(context);
					if (handler.IsCaught()) {
						return true;
					}
				}
				return false;
			}
		}

		private IValueHolder ResolveScript(RequestContext context)
		{
			IValueHolder script = null;

			// Inline template data is parsed on every render, using the element's base path.
			if (templateData != null) {
				string data = templateData.a(context);

				script = new ScriptRunner((string)null);
				((ScriptRunner)script).ParseScript(this.basePath, null, data, null, null);
			} else {
				string baseDir = this.basePath;
				//template will contain scheme
				string path = template.a(context);
				bool isTemplate = false;

				if (path.StartsWith("template://")) {
					isTemplate = true;
					path = StringUtil2.d(path, 11);
				}
				else if (path.StartsWith("compiled://")) {
					path = StringUtil2.d(path, 11);
				}

				// The path is expanded using inputItem before the .xlsx check and the path
				// resolution below.
				path = TextUtil2.o(path, inputItem);
				if (!isTemplate && path != null && path.EndsWith(".xlsx")) {
					isTemplate = true;//if the file type is .xlsx, react as template:// was specified to avoid breaking the working template
				}

				string original = path;

				// A path containing '~' is resolved through TextUtil2.mw. Otherwise it is resolved
				// against the base directory when one exists.
				if (!(path.IndexOf('~') == -1)) {
					path = TextUtil2.mw(context, path);//send the path to get back the real windows path
				} else if (baseDir != null) {
					path = TextUtil2.r(context, baseDir, path);//send the path to get back the real windows path
				}

				// With runLocal false, the base directory passed on is taken from the resolved
				// path through TextUtil2.K.
				if (!runLocal) {
					baseDir = TextUtil2.K(path);
				} 

				if (isTemplate) {					// specify the parameter, actual parse will be done when needed.
					script = new CompiledTemplate(path, baseDir);
					((CompiledTemplate)script).d(); // this will initialize the stream
				} else {
					// Lookup order: TextUtil2.p unless flag 1 is on, then TextUtil2.e, then
					// TextUtil2.p again, and finally a ScriptRunner on the file. A missing file is
					// reported with the path as written, before resolution.
					if (!FeatureFlags.o(1)) {
						script = TextUtil2.p(context, path, baseDir);
					}

					if (script == null) {
						// call extensions
						script = TextUtil2.e(context, path, baseDir, path);
					}

					if (script == null) 
					{
						script = TextUtil2.p(context, path, baseDir);
					}

					if (script == null) {
						ScriptRunner runner = new ScriptRunner(path, baseDir);
						if (!runner.ScriptFileExists()) {
							throw new LogException("mirorel:parse", "The file '" + original + "' does not exist.");
						}
						runner.LoadScript();
						script = runner;
					}
				}
			}
			return script;
		}

		public void SetElseBranch(ElementNode node)
		{
			// Catch handlers are kept in the order they appear. Only one finally is allowed. Any
			// other child leaves a message in parseError.
			if (node.cgp is CatchKeyWord) {// store the catch handler
				element.F(node); //the permanent content
				catchHandlers.h(node.cgp);
			} else if (node.cgp is FinallyElement) {
				// finally section
				if (FinallyScript == null) {
					FinallyScript = (FinallyElement)node.cgp;
				} else {
					throw new ScriptException(KeywordDefinition.Qualify(GetName(), "script"),
						KeywordDefinition.Qualify(GetName(), "finally") + " can not be repeated within a " + KeywordDefinition.Qualify(GetName(), "script") + " section.", element);
				}
				element.F(node);//the permanent content
			} else {
				parseError = "Only " + KeywordDefinition.Qualify(GetName(), "catch") + " or " + KeywordDefinition.Qualify(GetName(), "finally") + " may be used within " + GetName() + ".";
			}
		}

		//for legacy format parser compatible only
		public void Handle(RequestContext context, AttributeItem item)
		{
		}

		public string GetName()
		{
			string result = name;
			return result;
		}

		public void Compile(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder) {
				GenerateCode((DefaultCodeBuilder)builder);
			} else {
				builder.NotSupported(this.GetName());
			}
		}

		private void GenerateCode(DefaultCodeBuilder builder)
		{
			if (element != null) {
				builder.AppendRaw(element).NewLine();
			}
			builder.Append("MIRORELRenderKeyWord.Exec(");
			builder.AppendInvocation("MIRORELRenderKeyWord", GetName(), template, templateData, input, output, target, saveAs, onError, runLocal, "getWorkingDirectory()");

			// Generated code gets execCatches and execFinally bodies, with a null placeholder for
			// whichever part is missing. Two nulls are used when neither part exists.
			if (FinallyScript != null || catchHandlers.T() > 0) {
				builder.Backtrack(1).Append("/*@*/) {/*@*/").NewLine().Indent();
				if (catchHandlers.T() > 0) {
					builder.Append("/*@*/protected boolean execCatches/*@*//*#, delegate#*/(MIRORELException " + builder.DeclareName("exr") + ", MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();
					builder.Append("boolean ").Append(builder.DeclareName("caughtEx")).Append(" = false").EndStatement();
					for (int index = 0; index < catchHandlers.T(); index++) {
						CatchKeyWord handler = (CatchKeyWord)catchHandlers.J(index); //debugger related code
						handler.Compile(builder);
					}
					builder.Append("return ").Append(builder.ResolveName("caughtEx")).EndStatement();
					builder.Outdent().Append("}").NewLine();
					builder.ReleaseName("caughtEx");
					builder.ReleaseName("exr");
					builder.ReleaseContext();
				} else {
					builder.Append("/*#, null#*/");
				}
				if (FinallyScript != null) {
					builder.Append("/*@*/protected void execFinally/*@*//*#, delegate#*/(MIRORELIntContext ").Append(builder.DeclareContext()).Append(") throws MIRORELException {").NewLine().Indent();

					FinallyScript.Compile(builder);
					builder.Outdent().Append("}").NewLine();
					builder.ReleaseContext();
				} else {
					builder.Append("/*#, null#*/");
				}
				builder.Outdent().Append("/*@*/}/*@*//*#)#*/");
			} else {
				builder.Backtrack(1).Append("/*#, null, null#*/)");
			}
			builder.Append(", ");
			builder.AppendContext().Append(")").EndStatement();
		}

		/// <summary>
		/// These are the names under which this keyword is recognised.
		/// </summary>
		internal static KeywordDefinition Info = new KeywordDefinition(
			"render"
			, "mirorel:render"
			, "api:render"
			, "arc:render"
			); // Constants used by current KW class
	}
}
