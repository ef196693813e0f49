using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// [KO] 인덱스로 페이징을 수행하는 결과 집합을 표현합니다.
    /// [EN] Represents the result set that performs paging by index.
    /// </summary>
    /// <remarks>
    /// [KO] 인덱스 페이징을 수행하기 위해, skip 기능이 아닌 $gt 필터를 사용해야 하므로 따로 분리하였습니다.
    /// [EN] In order to perform index paging, it is necessary to use the $gt filter rather than the skip function, so separate it.
    /// </remarks>
    internal sealed class KeyPageResultSet : ResponseReaderBase, IRecordCursor
    {
        /// <summary>
        /// Key of the first row of the latest batch; 0 stops paging, -1 only before the first find.
        /// </summary>
        private long lastKey= -1;
        private int rowIndex = -1;
        private IRowBatch rows = null;
        private readonly ServerConnection connection;
        private readonly ReadRequest request;
        private readonly ResponseAssembler assembler;
        /// <summary>
        /// The first page and later pages may decode different reply shapes, hence two reader
        /// factories.
        /// </summary>
        private readonly ReaderFactory firstReaderFactory;
        private readonly ReaderFactory moreReaderFactory;
        private readonly int keyColumn;

        private readonly string collectionPath;

        /// <summary>
        /// [KO] 인덱스 페이징을 나눠 보여주는 커서 결과 집합을 생성한다.
        /// [EN] Creates a cursor result set that shows paging by index.
        /// </summary>
        /// <param name="session">[KO] 세션 객체 [EN] Session object</param>
        /// <param name="readRequest">[KO] 대상 테이블의 상세 정보 [EN] Detail information of the target table</param>
        /// <param name="firstFactory">[KO] 페이징 통신 헤더 생성 객체 [EN] Paging communication header creation client</param>
        /// <param name="moreFactory">[KO] 통신 헤더 생성 객체 [EN] Communication header creation client</param>
        public KeyPageResultSet(ServerConnection session, ReadRequest readRequest, ReaderFactory firstFactory, ReaderFactory moreFactory, int keyIndex) : this(session, readRequest, readRequest.Name, firstFactory, moreFactory, keyIndex) 
        {

        }

        public KeyPageResultSet(ServerConnection session, ReadRequest readRequest, string dbAndTable, ReaderFactory firstFactory, ReaderFactory moreFactory, int keyIndex) : base(session.GetSettings())
        {
            collectionPath = dbAndTable;
            keyColumn = keyIndex;
            connection = session;
            firstReaderFactory = firstFactory;
            moreReaderFactory = moreFactory;
            request = readRequest;
            assembler = session.GetStats();
            
            this.ExecuteFind(readRequest);
        }

        private void ExecuteFind(ReadRequest readRequest)
        {
            int msgId = this.connection.NextRequestId();
            byte[] bsonQueries = MessageBuilder.BuildQueryMessage(msgId, request.Query, MessageBuilder.CommandCollection, readRequest.HeaderBytes, readRequest.Payload, readRequest.Skip, readRequest.MaxRows, readRequest.IsStreaming);

            StreamBuffer queryDoc = StreamBuffer.Create(readRequest.Format);
            assembler.RegisterReader(msgId, queryDoc);
            this.connection.Send(bsonQueries);

            if (this.connection.GetSettings().Verbosity >= 3)
            {
                this.connection.LogQueryRequest(msgId, request.Query, request.Name, readRequest.IsStreaming, readRequest.Skip, readRequest.MaxRows);
            }

            ReplyHeader qos = ReplyHeader.ReadHeader(queryDoc, msgId);
            this.ReadReply(queryDoc, qos);

            this.rows = new ResultRowBuffer();
            ResponseParser dataRestoreClient = firstReaderFactory.CreateReader(this.rows);

            this.FeedParser(queryDoc, dataRestoreClient, qos);

            if (rows.RowCount() > 0)
            {
                // The key column must hold a long value or this cast throws.
                lastKey = (long)rows.GetRow(0)[keyColumn];
            }
            else
            {
                lastKey = 0;
            }

            assembler.RemoveReader(qos.GetOwner().w());

            if (this.connection.GetSettings().Verbosity >= 3)
            {
                this.connection.LogQueryResponse(qos.GetOwner().g(), qos.GetOwner().w(), lastKey, rows.RowCount());
            }
        }

        private void FetchAfter(long key)
        {
            int msgId = this.connection.NextRequestId();
            // Requests the page after key, limited by the configured page size.
            byte[] bsonQueries = MessageBuilder.BuildGetMoreCommand(msgId, request.Query, this.collectionPath, key, connection.GetSettings().SlaveOk, connection.GetSettings().PageSize);

            StreamBuffer queryDoc = StreamBuffer.Create(request.Format);
            assembler.RegisterReader(msgId, queryDoc);
            this.connection.Send(bsonQueries);

            if (this.connection.GetSettings().Verbosity >= 3)
            {
                this.connection.LogQueryMoreRequest(msgId, request.Query, request.Name, key, 0);
            }

            // Later pages are parsed into a fresh row buffer that then replaces the current one.
            IRowBatch bsonCompDoc = new ResultRowBuffer();
            ResponseParser dataRestoreClient = moreReaderFactory.CreateReader(bsonCompDoc);
            ReplyHeader qos = ReplyHeader.ReadHeader(queryDoc, msgId);
            this.ReadReply(queryDoc, qos);

            this.FeedParser(queryDoc, dataRestoreClient, qos);

            if (bsonCompDoc.RowCount() > 0)
            {
                lastKey = (long)bsonCompDoc.GetRow(0)[keyColumn];
            }
            else
            {
                lastKey = 0;
            }

            rows = bsonCompDoc;
            // Resets the position so the next Advance reads row 0 of the new batch.
            rowIndex = -1;

            assembler.RemoveReader(qos.GetOwner().w());

            if (connection.GetSettings().Verbosity >= 3)
            {
                connection.LogQueryResponse(qos.GetOwner().g(), qos.GetOwner().w(), lastKey, rows.RowCount());
            }
        }

        /// <summary>
        /// [KO] 다음 행으로 커서를 이동합니다.
        /// [KO] 이동할 행이 없으면 false를 리턴하며 이동할 수 있으면 true를 리턴합니다.
        /// [EN] Moves the cursor to the next row.
        /// [EN] If there is no row to move, returns false and returns true if it can move.
        /// </summary>
        public bool Advance()
        {
            if (rowIndex + 1 < rows.RowCount())
            {
                rowIndex++;
                return true;
            }

            // Unlike the other cursors this pages itself, without a watcher, until an empty batch
            // sets the key to 0.
            if (lastKey != 0)
            {
                FetchAfter(lastKey);

                // 나머지 도큐멘츠가 있을 수 있으니, 재귀 호출 진행
                return Advance();
            }

            return false;
        }

        /// <summary>
        /// [KO] 현재 행의 필드 값을 지정된 방법으로 읽습니다.
        /// [EN] Reads the field value of the current row in the specified format.
        /// </summary>
        public object GetFieldValue(int index)
        {
            object result = rows.GetRow(rowIndex)[index];
            return result;
        }

        /// <summary>
        /// [KO] 결과 집합에 포함된 행의 개수를 반환합니다.
        /// [EN] Returns the number of rows contained in the result set.
        /// </summary>
        public int GetRowCount()
        {
            int result = rows.RowCount();
            return result;
        }

        /// <summary>
        /// [KO] 데이터 리더 개체를 종료을 종료합니다.
        /// [EN] Close the data reader object.
        /// </summary>
        public void ReleaseAll()
        {
            if (rows != null)
            {
                rows.ClearRows();
                rows = null;
            }
        }

        public bool NextChunk()
        {
            // 미구현
            bool result = false;
            return result;
        }

        public bool SeekWithinChunk(int i)
        {
            // 미구현
            bool result = false;
            return result;
        }

        public bool RewindToFirst()
        {
            // 미구현
            bool result = false;
            return result;
        }
    }
}
