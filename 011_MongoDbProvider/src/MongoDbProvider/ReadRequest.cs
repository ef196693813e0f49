/*
 * Holds what ChunkedReader needs for one read: the database and collection names, skip and row
 * limit, and encoded byte arrays.
 */
namespace MongoDbProvider
{
	internal sealed class ReadRequest
	{					
		public byte[] HeaderBytes = new byte[0];
		public byte[] Payload = new byte[0];
        public readonly string Query;
        public readonly string Name;
        public readonly bool IsStreaming;
        /// <summary>
        /// Set from the noCursorTimeout argument in the four-argument constructor, and false
        /// otherwise.
        /// </summary>
        public readonly bool IsReadOnly;
		
		public int Skip;
		/// <summary>
		/// 0 means no row limit. ChunkedReader uses the absolute value as the limit, so a negative
		/// count limits the same way.
		/// </summary>
		public int MaxRows;
		public BsonWriter Parameters;

        public readonly int Format;

        protected internal ReadRequest(string db, string collection, bool allowPartialResults)
		{
			Query = db;
			Name = collection;
			Format = 1;
            IsStreaming = allowPartialResults;
            IsReadOnly = false;
		
			Skip = 0;
			MaxRows = 0;
		}

        protected internal ReadRequest(string db, string collection, bool allowPartialResults, bool noCursorTimeout)
        {
            Query = db;
            Name = collection;
            Format = 1;
            IsStreaming = allowPartialResults;
            IsReadOnly = noCursorTimeout;

            Skip = 0;
            MaxRows = 0;
        }
	}
}
