using EvdeFen.Sql;
namespace SqlFunctions {
	/// <summary>
	/// Base class for command handlers.
	/// </summary>
	internal abstract class QueryHandlerBase : IRowProvider
	{
		/// <summary>
		/// Session instance.
		/// </summary>
		protected internal DataConnection session;
		/// <summary>
		/// Connection instance.
		/// </summary>
		protected internal MetadataResolver context;
		/// <summary>
		/// Command which contains the source and properties.
		/// </summary>
		protected internal IScriptContext target;
		/// <summary>
		/// Source of input to this command handler.
		/// </summary>
		protected internal object source;
		/// <summary>
		/// Extra command properties.
		/// </summary>
		protected internal ColumnCollection options;

		/// <summary>
		/// Run the command.
		/// </summary>
		public abstract void ExecuteWithRetry();

		/// <summary>
		/// Get the command output.
		/// </summary>
		/// <returns>the output.</returns>
		public abstract RecordList<IValueNode> FetchWithRetry();

		protected internal QueryHandlerBase(MetadataResolver connection, IScriptContext cmd, object data, ColumnCollection props) {
			target = cmd;
			source = data;
			options = props;
			context = connection;
			// The session is read once here, so a handler keeps the session the resolver had when
			// it was built.
			session = context.GetSession();
		}

		/// <summary>
		/// Get the session instance.
		/// </summary>
		/// <returns>the instance.</returns>
		public DataConnection GetSession()
		{
			DataConnection result = session;
			return result;
		}	
	}
	
}
