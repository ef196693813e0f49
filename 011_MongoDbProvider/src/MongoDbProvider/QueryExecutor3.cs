/*
 * Runs one query against one collection and then serves the reply documents one at a time.
 * HasNextDocument runs ExecuteQuery on its first call and keeps the documents in a ResultCursor,
 * and NextDocument only reads from that cursor, so it must follow a HasNextDocument call.
 * ExecuteQuery may first send a count command through CalculateOffset to choose a skip. It then
 * registers a StreamBuffer under the request id with Transport, sends the query and parses
 * everything that arrives in that buffer.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MongoDbProvider;

namespace MongoDbProvider {
internal sealed class QueryExecutor3 : IQueryProvider {
		protected internal readonly ServerConnection Connection;

		protected internal readonly string DatabaseName;

		protected internal readonly string CollectionName;

		protected internal readonly MongoConnectionSettings Settings;

		protected internal readonly ResponseAssembler Transport;

		protected internal readonly SqlCollection<SqlColumn> Columns;

		private ResultCursor cursor;

		protected internal QueryExecutor3(ServerConnection b, string c, string d) : this(b, c, d, new SqlCollection<SqlColumn>()) {
		}

		/// <summary>
		/// One read buffer per instance, reused by FeedData on every ExecuteQuery.
		/// </summary>
		protected internal readonly byte[] ReceiveBuffer = new byte[4096];

		protected internal QueryExecutor3(ServerConnection b, string c, string d, SqlCollection<SqlColumn> e) {
			this.Connection = b;
			this.DatabaseName = c;
			this.Columns = e;
			this.CollectionName = d;
			this.Settings = b.GetSettings();
			this.Transport = b.GetStats();
		}

		/// <summary>
		/// Always throws. It takes "code" and "$err" from the first child document, falling back to
		/// a child named "" when "$err" is absent, and uses an empty string for any value it cannot
		/// find.
		/// </summary>
		protected internal static void ThrowReplyError(DocumentBuilder b) {
			ElementNode codeNode = b.GetChildren().sV(0).FindChild("code");
			string text = "";
			bool flag = codeNode != null;
			if (flag)
			{
				text = "" + codeNode.Value;
			}
			ElementNode errNode = b.GetChildren().sV(0).FindChild("$err");
			string text2 = "";
			flag = (errNode != null);
			if (flag)
			{
				text2 = "" + errNode.Value;
			}
			else
			{
				ElementNode messageNode = b.GetChildren().sV(0).FindChild("");
				flag = (messageNode != null);
				if (flag)
				{
					text2 = "" + messageNode.Value;
				}
			}
			string sIP_CLASS = "SampleResultSet";
			string format = "Error code: [{0}] - \"{1}\".";
			object[] array = new object[2];
			array[0] = text;
			array[1] = text2;
			throw MessageResources.CreateException(sIP_CLASS, format, array);
		}

		/// <summary>
		/// Reads until Read returns -1. A positive count is fed to the parser as that many bytes,
		/// and zero just repeats the read. Parser failures become a ProviderException tagged
		/// "feedData2Parser".
		/// </summary>
		protected internal static void FeedData(StreamBuffer b, DocumentBuilder c, byte[] d) {
			while (true) {
				int num = b.Read(d);
				bool flag = num > 0;
				if (flag)
				{
					try {
						c.FeedBytes(d, 0, num);
					} catch (Exception ex) {
						throw new ProviderException("feedData2Parser", StringUtil.Pd(ex));
					}
				}
				flag = (-1 == num);
				if (flag)
				{
					break;
				}
			}
		}

		protected internal ItemList<ElementNode> ExecuteQuery() {
			int num = QueryExecutor3.CalculateOffset(this.Connection, this.Settings, this.DatabaseName, this.CollectionName);
			int num2 = this.Connection.NextRequestId();
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
			sqlSelectStatement.SetColumns(this.Columns);
			QueryBuilderBase builder = new QueryBuilderBase(null, this.Settings, new TextBuilder());
			builder.Initialize(sqlSelectStatement);
			// The skip is CalculateOffset's result and the next int is the negated RowScanDepth.
			// With a count of 1000 and a depth of 100, the query skips 900 documents.
			byte[] queryMessage = MessageBuilder.BuildQueryMessage(num2, this.DatabaseName, this.CollectionName, builder.GetHeaderBytes(), builder.GetFooterBytes(), num, -this.Settings.RowScanDepth, this.Settings.SlaveOk);
			StreamBuffer buffer = StreamBuffer.Create(1);
			// The buffer is registered under num2 before the message is sent, so it exists before
			// any reply can arrive.
			this.Transport.RegisterReader(num2, buffer);
			this.Connection.Send(queryMessage);
			bool flag = this.Connection.GetSettings().Verbosity < 3;
			if (!flag)
			{
				this.Connection.LogQueryRequest(num2, this.DatabaseName, this.CollectionName, this.Settings.SlaveOk, num, -this.Settings.RowScanDepth);
			}
			ReplyHeader header = ReplyHeader.ReadHeader(buffer, num2);
			DocumentBuilder document = new DocumentBuilder(null);
			QueryExecutor3.FeedData(buffer, document, this.ReceiveBuffer);
			// When the header reports IsChunked, the first document is treated as an error reply.
			// ThrowReplyError then ends the call, so RemoveReader below is not reached on that
			// path.
			flag = header.IsChunked();
			if (flag)
			{
				QueryExecutor3.ThrowReplyError(document);
			}
			this.Transport.RemoveReader(header.GetOwner().OpCode());
			flag = (this.Connection.GetSettings().Verbosity < 3);
			if (!flag)
			{
				this.Connection.LogQueryResponse(header.GetOwner().ResponseTo(), header.GetOwner().OpCode(), header.GetOffset(), header.GetSequence());
			}
			return document.GetChildren();
		}

		/// <summary>
		/// Returns 0 unless c.TypeDetection.n() is true. Otherwise it sends {count: e} to d's
		/// "$cmd", reads ok, code, errmsg and n, and returns how far n exceeds RowScanDepth, never
		/// less than 0: n = 1000 with a depth of 100 gives 900, and n = 50 gives 0. A reply that is
		/// not ok is logged at level 0 with its code and errmsg, and counts as 0.
		/// </summary>
		protected internal static int CalculateOffset(ServerConnection b, MongoConnectionSettings c, string d, string e) {
			bool flag = !c.TypeDetection.n();
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				int num = 0;
				ReadRequest request = new ReadRequest(d, MessageBuilder.CommandCollection, c.SlaveOk);
				request.MaxRows = -1;
				request.Skip = 0;
				request.HeaderBytes = MessageBuilder.BuildCountCommand(e);
				PathNode vni = PathNode.ParseRecord("ok, code, errmsg,n", "ok, code, errmsg,n");
				ReaderFactory objectMapper = new SingleRootReaderFactory(c, vni);
				ChunkedReader reader = new ChunkedReader(b, request, objectMapper);
				reader.Advance();
				int num2 = 0;
				flag = !QueryExecutor3.IsOk(reader, 0);
				if (!flag)
				{
					num2 = (int)reader.GetFieldValue(vni.GetIndex("n"));
				}
				else
				{
					ServerConnection connection = b;
					string sIP_PROTOCOL_ERROR = "Error code: [{0}] - \"{1}\".";
					object[] array = new object[2];
					array[0] = reader.GetFieldValue(1);
					array[1] = reader.GetFieldValue(2);
					connection.Log(MessageResources.Format(sIP_PROTOCOL_ERROR, array), 0);
				}
				reader.ReleaseAll();
				flag = (num2 <= c.RowScanDepth);
				if (!flag)
				{
					num = num2 - c.RowScanDepth;
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// True only when field c holds the double 1.0 or the int 1. Null or any other type gives
		/// false.
		/// </summary>
		private static bool IsOk(ChunkedReader b, int c) {
			bool flag = b.GetFieldValue(c) == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				object obj = b.GetFieldValue(c);
				flag = (obj is double);
				if (flag)
				{
					result = ((double)obj == 1.0);
				}
				else
				{
					flag = (obj is int);
					if (flag)
					{
						result = ((int)obj == 1);
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Only the first call runs the query, so this instance never sends it again.
		/// </summary>
		public bool HasNextDocument() {
			if (null == this.cursor)
			{
				this.cursor = new ResultCursor(this.ExecuteQuery());
			}
			bool result = this.cursor.HasMore();
			return result;
		}

		public ElementNode NextDocument() {
			ElementNode a = this.cursor.ReadNext();
			return a;
		}
	}
}
