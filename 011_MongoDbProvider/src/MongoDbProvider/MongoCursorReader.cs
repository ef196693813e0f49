using System;
using System.Data.Common;
using System.IO;

using EvdeFen;
using EvdeFen.Sql;

namespace MongoDbProvider {
	/// <summary>Class used to retrieve (documents as) resultsets through a server cursor. Operates in read-item mode.<para>(Kind: Class, Scope: Internal)</para></summary>
	internal class MongoCursorReader : IQueryProvider {
		
		/// <summary>Represents the server connection.<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal readonly ServerConnection Connection;
		
		/// <summary>Represents rdbms's DataBase.<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal readonly string CollectionName;
		
		/// <summary>Represents rdbms's Table.<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal readonly string TableName;
		
		/// <summary>Represents Configuration.<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal readonly MongoConnectionSettings Options;
		
		/// <summary>Represents ConnectionController.<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal readonly ResponseAssembler Transport;
		
		/// <summary>Represents wired projection.<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal readonly EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> Columns;
		
		/// <summary>Represents partial document scanner.<para>(Kind: Class member, Scope: Internal)</para></summary>
		private ResultCursor cursor;
		
		/// <summary>Constructor.<para>(Kind: Class method, Scope: Internal)</para></summary>
		/// <param name="jcon">wired connection</param>
		/// <param name="db">rdbms database name</param>
		/// <param name="jnpim">rdbms table name</param>
		protected internal MongoCursorReader(ServerConnection jcon, string db, string jnpim) : this(jcon, db, jnpim, new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>()) {
		}
		
		/// <summary>Represents readBuffer.<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal readonly byte[] ReadBuffer = new byte[4096];
		
		/// <summary>Constructor.<para>(Kind: Class method, Scope: Internal)</para></summary>
		/// <param name="jcon">wired connection</param>
		/// <param name="db">rdbms database name</param>
		/// <param name="jnpim">rdbms table name</param>
		/// <param name="f">wired projection in SqlExpression</param>
		protected internal MongoCursorReader (ServerConnection jcon, string db,  string jnpim , EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> f) {
			Connection = jcon;
			CollectionName = db;
			Columns = f;
			TableName = jnpim;
			Options = jcon.GetSettings();
			Transport = jcon.GetStats();
		}

