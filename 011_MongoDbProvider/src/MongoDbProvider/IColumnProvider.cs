/*
 * Returns the column descriptions that a source exposes.
 */
namespace MongoDbProvider;

public interface IColumnProvider
{
    EvdeFen.Sql.ColumnInfo[] GetColumns();
}
