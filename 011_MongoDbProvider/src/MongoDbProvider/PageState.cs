namespace MongoDbProvider
{
    /// <summary>
    /// [KO] 한 페이지의 응답 상태를 보관합니다.
    /// [EN] Holds the reply state of a single page.
    /// </summary>
    internal sealed class PageState
    {
        /// <summary>
        /// Holds the reply stream, its parsed rows, the request id the reply answers, and the
        /// cursor id returned for it.
        /// </summary>
        public StreamBuffer reply;
        public IRowBatch resultSet;
        public int sessionId;
        public long cursorId;
    }
}
