/*
 * Accumulates INSERT statements into one insert command for a collection and sends them as a
 * single batch. The first AddBatch opens the command document and fixes per-batch state from that
 * statement's columns; each call then appends one document, either streamed straight into the
 * writer or, for dotted column paths, built as a tree first. ExecuteBatch closes the command,
 * sends it and turns the server's write errors into per-row results, so it needs at least one
 * AddBatch beforehand.
 */
#pragma warning disable

#region IMPORTED NAMESPACES

using System;
using EvdeFen.Sql;

#endregion

namespace MongoDbProvider
{
	internal sealed class InsertBatchOperation : BatchQueryCommand, IBatchOperationMgr
	{
		private static readonly FieldMapping errorMapping;
		private static readonly TableReference errorTable;

		private static SqlColumn idColumn;
		private static SqlColumnMeta idColumnMeta;

		static InsertBatchOperation()
		{
			// Prepared once for all instances: the mapping and table used to read the index, code
			// and errmsg rows of the reply's write errors.
			errorMapping = FieldMapping.BuildMapping(SqlParser.Parse("SELECT index, code, errmsg FROM [$cmd.writeErrors]").GetStatement());
			errorTable = TableReference.ParseTableName(new SqlTable("$cmd.writeErrors"));

			// Column used as the path for a generated _id when documents are built as trees.
			InsertBatchOperation.idColumn = new SqlGeneralColumn("_id");
			InsertBatchOperation.idColumnMeta = new SqlColumnMeta(new ColumnInfo("_id", 16, 2000));
			idColumn.SetMetadata(idColumnMeta);
		}

		private int[] columnTypes;

		private bool hasId = false;
		private bool isFlat = true;

		public InsertBatchOperation(IDataConnection dataConnection, ServerConnection serverConnection)
			: base(dataConnection, serverConnection)
		{
		}

		public void AddBatch(SqlParser sqlParser)
		{
			this.AddBatch(sqlParser, null);
		}

		public void AddBatch(SqlParser sqlParser, QueryParameterCollection parameterCollection)
		{
			// A null Writer marks the first statement of the batch; hasId, isFlat and columnTypes
			// then come from it alone, so later statements must list the same columns in the same
			// order.
			if (this.Writer == null)
			{
				this.hasId = false;
				this.isFlat = true;

				this.Database = SqlHelpers.ResolveSchema(sqlParser.GetInsert().GetTable(), this.Config);
				this.Statement = sqlParser.GetInsert().GetTable();

				this.columnTypes = new int[sqlParser.GetInsert().GetColumns().Size()];

				sqlParser.GetInsert().Accept(new ColumnMetadataVisitor(this.Connection, this.Config.Database, sqlParser.GetInsert().GetTableName()));

				for (int i = 0; i < sqlParser.GetInsert().GetColumns().Size(); i++)
				{
					SqlColumn column = sqlParser.GetInsert().GetColumns().Get(i);

					if (StringUtil.AreEqual("_id", column.GetColumnName()))
						this.hasId = true;

					// One dotted column, such as address.city with a period separator, switches
					// the whole batch to tree-built documents.
					if (column.GetColumnName().IndexOf(Config.PeriodsSeparator) >= 0)
						this.isFlat = false;

					// Saves this maps in order to optimize during the processes of OP_INSERT.
					columnTypes[i] = MongoQueryHelpers.MapColumnType(column.GetMetadata().GetInfo());
				}

				this.Writer = new BsonWriter(this);
				this.Writer.WriteStartDocument();
				this.Writer.WriteStartElement("insert", 2);
				this.Writer.SetValue(sqlParser.GetInsert().GetTableName());
				this.Writer.CloseElement();
				this.Writer.WriteStartElement("documents", 4);
			}

			ElementNode document = null;

			if (this.isFlat)
			{
				// Each document is named by the current BatchSize, which rises by one after every
				// document, so consecutive documents get consecutive numeric names.
				this.Writer.WriteStartElement(this.BatchSize.ToString(), 3);
			}
			else
			{
				document = new ElementNode();

				document.Name = this.BatchSize.ToString();
				document.Type = 3;
			}

			// An _id is generated only when the setting is on and the first statement had no
			// column named _id.
			if (this.Config.GenerateId && !this.hasId)
			{
				if (this.isFlat)
				{
					this.Writer.WriteStartElement("_id", 7);
					this.Writer.SetValue(SqlHelpers.NewSequentialId());
					this.Writer.CloseElement();
				}
				else
				{
					this.AppendNested(document, InsertBatchOperation.idColumn, SqlHelpers.NewSequentialId(), 7);
				}
			}

			int paramIndex = 0;

			for (int i = 0; i < sqlParser.GetInsert().GetColumns().Size(); i++)
			{
				object value = null;

				SqlColumn column = sqlParser.GetInsert().GetColumns().Get(i);

				// Only columns whose expression cannot be evaluated consume a parameter, taken in
				// order from index 0, so if the first of three columns is a literal, the second
				// and third take parameters 0 and 1.
				if (column.GetValueExpr().IsEvaluatable())
				{
					SqlValue evalValue = column.GetValueExpr().Evaluate();
					if (evalValue.GetValueType() != EvdeFen.Sql.SqlValueType.NULL && evalValue != SqlValue.GetNullValueInstance())
						value = evalValue.GetOriginalValue();
				}
				else
				{
					if (parameterCollection != null)
					{
						QueryParameter parameter = parameterCollection.Get(paramIndex);
						if (parameter != null)
							value = parameter.GetOriginalValue();
						paramIndex++;
					}
				}

				// A null value is written with type 10 instead of the column's mapped type.
				int type = (value == null) ? 10 : this.columnTypes[i];

				if (this.isFlat)
				{
					this.Writer.WriteStartElement(column.GetColumnName(), type);
					this.Writer.SetValue(value);
					this.Writer.CloseElement();
				}
				else
				{
					this.AppendNested(document, column, value, type);
				}
			}

			if (this.isFlat)
				this.Writer.CloseElement();
			else
				MongoQueryHelpers.WriteNode(document, this.Writer);

			this.BatchSize++;
		}

