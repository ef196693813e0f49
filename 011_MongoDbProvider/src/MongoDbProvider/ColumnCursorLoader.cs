/*
 * Loads query results in cursor batches and lists views for schema lookup. ColumnCursorLoader
 * builds a select over its columns and table and sends it as a find command. It then sends getMore
 * requests with the returned cursor id until the id is zero or a reply has no batch, gathering
 * every document node into one list. SchemaInfoProvider picks which reader feeds the shared
 * DefaultColumnReader on each column request. It also runs a list-collections command and keeps
 * only the rows typed as views.
 */
using System;

namespace MongoDbProvider
{
	/// <summary>	Reads every cursor batch of a collection query	</summary>
	internal sealed class ColumnCursorLoader : MongoCursorReader
	{
		/// <summary>	Constructor	</summary>
		public ColumnCursorLoader(ServerConnection b, string c, string d) : base(b, c, d) { }

		/// <summary>	Constructor	</summary>
		public ColumnCursorLoader(ServerConnection b, string c, string d, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> f) : base(b, c, d, f) { }

		/// <summary>	Process return result	</summary>
		protected internal override ItemList<ElementNode> FetchAllBatches()
		{
			// Each request takes a fresh id, and the loop below takes a new one for every getMore;
			// the same id keys the reply buffer and is passed to ReplyHeader.ReadHeader.
			int int_32 = Connection.NextRequestId();

			EvdeFen.Sql.SqlSelectStatement obj_0 = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
			obj_0.SetColumns(this.Columns);
			obj_0.SetTable(new EvdeFen.Sql.SqlTable(TableName));
			// FindCommand turns the select into the header and footer byte sections that
			// BuildQueryMessage wraps around the command collection name.
			StatementTranslatorBase obj_1 = new FindCommand(null, Options);
			obj_1.Initialize(obj_0);

			byte[] byte_0 = MessageBuilder.BuildQueryMessage(int_32, this.CollectionName, MessageBuilder.CommandCollection, obj_1.GetHeaderBytes(), obj_1.GetFooterBytes(), 0, -1, Options.dff);
			// The reply buffer is registered with Transport under the request id before Send, so
			// it is in place before any reply for that id can come back.
			StreamBuffer obj_2 = StreamBuffer.Create(1);
			Transport.L(int_32, obj_2);
			Connection.Send(byte_0);

			ItemList<ElementNode> obj_3;

			if (Connection.GetSettings().y >= 3)
			{
				Connection.LogQueryRequest(int_32, this.CollectionName, TableName, Options.dff, 0, -1);
			}

			ItemList<ElementNode> obj_4 = new ItemList<ElementNode>();
			ReplyHeader obj_5 = ReplyHeader.ReadHeader(obj_2, int_32);
			DocumentBuilder obj_6 = new DocumentBuilder((IParameterBinder)null);
			// The reply body is fed into a fresh DocumentBuilder, and both the batch and the
			// cursor id are looked up under its first child.
			FeedParser(obj_2, obj_6);
			Transport.x(obj_5.GetOwner().w());

			ElementNode obj_7 = ParameterBinder.FindNodeByPath(obj_6.GetChildren().sV(0), MongoCursorReader.FirstBatchPath);
			ElementNode obj_8 = ParameterBinder.FindNodeByPath(obj_6.GetChildren().sV(0), MongoCursorReader.CursorIdPath);

			// No firstBatch means nothing to read: an empty list is returned and no getMore is
			// sent.
			if (null == obj_7)
			{
				obj_3 = obj_4;
			}
			else
			{
				// ResetParentLinks is applied to the batch node before its children are appended
				// to the result list.
				MongoCursorReader.ResetParentLinks(obj_7);
				if (obj_7.GetChildCount() > 0)
				{
					obj_4.O(obj_7.GetChildList());
				}
				if (Connection.GetSettings().y >= 3)
				{
					Connection.LogQueryResponse(obj_5.GetOwner().g(), obj_5.GetOwner().w(), StringUtil.ee(Convert.ToString(obj_8.Value), 0L), obj_7.GetChildCount());
				}
				// The cursor id is read through its string form with StringUtil.ee and 0L, and the
				// loop runs while that is non-zero; obj_8 is replaced from each reply, so a reply
				// reporting id 0 ends paging after its batch has been added.
				for (; StringUtil.ee(Convert.ToString(obj_8.Value), 0L) != 0L; )
				{
					int_32 = Connection.NextRequestId();
					byte[] byte_1 = MessageBuilder.BuildGetMoreCommand(int_32, this.CollectionName, TableName, StringUtil.ee(Convert.ToString(obj_8.Value), 0L), Options.dff, Options.a);
					obj_2 = StreamBuffer.Create(1);
					Transport.L(int_32, obj_2);
					Connection.Send(byte_1);
					if (Connection.GetSettings().y >= 3)
					{
						Connection.LogQueryMoreRequest(int_32, this.CollectionName, TableName, StringUtil.ee(Convert.ToString(obj_8.Value), 0L), 0);
					}

					obj_5 = ReplyHeader.ReadHeader(obj_2, int_32);
					obj_6 = new DocumentBuilder((IParameterBinder)null);
					FeedParser(obj_2, obj_6);
					Transport.x(obj_5.GetOwner().w());

					ElementNode obj_9 = ParameterBinder.FindNodeByPath(obj_6.GetChildren().sV(0), MongoCursorReader.NextBatchPath);
					obj_8 = ParameterBinder.FindNodeByPath(obj_6.GetChildren().sV(0), MongoCursorReader.CursorIdPath);

					// A reply without nextBatch stops paging at once, even when its cursor id is
					// still non-zero; the batches gathered so far are returned.
					if (obj_9 == null)
					{
						break;
					}

					MongoCursorReader.ResetParentLinks(obj_9);
					if (obj_9.GetChildCount() > 0)
					{
						obj_4.O(obj_9.GetChildList());
					}
					if (Connection.GetSettings().y >= 3)
					{
						Connection.LogQueryResponse(obj_5.GetOwner().g(), obj_5.GetOwner().w(), StringUtil.ee(Convert.ToString(obj_8.Value), 0L), obj_9.GetChildCount());
					}
				}

				obj_3 = obj_4;
			}

			return obj_3;
		}
	}

