/*
 * Creates a RowJsonWriter per row batch, all sharing the one path tree and the one ByteKeyCache
 * made by the constructor, so the cache outlives each batch.
 */
namespace MongoDbProvider
{
	internal sealed class SingleRootReaderFactory : ReaderFactory
	{		
		private readonly PathNode root;
        private readonly ByteKeyCache keyCache;
				
		protected internal SingleRootReaderFactory(MongoConnectionSettings md, PathNode qN)
		{
            this.Settings = md;
			this.root = qN;
            this.keyCache = new ByteKeyCache();
		}		

        internal override ResponseParser CreateReader(IRowBatch bU)
        {
            return new RowJsonWriter(Settings, bU, this.root, keyCache);
        }

    }
}
