using EvdeFen.Sql;
namespace SqlFunctions {
	/// <summary>
	/// Command handler which collects the results of a command.
	/// </summary>
	internal sealed class SimpleQueryHandler : QueryHandlerBase {
		private CommandBatch batch;
		public SimpleQueryHandler(MetadataResolver connection, IScriptContext cmd, object data, ColumnCollection props): base(connection, cmd, data, props) {
		}
		 
		/// <summary>
		/// Runs the command.
		/// </summary>
		public override void ExecuteWithRetry() {
			ObjectLocation ss = null;
			if(source is string) {
				ss = context.FindObject((string)source);
			}
			// A string source that does not resolve to an object, or any other source type, sets
			// up no batch, and the command is never applied.
			if(ss != null || source is ITextSource) {
				this.batch = new CommandBatch();
				((ItemCallHandler)target).GetContext().AddOutputHandler(new FeedOutputHandler(batch));
			}
			if(source is ITextSource) {
				context.ApplyTargetWithHeaders(target, (ITextSource)source, options);
			}
			else if(ss != null) {
				context.ApplyObjectWithHeaders(target, ss, options);
			}
		}
		
		/// <summary>
		/// Gets the output of the command.
		/// </summary>
		/// <returns>The result.</returns>
		public override RecordList<IValueNode> FetchWithRetry()
		{
			RecordList<IValueNode> result = null;
			if(batch != null)
			{
				result = batch.TakeItems();
			}
			// Always returns a list, empty when nothing was collected or the batch gave null.
			if(result == null)
			{
				result = new RecordList<IValueNode>();
			}
			return result;
		}
	}
	
}
