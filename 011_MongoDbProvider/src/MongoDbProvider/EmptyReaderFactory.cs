/*
 * Creates, for each row batch, a JsonResultWriter that fills it with no path tree to select
 * fields.
 */
namespace MongoDbProvider
{
	internal sealed class EmptyReaderFactory : ReaderFactory
	{				
        public EmptyReaderFactory(MongoConnectionSettings md)
        {
            this.Settings = md;
        }

        internal override ResponseParser CreateReader(IRowBatch bU)
        {
            return new JsonResultWriter(Settings, bU);
        }
	}
}
