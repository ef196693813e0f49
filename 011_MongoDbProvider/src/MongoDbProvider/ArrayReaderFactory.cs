/*
 * Creates, for each row batch, a DocumentWriter that fills the batch using the same array of path
 * trees given at construction.
 */
namespace MongoDbProvider
{
	internal sealed class ArrayReaderFactory : ReaderFactory
	{		
		private readonly PathNode[] roots;
				
		protected internal ArrayReaderFactory(MongoConnectionSettings md, PathNode[] qN)
		{
            this.Settings = md;
			this.roots = qN;
		}		

        internal override ResponseParser CreateReader(IRowBatch bU)
        {
            return new DocumentWriter(Settings, bU, this.roots);
        }
    }
}
