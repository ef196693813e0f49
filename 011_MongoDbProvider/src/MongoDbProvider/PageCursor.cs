namespace MongoDbProvider
{
    /// <summary>
    /// [KO] 다음 페이지를 요청하기 위한 커서 정보를 표현합니다.
    /// [EN] Represents the cursor information used to request the next page.
    /// </summary>
    internal sealed class PageCursor
    {
        /// <summary>
        /// When closed, ToString adds a fourth field so the receiver can tell a key-paging cursor
        /// from a server cursor.
        /// </summary>
        public bool isClosed;
        public readonly long cursorId;
        public readonly int batchSize;
        public readonly int sessionId;

        public PageCursor(long cursorId, int batchSize, int sessionId)
        {
            isClosed = false;
            this.cursorId = cursorId;
            this.batchSize = batchSize;
            this.sessionId = sessionId;
        }

        public void SetClosed(bool closed)
        {
            isClosed = closed;
        }

        public override string ToString()
        {
            if (isClosed)
            {
                // e.g. "42:0:7:CursorMode" for cursor 42, batch 0, session 7.
                return string.Concat(cursorId, ":", batchSize, ":", sessionId, ":", CursorModeTag);
            }

            return string.Concat(cursorId, ":", batchSize, ":", sessionId);
        }

        private static readonly string CursorModeTag = "CursorMode";
    }
}
