/*
 * Declares an archive entry type that adds nothing beyond EntryBase.
 */
namespace MongoDbProvider
{
	internal sealed class ArchiveEntry : EntryBase
	{
		public ArchiveEntry()
		{

		}
	}
}
