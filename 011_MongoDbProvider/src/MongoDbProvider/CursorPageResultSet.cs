using System;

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
    internal sealed class CursorPageResultSet : ResponseReaderBase, IRecordCursor
    {
        /// <summary>
        /// Pages with a filter on the index column instead of skip, so each page starts after the
        /// last key seen.
        /// </summary>
        private int rowIndex = -1;
        /// <summary>
        /// [KO] 현재 커서 기준 마지막 _Index value를 가집니다.
        /// </summary>
        private PageState page = null;
        private readonly ServerConnection connection;
        private readonly ReadRequest request;
        private readonly ResponseAssembler assembler;
        private readonly ReaderFactory readerFactory;

        /// <summary>
        /// Column of the row holding the key value; it must hold a long or the cast below fails.
        /// </summary>
        private readonly int indexColumn;

        /// <summary>
        /// [KO] 커서와 함께, 다음 페이지를 준비할 건지 말건지를 판정하도록 추상화 합니다.
        /// [EN] Implemented with cursor to determine whether to prepare for the next page or not.
        /// </summary>
        private EvdeFen.Sql.INextPageWatcher pageWatcher;

        /// <summary>
        /// [KO] 인덱스 페이징을 수행하는 커서 결과 집합을 생성한다.
        /// [EN] Creates a cursor result set that performs index paging.
        /// </summary>
        /// <param name="session">[KO] 세션 객체 [EN] Session object</param>
        /// <param name="readRequest">[KO] 대상 테이블의 상세 정보 [EN] Detail information of the target table</param>
        /// <param name="headerGen">[KO] 통신 헤더 생성 객체 [EN] Communication header creation client</param>
        /// <param name="indexId">[KO] 페이징 수행 시, 필터에 적용할 필드 번호 [EN] Field number to apply to the filter when performing paging</param>
        public CursorPageResultSet(ServerConnection session, ReadRequest readRequest, ReaderFactory headerGen, int indexId) : base(session.GetSettings())
        {
            indexColumn = indexId;
            connection = session;
            readerFactory = headerGen;
            request = readRequest;
            assembler = session.GetStats();

            this.ExecuteFind(readRequest);
        }

        private void ExecuteFind(ReadRequest req)
        {
            int msgId = connection.NextRequestId();
            byte[] bsonQueries = MessageBuilder.BuildQueryMessage(msgId, request.Query, MessageBuilder.CommandCollection, req.HeaderBytes, req.Payload, req.Skip, req.MaxRows, req.IsStreaming);

            StreamBuffer queryDoc = StreamBuffer.Create(req.Format);
            assembler.RegisterReader(msgId, queryDoc);
            connection.Send(bsonQueries);

            if (connection.GetSettings().Verbosity >= 3)
            {
                connection.LogQueryRequest(msgId, request.Query, request.Name, req.IsStreaming, req.Skip, req.MaxRows);
            }

            ReplyHeader qos = ReplyHeader.ReadHeader(queryDoc, msgId);
            this.ReadReply(queryDoc, qos);

            // A new page is built for every find, replacing any earlier one.
            this.page = new PageState();
            this.page.resultSet = new ResultRowBuffer();
            this.page.sessionId = msgId;
            ResponseParser dataRestoreClient = readerFactory.CreateReader(this.page.resultSet);

            this.FeedParser(queryDoc, dataRestoreClient, qos);

            if (page.resultSet.RowCount() > 0)
            {
                // The key of the first row is kept as the paging position; 0 means no further
                // page.
                page.cursorId = (long)page.resultSet.GetRow(0)[indexColumn];
            }
            else
            {
                page.cursorId = 0;
            }

            assembler.RemoveReader(qos.GetOwner().w());

            if (connection.GetSettings().Verbosity >= 3)
            {
                connection.LogQueryResponse(qos.GetOwner().g(), qos.GetOwner().w(), page.cursorId, page.resultSet.RowCount());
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
            if (rowIndex + 1 < page.resultSet.RowCount())
            {
                rowIndex++;
                return true;
            }

            // 페이징 정보 전달
            // 현재 bson document 파싱을 완료해서 bson document를 파기한다.
            page.resultSet.ClearRows();

            // 다음 페이지 이동이 가능한 경우
            if (page.cursorId != 0)
            {
                if (null == pageWatcher)
                {
                    throw new ResolverException("CursorPageResultSet", "NextPageWatcher is not specified.");
                }

                // 컨텍스트 정보 생성
                PageCursor ctx = new PageCursor(page.cursorId, 0, page.sessionId);
                // Marks the cursor text with the closed tag so the resumed reader pages by key,
                // with batch 0.
                ctx.SetClosed(true);

                try
                {
                    pageWatcher.OnPageEnd(new EvdeFen.Sql.PageInfo(ctx.ToString()));
                }
                catch (Exception e)
                {
                    throw new ResolverException("CursorPageResultSet", StringUtil.Pd(e));
                }
            }

            rowIndex = -1;
            return false;
        }

        /// <summary>
        /// [KO] 현재 행의 필드 값을 지정된 방법으로 읽습니다.
        /// [EN] Reads the field value of the current row in the specified format.
        /// </summary>
        public object GetFieldValue(int index)
        {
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
            return false;
        }

        public bool SeekWithinChunk(int i)
        {
            // 미구현
            return false;
        }

        public bool RewindToFirst()
        {
            // 미구현
            return false;
        }

        /// <summary>
        /// [KO] 다음 페이지를 알릴 서비스를 대상 객체에 설정합니다.
        /// [EN] Sets the target object to inform the next page.
        /// </summary>
        /// <param name="handler">[KO] 페이징 알림 핸들러 객체 [EN] Paging notification handler object</param>
        public void SetPageWatcher(EvdeFen.Sql.INextPageWatcher handler)
        {
            pageWatcher = handler;
        }
    }
}
