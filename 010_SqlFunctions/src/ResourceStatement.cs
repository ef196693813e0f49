/*
 * Runs another script as a nested rule and feeds the rows it produces back to the calling writer.
 * The constructor picks an engine from the url's scheme and the file found. ReadFeedFile loads
 * that engine if needed, builds a child context that shares the parent's bwj, and runs it. Handle
 * receives each child row, copies it into the parent's output item and passes it to the parent
 * writer, collecting rows for cache invalidation. Handle relies on the fields ReadFeedFile sets,
 * so it only works during a run.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Represents a &lt;rule&gt; keyword
    /// </summary>
    internal class ResourceStatement : ITokenHandler, IRowWriter
    {
        /// <summary>
        /// The compiled transform for this rule
        /// </summary>
        protected internal IValueHolder Engine;

        /// <summary>
        /// The name TextUtil2.o returns for path. It selects the engine and, for compiled engines,
        /// the class name.
        /// </summary>
        private string fileName = null;

        /// <summary>
        /// Writer captured from the calling context in ReadFeedFile. Handle forwards each output
        /// row to it.
        /// </summary>
        private IRowWriter parentWriter = null;

        /// <summary>
        /// Context that was current when ReadFeedFile started. Handle passes rows to the parent
        /// writer under it.
        /// </summary>
        private RequestContext parentContext = null;

        private AttributeItem inputItem = null;

        /// <summary>
        /// Scope item captured at the start of the run. It is cloned as the first cache row in
        /// Handle.
        /// </summary>
        private AttributeItem currentItem = null;

        /// <summary>
        /// The caller's output item. It is reused for every row and cleared after each one.
        /// </summary>
        private AttributeItem outputItem = null;

        /// <summary>
        /// Set by Handle and reset at the start of each run. It decides whether parentContext.z()
        /// runs afterwards.
        /// </summary>
        private bool handled = false;

        /// <summary>
        /// The url without its scheme. SetQuerySuffix appends to it when reparsing parameters.
        /// </summary>
        private string path = "";

        /// <summary>
        /// The results accumulated so far
        /// </summary>
        protected internal ValueList rows = new ValueList();

        /// <summary>
        /// The parameters of this rule
        /// </summary>
        protected internal AttributeItem parameters = new AttributeItem();

        /// <summary>
        /// Creates a new instance of the keyword
        /// </summary>
        /// <param name="context">The parent Transform instance.</param>
        /// <param name="url">The keyword file URL.</param>
        /// <param name="directory">keyword directory URL.</param>
        public ResourceStatement(RequestContext context, string url, string directory)
        {
		    bool resource = false;
		    bool jar = false;
		    bool compiled = false;
		    bool database = false;
		    bool template = false;

		    // Each recognized scheme sets one flag. Any other url is used whole as the path.
		    if (url.StartsWith("resource://"))
		    {
		        this.path = StringUtil2.d(url, "resource://".Length);
		        resource = true;
		    }
		    else if (url.StartsWith("jar://"))
		    {
		        this.path = StringUtil2.d(url, "jar://".Length);
		        jar = true;
		    }
		    else if (url.StartsWith("compiled://"))
		    {
		        this.path = StringUtil2.d(url, "compiled://".Length);
		        compiled = true;
		    }
		    else if (url.StartsWith("database://"))
		    {
		        this.path = StringUtil2.d(url, "database://".Length);
		        database = true;
		    }
		    else if (url.StartsWith("template://"))
		    {
		        this.path = StringUtil2.d(url, "template://".Length);
		        template = true;
		    }
		    else
		    {
		        this.path = url;
		    }
			fileName = TextUtil2.o(this.path, parameters);
			if (!template && fileName != null && fileName.EndsWith(".xlsx"))
			{
				template = true;
			}
		    if (compiled)
		    {
		        Engine = new ResourceLoader(fileName, directory);
		    }
		    else if (database)
		    {
		        Engine = new ScriptRunner((string) null);
		        ((ScriptRunner) Engine).ParseScript(null, fileName, TextUtil2.mH(context, fileName), null, null);
		    }
		    else if (template)
		    {
		        Engine = new CompiledTemplate(fileName, directory);
		        ((CompiledTemplate) Engine).d();
		    }
		    else if (!resource)
		    {
			    // Source text that context.T returns for the name takes precedence. With a null
			    // context this step is skipped.
			    string source = context == null ? null : context.T(fileName);
			    if (source != null)
			    {
	                string location = new LockFile(fileName).v();
	                Engine = new ScriptRunner((string) null);
	                ((ScriptRunner) Engine).ParseScript(location, fileName, source, null, null);
				}
			    else if (new LockFile(fileName).d())
			    {
                    // The choice between the one- and two-argument ScriptRunner constructors
                    // depends on TextUtil2.l(directory). The same choice is made in the fallback
                    // below.
                    Engine = TextUtil2.l(directory) ? new ScriptRunner(fileName) : new ScriptRunner(fileName, directory);
                    ((ScriptRunner) Engine).LoadScript();
                }else {
			        string rbName = TextUtil2.Gi(fileName);
		            // The lookup uses the same ToClassPath + "." + GetClassName form that
		            // ResourceLoader builds and later passes to context.ei. A compiled class is
		            // therefore used only when that exact name is found.
		            if (context != null && context.n().iX(CodeBuilder.ToClassPath(rbName) + "." + CodeBuilder.GetClassName(rbName), 5) != null) {
        		        Engine = new ResourceLoader(rbName, directory);
                    }
                    else {
                        Engine = TextUtil2.l(directory) ? new ScriptRunner(fileName) : new ScriptRunner(fileName, directory);
                        ((ScriptRunner) Engine).LoadScript();
                    }
                }
		    }
		    else
		    {
			    Engine = new ScriptRunner((string) null);
			    ((ScriptRunner) Engine).ParseScript(null, fileName, TextUtil2.r(fileName), null, null);
			}
       }

		public ResourceStatement(RequestContext context, string url) : this(context, url, null)
		{
		}

        /// <summary>
        /// Sets the query suffix and parses the parameters again
        /// </summary>
        /// <param name="suffix">The suffix appended to the path</param>
        public void SetQuerySuffix(string suffix)
        {
            // Parameters are rebuilt from scratch, so entries parsed from an earlier suffix do not
            // carry over.
            parameters = new AttributeItem();
            TextUtil2.o(this.path + suffix, parameters);
        }

        /// <summary>
        /// Runs the keyword
        /// </summary>
        /// <param name="context">The registered evaluator</param>
        /// <throws>MirorelException thrown when a fatal error occurred.</throws>
        public virtual void ReadFeedFile(RequestContext context, bool copyStreams)
	    {
        // A ResourceLoader engine has nothing to return from GetRunInfo until it is loaded, so
        // loading must come before the run-info call below.
        EnsureLoaded(context);
			StreamWrapper inputStream = null;
			StreamWrapper outputStream = null;
		    outputItem = context.l();
		    inputItem = context.y();
		    parentWriter = context.e();
		    currentItem = context.M();
		    parentContext = context;

		    // This call on bwj.c is matched by bwj.c.x() in the finally block, so the pairing
		    // holds even when the run throws.
		    parentContext.bwj.c.d(Engine.GetRunInfo());

		    // With copyStreams, the child starts on the parent's streams. The finally block hands
		    // the child's streams back to the parent afterwards.
		    if (copyStreams)
		    {
		        inputStream = context.bwp;
		        outputStream = context.JD();
		    }

		    RequestContext child = parentContext.e((IRowWriter) this, inputStream, outputStream);
		    // The child shares the parent's bwj object. The loop bound reads child.bwj.bqs, and
		    // that is the same list indexed through parentContext.
		    child.bwj = parentContext.bwj;

		    for (int index = 0; index < child.bwj.bqs.T(); index++)
		    {
				string key = (string) parentContext.bwj.bqs.S(index);
		        // Only keys in bqs whose bwl value in the parent is non-null are copied into the
		        // child's bwl.
		        if (parentContext.bwl.W(key) != null)
		        {
		            child.bwl.o(key, parentContext.bwl.W(key));
		        }
		    }

		       AttributeItem input = child.d("_input");
			   // The rule's parameters are added to _input before the caller's input item.
			   input.AddChild(parameters);
			   input.AddChild(inputItem);

		       child.JJ();

			   child.bwn = context.bwn;

		    // rows and handled are reset for each run, so results from an earlier call do not leak
		    // into this one.
		    rows = new ValueList();
		    this.handled = false;
			try
			{
		        Engine.Run(child);

		        // Cache invalidation only happens when Handle recorded rows, that is, when the
		        // cache is not served from cache and copyAsIs is set.
		        if (rows != null && rows.T() > 0)
		        {
			        Engine.GetRunInfo().GetCache().InvalidateCache(context, rows);
				}
			}
		    finally
		    {
		        // parentContext.z() runs only when at least one row reached Handle during this
		        // run.
		        if (this.handled)
			    {
	                parentContext.z();
			    }

			    parentContext.bwj.c.x();

		        if (copyStreams)
	            {
		            context.bwp = child.bwp;
		            context.ev(child.JD());
	            }
			}
        }

        public virtual void Handle(RequestContext context, AttributeItem item)
        {
            // outputItem is cleared before the copy and again after forwarding. This keeps values
            // from one row out of the next.
            outputItem.ClearAttr(null);
 
        outputItem.CopyFrom(item, false);

        AttributeItem current = context.q();
        AttributeItem scope = context.M();
	
        // The scope item is added to the current item only when they are different objects, which
        // avoids adding an item to itself.
        if (current != scope)
        {
            current.AddChild(scope);
        }
		parentContext.eP(current);
		// handled is set before forwarding, so the finally block in ReadFeedFile still calls
		// parentContext.z() if the parent writer throws.
		this.handled = true;
        parentWriter.Handle(parentContext, outputItem);

			outputItem.ClearAttr(null);

			  if (Engine.GetRunInfo() != null && Engine.GetRunInfo().GetCache() != null)
			  {
		        CacheElement cache = Engine.GetRunInfo().GetCache();
		        if (!cache.IsServedFromCache() && cache.copyAsIs) {
					// While rows.T() is zero, a clone of currentItem goes in ahead of the handled
					// item. The recorded list therefore starts with the caller's scope, followed
					// by one clone for each row.
					if (rows.T()==0) {
						rows.Add(AttributeItem.Clone(this.currentItem,false));
					}
		            rows.Add(AttributeItem.Clone(item,false));
		        }
    			}
        }

        public ColumnInfo2 GetInfo(RequestContext context)
        {
            // Loading must happen before the run info is read, for the same reason as in
            // ReadFeedFile.
            EnsureLoaded(context);
            ColumnInfo2 info = Engine.GetRunInfo().GetInfo();
			return info;
        }

        private void EnsureLoaded(RequestContext context)
        {
		// Only ResourceLoader engines need this step. Because of the IsLoaded check, Load runs at
		// most once per instance.
		if (Engine is ResourceLoader)
		{
            ResourceLoader loader = (ResourceLoader) Engine;
			if (!loader.IsLoaded())
			{
                loader.Load(context);
			}
		}
        }
    }
}
