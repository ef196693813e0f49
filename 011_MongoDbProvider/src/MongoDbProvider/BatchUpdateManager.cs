/*
 * Builds one update command across several AddBatch calls and sends it in ExecuteBatch. The first
 * AddBatch opens the command, names the table and opens the updates array. Every call then appends
 * one entry holding key criteria, a $set of column values, and the multi and upsert flags from
 * Config, and counts it in BatchSize. ExecuteBatch closes the array and the command, sends it,
 * reads the ok and n reply, and sizes the per-entry result arrays to BatchSize. AddBatch must run
 * at least once first, since only it creates Writer and sets Database.
 */
using System;

using EvdeFen.Sql;
namespace MongoDbProvider
{
	/// <summary>
	/// Batch update command.
	/// </summary>
	internal sealed class BatchUpdateManager : BatchQueryCommand, IBatchOperationMgr
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public BatchUpdateManager(IDataConnection connection, ServerConnection server) : base(connection, server)
		{
		}

		// Columns of the result returned by the server.
		private static readonly PathNode ResultColumns = PathNode.ParseRecord("ok, n", "ok, n");

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void AddBatch(SqlParser parser)
		{
			AddBatch(parser, null);
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void AddBatch(SqlParser parser, QueryParameterCollection parameters)
		{
			SqlColumn column;
			int columnType;
			SqlValue value;
			QueryParameter parameter;
			// Writer is null only before the first entry, so the header, table name and updates
			// array are written once per batch; later calls append to the same open array.
			if (Writer == null) {
				Database = SqlHelpers.ResolveSchema(parser.GetUpdate().GetTable(), Config);
				Writer = new BsonWriter(null);
				Writer.WriteStartDocument();
				Writer.WriteStartElement("update", 2);
				Writer.SetValue(parser.GetUpdate().GetTable().GetName());
				Writer.CloseElement();
				Writer.WriteStartElement("updates", 4);
				parser.GetUpdate().Accept(new ColumnMetadataVisitor(Connection, Config.Database, parser.GetUpdate().GetTableName()));
			}
			// Entries are keyed by position: the first is named "0", the second "1", since
			// BatchSize grows only at the end of this method.
			Writer.WriteStartElement(string.Concat(BatchSize), 3);
			WriteKeyCriteria(parser.GetUpdate(), parameters);
			// append the "new" object
			Writer.WriteStartElement("u", 3);
			Writer.WriteStartElement("$set", 3);
			SqlCollectionEnum<SqlColumn> columns = parser.GetUpdate().GetColumns().GetEnumerator();
			try {
				while (columns.MoveNext()) {
					column = columns.Current;
					columnType = MongoQueryHelpers.ResolveColumnType(Connection, Database, parser.GetUpdate().GetTable().GetName(), column
						.GetColumnName(), column.GetMetadata().GetInfo().GetDataType(
						));
					value = null;
					if (column.GetValueExpr().IsEvaluatable()) {
						value = column.GetValueExpr().Evaluate();
					}
					else if (parameters != null) {
						parameter = ArrayHelper.S(parameters, ((SqlValueExpression)column.GetValueExpr())
							.GetParameterName());
						if (parameter != null && parameter.GetOriginalValue() != null) {
							value = new SqlValue(SqlValueType.STRING, parameter.GetOriginalValue()
								.ToString());
						}
					}
					// A column whose value is null, or whose parameter is missing or has no value,
					// is left out of $set. For example, SET a = 1, b = ? with no value for b
					// writes only a.
					if (value == null) {
						continue;
					}
					MongoQueryHelpers.WriteValueCondition(column.GetColumnName(), value, columnType, false, Writer);
				}
			}
			finally {
				if (columns != null) {
					columns.Dispose();
				}
			}
			Writer.CloseElement();
			// end the "new" object
			Writer.CloseElement();
			Writer.WriteStartElement("multi", 8);
			Writer.SetValue("" + Config.MultiUpdate);
			Writer.CloseElement();
			Writer.WriteStartElement("upsert", 8);
			Writer.SetValue("" + Config.Upsert);
			Writer.CloseElement();
			// end the update entry
			Writer.CloseElement();
			BatchSize++;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public int[] ExecuteBatch()
		{
			ReadRequest request;
			ReaderFactory factory;
			ChunkedReader reader;
			int[] result;
			try
			{
				Owner.Authenticate(Database);
			}
			catch (ProviderException)
			{
				// Any authentication failure is reported as a missing database.
				throw MessageResources.CreateException("executeQuery", "The database '{0}' doesn't exist.", new
					 object[] { Database });
			}
			Writer.CloseElement();
			// end the "updates" array
			Writer.CloseCurrent();
			// end the command object.
			request = new ReadRequest(Database, MessageBuilder.CommandCollection, Config.SlaveOk);
			request.MaxRows = -1;
			request.Parameters = Writer;
			request.Payload = new byte[] { };
			factory = new SingleRootReaderFactory(Config, ResultColumns);
			reader = new ChunkedReader(Owner, request, factory);
			reader.Advance();
			reader.ReleaseAll();
			// There is one slot per queued entry, and LastResultInfoBuilder fills both arrays.
			AffectedRows = new int[BatchSize];
			Errors = new Exception[BatchSize];
			LastResultInfoBuilder.WriteErrorResults(AffectedRows, Errors, null);
			result = AffectedRows;
			return result;
		}
	}
}