	/// <summary>	Metadata provider that reads columns and lists views	</summary>
	internal sealed class SchemaInfoProvider : MetadataProviderBase
	{
		/// <summary>
		/// Shared delegate that does the column reading; each Get method below replaces its result
		/// sink before delegating, so the most recent choice stays set between calls.
		/// </summary>
		private readonly MetadataProviderBase columnReader;

		/// <summary>	Constructor	</summary>
		public SchemaInfoProvider(ServerConnection b, string c) : base(b, c)
		{
			this.columnReader = new DefaultColumnReader(this.Client, this.DatabaseName);
		}

		/// <summary>	Constructs column infos	</summary>
		protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsForTable(string b, string c)
		{
			IQueryProvider obj_0;

			// Selection order: an explicit ResultSink wins; otherwise del.u of -1 selects the
			// batch-paging ColumnCursorLoader and any other value the plain MongoCursorReader.
			if (this.ResultSink != null)
			{
				obj_0 = this.ResultSink;
			}
			else if (this.del.u == -1)
			{
				obj_0 = new ColumnCursorLoader(this.Client, b, c);
			}
			else
			{
				obj_0 = new MongoCursorReader(this.Client, b, c);
			}

			this.columnReader.SetResultSink(obj_0);

			EvdeFen.Sql.ColumnInfo[] obj_1 = this.columnReader.GetColumnsForTable(b, c);

			return obj_1;
		}