		public int[] ExecuteBatch()
		{
			try
			{
				this.Owner.Authenticate(this.Database);
			}
			catch (ResolverException)
			{
				throw MessageResources.CreateException(("executeQuery"), ("The database '{0}' doesn't exist."), new object[] { this.Database });
			}

			// Closes the documents array opened by the first AddBatch, before the optional ordered
			// flag and the command's own end.
			this.Writer.CloseElement();

			if (this.Config.ContinueOnError)
			{
				this.Writer.WriteStartElement("ordered", 8);
				this.Writer.SetValue("false");
				this.Writer.CloseElement();
			}

			this.Writer.CloseCurrent();

			ReadRequest request = new ReadRequest(this.Database, MessageBuilder.CommandCollection, this.Config.SlaveOk);
			request.MaxRows = -1;
			request.Parameters = this.Writer;
			request.Payload = new byte[0];

			ReaderFactory factory = new MultiRootReaderFactory(this.Config, errorTable.NamespacePath, errorMapping.OwnColumns, errorMapping.JoinedColumns);

			ChunkedReader reader = new ChunkedReader(this.Owner, request, factory);

			ItemList<ResultRow> rows = new ItemList<ResultRow>();

			LastResultInfoBuilder.WriteErrorRows(this.Owner, reader, rows);

			reader.ReleaseAll();

			// Results are sized by BatchSize, and WriteErrorResults fills them from the error rows
			// read above.
			this.AffectedRows = new int[this.BatchSize];
			this.Errors = new Exception[this.BatchSize];

			LastResultInfoBuilder.WriteErrorResults(this.AffectedRows, this.Errors, rows);

			return this.AffectedRows;
		}

		private void AppendNested(ElementNode batchOpBuffer, SqlColumn column, object value, int type)
		{
			// Splits the column name on the first character of PeriodsSeparator and adds the
			// converted value at that path in the document tree.
			PathNode path = PathNode.ParseDelimited(column.GetColumnName(), column.GetColumnName(), ",", this.Config.PeriodsSeparator[0]);
			object converted = MongoQueryHelpers.ConvertValue(value, type, false);

			ResultTreeHelper.BuildNodeTree(path, batchOpBuffer, type, converted);
		}
	}
}
