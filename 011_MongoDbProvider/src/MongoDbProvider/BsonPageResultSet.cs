using System;

using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// [KO] 커서 결과 집합을 표현합니다.
    /// [KO] 남은 Item 개수를 추적해야 하기 때문에 별도의 Class로 분류하였습니다.
    /// [EN] Represents a result set for cursor.
    /// </summary>
    internal sealed class BsonPageResultSet : ResponseReaderBase, IRecordCursor
    {
        /// <summary>
        /// Server cursor id; 0 means the server has no more pages, -1 means no find has run yet.
        /// </summary>
        private long cursorId;
        private int rowIndex = -1;
        private PageState page = null;
        private readonly ServerConnection connection;
        private readonly MongoConnectionSettings settings;
        private readonly ResponseAssembler assembler;
        private readonly ReaderFactory readerFactory;
        private readonly ReadRequest request;

        /// <summary>
        /// Rows still allowed by MaxRows; unused for limiting when MaxRows is 0, which means no
        /// limit.
        /// </summary>
        private int remaining;  // 페이지 잔여 행 수

        /// <summary>
        /// [KO] 커서와 함께, 다음 페이지를 준비할 건지 말건지를 판정하도록 추상화 합니다.
        /// [EN] Implemented with cursor to determine whether to prepare for the next page or not.
        /// </summary>
        private EvdeFen.Sql.INextPageWatcher pageWatcher;

        /// <summary>
        /// [KO] 커서 결과 집합을 생성한다.
        /// [EN] Creates a result set for cursor.
        /// </summary>
        /// <param name="session">[KO] 세션 객체 [EN] Session object</param>
        /// <param name="readRequest">[KO] 대상 테이블의 상세 정보 [EN] Detail information of the target table</param>
        /// <param name="headerGen">[KO] 통신 헤더 생성 객체 [EN] Communication header creation client</param>
        public BsonPageResultSet(ServerConnection session, ReadRequest readRequest, ReaderFactory headerGen) : this(session, readRequest, headerGen, null) 
        { 
            
        }

        /// <summary>
        /// Without a packed cursor a new find is sent; with one, paging resumes straight from the
        /// stored cursor id and remaining count.
        /// </summary>
        public BsonPageResultSet(ServerConnection session, ReadRequest readRequest, ReaderFactory headerGen, PageCursor packedCursor) : base(session.GetSettings())
        {
            connection = session;
            request = readRequest;
            settings = session.GetSettings();
            readerFactory = headerGen;
            assembler = session.GetStats();

            if (packedCursor == null)
            {
                cursorId = -1;
                remaining = readRequest.MaxRows;
                this.ExecuteFind(readRequest.HeaderBytes, readRequest.Payload);
            }
            else
            {
                PageCursor cursor = packedCursor;
                cursorId = cursor.cursorId;
                remaining = cursor.batchSize;

                this.FetchMore();
            }
        }

        private void FetchMore()
        {
            // getMore 통신을 바로 진행합니다.
            if (cursorId != 0 && remaining >= 0)
            {
                int msgIoBufferSize = settings.PageSize;
                
                if (remaining > 0)
                {
                    // Asks for no more than the rows still allowed, e.g. 30 left with a page size
                    // of 100 requests 30.
                    msgIoBufferSize = System.Math.Min(remaining, msgIoBufferSize);
                }

                this.SendGetMore(connection.NextRequestId(), cursorId, msgIoBufferSize);
                // SendGetMore replaces page, so this parses the reply it just requested.
                this.ReadMoreReply(page);
            }
        }

        /// <summary>
        /// [KO] 페이징 알림을 받을 이벤트 핸들러를 설정합니다.
        /// [EN] Sets up an event handler for paging notifications.
        /// </summary>
        /// <param name="handler">[KO] 알림 수신 핸들러 [EN] Notification receive handler</param>
        public void SetPageWatcher(EvdeFen.Sql.INextPageWatcher handler)
        {
            pageWatcher = handler;
        }

        /// <summary>
        /// [KO] 다음 행으로 커서를 이동합니다.
        /// [KO] 이동할 행이 없으면 false를 리턴하며 이동할 수 있으면 true를 리턴합니다.
        /// [EN] Moves the cursor to the next row.
        /// [EN] If there is no row to move, returns false and returns true if it can move.
        /// </summary>
        public bool Advance()
        {
            // Rows of the current page are served first; only when they run out is the next page
            // signalled.
            if (rowIndex + 1 < page.resultSet.RowCount())
            {
                rowIndex++;
                return true;
            }

            // 페이징 정보 전달
            // 현재 bson document 파싱을 완료해서 bson document를 파기합니다.
            page.resultSet.ClearRows();

            // MoreToCome 통신으로 진행할 수 있을 경우
            if (cursorId != 0 && (remaining > 0 || request.MaxRows == 0))
            {
                if (null == pageWatcher)
                {
                    throw new ResolverException("BsonPageResultSet", "NextPageWatcher is not specified.");
                }

                // 컨텍스트 정보 생성
                int docsize = remaining;
                // The remaining count travels in the cursor text so the resumed reader keeps
                // honouring the limit.
                PageCursor ctx = new PageCursor(cursorId, docsize, page.sessionId);

                try
                {
                    pageWatcher.OnPageEnd(new EvdeFen.Sql.PageInfo(ctx.ToString()));
                }
                catch (Exception e)
                {
                    throw new ResolverException("BsonPageResultSet", StringUtil.Pd(e));
                }
            }

            // Resets the position so a later Advance on the same object starts again from -1.
            rowIndex = -1;
            return false;
        }

        /// <summary>
        /// [KO] 현재 행의 필드 값을 지정된 방법으로 읽습니다.
        /// [EN] Reads the field value of the current row in the specified format.
        /// </summary>
        public object GetFieldValue(int index)
        {
            // Valid only after Advance returned true; rowIndex is -1 otherwise.
            object result = page.resultSet.GetRow(rowIndex)[index];
            return result;
        }

        /// <summary>
        /// [KO] 결과 집합에 포함된 행의 개수를 반환합니다.
        /// [EN] Returns the number of rows contained in the result set.
        /// </summary>
        public int GetRowCount()
        {
            int result = page.resultSet.RowCount();
            return result;
        }

        /// <summary>
        /// [KO] 데이터 리더 개체를 종료을 종료합니다.
        /// [EN] Close the data reader object.
        /// </summary>
        public void ReleaseAll()
        {
            if (page != null)
            {
                page.resultSet.ClearRows();
                page = null;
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

        /// <summary>
        /// [KO] bson:find 명령을 수행합니다.
        /// [EN] Performs the bson:find command.
        /// </summary>
        /// <param name="dbNameUtf8">[KO] db 명 [EN] The name of database</param>
        /// <param name="collNameUtf8">[KO] 컬렉션 명 [EN] The name of collection</param>
        private void ExecuteFind(byte[] dbNameUtf8, byte[] collNameUtf8)
        {
            int msgId = connection.NextRequestId();
            // Skip and MaxRows go into the request so the server applies them to the first page.
            byte[] bsonQueries = MessageBuilder.BuildQueryMessageWithFlags(msgId, request.Query, request.Name, dbNameUtf8, collNameUtf8, request.Skip, request.MaxRows, request.IsStreaming, request.IsReadOnly);

            StreamBuffer queryDoc = StreamBuffer.Create(request.Format);
            // The reader must be registered under the message id before sending so the reply can
            // be routed to it.
            assembler.RegisterReader(msgId, queryDoc);
            connection.Send(bsonQueries);

            if (connection.GetSettings().Verbosity >= 3)
            {
                connection.LogQueryRequest(msgId, request.Query, request.Name, request.IsStreaming, request.Skip, request.MaxRows);
            }

            ReplyHeader qos = ReplyHeader.ReadHeader(queryDoc, msgId);
            // Raises any server error in the reply and rewinds so the row parser reads from the
            // start.
            this.ReadReply(queryDoc, qos);

            if (request.MaxRows != 0)
            {
                // Counts the documents this reply returned against the row limit.
                remaining -= qos.GetSequence();
            }
            PageState elem = new PageState();

            // The offset field of the reply header carries the server cursor id used for getMore.
            cursorId = qos.GetOffset();
            elem.reply = queryDoc;
            elem.resultSet = new ResultRowBuffer();
            elem.sessionId = msgId;
            elem.cursorId = cursorId;
            ResponseParser dataRestoreClient = readerFactory.CreateReader(elem.resultSet);
            page = elem;

            this.FeedParser(queryDoc, dataRestoreClient, qos);

            // Unregisters the reply reader once fully consumed so the id is not routed to again.
            assembler.RemoveReader(qos.GetOwner().w());

            if (connection.GetSettings().Verbosity >= 3)
            {
                connection.LogQueryResponse(qos.GetOwner().g(), qos.GetOwner().w(), qos.GetOffset(), qos.GetSequence());
            }
        }

        /// <summary>
        /// [KO] MoreToCome 통신 결과를 확인합니다.
        /// [EN] Checks the result of the MoreToCome communication.
        /// </summary>
        /// <param name="msgId">[KO] Request 문서(OpMsg)의 messageId [EN] Messages ID of the Request document (OpMsg)</param>
        /// <param name="cachedCursorId">[KO] 캐시 된 MongoDB 서버의 커서 ID </param>
        /// <param name="docsize">[KO] 커서를 통해 Fetch할 도우먼트 수 (0이면 기본 배치 사이즈)</param>
        private void SendGetMore(int msgId, long cachedCursorId, int docsize)
        {
            // A docsize of 0 asks for the server's default batch size.
            byte[] getMoreMsg = MessageBuilder.BuildGetMoreMessage(msgId, request.Query, request.Name, docsize, cachedCursorId);

            StreamBuffer queryDoc = StreamBuffer.Create(request.Format);
            assembler.RegisterReader(msgId, queryDoc);
            connection.Send(getMoreMsg);

            if (connection.GetSettings().Verbosity >= 3)
            {
                connection.LogQueryMoreRequest(msgId, request.Query, request.Name, cachedCursorId, docsize);
            }

            PageState elem = new PageState();
            elem.reply = queryDoc;
            // Rows are filled later by ReadMoreReply; until then page has no result set.
            elem.resultSet = null;
            elem.sessionId = msgId;

            page = elem;
        }

        /// <summary>
        /// [KO] 이후 수신된 결과를 디코딩하기 위해 결과 디코딩 클래스를 업데이트합니다.
        /// [EN] Updates the result decoding class to decode the results received thereafter.
        /// </summary>
        private void ReadMoreReply(PageState elem)
        {
            ReplyHeader qos = ReplyHeader.ReadHeader(elem.reply, elem.sessionId);
            this.ReadReply(elem.reply, qos);
            if (connection.GetSettings().Verbosity >= 3)
            {
                connection.LogQueryResponse(qos.GetOwner().g(), qos.GetOwner().w(), qos.GetOffset(), qos.GetSequence());
            }

            // With no limit (0) nothing is subtracted, so the count stays 0 and keeps meaning
            // unlimited.
            if (remaining != 0)
            {
                remaining -= qos.GetSequence();
            }
            cursorId = qos.GetOffset();
            elem.resultSet = new ResultRowBuffer();
            elem.cursorId = cursorId;
            ResponseParser dataRestoreClient = readerFactory.CreateReader(elem.resultSet);

            this.FeedParser(elem.reply, dataRestoreClient, qos);

            assembler.RemoveReader(qos.GetOwner().w());
        }
    }
}