		/// <summary>	Constructs column infos	</summary>
		protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsByValue(string b, object c)
		{
			// c must be an SqlStatement, and any other object makes this cast throw; its table
			// name and columns configure the chosen reader.
			EvdeFen.Sql.SqlStatement obj_0 = (EvdeFen.Sql.SqlStatement)c;

			IQueryProvider obj_1;

			if (this.ResultSink != null)
			{
				obj_1 = this.ResultSink;
			}
			else if (this.del.u == -1)
			{
				obj_1 = new ColumnCursorLoader(this.Client, b, obj_0.GetTableName(), obj_0.GetColumns());
			}
			else
			{
				obj_1 = new MongoCursorReader(this.Client, b, obj_0.GetTableName(), obj_0.GetColumns());
			}

			this.columnReader.SetResultSink(obj_1);

			EvdeFen.Sql.ColumnInfo[] obj_2 = this.columnReader.GetColumnsByValue(b, c);

			return obj_2;
		}

		/// <summary>	Constructs table infos	</summary>
		protected internal override EvdeFen.Sql.TableInfo[] GetTables(string b)
		{
			EvdeFen.Sql.TableInfo[] obj_0;

			// Views are listed only when dfm.b is above 3, or equals 3 with dfm.A at least 4; e.g.
			// b=3, A=2 returns an empty array without sending anything, while b=3, A=4 or b=4, A=0
			// runs the command.
			if (!(this.del.dfm.b >= 3 && (this.del.dfm.b != 3 || this.del.dfm.A >= 4)))
			{
				obj_0 = new EvdeFen.Sql.TableInfo[0];
			}
			else
			{
				ReadRequest obj_1 = new ReadRequest(b, MessageBuilder.CommandCollection, this.del.dff);
				obj_1.HeaderBytes = MessageBuilder.BuildListCollectionsCommand(this.del.dfm.b);
				obj_1.MaxRows = -1;

				ItemList<string> obj_2 = new ItemList<string>();
				// Row layout: the four status paths take indices 0 to 3, and the four empty
				// leading entries in the batch path list push name and type to indices 4 and 5,
				// matching the GetFieldValue calls below.
				PathNode[] obj_3 = PathNode.ParseDotRecords("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
				PathNode obj_4 = PathNode.ParseRecord("cursor.firstBatch", "cursor.firstBatch");
				PathNode obj_5 = PathNode.ParseRecord("cursor.nextBatch", "cursor.nextBatch");
				PathNode[] obj_6 = PathNode.ParseDotRecords(",,,,name,type", ",,,,name,type");
				MultiRootReaderFactory obj_7 = new MultiRootReaderFactory(this.del, obj_4, obj_6, obj_3);
				MultiRootReaderFactory obj_8 = new MultiRootReaderFactory(this.del, obj_5, obj_6, obj_3);
				// The first-batch and next-batch readers share the status fields and column
				// layout; obj_3.Length - 1 is 3 when the status list parses to four paths.
				IRecordCursor obj_9 = new KeyPageResultSet(this.Client, obj_1, obj_7, obj_8, obj_3.Length - 1);

				for (; obj_9.Advance(); )
				{
					// Rows whose field 0 is not one are logged with their code and message and
					// skipped rather than thrown.
					if (MetadataProviderBase.HasValueOne(obj_9, 0) == false)
					{
						this.Client.Log(MessageResources.Format("Error code: [{0}] - \"{1}\".", new object[] { obj_9.GetFieldValue(1), obj_9.GetFieldValue(2) }), 0);
						continue;
					}

					string string_0 = (string)obj_9.GetFieldValue(5);
					// Only rows whose type compares equal to VIEW are kept; every other collection
					// type is dropped.
					if (StringUtil.eq("VIEW", string_0))
					{
						obj_2.Add((string)obj_9.GetFieldValue(4));
					}
				}

				EvdeFen.Sql.TableInfo[] obj_10 = new EvdeFen.Sql.TableInfo[obj_2.MW()];

				for (int int_0 = 0; int_0 < obj_10.Length; int_0++)
				{
					string string_1 = obj_2.sV(int_0);
					EvdeFen.Sql.TableInfo obj_11 = new EvdeFen.Sql.TableInfo(this.DatabaseName, b, string_1, "VIEW", null, null, false, MetadataProviderBase.InternalFields);
					obj_10[int_0] = obj_11;
				}

				obj_0 = obj_10;
			}

			return obj_0;
		}
	}
}
