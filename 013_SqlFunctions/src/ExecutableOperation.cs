/*
 * Runs a query operation, given either as a URL with a query string or as a builder object, and
 * relays its rows to the listener of the calling context. Lookup and ExecuteCore each build the
 * entity definition on first need and keep it. Replay rebuilds the parameters, resolves the
 * operation by name if it is still null, and calls ExecuteCore. ExecuteCore either writes entity
 * info or wraps the input, header and output items and runs the operation.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ExecutableOperation : IColumnMapper, IEventListener
	{
		private string operationUrl = "";
		private string querySuffix = "";
		private string entityName;
		private string operationName;
		private MirorelItem parameters = new MirorelItem();
		private IQueryBuilder operation;
		private EntityDefinition entity = null;
		private IEventListener listener = null;
		public ExecutableOperation(string url)
		{
			this.operationUrl 		= url;
			// The name returned by ParseQueryInto serves as both the operation name and the entity
			// name. The parsed query pairs fill parameters.
			this.operationName 		= MelmeTroUtils.ParseQueryInto(url, this.parameters);
			this.entityName 		= this.operationName;
		}
		public ExecutableOperation(IQueryBuilder operation)
		{
			this.operation 			= operation;
			this.operationName		= MelmeTroUtils.GetTypeName(operation);
			// An operation given as an object always reports under the fixed entity name
			// "MIRORELOperation".
			this.entityName 		= "MIRORELOperation";
		}
		public EntityDefinition Lookup(RequestContext context)
		{
			// The operation is looked up by name only on first use. The entity definition is
			// created once and reused by ExecuteCore.
			if (this.operation == null){this.operation = context.FindDocument(this.operationName);}
			
			if (this.entity == null)
			{
				this.entity 	= new EntityDefinition(null, this.entityName);
				string name		= this.operation.GetName();
				if (name != null){this.entity.SetOperationName(name);}
			}
			
			EntityDefinition result = this.entity;
			return result;
		}
		/// <summary>
		/// The suffix is appended to the URL on every later Replay before parsing, so its pairs are
		/// added to those of the URL.
		/// </summary>
		public void Register(string suffix)
		{
			this.querySuffix 	= suffix;
		}
		public void Replay(RequestContext context, bool keepOutput)
		{
			// Parameters are reset on each replay. The URL and suffix are parsed again only for
			// an operation given as a URL, so a builder object runs with empty parameters.
			this.parameters	= new MirorelItem();
			
			if (this.operation == null)
			{
				this.operation 	= context.FindDocument(this.operationName);
			}
			
			if (!MelmeTroUtils.IsEmpty(this.operationUrl))
			{
				MelmeTroUtils.ParseQueryInto(this.operationUrl + this.querySuffix, this.parameters);
			}
			
			this.ExecuteCore(this.operation, context);
		}
		private void RunOperation(IQueryBuilder operation, OperationCall call)
		{
			// When GatewayClient has an index for this operation's type, rows come from there. A
			// view of the call's table with "*" is stored at that index, and each loaded row is
			// copied into the call's input item and counted. Otherwise the builder builds the call
			// itself.
			int index = GatewayClient.IndexOfTypeMatch(operation);
			
			if (index != -1)
			{
				RssItem table = new RssItem(((RssItem)call.GetTable()).GetItem().CreateView("*", true));
				GatewayClient.StoreItemAt(table, index);
				
				ResultRow[]	rows = GatewayClient.LoadItemArray(index);
				
				for (int row = 0; row < rows.Length; row++)
				{
						ResultRow input		= call.GetInputItem();
						input.CopyFrom(rows[row]);
						call.CountRows();
				}
			}
			else
			{
				operation.Build(call);
			}
		}
		public void ExecuteCore(IQueryBuilder operation, RequestContext context)
		{
			if (this.entity == null)
			{
				this.entity 	= new EntityDefinition(null, this.entityName);
				string name		= operation.GetName();
				if (name != null){this.entity.SetOperationName(name);}
			}
			
			// The "info" action, which CountingResourceOperation sets when the request item has an
			// "@info" attribute, only writes entity info and runs nothing.
			bool isInfo		= context.Settings.Action != null && context.Settings.Action.Equals("info");
			if (isInfo)
			{
				this.entity.WriteInfo(context);
			}
			else
			{
				this.parameters.AddChild(context.GetRequestItem());
				MirorelItem	input		= this.entity.BuildInput(this.parameters, context);
				if (!this.entity.IgnoreParameters){input.AddChild(this.parameters);}
				
				RssItem	inputItem		= new RssItem(input);
				RssItem	headerItem		= new RssItem(context.GetHeaderItem());
				RssItem	outputItem		= new RssItem(context.GetOutputItem());
				MirorelItem	output			= context.GetOutputItem();
				string prefix			= this.entity.GetNamePrefix();
				this.listener			= context.GetCallback();
				
				if (!MelmeTroUtils.IsEmpty(prefix)){headerItem.SetNamePrefix(prefix);}
				
				try
				{
					// "_path" holds the script path only while the operation runs. The finally
					// block clears it even when the run fails.
					output.SetAttribute("_path", (string)context.Script.GetPath());
					OperationCall call	= new OperationCall(context, inputItem, headerItem, outputItem, this);
					this.RunOperation(operation, call);
				}
				catch (Exception error)
				{
					// Parse failures and read-only errors pass through unchanged, and so does a
					// DetailedException that already has a context. One without a context, and any
					// other exception, is rewrapped with the operation's mapped type name as its
					// context.
					if (error is ParseFailure){throw;}
					
					if (error is ItemReadOnlyException){throw;}
					
					if (error is DetailedException)
					{
						DetailedException detailed = (DetailedException)error;
						bool hasContext	= detailed.GetContext() != null && detailed.GetContext().Length != 0;
						if (!hasContext){throw new DetailedException(MelmeTroUtils.MapToTypeName(this.operationName), detailed.GetMessage(), error);}
						
						throw;
					}
					
					throw new DetailedException(MelmeTroUtils.MapToTypeName(this.operationName), error.Message, error);
				}
				finally
				{
					output.SetAttributeValues("_path", null);
				}
			}
		}
		public void HandleChange(RequestContext context, MirorelItem item)
		{
			// Rows are dropped when ExecuteCore has captured no listener. Before a row is
			// forwarded, the output item is attached under the current item unless the two are the
			// same object.
			if (this.listener != null)
			{
				MirorelItem	current		= context.PeekItem();
				MirorelItem	output		= context.GetOutputItem();
				if (current != output){current.AddChild(output);}
				
				this.listener.HandleChange(context, item);
			}
		}
	}
}
