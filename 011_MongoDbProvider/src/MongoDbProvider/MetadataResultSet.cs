/*
 * A result set over an inner set whose column list is supplied by the caller, stored in N.
 */
namespace MongoDbProvider
{
	internal sealed class MetadataResultSet : ResultSetBase2
	{
		public MetadataResultSet(IDbSession a, EvdeFen.Sql.IResultSet b, EvdeFen.Sql.ColumnInfo[] c) : base(a, b)
		{
			this.N = c;
		}
	}
}
