/*
 * Binds a SQL table with the help of a column metadata reader.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;
using EvdeFen.Sql;

internal interface ITableBinder
{
    void BindTable(ColumnMetaReader dataset, EvdeFen.Sql.SqlTable t);
}