		/// <summary>Issue a query request and read all batches of the cursor<para>(Kind: Class member, Scope: Internal)</para></summary>
		/// <exception cref="EvdeFen.Sql.SqlException">If network IO causes ERROR</exception>
		protected internal virtual ItemList<ElementNode> FetchAllBatches () {
			// LIMIT n , k
			int offset_o = QueryExecutor3.CalculateOffset ( Connection, Options, CollectionName, TableName );
			int rh = Connection.NextRequestId();
			// Note: Ignore 'where' clause since query the whole table contents
			EvdeFen.Sql.SqlSelectStatement s2 = new EvdeFen.Sql.SqlSelectStatement ( null );
			s2.SetColumns ( Columns );
			s2.SetTable ( new EvdeFen.Sql.SqlTable(TableName) );
			s2.SetLimitExpr ( new EvdeFen.Sql.SqlValueExpression ( new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.NUMBER, Options.RowScanDepth+"") ) );
			s2.SetOffsetExpr ( new EvdeFen.Sql.SqlValueExpression ( new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.NUMBER, offset_o+"") ) );
			StatementTranslatorBase jrw = new FindCommand ( null, Options );
			jrw.Initialize(s2);
			byte[] data = MessageBuilder.BuildQueryMessage ( rh, CollectionName,
								MessageBuilder.CommandCollection,
								jrw.GetHeaderBytes(),
								jrw.GetFooterBytes(),
								0,
								-1,
								Options.SlaveOk
								);
			// The reader must be registered under the request id before Send so that the reply has
			// somewhere to go.
			StreamBuffer input = StreamBuffer.Create ( 1 ); // expectedChunks
			Transport.RegisterReader(rh, input);
			Connection.Send(data);
			if (Connection.GetSettings().Verbosity >= 3) Connection.LogQueryRequest ( rh, CollectionName, TableName, Options.SlaveOk, 0, -1 );
			ReplyHeader reply = ReplyHeader.ReadHeader ( input, rh );
			// Parse
			DocumentBuilder jpsr2 = new DocumentBuilder( (IParameterBinder) null );
			FeedParser ( input, jpsr2 );
			// Readers are unregistered after each reply so that request ids do not accumulate in
			// the transport.
			Transport.RemoveReader ( reply.GetOwner().w() );
			ElementNode main = ParameterBinder.FindNodeByPath(jpsr2.GetChildren().sV(0), FirstBatchPath); // could not be NULL as long as no exception threw out
			ElementNode idstr = ParameterBinder.FindNodeByPath(jpsr2.GetChildren().sV(0), CursorIdPath);
			ItemList<ElementNode> ret0 = new ItemList<ElementNode>();
			if (null != main) {
				// Parent links are cleared before the documents are stored, detaching them from
				// the reply tree.
				ResetParentLinks(main);
				ret0.O(main.GetChildList());
			}
			if (Connection.GetSettings().Verbosity >= 3) Connection.LogQueryResponse(reply.GetOwner().g(), reply.GetOwner().w(), reply.GetOffset(), reply.GetSequence());
			// Get the rest.
			while (true) {
				// The loop keeps issuing getMore until the server reports cursor id 0, a missing
				// id parses as 0, and all batches are buffered in memory.
				long cursor_id = StringUtil.ee ( idstr.Value + "", 0L );
				if ( cursor_id == 0L ) {
					break;
				}
				rh = Connection.NextRequestId();
				data = MessageBuilder.BuildGetMoreCommand ( rh, CollectionName, TableName, cursor_id, Options.SlaveOk, Options.PageSize );
				input = StreamBuffer.Create ( 1 );
				Transport.RegisterReader(rh, input);
				Connection.Send(data);
				if (Connection.GetSettings().Verbosity >= 3) Connection.LogQueryMoreRequest ( rh, CollectionName, TableName, cursor_id, 0 );
				reply = ReplyHeader.ReadHeader ( input, rh );
				jpsr2 = new DocumentBuilder( (IParameterBinder) null );
				FeedParser ( input, jpsr2 );
				Transport.RemoveReader ( reply.GetOwner().w() );
				ElementNode more = ParameterBinder.FindNodeByPath (jpsr2.GetChildren().sV(0), NextBatchPath);
				idstr = ParameterBinder.FindNodeByPath ( jpsr2.GetChildren().sV(0), CursorIdPath );
				// A reply without nextBatch ends the loop even when the cursor id is non-zero.
				if ( null == more ) break;
				ResetParentLinks ( more );
				if ( more.GetChildCount() > 0 ) {
					ret0.O (more.GetChildList());
				}
				if (Connection.GetSettings().Verbosity >= 3) Connection.LogQueryResponse(reply.GetOwner().g(), reply.GetOwner().w(), StringUtil.ee( idstr.Value + "", 0L ), more.GetChildCount());
			}
			return ret0;
		}

		/// <summary>Clears the parent links of a batch and of its first two levels<para>(Kind: Class member, Scope: Public)</para></summary>
		protected internal static void ResetParentLinks( ElementNode obj ) {
			// Only the batch node and two levels below it are cleared; deeper nodes keep their
			// parent links.
			if (null == obj) return;
			obj.Parent = null;
			for (int i=0; i<obj.GetChildCount(); i++) {
				ElementNode sb = obj.GetChild(i);
				sb.Parent = null;
				for (int j=0; j<sb.GetChildCount(); j++) {
					ElementNode subsb = sb.GetChild(j);
					subsb.Parent = null;
				}
			}
		}
		
		/// <summary>Checks whether another document is available<para>(Kind: Class member, Scope: Public)</para></summary>
		public bool HasNextDocument() {
			if ( null == cursor ) {
				// The first call fetches every batch at once; later calls only step the in-memory
				// cursor.
				cursor = new ResultCursor ( FetchAllBatches() );
			}
			return cursor.HasMore();
		}
		
		/// <summary>Get current document<para>(Kind: Class member, Scope: Public)</para></summary>
		public ElementNode NextDocument() {
			// Call HasNextDocument first; before it runs, cursor is null.
			return cursor.ReadNext();
		}
		
		/// <summary>Feeds the reply stream to the parser until it is drained<para>(Kind: Class member, Scope: Internal)</para></summary>
		/// <exception cref="EvdeFen.Sql.SqlException">If network IO causes ERROR</exception>
		protected internal void FeedParser (StreamBuffer bw20, DocumentBuilder jpsr2) {
			while ( true ) {
				// Read returns -1 at end of stream, and 0 means nothing is ready yet, so the loop
				// keeps polling.
				int val = bw20.Read ( ReadBuffer );
				if ( val > 0 ) {
					try {
						jpsr2.FeedBytes ( ReadBuffer, 0, val );
					} catch ( System.Exception e ) {
						// Parser failures are wrapped together with the name of this step.
						throw new ResolverException ( "feedData2Parser", StringUtil.Pd (e) );
					}
				}
				if ( -1 == val ) {
					break;
				}
			}
		}
		
		/// <summary>represents namespace of the cursor's first batch<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal static readonly PathNode FirstBatchPath = PathNode.ParseRecord("cursor.firstBatch", "cursor.firstBatch");
		
		/// <summary>represents namespace of the cursor's next batch<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal static readonly PathNode NextBatchPath = PathNode.ParseRecord("cursor.nextBatch", "cursor.nextBatch");
		
		/// <summary>represents namespace of the cursor id<para>(Kind: Class member, Scope: Internal)</para></summary>
		protected internal static readonly PathNode CursorIdPath = PathNode.ParseRecord("cursor.id", "cursor.id");
	}
}
