/*
 * Builds a BinaryValue binding for a column within a result row.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IBindingBuilder
{
    BinaryValue BuildBinding(MongoDbConnection2 dataset, EvdeFen.Sql.ColumnInfo info, ResultRow id);
}
