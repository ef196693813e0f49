/*
 * Turns parsed SQL statements and named stored-procedure calls into MongoDB operations.
 * CommandDispatcher and ReadCommandFactory look at the statement type, and for queries at its
 * shape, and return the ResultSetFactoryBase subclass whose CreateResultSet does the work. Most
 * command classes here either send one request through a ChunkedReader and return an empty or
 * fixed result, or build a SqlSelectStatement or ParsedCommand and hand it to another factory.
 * LastResultInfoBuilder turns per-record error replies, gathered by WriteErrorRows, into
 * LastResultInfo rows or per-row exceptions, matched to input rows by index.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// Handles CREATE TABLE by sending an insert of one document built from the declared columns,
	/// then a delete against the same table, and reports no rows.
	/// </summary>
	internal sealed class CreateTableCommand2 : ResultSetFactoryBase
	{
		private static readonly ColumnInfo IdColumn = new ColumnInfo("_id", "_id", 16, 24);
		private static readonly IResultSet EmptyResult = new EmptyResultSet();

		/// <summary>
		/// A new empty parameter collection is passed, so this command never sees bound parameters.
		/// </summary>
		public CreateTableCommand2(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement) : base(dataConnection, serverConnection, sqlStatement, new EvdeFen.Sql.QueryParameterCollection())
		{
			return;
		}

		protected internal override IResultSet CreateResultSet()
		{
			// The writer gets an empty ResultRow array, so the document it writes comes from the
			// insert statement built below and not from row data.
			this.documentWriter = new InsertCommand3(this.connection, this.connectionSettings, new ResultRow[0], new TextBuffer());
			SqlInsertStatement sqlInsertStatement = new SqlInsertStatement((Dialect)null);
			SqlCollection<SqlColumn> sqlCollections = new SqlCollection<SqlColumn>();
			SqlCreateTableStatement sqlCreateTableStatement = (SqlCreateTableStatement)this.statement;
			// Each declared column becomes a column assigned the null value. For example, columns
			// a and b give an insert shaped like (a, b) VALUES (NULL, NULL).
			using (SqlCollectionEnum<SqlColumnDefinition> enumerator = sqlCreateTableStatement.GetColumnDefinitions().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SqlColumnDefinition current = enumerator.Current;
					SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(current.ColumnName, new SqlValueExpression(SqlValue.GetNullValueInstance()));
					sqlCollections.Add(sqlGeneralColumn);
				}
			}
			sqlInsertStatement.SetColumns(sqlCollections);
			// this.table comes from the base class, so the insert and the later delete both target
			// the table the base resolved for this statement.
			sqlInsertStatement.SetTable(this.table);
			// The header and footer bytes read next are taken only after Initialize has been given
			// the finished insert statement.
			this.documentWriter.Initialize(sqlInsertStatement);
			// The request is addressed to MessageBuilder.CommandCollection of collectionName, and
			// MaxRows of -1 is carried into the delete request as well, since the same object is
			// reused.
			ReadRequest readRequest = new ReadRequest(this.collectionName, MessageBuilder.CommandCollection, this.connectionSettings.dff)
			{
				MaxRows = -1,
				HeaderBytes = this.documentWriter.GetHeaderBytes(),
				Payload = this.documentWriter.GetFooterBytes()
			};
			// Reads the ok and n fields from the reply's single root. The same factory is reused
			// for the delete reply.
			ReaderFactory readerFactory = new SingleRootReaderFactory(this.connectionSettings, PathNode.ParseRecord("ok, n", "ok, n"));
			ChunkedReader insertReader = new ChunkedReader(this.clientContext, readRequest, readerFactory);
			// One Advance reads the reply record, and ReleaseAll then frees the reader. The ok and
			// n values are not inspected, so a reply with ok 0 does not stop the delete from being
			// sent.
			insertReader.Advance();
			insertReader.ReleaseAll();
			// Replacing documentWriter drops the insert writer; from here on the field holds the
			// delete writer.
			this.documentWriter = new DeleteCommand3(this.connection, this.connectionSettings, new ResultRow[0]);
			SqlDeleteStatement sqlDeleteStatement = new SqlDeleteStatement((Dialect)null);
			// No criteria is set on the delete statement.
			sqlDeleteStatement.SetTable(this.table);
			this.documentWriter.Initialize(sqlDeleteStatement);
			// Only the header and payload change; collection, target and MaxRows stay as set for
			// the insert.
			readRequest.HeaderBytes = this.documentWriter.GetHeaderBytes();
			readRequest.Payload = this.documentWriter.GetFooterBytes();
			ChunkedReader deleteReader = new ChunkedReader(this.clientContext, readRequest, readerFactory);
			deleteReader.Advance();
			deleteReader.ReleaseAll();
			// The same static EmptyResult instance is returned on every call.
			IResultSet emptyResultSet = CreateTableCommand2.EmptyResult;
			return emptyResultSet;
		}
	}

	/// <summary>
	/// Handles the AddDocument procedure. It sends one insert built by InsertDocumentCommand from
	/// the call statement and returns a result with no columns and no rows.
	/// </summary>
	internal sealed class AddDocumentCommand : ResultSetFactoryBase
	{
		protected internal AddDocumentCommand(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement, EvdeFen.Sql.QueryParameterCollection parameterCollection) : base(dataConnection, serverConnection, sqlStatement, parameterCollection)
		{
			return;
		}

		protected internal override IResultSet CreateResultSet()
		{
			// The whole call statement, parameters included, is given to InsertDocumentCommand,
			// which builds the bytes sent below.
			this.documentWriter = new InsertDocumentCommand(this.connection, this.connectionSettings);
			this.documentWriter.Initialize(this.statement);
			ReadRequest readRequest = new ReadRequest(this.collectionName, MessageBuilder.CommandCollection, this.connectionSettings.dff)
			{
				MaxRows = -1,
				HeaderBytes = this.documentWriter.GetHeaderBytes(),
				Payload = this.documentWriter.GetFooterBytes()
			};
			ReaderFactory readerFactory = new SingleRootReaderFactory(this.connectionSettings, PathNode.ParseRecord("ok, n", "ok, n"));
			ChunkedReader chunkedReader = new ChunkedReader(this.clientContext, readRequest, readerFactory);
			// The reply record is read once and released without checking ok or n, so a failed
			// insert still produces the empty result.
			chunkedReader.Advance();
			chunkedReader.ReleaseAll();
			// A batch with zero columns gives callers a valid, empty DataResultSet rather than
			// null.
			ResultBatch resultBatch = new ResultBatch(new ColumnInfo[0]);
			IResultSet dataResultSet = new DataResultSet(resultBatch);
			IResultSet resultSet = dataResultSet;
			return resultSet;
		}
	}

	/// <summary>
	/// Handles the GetDocument procedure by turning its three parameters into a FindCommand3 and
	/// returning the result of a DocumentQueryCommand built over it.
	/// </summary>
	internal sealed class GetDocumentCommand : ResultSetFactoryBase
	{
		protected internal GetDocumentCommand(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement, EvdeFen.Sql.QueryParameterCollection parameterCollection) : base(dataConnection, serverConnection, sqlStatement, parameterCollection)
		{
			return;
		}

		protected internal override IResultSet CreateResultSet()
		{
			// Parameter 0 becomes the single entry of the table-name list, evaluated with "" as
			// the fallback value.
			ItemList<string> strs = new ItemList<string>();
			SqlValueExpression item = this.statement.GetParameterList().Get(0);
			strs.Add(item.Evaluate().GetValueAsString(""));
			SqlValueExpression sqlValueExpression = this.statement.GetParameterList().Get(1);
			SqlValueExpression sqlValueExpression1 = this.statement.GetParameterList().Get(2);
			// Parameters 1 and 2 are evaluated with "{}" as the fallback value. The call reads
			// indexes 0, 1 and 2, so it expects at least three parameters.
			ParsedCommand findCommand = new FindCommand3(strs, sqlValueExpression.Evaluate().GetValueAsString("{}"), sqlValueExpression1.Evaluate().GetValueAsString("{}"));
			// The query command is built straight from the connection, client context and parsed
			// command, so this factory's own statement is not used from here on.
			ResultSetFactoryBase queryCommand = new DocumentQueryCommand(this.connection, this.clientContext, findCommand);
			IResultSet resultSet = queryCommand.CreateResultSet();
			return resultSet;
		}
	}

	/// <summary>
	/// Handles SearchDocument by building a select of one DOCUMENT formula column over the table
	/// named by parameter 0, filtered on _id equal to parameter 1.
	/// </summary>
	internal sealed class SearchDocumentCommand : ResultSetFactoryBase
	{
		protected internal SearchDocumentCommand(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement, EvdeFen.Sql.QueryParameterCollection parameterCollection) : base(dataConnection, serverConnection, sqlStatement, parameterCollection)
		{
			return;
		}

		protected internal override IResultSet CreateResultSet()
		{
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement((Dialect)null);
			SqlValueExpression item = this.statement.GetParameterList().Get(0);
			// The table name is parameter 0, evaluated to a string with "" as the fallback value.
			sqlSelectStatement.SetTable(new SqlTable(item.Evaluate().GetValueAsString("")));
			SqlCollection<SqlExpression> sqlCollections = new SqlCollection<SqlExpression>();
			sqlCollections.Add(new SqlWildcardColumn());
			// A single wildcard argument feeds the DOCUMENT formula column, named and aliased
			// DOCUMENT, so the select asks for each matching record as one value.
			SqlFormulaColumn sqlFormulaColumn = new SqlFormulaColumn("DOCUMENT", "DOCUMENT", sqlCollections);
			SqlCollection<SqlColumn> sqlCollections1 = new SqlCollection<SqlColumn>();
			sqlCollections1.Add(sqlFormulaColumn);
			sqlSelectStatement.SetColumns(sqlCollections1);
			SqlValueExpression sqlValueExpression = this.statement.GetParameterList().Get(1);
			// Parameter 1 is passed as an unevaluated expression, so its value is resolved when
			// the criteria is translated, not here.
			SqlConditionNode sqlCriteria = new SqlCriteria(new SqlGeneralColumn("_id"), ComparisonType.EQUAL, sqlValueExpression);
			sqlSelectStatement.SetCriteria(sqlCriteria);
			// An empty parameter collection is passed because the built select has no placeholders
			// of its own.
			ResultSetFactoryBase findFactory = new DocumentFindFactory(this.connection, this.clientContext, sqlSelectStatement, new EvdeFen.Sql.QueryParameterCollection());
			IResultSet resultSet = findFactory.CreateResultSet();
			return resultSet;
		}
	}

	/// <summary>
	/// Handles the eval procedure. It sends one command, takes the retval from the reply as a
	/// single document, and flattens it into one row whose columns come from DefaultColumnReader.
	/// </summary>
	internal sealed class EvalCommand2 : ResultSetFactoryBase
	{
		protected internal EvalCommand2(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement, EvdeFen.Sql.QueryParameterCollection parameterCollection) : base(dataConnection, serverConnection, sqlStatement, parameterCollection)
		{
			return;
		}

		protected internal override IResultSet CreateResultSet()
		{
			this.documentWriter = new EvalCommand(this.connection, this.connectionSettings);
			this.documentWriter.Initialize(this.statement);
			// The cursor wraps the writer, so it can send the request itself when first asked for
			// results.
			EvalCommand2.EvalResultCursor resultCursor = new EvalCommand2.EvalResultCursor(this.clientContext, this.documentWriter, this.collectionName);
			MetadataProviderBase columnReader = new DefaultColumnReader(this.clientContext, this.connection.GetCatalogName());
			// With the cursor as its result sink, the column reader can pull the evaluated
			// document through HasNextDocument and NextDocument while it works out the columns.
			columnReader.SetResultSink(resultCursor);
			ColumnInfo[] columns = columnReader.GetColumnsForTable(this.collectionName, "EVAL");
			ResultRow row = DataSourceFactory.CreateSource();
			// LoadResults caches its list, so if the column reader already triggered it, no second
			// request goes to the server. The document is taken from that list with sV(0).
			ElementNode document = resultCursor.LoadResults().sV(0);
			object[] values = new object[(int)columns.Length];
			for (int i = 0; i < (int)columns.Length; i++)
			{
				ColumnInfo columnInfo = columns[i];
				// Each column name is parsed into a path using "," as the delimiter and W[0] of
				// the settings.
				PathNode pathNode = PathNode.ParseDelimited(columnInfo.GetColumnName(), columnInfo.GetColumnName(), ",", this.connectionSettings.W[0]);
				// Setting Index to i ties this path to values[i], the slot that is read back two
				// lines below.
				pathNode.Index = i;
				ParameterBinder.BindParameter(values, document, pathNode, this.connectionSettings.r, this.connectionSettings.dfp);
				string str = StringUtil.oc(columnInfo.GetColumnName());
				// The row key is the column name passed through StringUtil.oc, and the value is
				// cast to string.
				row.MK(str, (string)values[i]);
			}
			// The batch holds exactly one row, whatever the document holds.
			ResultBatch resultBatch = new ResultBatch(columns);
			resultBatch.Rows.Add(row);
			IResultSet dataResultSet = new DataResultSet(resultBatch);
			return dataResultSet;
		}

		/// <summary>
		/// Sends the command built by the translator on first use, checks ok, and exposes the
		/// retval as a one-item list. HasNextDocument must be called before NextDocument, because
		/// only HasNextDocument creates the cursor.
		/// </summary>
		internal sealed class EvalResultCursor : IQueryProvider
		{
			private readonly ServerConnection connection;

			private readonly ResponseAssembler assembler;

			private readonly StatementTranslatorBase translator;

			private readonly string databaseName;

			private ResultCursor cursor;

			private ItemList<ElementNode> results;

			/// <summary>
			/// A 4096-byte scratch buffer, reused each time reply data is fed into a
			/// DocumentBuilder.
			/// </summary>
			private readonly byte[] buffer;

			public EvalResultCursor(ServerConnection serverConnection, StatementTranslatorBase statementTranslator, string database)
			{
                this.buffer = new byte[4096];
                this.connection = serverConnection;
				this.assembler = serverConnection.GetStats();
				this.translator = statementTranslator;
				this.databaseName = database;
			}

			/// <summary>
			/// The first call sends the request and stores the list; later calls return the same
			/// list without contacting the server.
			/// </summary>
			public ItemList<ElementNode> LoadResults()
			{
				if (this.results == null)
				{
					int num = this.connection.NextRequestId();
					StreamBuffer streamBuffer = StreamBuffer.Create(1);
					// The stream buffer is registered under the request id before Send, so a reply
					// arriving straight away already has a place to go.
					this.assembler.RegisterReader(num, streamBuffer);
					// The query targets the command collection of databaseName, with the
					// translator's header and footer bytes, 0, -1 and false as the remaining
					// arguments.
					byte[] message = MessageBuilder.BuildQueryMessage(num, this.databaseName, MessageBuilder.CommandCollection, this.translator.GetHeaderBytes(), this.translator.GetFooterBytes(), 0, -1, false);
					this.connection.Send(message);
					// Logging of the request and the response happens only when the y setting is
					// at least 3.
					if (this.connection.GetSettings().y >= 3)
					{
						this.connection.LogQueryRequest(num, this.databaseName, MessageBuilder.CommandCollection, false, 0, -1);
					}
					ReplyHeader replyHeader = ReplyHeader.ReadHeader(streamBuffer, num);
					DocumentBuilder documentBuilder = new DocumentBuilder((IParameterBinder)null);
					QueryExecutor3.FeedData(streamBuffer, documentBuilder, this.buffer);
					// When the header reports IsChunked, the builder's content goes to
					// ThrowReplyError before the reader is removed or ok is examined.
					if (replyHeader.IsChunked())
					{
						QueryExecutor3.ThrowReplyError(documentBuilder);
					}
					// The reader is unregistered using w() of the reply header's owner.
					this.assembler.RemoveReader(replyHeader.GetOwner().w());
					ElementNode root = documentBuilder.GetChildren().sV(0);
					ElementNode okNode = ParameterBinder.FindNodeByPath(root, PathNode.ParseRecord("ok", "ok"));
					// ok is parsed as a double, so both 0 and 0.0 count as failure, and the errmsg
					// text becomes the ResolverException message.
					if (Double.Parse(string.Concat(okNode.Value)) == 0)
					{
						ElementNode errorNode = ParameterBinder.FindNodeByPath(root, PathNode.ParseRecord("errmsg", "errmsg"));
						throw new ResolverException("EvalSimpleRS", string.Concat(errorNode.Value));
					}
					ElementNode returnNode = ParameterBinder.FindNodeByPath(root, PathNode.ParseRecord("retval", "retval"));
					// A retval of Type 3 is used as it is, with its name cleared. Any other
					// retval, for example a plain number, is wrapped as the only child of a new
					// Type 3 node. Either way the single list entry is a Type 3 node.
					if (returnNode.Type == 3)
					{
						returnNode.Name = null;
					}
					else
					{
						ElementNode wrapperNode = new ElementNode()
						{
							Type = 3
						};
						wrapperNode.AddChild(returnNode);
						returnNode = wrapperNode;
					}
					this.results = new ItemList<ElementNode>();
					this.results.Add(returnNode);
					if (this.connection.GetSettings().y >= 3)
					{
						this.connection.LogQueryResponse(replyHeader.GetOwner().g(), replyHeader.GetOwner().w(), replyHeader.GetOffset(), replyHeader.GetSequence());
					}
				}
				ItemList<ElementNode> loaded = this.results;
				return loaded;
			}

			public bool HasNextDocument()
			{
				if (null == this.cursor)
				{
					// The cursor is made lazily over the loaded list, so the first HasNextDocument
					// is what sends the request if nothing has yet.
					this.cursor = new ResultCursor(this.LoadResults());
				}
				bool flag = this.cursor.HasMore();
				return flag;
			}

			public ElementNode NextDocument()
			{
				// Reads from the cursor created in HasNextDocument; calling this first leaves
				// cursor null.
				ElementNode node = this.cursor.ReadNext();
				return node;
			}
		}
	}

	/// <summary>
	/// Builds a paged find. Status fields and selected columns share one slot layout, and the reply
	/// is read first from cursor.firstBatch and then from cursor.nextBatch.
	/// </summary>
	internal sealed class FindCommand4 : ResultSetFactoryBase
	{
		public FindCommand4(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement, EvdeFen.Sql.QueryParameterCollection parameterCollection) : base(dataConnection, serverConnection, sqlStatement, parameterCollection)
		{
			return;
		}

		protected internal override IResultSet CreateResultSet()
		{
			this.documentWriter = new FindCommand(this.connection, this.connectionSettings);
			this.documentWriter.Initialize(this.statement);
			// queryState is kept on the instance, so the paged result set built below reads
			// through this request as it fetches pages.
			this.queryState = new ReadRequest(this.collectionName, this.statement.GetTableName(), this.connectionSettings.dff)
			{
				HeaderBytes = this.documentWriter.GetHeaderBytes(),
				Payload = this.documentWriter.GetFooterBytes(),
				MaxRows = -1
			};
			this.catalogReader = new ConnectionColumnReader(this.connection, this.clientContext, this.connection.GetCatalogName());
			// Column descriptions come from ConnectionColumnReader, based on the collection and
			// the statement's values.
			ColumnInfo[] columnInfoArray = this.catalogReader.GetColumnsByValue(this.collectionName, this.statement);
			// Four status paths take slots 0 to 3, with cursor.id last, at slot 3.
			PathNode[] statusNodes = PathNode.ParseDotRecords("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
			PathNode firstBatchNode = PathNode.ParseRecord("cursor.firstBatch", "cursor.firstBatch");
			PathNode nextBatchNode = PathNode.ParseRecord("cursor.nextBatch", "cursor.nextBatch");
			PathNode[] columnNodes = new PathNode[this.statement.GetColumns().Size()];
			for (int i = 0; i < this.statement.GetColumns().Size(); i++)
			{
				SqlColumn sqlColumn = this.statement.GetColumns().Get(i);
				PathNode columnNode = PathNode.ParseDelimited(sqlColumn.GetColumnName(), sqlColumn.GetAlias(), ",", this.connectionSettings.W[0]);
				// Selected columns start after the status slots. With two columns, their Index
				// values are 4 and 5.
				columnNode.Index = i + (int)statusNodes.Length;
				columnNodes[i] = columnNode;
			}
			ReaderFactory firstReaderFactory = new MultiRootReaderFactory(this.connectionSettings, firstBatchNode, columnNodes, statusNodes);
			// The second factory differs only in reading cursor.nextBatch, for pages after the
			// first.
			ReaderFactory nextReaderFactory = new MultiRootReaderFactory(this.connectionSettings, nextBatchNode, columnNodes, statusNodes);
			// KeyPageResultSet gets 3, the slot of cursor.id, and OffsetResultSet gets 4, the
			// number of leading status slots.
			IResultSet offsetResultSet = new OffsetResultSet(columnInfoArray, new KeyPageResultSet(this.clientContext, this.queryState, firstReaderFactory, nextReaderFactory, (int)statusNodes.Length - 1), (int)statusNodes.Length, this.valueConverter, this.connectionSettings);
			IResultSet resultSet = offsetResultSet;
			return resultSet;
		}
	}

	/// <summary>
	/// The same find as FindCommand4, but column descriptions come from DirectColumnReader, and
	/// only cursor.firstBatch is read, through a CursorPageResultSet.
	/// </summary>
	internal sealed class FindFirstBatchCommand : ResultSetFactoryBase
	{
		public FindFirstBatchCommand(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement, EvdeFen.Sql.QueryParameterCollection parameterCollection) : base(dataConnection, serverConnection, sqlStatement, parameterCollection)
		{
			return;
		}

		protected internal override IResultSet CreateResultSet()
		{
			this.documentWriter = new FindCommand(this.connection, this.connectionSettings);
			this.documentWriter.Initialize(this.statement);
			this.queryState = new ReadRequest(this.collectionName, this.statement.GetTableName(), this.connectionSettings.dff)
			{
				HeaderBytes = this.documentWriter.GetHeaderBytes(),
				Payload = this.documentWriter.GetFooterBytes(),
				MaxRows = -1
			};
			this.catalogReader = new DirectColumnReader(this.connection, this.clientContext, this.connection.GetCatalogName());
			ColumnInfo[] columnInfoArray = this.catalogReader.GetColumnsByValue(this.collectionName, this.statement);
			PathNode[] statusNodes = PathNode.ParseDotRecords("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
			PathNode firstBatchNode = PathNode.ParseRecord("cursor.firstBatch", "cursor.firstBatch");
			PathNode[] columnNodes = new PathNode[this.statement.GetColumns().Size()];
			for (int i = 0; i < this.statement.GetColumns().Size(); i++)
			{
				SqlColumn sqlColumn = this.statement.GetColumns().Get(i);
				PathNode columnNode = PathNode.ParseDelimited(sqlColumn.GetColumnName(), sqlColumn.GetAlias(), ",", this.connectionSettings.W[0]);
				// As in FindCommand4, column slots start at 4, after ok, code, errmsg and
				// cursor.id.
				columnNode.Index = i + (int)statusNodes.Length;
				columnNodes[i] = columnNode;
			}
			ReaderFactory readerFactory = new MultiRootReaderFactory(this.connectionSettings, firstBatchNode, columnNodes, statusNodes);
			// CursorPageResultSet gets slot 3, that of cursor.id, and the offset of 4 places
			// columns after the status fields.
			IResultSet offsetResultSet = new OffsetResultSet(columnInfoArray, new CursorPageResultSet(this.clientContext, this.queryState, readerFactory, (int)statusNodes.Length - 1), (int)statusNodes.Length, this.valueConverter, this.connectionSettings);
			IResultSet resultSet = offsetResultSet;
			return resultSet;
		}
	}

	/// <summary>
	/// Handles CreateSchema. It resolves column descriptions for a table, writes them as an
	/// api:script schema text, and passes that text on to be stored under a path built from the
	/// file name, returning an empty result.
	/// </summary>
	internal sealed class CreateSchemaCommand2 : ResultSetFactoryBase
	{
		private static readonly string Description = "generation schema";

		/// <summary>
		/// Stays null when the call has fewer than two parameters; CreateResultSet then falls back
		/// to the settings value f.
		/// </summary>
		private string schemaName = null;

		private string tableName = "";

		private string fileName = "";

		/// <summary>
		/// Filled on the first CreateResultSet call and reused by later calls on the same instance.
		/// </summary>
		private ColumnInfo[] columns;

		public CreateSchemaCommand2(IDataConnection dataConnection, ServerConnection serverConnection, SqlStatement sqlStatement, EvdeFen.Sql.QueryParameterCollection parameterCollection) : base(dataConnection, serverConnection, sqlStatement, parameterCollection)
		{
			// Parameter count sets the layout. With four or more, parameters 1 to 3 give schema,
			// table and file, and parameter 0 is skipped. With three, 0 to 2 are used. With two,
			// the schema is f from the settings, and 0 and 1 give table and file. With one or
			// none, nothing is set.
			if (this.statement.GetParameterList().Size() <= 3)
			{
				if (this.statement.GetParameterList().Size() <= 2)
				{
					if (this.statement.GetParameterList().Size() > 1)
					{
						this.schemaName = this.connectionSettings.f;
						this.tableName = this.statement.GetParameterList().Get(0).Evaluate().GetValueAsString("");
						this.fileName = this.statement.GetParameterList().Get(1).Evaluate().GetValueAsString("");
						return;
					}
				}
				else
				{
					this.schemaName = this.statement.GetParameterList().Get(0).Evaluate().GetValueAsString("");
					this.tableName = this.statement.GetParameterList().Get(1).Evaluate().GetValueAsString("");
					this.fileName = this.statement.GetParameterList().Get(2).Evaluate().GetValueAsString("");
					return;
				}
			}
			else
			{
				this.schemaName = this.statement.GetParameterList().Get(1).Evaluate().GetValueAsString("");
				this.tableName = this.statement.GetParameterList().Get(2).Evaluate().GetValueAsString("");
				this.fileName = this.statement.GetParameterList().Get(3).Evaluate().GetValueAsString("");
				return;
			}
		}

		protected internal override IResultSet CreateResultSet()
		{
			if (StringUtil.IsEmpty(this.schemaName))
			{
				this.schemaName = this.connectionSettings.f;
			}
			TableReference tableReference = null;
			bool flag = false;
			if (this.columns == null)
			{
				// The table name is first resolved as catalog, schema and table. A non-null
				// reference selects MongoColumnInfoProvider; otherwise an existing table or view
				// selects SchemaInfoProvider, and anything else DefaultColumnReader.
				tableReference = TableReference.ResolveTableName(new SqlTable(this.connection.GetCatalogName(), this.schemaName, this.tableName), this.connection);
				if (tableReference != null)
				{
					MetadataProviderBase columnProvider = new MongoColumnInfoProvider(this.clientContext, this.connection.GetCatalogName());
					this.columns = columnProvider.GetColumnsForTable(this.schemaName, this.tableName);
				}
				else
				{
					flag = SqlHelpers.TableOrViewExists(this.connection, true, this.schemaName, this.tableName);
					if (flag)
					{
						MetadataProviderBase schemaProvider = new SchemaInfoProvider(this.clientContext, this.connection.GetCatalogName());
						this.columns = schemaProvider.GetColumnsForTable(this.schemaName, this.tableName);
					}
					else
					{
						MetadataProviderBase defaultReader = new DefaultColumnReader(this.clientContext, this.connection.GetCatalogName());
						this.columns = defaultReader.GetColumnsForTable(this.schemaName, this.tableName);
					}
				}
			}
			TextBuffer scriptBuilder = new TextBuffer();
			// The opening script and info element use the table name as title and the fixed
			// Description as desc.
			object[] objArray = new object[] { "<api:script xmlns:api=\"http://template-ns.example/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://template-ns.example/ns?v1\">\n\n", null, null, null, null, null, null };
			objArray[1] = "  <api:info title=\"";
			objArray[2] = this.tableName;
			objArray[3] = "\" desc=\"";
			objArray[4] = CreateSchemaCommand2.Description;
			objArray[5] = "\">\n";
			objArray[6] = "    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n";
			scriptBuilder.lz(string.Concat(objArray));
			ColumnInfo[] columnInfoArray = this.columns;
			for (int i = 0; i < (int)columnInfoArray.Length; i++)
			{
				ColumnInfo columnInfo = columnInfoArray[i];
				TextBuffer attributeBuilder = new TextBuffer();
				string columnName = columnInfo.GetColumnName();
				// A dotted name such as a.b is parsed on "." and rebuilt with the Y setting for
				// the name attribute; the bsonpath below still uses the original a.b.
				if (columnName.IndexOf("."[0]) > -1)
				{
					PathNode pathNode = PathNode.ParseDelimited(columnName, columnName, ",", "."[0]);
					columnName = PathNode.BuildPathString(pathNode, this.connectionSettings.Y);
				}
				TextBuffer nameBuilder = attributeBuilder;
				object[] objArray1 = new object[] { "    <attr name=\"", StringUtil.H(columnName, false, true), "\" xs:type=\"", null, null };
				objArray1[3] = ColumnTypeInfo.S(columnInfo.GetDataType());
				objArray1[4] = "\"";
				nameBuilder.lz(string.Concat(objArray1));
				if (columnInfo.GetIsKey())
				{
					attributeBuilder.lz(" key = \"true\"");
				}
				// Column size, precision and scale are written only when greater than zero, while
				// readonly and isNullable are always written, as true or false.
				if (columnInfo.GetColumnSize() > 0)
				{
					attributeBuilder.lz(string.Concat(" columnsize = \"", columnInfo.GetColumnSize(), "\""));
				}
				if (columnInfo.GetPrecision() > 0)
				{
					attributeBuilder.lz(string.Concat(" precision = \"", columnInfo.GetPrecision(), "\""));
				}
				if (columnInfo.GetScale() > 0)
				{
					attributeBuilder.lz(string.Concat(" scale = \"", columnInfo.GetScale(), "\""));
				}
				if (columnInfo.GetIsReadonly())
				{
					attributeBuilder.lz(" readonly = \"true\"");
				}
				else
				{
					attributeBuilder.lz(" readonly = \"false\"");
				}
				if (!columnInfo.GetIsNullable())
				{
					attributeBuilder.lz(" isNullable = \"false\"");
				}
				else
				{
					attributeBuilder.lz(" isNullable = \"true\"");
				}
				if (!StringUtil.IsEmpty(columnInfo.GetDataTypeName()))
				{
					attributeBuilder.lz(string.Concat(" other:datasourcedatatype = \"", columnInfo.GetDataTypeName(), "\""));
				}
				// With no resolved table reference, every column gets a bsonpath. With one, P_id
				// and _index get none. The path is $. followed by the other:bsonpath extra info if
				// present, else by the column name.
				if (tableReference == null)
				{
					if (columnInfo.GetExtraInfo("other:bsonpath") == null)
					{
						attributeBuilder.lz(string.Concat(" other:bsonpath = \"$.", columnInfo.GetColumnName(), "\""));
					}
					else
					{
						attributeBuilder.lz(string.Concat(" other:bsonpath = \"$.", columnInfo.GetExtraInfo("other:bsonpath"), "\""));
					}
				}
				else if (!StringUtil.eq("P_id", columnInfo.GetColumnName()) && !StringUtil.eq("_index", columnInfo.GetColumnName()))
				{
					if (columnInfo.GetExtraInfo("other:bsonpath") == null)
					{
						attributeBuilder.lz(string.Concat(" other:bsonpath = \"$.", columnInfo.GetColumnName(), "\""));
					}
					else
					{
						attributeBuilder.lz(string.Concat(" other:bsonpath = \"$.", columnInfo.GetExtraInfo("other:bsonpath"), "\""));
					}
				}
				attributeBuilder.lz("/>\n");
				scriptBuilder.lz(attributeBuilder.ToString());
			}
			scriptBuilder.lz("  </api:info>\n\n");
			// The collection and schema values are set after the info block, using the table and
			// schema names resolved above.
			scriptBuilder.lz(string.Concat("  <api:set attr=\"collection\" value=\"", this.tableName, "\"/>\n"));
			scriptBuilder.lz(string.Concat("  <api:set attr=\"schema\" value=\"", this.schemaName, "\"/>\n"));
			scriptBuilder.lz("</api:script>");
			try
			{
				// The output path is put together from pieces of fileName via StringUtil.co,
				// NameEquality.p and StringUtil.k, and the script goes to StringUtil.q only when
				// StringUtil.B returns false for that path.
				string lastPart = StringUtil.co(this.fileName);
				int length = this.fileName.LastIndexOf(lastPart);
				string directory = NameEquality.p(this.fileName, 0, length);
				string path = directory + lastPart + StringUtil.k(this.fileName);
				if (!StringUtil.B(path))
				{
					StringUtil.q(scriptBuilder.ToString(), path);
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				this.clientContext.Log(StringUtil.Pd(exception), 0);
			}
			IResultSet emptyResultSet = new EmptyResultSet();
			return emptyResultSet;
		}
    }

	/// <summary>
	/// Chooses a factory for a query, insert or parsed command. Unlike CommandDispatcher, it throws
	/// for any other statement type instead of returning null.
	/// </summary>
	internal sealed class ReadCommandFactory : ISessionProvider
	{
		private readonly IDataConnection dataConnection;

		private readonly ServerConnection serverConnection;

		private readonly object statementObject;

		private readonly EvdeFen.Sql.QueryParameterCollection parameterCollection;

		public ReadCommandFactory(IDataConnection connection, ServerConnection server, object statement, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			this.dataConnection = connection;
			this.serverConnection = server;
			this.statementObject = statement;
			this.parameterCollection = parameters;
		}

		public ResultSetFactoryBase CreateExecutor()
		{
			ResultSetFactoryBase factory = null;
			if (this.statementObject is SqlQueryStatement)
			{
				SqlQueryStatement queryStatement = (SqlQueryStatement)this.statementObject;
				// Metadata for the main table is looked up with the schema resolved from the table
				// and the connection settings.
				TableMetadata tableMetadata = DataTypeMapper.T(this.dataConnection, (string)null, SqlHelpers.ResolveSchema(queryStatement.GetTable(), this.serverConnection.GetSettings()), queryStatement.GetTable().GetName());
				ComparisonTypeValidator validator = null;
				// A join query also looks up metadata for the joined table, so the validator can
				// check comparisons against both tables.
				if (queryStatement.IsJoinQuery())
				{
					SqlTable joinTable = queryStatement.GetTable().GetJoin().GetTable();
					TableMetadata joinMetadata = DataTypeMapper.T(this.dataConnection, (string)null, SqlHelpers.ResolveSchema(joinTable, this.serverConnection.GetSettings()), joinTable.GetName());
					validator = new ComparisonTypeValidator(tableMetadata, joinMetadata);
				}
				else
				{
					validator = new ComparisonTypeValidator(tableMetadata);
				}
				((SqlQueryStatement)queryStatement).Accept(validator);
				factory = new SelectResultSetFactory(this.dataConnection, this.serverConnection, (SqlStatement)queryStatement, this.parameterCollection);
			}
			else if (this.statementObject is SqlInsertStatement)
			{
				SqlInsertStatement insertStatement = (SqlInsertStatement)this.statementObject;
				// An insert without a select is built from its values with the parameters; an
				// insert from a select gets no parameter collection.
				if (insertStatement.GetSelect() == null)
				{
					factory = new ValueCommand(this.dataConnection, this.serverConnection, insertStatement, this.parameterCollection);
				}
				else
				{
					factory = new InsertResultCommand(this.dataConnection, this.serverConnection, insertStatement);
				}
			}
			else if (!(this.statementObject is ParsedCommand))
			{
				// Update, delete and every other statement type reach here.
				throw MessageResources.CreateException(null, "This feature has not yet been implemented.", new object[0]);
			}
			else
			{
				factory = new TableScanCommand(this.dataConnection, this.serverConnection, (ParsedCommand)this.statementObject);
			}
			return factory;
		}
	}

	/// <summary>
	/// Chooses the factory for each supported statement, or for a named stored procedure, using the
	/// settings and the table's existence to pick between query strategies. An unknown statement
	/// type or procedure name leaves the result null.
	/// </summary>
	internal sealed class CommandDispatcher : ISessionProvider
	{
		private readonly IDataConnection dataConnection;

		private readonly ServerConnection serverConnection;

		private readonly object statementObject;

		private readonly EvdeFen.Sql.QueryParameterCollection parameterCollection;

		/// <summary>
		/// Passed only to DocumentFindFactory, when that factory is chosen for a plain query.
		/// </summary>
		private readonly bool option;

		public CommandDispatcher(IDataConnection connection, ServerConnection server, object statement, EvdeFen.Sql.QueryParameterCollection parameters, bool optionValue)
		{
			this.dataConnection = connection;
			this.serverConnection = server;
			this.statementObject = statement;
			this.parameterCollection = parameters;
			this.option = optionValue;
		}

		public ResultSetFactoryBase CreateExecutor()
		{
			ResultSetFactoryBase factory = null;
			if (this.statementObject is SqlQueryStatement)
			{
				SqlQueryStatement sqlQueryStatement = (SqlQueryStatement)this.statementObject;
				TableMetadata tableMetadata = DataTypeMapper.T(this.dataConnection, (string)null, SqlHelpers.ResolveSchema(sqlQueryStatement.GetTable(), this.serverConnection.GetSettings()), sqlQueryStatement.GetTable().GetName());
				ComparisonTypeValidator validator = new ComparisonTypeValidator(tableMetadata);
				// Comparison types are checked against the table's metadata before any factory is
				// picked.
				sqlQueryStatement.Accept(validator);
				// CountCommand is chosen only when a COUNT formula column is present, there is no
				// GROUP BY, no DISTINCT, exactly one selected column, and the D setting is true.
				// For example, a COUNT query over t with two selected columns goes on to the
				// checks below.
				if (!SqlHelpers.HasFormulaColumnNamed(sqlQueryStatement, new string[] { "COUNT" }) || sqlQueryStatement.GetGroupBy().Size() != 0 || sqlQueryStatement.IsDistinct() || 1 != sqlQueryStatement.GetColumns().Size() || !this.serverConnection.GetSettings().D)
				{
					// A plain query, with no aggregate formula, DISTINCT or GROUP BY, goes to a
					// find; any of those sends it to FindCommand2.
					if (!SqlHelpers.HasFormulaColumnNamed(sqlQueryStatement, SqlHelpers.AggregateNames) && !sqlQueryStatement.IsDistinct() && sqlQueryStatement.GetGroupBy().Size() <= 0)
					{
						SqlTable table = ((SqlQueryStatement)this.statementObject).GetTable();
						bool flag = SqlHelpers.TableOrViewExists(this.dataConnection, true, SqlHelpers.ResolveSchema(table, this.serverConnection.GetSettings()), table.GetName());
						// DocumentFindFactory is used only when no table or view exists under the
						// resolved schema and the dfn setting is false; otherwise FindCommand4 is
						// used.
						if (!flag && !this.serverConnection.GetSettings().dfn)
						{
							factory = new DocumentFindFactory(this.dataConnection, this.serverConnection, (SqlStatement)sqlQueryStatement, this.parameterCollection, this.option, false);
						}
						else
						{
							factory = new FindCommand4(this.dataConnection, this.serverConnection, sqlQueryStatement, this.parameterCollection);
						}
					}
					else
					{
						factory = new FindCommand2(this.dataConnection, this.serverConnection, sqlQueryStatement, this.parameterCollection);
					}
				}
				else
				{
					factory = new CountCommand(this.dataConnection, this.serverConnection, sqlQueryStatement, this.parameterCollection);
				}
			}
			else if (this.statementObject is SqlInsertStatement)
			{
				SqlInsertStatement sqlInsertStatement = (SqlInsertStatement)this.statementObject;
				if (sqlInsertStatement.GetSelect() == null)
				{
					// The tables of the insert's resolved schema are loaded into a registry, which
					// TableExistenceVisitor then checks the statement against before
					// InsertIdCommand is built.
					TableRegistry tableRegistry = new TableRegistry(this.dataConnection.GetTables(null, SqlHelpers.ResolveSchema(sqlInsertStatement.GetTable(), this.serverConnection.GetSettings()), null));
					sqlInsertStatement.Accept(new TableExistenceVisitor(tableRegistry, this.dataConnection));
					factory = new InsertIdCommand(this.dataConnection, this.serverConnection, (SqlStatement)this.statementObject, this.parameterCollection);
				}
				else
				{
					factory = new InsertCommand4(this.dataConnection, this.serverConnection, (SqlStatement)this.statementObject);
				}
			}
			else if (this.statementObject is SqlUpdateStatement)
			{
				SqlUpdateStatement sqlUpdateStatement = (SqlUpdateStatement)this.statementObject;
				// Update and delete follow the insert pattern: without a select they get the
				// parameter-aware command, and with a select a command that takes no parameters.
				if (sqlUpdateStatement.GetSelect() == null)
				{
					factory = new CursorCommand(this.dataConnection, this.serverConnection, sqlUpdateStatement, this.parameterCollection);
				}
				else
				{
					factory = new UpdateCommand3(this.dataConnection, this.serverConnection, sqlUpdateStatement);
				}
			}
			else if (this.statementObject is SqlDeleteStatement)
			{
				SqlDeleteStatement sqlDeleteStatement = (SqlDeleteStatement)this.statementObject;
				if (sqlDeleteStatement.GetSelect() == null)
				{
					factory = new BatchCommand(this.dataConnection, this.serverConnection, sqlDeleteStatement, this.parameterCollection);
				}
				else
				{
					factory = new DeleteCommand4(this.dataConnection, this.serverConnection, sqlDeleteStatement);
				}
			}
			else if (this.statementObject is SqlCreateTableStatement)
			{
				factory = new CreateTableCommand2(this.dataConnection, this.serverConnection, (SqlCreateTableStatement)this.statementObject);
			}
			else if (!(this.statementObject is SqlCallSPStatement))
			{
				if (this.statementObject is SqlDropStatement)
				{
					// DROP statements are given to CreateCommand.
					factory = new CreateCommand(this.dataConnection, this.serverConnection, (SqlDropStatement)this.statementObject);
				}
				else if (this.statementObject is ParsedCommand)
				{
					factory = new DocumentQueryCommand(this.dataConnection, this.serverConnection, (ParsedCommand)this.statementObject);
				}
			}
			else
			{
				SqlCallSPStatement sqlCallSPStatement = (SqlCallSPStatement)this.statementObject;
				string sPName = sqlCallSPStatement.GetSPName();
				// Procedure names are compared with StringUtil.eq. A name matching none of the
				// five leaves factory null.
				if (StringUtil.eq("AddDocument", sPName))
				{
					factory = new AddDocumentCommand(this.dataConnection, this.serverConnection, sqlCallSPStatement, this.parameterCollection);
				}
				else if (StringUtil.eq("GetDocument", sPName))
				{
					factory = new GetDocumentCommand(this.dataConnection, this.serverConnection, sqlCallSPStatement, this.parameterCollection);
				}
				else if (StringUtil.eq("SearchDocument", sPName))
				{
					factory = new SearchDocumentCommand(this.dataConnection, this.serverConnection, sqlCallSPStatement, this.parameterCollection);
				}
				else if (StringUtil.eq("eval", sPName))
				{
					factory = new EvalCommand2(this.dataConnection, this.serverConnection, sqlCallSPStatement, this.parameterCollection);
				}
				else if (StringUtil.eq("CreateSchema", sPName))
				{
					factory = new CreateSchemaCommand2(this.dataConnection, this.serverConnection, sqlCallSPStatement, this.parameterCollection);
				}
			}
			return factory;
		}
	}

	/// <summary>
	/// Static helpers that record per-row outcomes. WriteErrorRows collects error rows keyed by
	/// index, and the other methods match each input row to them by that index. The private
	/// constructor keeps instances from being made.
	/// </summary>
	internal sealed class LastResultInfoBuilder
	{
		private LastResultInfoBuilder()
		{
			return;
		}

		public static void WriteIdResults(CacheInfoReader cache, ResultRow[] rows, ItemList<ResultRow> errors)
		{
			// The column layout is handed to q only when O returns false for LastResultInfo, so an
			// existing entry keeps its columns.
			if (!cache.O("LastResultInfo"))
			{
				ColumnInfo columnInfo = new ColumnInfo("_id", 16, 2000);
				cache.q(new ColumnInfo[] { columnInfo });
			}
			for (int i = 0; i < (int)rows.Length; i++)
			{
				ResultRow item = null;
				// The errors are searched for the first entry whose IndexField equals i as a
				// string. With three rows and one error at index "1", only row 1 is marked as
				// failed. The search is repeated for every row, so the cost grows as rows times
				// errors.
				using (ItemEnumerator<ResultRow> enumerator = errors.c())
				{
					while (enumerator.MoveNext())
					{
						ResultRow current = enumerator.get_Current();
						string str = current.lC(DataResultSet.IndexField);
						if (!StringUtil.eq(string.Concat(i), str))
						{
							continue;
						}
						item = current;
						break;
					}
				}
				ResultRow resultRow = DataSourceFactory.CreateSource();
				// A row with no matching error counts as one affected row; a failed row reports 0,
				// with the error's code and message.
				if (item == null)
				{
					resultRow.MK("Success", "true");
					resultRow.MK("AffectedRows", "1");
				}
				else
				{
					resultRow.MK("Success", "false");
					resultRow.MK("AffectedRows", "0");
					resultRow.MK("ErrorStatusCode", item.lC(DataResultSet.CodeField));
					resultRow.MK("ErrorDescription", item.lC(DataResultSet.ErrMsgField));
				}
				// Every result row carries the _id of the input row at the same position.
				resultRow.MK("_id", rows[i].lC("_id"));
				cache.Y("LastResultInfo", resultRow);
			}
		}

		public static void WriteResultRows(CacheInfoReader cache, ResultRow[] rows, ItemList<ResultRow> errors)
		{
			SqlTable sqlTable = new SqlTable("LastResultInfo");
			if (!cache.O("LastResultInfo"))
			{
				ColumnInfo columnInfo = new ColumnInfo("_id", 16, 2000);
				ColumnInfo successColumn = new ColumnInfo("Success", 16, 2000);
				ColumnInfo affectedRowsColumn = new ColumnInfo("AffectedRows", 11, 4);
				ColumnInfo errorCodeColumn = new ColumnInfo("ErrorStatusCode", 16, 2000);
				ColumnInfo errorDescriptionColumn = new ColumnInfo("ErrorDescription", 16, 2000);
				// The five columns are declared in the same order in which each row's values are
				// added below.
				cache.S("LastResultInfo", new ColumnInfo[] { columnInfo, successColumn, affectedRowsColumn, errorCodeColumn, errorDescriptionColumn });
			}
			for (int i = 0; i < (int)rows.Length; i++)
			{
				ResultRow item = null;
				using (ItemEnumerator<ResultRow> enumerator = errors.c())
				{
					while (enumerator.MoveNext())
					{
						ResultRow current = enumerator.get_Current();
						string str = current.lC(DataResultSet.IndexField);
						if (!StringUtil.eq(string.Concat(i), str))
						{
							continue;
						}
						item = current;
						break;
					}
				}
				RowValues rowValues = new RowValues();
				rowValues.Add(rows[i].lC("_id"));
				// Positional values must follow the column order: _id, Success, AffectedRows,
				// ErrorStatusCode, ErrorDescription. Successful rows fill the last two slots with
				// null.
				if (item == null)
				{
					rowValues.Add("true");
					rowValues.Add("1");
					rowValues.Add(null);
					rowValues.Add(null);
				}
				else
				{
					rowValues.Add("false");
					rowValues.Add("0");
					rowValues.Add(item.lC(DataResultSet.CodeField));
					rowValues.Add(item.lC(DataResultSet.ErrMsgField));
				}
				cache.D(sqlTable, rowValues);
			}
		}

		/// <summary>
		/// Fills the results and exceptions arrays row by row; exceptions must be at least as long
		/// as results.
		/// </summary>
		public static void WriteErrorResults(int[] results, Exception[] exceptions, ItemList<ResultRow> errors)
		{
			for (int i = 0; i < (int)results.Length; i++)
			{
				ResultRow item = null;
				// With a null errors list, no row has a match, so every entry of results becomes
				// 1.
				if (errors != null)
				{
					using (ItemEnumerator<ResultRow> enumerator = errors.c())
					{
						while (enumerator.MoveNext())
						{
							ResultRow current = enumerator.get_Current();
							string str = current.lC(DataResultSet.IndexField);
							if (!StringUtil.eq(string.Concat(i), str))
							{
								continue;
							}
							item = current;
							break;
						}
					}
				}
				// A failed row gets an exception naming its index, code and errmsg, and its
				// results entry is left as it was.
				if (item != null)
				{
					Exception[] exception = exceptions;
					int num = i;
					string str1 = "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".";
					object[] objArray = new object[] { item.lC(DataResultSet.IndexField), item.lC(DataResultSet.CodeField), item.lC(DataResultSet.ErrMsgField) };
					exception[num] = MessageResources.CreateException(null, str1, objArray);
				}
				else
				{
					results[i] = 1;
				}
			}
		}

		/// <summary>
		/// Drains every remaining record from the reader. Fields 0, 1 and 2 are used as index, code
		/// and errmsg, each logged at level 0 and stored as a row that the methods above later
		/// match by IndexField.
		/// </summary>
		public static void WriteErrorRows(IUpdateWriter writer, ChunkedReader reader, ItemList<ResultRow> errors)
		{
			while (reader.Advance())
			{
				writer.Log(MessageResources.Format("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[] { reader.GetFieldValue(0), reader.GetFieldValue(1), reader.GetFieldValue(2) }), 0);
				ResultRow resultRow = DataSourceFactory.CreateSource();
				// Values are turned into strings with string.Concat, so a null field becomes ""
				// and the index matches the string form used for row positions above.
				resultRow.MK(DataResultSet.IndexField, string.Concat(reader.GetFieldValue(0)));
				resultRow.MK(DataResultSet.CodeField, string.Concat(reader.GetFieldValue(1)));
				resultRow.MK(DataResultSet.ErrMsgField, string.Concat(reader.GetFieldValue(2)));
				errors.Add(resultRow);
			}
		}
	}
}
