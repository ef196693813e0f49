/*
 * Reads a query's result batches from a server connection and exposes them as one forward cursor.
 * The constructor sends the query and parses the first reply. After each reply that leaves the
 * cursor open, a follow-up request is sent at once, and its reply is parsed only when the current
 * rows run out. Entries are keyed by request id, and each entry's Id holds the key of the next,
 * forming a chain. When doNotIterateBatches is set, consumed batches stay cached so paging can
 * rewind and step between them.
 */
using System;
using System.IO;

namespace MongoDbProvider
{
	internal sealed class ChunkedReader : ResponseReaderBase, IRecordCursor
	{
		private const int DebugVerbosity = 3;

        /// <summary>
        /// -1 before the first reply; 0 after a reply means the server cursor is finished.
        /// </summary>
        private long cursorId;
		private int rowIndex;
		private CacheEntry current;
		private readonly ServerConnection connection;
		private readonly MongoConnectionSettings settings;
		private readonly ReadRequest request;
		private readonly ResponseAssembler assembler;
		private readonly ReaderFactory readerFactory;
		private readonly int firstRequestId;
		private readonly bool doNotIterateBatches;
		private int remaining;

		/// <summary>
		/// One reply: StartRow is the request id and its key in entries, Id is the id of the
		/// follow-up request sent after it, and Offset is the cursor id it left. Result stays null
		/// until the reply is parsed.
		/// </summary>
		private sealed class CacheEntry
		{
			public StreamBuffer Reader;
			public IRowBatch Result;
			public int StartRow;

			public long Offset;
			public int Id;
		}


		public ChunkedReader(ServerConnection conn, ReadRequest criteria, ReaderFactory response) : this(conn, criteria, response, false)
		{			
		}

		private TypedHashtable<string, CacheEntry> entries = new TypedHashtable<string, CacheEntry>();
		
		public ChunkedReader(ServerConnection conn, ReadRequest criteria, ReaderFactory response, bool doNotIterateBatches): base(conn.GetSettings())
		{
            this.cursorId = -1L;
            this.rowIndex = -1;
            this.current = null;
			connection = conn;
			settings = conn.GetSettings();
			readerFactory = response;
			request = criteria;
			assembler = conn.GetStats();
			this.doNotIterateBatches = doNotIterateBatches;
			// 0 means no limit; otherwise this counts down by each reply's returned count.
			remaining = Math.Abs(criteria.MaxRows);
     
			firstRequestId = connection.NextRequestId();
                                                                 
			SendQuery(criteria, criteria.Payload);
		}

		public bool Advance()
		{
            // rowIndex starts at -1, so the first call moves to row 0.
            if (this.rowIndex + 1 < current.Result.RowCount()){
				this.rowIndex = this.rowIndex + 1;
				return true;
			}
            
            if (!doNotIterateBatches){
				current.Result.ClearRows();
				entries.Extract("" + current.StartRow);
			}

            // Stops when the cursor is finished or a nonzero limit is used up. Example: MaxRows
            // 250, PageSize 100, and replies of 100, 100 and 50 leave 150, 50 and 0, so the
            // follow-ups ask for 100 then 50, and after the third batch Advance returns false.
            if (!(this.cursorId == 0L || (remaining <= 0 && 0 != request.MaxRows))) {
				CacheEntry kv2 = entries.Get("" + current.Id);

				if (null == kv2.Result) {
					this.LoadEntry(kv2);
				}
				else
                {
						this.cursorId = kv2.Offset;
				}

				current = kv2;
				this.rowIndex = -1;
				// Recursion lets an empty batch be skipped straight to the next entry.
				return Advance();
			}

			return false;
		}

        /// <summary>
        /// Reads from the current batch at rowIndex, so Advance must have returned true, or
        /// SeekWithinChunk must have set a valid row, first.
        /// </summary>
        public object GetFieldValue(int fieldPos) {
			return current.Result.GetRow(this.rowIndex)[fieldPos];
		}

		/// <summary>
		/// An entry reached by NextChunk may not be parsed yet; it is loaded here on demand.
		/// </summary>
		public int GetRowCount()
        {
			if (null == current.Result){				
				this.LoadEntry(current);
			}
			return current.Result.RowCount();
		}				

		public void ReleaseAll()
		{
			if (current != null){
				current.Result.ClearRows();
				current = null;
			}

			IHolder kv1 = StringUtil.Pe(entries);
			while(kv1.lj()){
				string key = (string) kv1.lQ();
				CacheEntry et = entries.Get(key);
				if (et.Result != null){
					et.Result.ClearRows();	
				}
			}

            entries.Clear();			
		}		
			
		/// <summary>
		/// Paging mode only: moves to the entry chained from the current one without parsing it,
		/// and returns false once the cursor is finished.
		/// </summary>
		public bool NextChunk() 
		{			
			if (!doNotIterateBatches){
				return false;			
			}			
	
			bool retVal = false;
			if (this.cursorId != 0L)
			{
				int nextOne = this.current.Id;
				CacheEntry kv2 = entries.Get("" + nextOne);
				current = kv2;
				this.cursorId = kv2.Offset;
				this.rowIndex = -1;
										
				retVal = true;
			}
			
			return retVal;
		}

