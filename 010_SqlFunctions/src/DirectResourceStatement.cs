namespace SqlFunctions
{
    /// <summary>
    /// Represents a &lt;rule&gt; keyword in a single script file. Since this rule
    /// is in the same file as the caller, the parameter substitution is not performed.
    /// </summary>
    internal sealed class DirectResourceStatement : ResourceStatement
    {
        private int handledCount = 0;
		private IRowWriter parentWriter = null;

        /// <summary>
        /// Creates a new instance of the keyword
        /// </summary>
        /// <param name="context">The parent Transform instance.</param>
        /// <param name="url">The keyword file URL.</param>
        /// <param name="directory">keyword directory URL.</param>
        public DirectResourceStatement(RequestContext context, string url, string directory): base(context,url,directory)
		{
		}

        /// <summary>
        /// Creates a new instance of the keyword
        /// </summary>
        /// <param name="context">The parent Transform instance.</param>
        /// <param name="url">The keyword file URL.</param>
        public DirectResourceStatement(RequestContext context, string url): base(context,url,null)
		{
		}

        /// <summary>
        /// Runs the keyword
        /// </summary>
        /// <param name="context">A running evaluator</param>
        /// <throws>MirorelException thrown when a fatal error occurred. Also Break and Continue exceptions can be thrown.</throws>
        public override void ReadFeedFile(RequestContext context, bool copyStreams)
        {
            // Runs in the caller's own context, so no child context is made and the streams are
            // not copied. The writer set by ew(this) is undone by F() in finally.
            context.bwj.c.d(Engine.GetRunInfo());
		    AttributeItem input = context.d("_input");
            input.AddChild(parameters);

            rows = new ValueList();
			try
			{
		        parentWriter = context.e();
		        context.ew(this);

				// An "@info" input switches the whole request into info mode.
				if (context.y() != null && (context.y().GetAttr("@info") != null))
				{
				    context.bwj.I = "info";
				}

                Engine.Run(context);

			    if (rows != null && rows.T() > 0)
			    {
			        Engine.GetRunInfo().GetCache().InvalidateCache(context, rows);
				}
			}
			finally
			{
	            context.F();

			    context.bwj.c.x();
			}
        }

        /// <summary>
        /// Rows go straight to the caller's writer with the caller's context. The same cache
        /// snapshot rule as in ResourceStatement applies.
        /// </summary>
        public override void Handle(RequestContext context, AttributeItem item)
        {
            this.handledCount++;
        if (parentWriter != null)
        {
                  parentWriter.Handle(context, item);
        }
	
			  if (Engine.GetRunInfo() != null && Engine.GetRunInfo().GetCache() != null)
			  {
		        CacheElement cache = Engine.GetRunInfo().GetCache();
		        if (!cache.IsServedFromCache() && cache.copyAsIs) {
					if (rows.T()==0) {
						rows.Add(AttributeItem.Clone(context.M(),false));
					}
		            rows.Add(AttributeItem.Clone(item,false));
		        }
  			}
        }
    }
}
