/*
 * Base for factories that build one response parser per row batch.
 */
namespace MongoDbProvider
{
	internal abstract class ReaderFactory
	{
		protected internal MongoConnectionSettings Settings;

		internal abstract ResponseParser CreateReader(IRowBatch aY);

	}
}
