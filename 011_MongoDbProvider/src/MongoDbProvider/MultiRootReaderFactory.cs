/*
 * Creates a BsonDocumentSink for each row batch, handing it one root path tree plus separate
 * column and row node arrays. The same trees are shared by every sink this factory creates.
 */
namespace MongoDbProvider
{
	internal sealed class MultiRootReaderFactory : ReaderFactory
	{		
		private readonly PathNode root;
		private readonly PathNode[] columnNodes;
		private readonly PathNode[] rowNodes;
				
		public MultiRootReaderFactory(MongoConnectionSettings md, PathNode qN, PathNode[] cols, PathNode[] rows)
		{
            this.Settings = md;
			this.root = qN;
			this.columnNodes = cols;
			this.rowNodes = rows;
		}		

        internal override ResponseParser CreateReader(IRowBatch bU)
        {
            return new BsonDocumentSink(Settings, bU, root, columnNodes, this.rowNodes);
        }

    }
}