		public bool SeekWithinChunk(int pos)
		{
			this.rowIndex = pos;
            return true;
		}

		public bool RewindToFirst()
		{
			if (!doNotIterateBatches)
			{
				return false;
			}

			CacheEntry kv2 = entries.Get("" + firstRequestId);
			current = kv2;
			this.cursorId = kv2.Offset;
			this.rowIndex = -1;

			return true;
		}				

		/// <summary>
		/// The reader stream is registered with the assembler before the message is sent so the
		/// reply can be routed to it, and it is removed once the reply has been parsed. The
		/// follow-up request goes out before this batch is parsed.
		/// </summary>
		private void SendQuery(ReadRequest xCmd, byte[] qp)
		{
            int requestID = firstRequestId;
			
            byte[] qX = MessageBuilder.BuildQueryMessageFromStatement(requestID, xCmd);

            StreamBuffer ms2 = StreamBuffer.Create(request.Format);
            this.assembler.RegisterReader(requestID, ms2);
            
			connection.Send(qX);
			
			if (connection.GetSettings().Verbosity >= DebugVerbosity)
			{
				connection.LogQueryRequest(requestID, request.Query, request.Name, request.IsStreaming, request.Skip, request.MaxRows);
			}
			
			ReplyHeader rh = ReplyHeader.ReadHeader(ms2, requestID);
			
			this.ReadReply(ms2, rh);

			if (request.MaxRows != 0){
				remaining -= rh.GetSequence();
			}

			CacheEntry kv1 = new CacheEntry();
			
			this.cursorId = rh.GetOffset();
			
			if (!(this.cursorId == 0L || (remaining <= 0 && 0 != request.MaxRows))) {

                // Follow-up size is the page size, capped by any rows still allowed.
                int batch = settings.PageSize;

				if (remaining > 0){
					batch = Math.Min(remaining, batch);
				}

				kv1.Id = connection.NextRequestId();

				SendGetMore(kv1.Id, this.cursorId, batch);
			}
			
			kv1.Reader = ms2;
			kv1.Result = new ResultRowBuffer();
			kv1.StartRow = requestID;
			kv1.Offset = cursorId;

            entries.Replace("" + requestID, kv1);
            ResponseParser rp = readerFactory.CreateReader(kv1.Result);
			current = kv1;
			
			this.FeedParser(ms2, rp, rh);
            
            this.assembler.RemoveReader(rh.GetOwner().OpCode());
			
			if (connection.GetSettings().Verbosity >= DebugVerbosity)
			{
				connection.LogQueryResponse(rh.GetOwner().ResponseTo(), rh.GetOwner().OpCode(), rh.GetOffset(), rh.GetSequence());
			}
		}

        /// <summary>
        /// Leaves a placeholder entry with no result; LoadEntry reads its reply when Advance or
        /// GetRowCount reaches it.
        /// </summary>
        private void SendGetMore(int requestID, long cursor, int batchSize)
        {
            byte[] qX = MessageBuilder.BuildGetMoreMessage(requestID, request.Query, request.Name, batchSize, cursor);

            StreamBuffer ms2 = StreamBuffer.Create(request.Format);
            this.assembler.RegisterReader(requestID, ms2);

            connection.Send(qX);

			if (connection.GetSettings().Verbosity >= DebugVerbosity)
			{
				connection.LogQueryMoreRequest(requestID, request.Query, request.Name, cursor, batchSize);
			}
			
			CacheEntry kv1 = new CacheEntry();
            kv1.Reader = ms2;
            kv1.Result = null;
            kv1.StartRow = requestID;

            entries.Replace("" + requestID, kv1);
        }

        private void LoadEntry(CacheEntry kv1)
        {
            ReplyHeader rh = ReplyHeader.ReadHeader(kv1.Reader, kv1.StartRow);
            this.ReadReply(kv1.Reader, rh);
            
            if (connection.GetSettings().Verbosity >= DebugVerbosity){
              connection.LogQueryResponse(rh.GetOwner().ResponseTo(), rh.GetOwner().OpCode(), rh.GetOffset(), rh.GetSequence());
            }

			 if (request.MaxRows != 0){
				remaining -= rh.GetSequence();
			}

            this.cursorId = rh.GetOffset();

            if (!(this.cursorId == 0L || (remaining < 0 && 0 != request.MaxRows))) {                
                int batch = settings.PageSize;

                if (remaining > 0){
					batch = Math.Min(remaining, batch);
				}

				kv1.Id = connection.NextRequestId();

				SendGetMore(kv1.Id, this.cursorId, batch);
            }

            kv1.Result = new ResultRowBuffer();
            kv1.Offset = this.cursorId;
            ResponseParser rp = readerFactory.CreateReader(kv1.Result);

            this.FeedParser(kv1.Reader, rp, rh);
            
            current = kv1;
            
            this.assembler.RemoveReader(rh.GetOwner().OpCode());
        }
	}
}
