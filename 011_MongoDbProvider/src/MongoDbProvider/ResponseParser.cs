namespace MongoDbProvider
{
    /// <summary>
    /// [KO] Wire data를 복원하는 추상 클래스입니다.
    /// [EN] An abstract class to restore wire data.
    /// </summary>
    internal abstract class ResponseParser
    {
        /// <summary>
        /// Row sink the subclass fills; ResponseParser only stores it.
        /// </summary>
        protected internal readonly IRowBatch results;
        /// <summary>
        /// [KO] 연결 설정 객체
        /// [EN] Connection settings object
        /// </summary>
        protected internal readonly MongoConnectionSettings connection;
        protected internal ResponseParser(MongoConnectionSettings session, IRowBatch def)
        {
            this.results = def;
            connection = session;
        }

        /// <summary>
        /// [KO] Wire data 복원을 수행합니다.
        /// [EN] Perform Wire data recovery.
        /// </summary>
        /// <param name="wireData">[KO] 복원할 Wire data 배열 객체 [EN] Wire data array object to restore</param>
        /// <param name="offset">[KO] Wire data 복원 시작 위치 [EN] Wire data restoration start position</param>
        /// <param name="count">[KO] 복원할 바이트 수 [EN] Number of bytes to restore</param>
        public abstract void Write(byte[] wireData, int offset, int count);
    }
}
