using System;

namespace SqlFunctions
{
    /// <summary>
    /// Represents a &lt;mirorel&gt; keyword
    /// </summary>
    internal sealed class OperationStatement : ITokenHandler, IRowWriter
    {
        private string resultName;
        private string operationName;
        private ITextSource operation;
        private string statement = "",
		       querySuffix = "";
        private AttributeItem parameters = new AttributeItem();

        private ColumnInfo2 columnInfo = null;

        private IRowWriter rowWriter = null;

        /// <summary>
        /// Creates a new instance of the keyword
        /// </summary>
        /// <param name="statement">The MIROREL element that defines this keyword</param>
        public OperationStatement(string statement)
        {
            this.statement = statement;
            operationName = TextUtil2.o(statement, parameters);
            this.resultName = operationName;
        }

        /// <summary>
        /// Creates a new instance of the keyword
        /// </summary>
        /// <param name="operation">The MIRORELObject to use</param>
        public OperationStatement(ITextSource operation)
        {
            this.operation = operation;
            operationName = TextUtil2.y(operation);
            // An operation given directly has no statement text, so a fixed result name is used.
            this.resultName = "MIRORELOperation";
        }

        /// <summary>
        /// Returns the output of this keyword as a ResultSetBuilder "model" or null if should not be
        /// modelled in such a way (e.g. the columnMapping attribute is set to "ignore" for this keyword) 
        ///
        /// This is used by certain MIROREL runtimes or other objects to construct result sets.
        ///
        /// In most cases, the implementation of this method will be similar to the implementation of the keyword's
        /// Execute method.
        ///
        /// </summary>
        /// <param name="context">The Transform instance currently running</param>
        /// <returns>The ResultSetBuilder model</returns>
        /// <throws>MirorelException on some kind of error</throws>
        public ColumnInfo2 GetInfo(RequestContext context)
        {
			// The operation is looked up lazily by name on first use, and the column info is built
			// only once and reused.
			if (operation == null)
			{
				operation = context.eM(operationName);
			}

			if (columnInfo == null)
			{
				columnInfo = new ColumnInfo2(null, this.resultName);

				string text = operation.GetText();
				if (text != null)
				{
					columnInfo.x(text);
				}
			}
            return columnInfo;
        }

        /// <summary>
        /// Sets the query suffix
        /// </summary>
        /// <param name="suffix">The suffix appended to the statement</param>
        public void SetQuerySuffix(string suffix)
        {
            querySuffix = suffix;
        }



    /// <summary>
    /// Runs the keyword
    /// </summary>
    /// <param name="context">The registered evaluator</param>
    /// <throws>MirorelException thrown when a fatal error occurred.</throws>
    public void ReadFeedFile(RequestContext context, bool copyStreams)
	{
			// Parameters are reset on each run. They are reparsed from the statement and the
			// suffix whenever the keyword was given as a statement.
			parameters = new AttributeItem();
			if (operation == null)
			{
    			operation = context.eM(operationName);
			}
			if (!string.IsNullOrEmpty(statement))
			{
				TextUtil2.o(statement + querySuffix, parameters);
			}

        ProcessRequest(operation, context);
    }

        /// <summary>
        /// Performs this keyword
        /// </summary>
        /// <param name="source">The MIRORELObject to perform</param>
        /// <param name="handler">The current transform</param>
        private void Execute(ITextSource source, ItemCallHandler handler)
        {
            int index = ConfigKeys.a(source);
            
            // When a configured index exists for this source, rows are copied from it instead of
            // running the source.
            if (index != -1)
            {
                RssItem item = new RssItem(((RssItem) handler.GetOutputItem()).GetRecord().CloneSelected("*", true));
                ConfigKeys.y(item, index);
                IValueNode[] results = ConfigKeys.C(index);
                for (int i = 0; i < results.Length; i++)
                {
                   IValueNode result = handler.GetResultItem();
                   result.CopyFrom(results[i]);
                   handler.PushResult();
                }
            }
            else
            {
                source.Apply(handler);
            }
        }

        /// <summary>
        /// Generates the result
        /// </summary>
        /// <param name="source">The MIRORELObject to execute</param>
        /// <param name="context">The running evaluator</param>
        public void ProcessRequest(ITextSource source, RequestContext context)
        {
			if (columnInfo == null)
			{
    			columnInfo = new ColumnInfo2(null, this.resultName);
    			string text = source.GetText();
    			if (text != null)
    			{
				    columnInfo.x(text);
    			}
			}

		// An "info" request only reports column information and runs nothing.
		if (context.bwj.I != null && context.bwj.I.Equals("info"))
		{
			columnInfo.y(context);
		}
		else
		{
			// Parameters can be added to the input only when column info does not set bvx.
			parameters.AddChild(context.y());
			AttributeItem input = columnInfo.S(parameters, context);
			if (!columnInfo.bvx)
			{
				input.AddChild(parameters);
			}
			
			RssItem inputItem = new RssItem(input);
			RssItem outputItem = new RssItem(context.l());
			RssItem scopeItem = new RssItem(context.M());
			AttributeItem scope = context.M();
	
			string prefix = columnInfo.x();
			rowWriter = context.e();

			if (!TextUtil2.l(prefix))
			{
				outputItem.SetPrefix(prefix);
			}
	
			try
			{
				// "_path" is set in scope only for the duration of the call. The finally block
				// clears it even when the call fails.
				scope.PutAttr("_path", (string) context.R.r());

				ItemCallHandler handler = new ItemCallHandler(context, inputItem, outputItem, scopeItem, this);
				Execute(source, handler);
			}
			catch (Exception ex)
			{
				// Script, read-only and already-sourced log exceptions pass through unchanged. A
				// log exception without a source gets the operation name as its source. Any other
				// exception is wrapped with that name.
				if (ex is ScriptException)
				{
					throw;
				}
				if (ex is ItemReadOnlyException)
				{
					throw;
				}
				if (ex is LogException)
				{
					if (((LogException) ex).GetSource() == null || ((LogException) ex).GetSource().Length == 0)
					{
						throw new LogException(TextUtil2.J(operationName), ((LogException) ex).GetBaseMessage(), ex);
					}
					throw;
				}
				throw new LogException(TextUtil2.J(operationName), ex.Message, ex);
			}
			finally
			{
				scope.PutAttrValues("_path", (ValueList) null);
			}
        }
        }
        public void Handle(RequestContext context, AttributeItem item)
        {
			// Rows are forwarded only after ProcessRequest has captured a writer. Before that they
			// are dropped.
			if (rowWriter != null)
			{
				AttributeItem current = context.q();
				AttributeItem scope = context.M();
				if (current != scope)
				{
					current.AddChild(scope);
				}
				rowWriter.Handle(context, item);
			}
        }
    }
}
