/*
 * Streams the documents of one collection query. The first HasNextDocument call sends the query
 * and reads the reply header. Each call then pulls reply bytes into rowBuffer until a document is
 * ready or the stream ends. If a reply yields none and its header shows nonzero sequence and
 * offset, a get-more request is sent for that offset. NextDocument reads from rowBuffer, so it
 * must follow a HasNextDocument call that returned true.
 */
using EvdeFen.Sql;
using System.IO;
namespace MongoDbProvider
{
	/// <summary>
	/// Reads documents from a network response.
	/// </summary>
	internal sealed class ResultSetReader2 : IQueryProvider
	{
		private readonly SqlCollection<SqlColumn> columns;

		/// <summary>
		/// Connection.
		/// </summary>
		private readonly ServerConnection connection;

		/// <summary>
		/// Database name.
		/// </summary>
		private readonly string databaseName;

		/// <summary>
		/// Collection name.
		/// </summary>
		private readonly string collectionName;

		/// <summary>
		/// Row buffer.
		/// </summary>
		private RowBuffer rowBuffer = null;

		/// <summary>
		/// Constructor without columns.
		/// </summary>
		public ResultSetReader2(ServerConnection connection, string databaseName, string collectionName) : this(connection, databaseName, collectionName, new SqlCollection<SqlColumn>())
		{
		}

		/// <summary>
		/// These columns become the select list of the statement whose header and footer bytes form
		/// the query.
		/// </summary>
		public ResultSetReader2(ServerConnection connection, string databaseName, string collectionName, SqlCollection<SqlColumn> columns) : base()
		{
			this.connection = connection;
			this.columns = columns;
			this.databaseName = databaseName;
			this.collectionName = collectionName;
		}
		
		/// <summary>
		/// Each Read call moves at most 4096 bytes into rowBuffer.
		/// </summary>
		private readonly byte[] readBuffer = new byte[4096];    // the read buffer
		/// <summary>
		/// Header of the latest reply.
		/// </summary>
		private ReplyHeader replyHeader = null;

		private StreamBuffer stream = null;

		/// <summary>
		/// Whether another document is available in the response.
		/// </summary>
		public bool HasNextDocument()
		{
			int requestId;
			SqlSelectStatement statement;
			QueryBuilderBase builder;
			byte[] message;
			int moreRequestId;
			byte[] moreMessage;
			bool result;
			// rowBuffer stays null until the first call, so the query is sent only once; later
			// calls continue on the same reply stream.
			if (rowBuffer == null)
			{
				rowBuffer = new RowBuffer();
				requestId = connection.NextRequestId();
				statement = new SqlSelectStatement(null);
				statement.SetColumns(this.columns);
				builder = new QueryBuilderBase(null, connection.GetSettings(), new TextBuilder());
				builder.Initialize(statement);
				message = MessageBuilder.BuildQueryMessage(requestId, databaseName, collectionName, builder.GetHeaderBytes(), builder.GetFooterBytes(), 0, 0, connection.GetSettings().SlaveOk);
				stream = StreamBuffer.Create(1);
				connection.GetStats().L(requestId, stream);
				connection.Send(message);
				if (connection.GetSettings().Verbosity >= 3)
					connection.LogQueryRequest(requestId, databaseName, collectionName, connection.GetSettings().SlaveOk, 0, 0);
				replyHeader = ReplyHeader.ReadHeader(stream, requestId);
			}
			ReadResponse(stream);
			if (rowBuffer.S())
				result = true;
			else if (replyHeader.GetSequence() == 0 || replyHeader.GetOffset() == 0)
				result = false;
			else
			{
				moreRequestId = connection.NextRequestId();
				moreMessage = MessageBuilder.BuildGetMoreMessage(moreRequestId, databaseName, collectionName, 0, replyHeader.GetOffset());
				// A get-more uses a new request id and a new stream, passed to the stats under
				// that id before the message is sent, so its reply is not read from the old
				// stream.
				stream = StreamBuffer.Create(1);
				connection.GetStats().L(moreRequestId, stream);
				connection.Send(moreMessage);
				if (connection.GetSettings().Verbosity >= 3)
					connection.LogQueryMoreRequest(moreRequestId, databaseName, collectionName, replyHeader.GetOffset(), 0);
				replyHeader = ReplyHeader.ReadHeader(stream, moreRequestId);
				ReadResponse(stream);
				result = rowBuffer.S();
			}
			return result;
		}

		/// <summary>
		/// Reads all the data from the rec stream
		/// </summary>
		private void ReadResponse(StreamBuffer source)
		{
			// Stops at end of stream (-1) or once rowBuffer.S() is true, leaving any further bytes
			// on the stream for the next call.
			while (true)
			{
				int count = source.Read(readBuffer);
				if (count > 0)
					rowBuffer.i(readBuffer, 0, count);
				if (-1 == count)
				{
					connection.GetStats().x(replyHeader.GetOwner().w());
					break;
				}
				if (rowBuffer.S())
				{
					break;
				}
			}
		}

		/// <summary>
		/// Returns the next document from the response.
		/// </summary>
		public ElementNode NextDocument()
		{
			ElementNode document = rowBuffer.T();
			return document;
		}
	}
}
