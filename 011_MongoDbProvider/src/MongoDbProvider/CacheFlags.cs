/*
 * Per-kind switches, filled by LoadCacheFlags, deciding which metadata lookups the caching layer
 * stores.
 */
namespace MongoDbProvider
{
	internal class CacheFlags
	{
		public bool Catalogs;

		public bool Schemas;

		public bool Tables;

		public bool TableList;

		public bool Procedures;

		public bool Columns;

		public bool Indexes;

		public bool ProcedureParameters;

		public CacheFlags()
		{
		}
	}
}
