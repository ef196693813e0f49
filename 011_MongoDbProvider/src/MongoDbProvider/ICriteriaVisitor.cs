/*
 * Applies a SQL criteria tree with the help of a column metadata reader.
 */
namespace MongoDbProvider;

using EvdeFen.Sql;

internal interface ICriteriaVisitor
{
    void ApplyCriteria(ColumnMetaReader dataset, EvdeFen.Sql.SqlCriteria criteria);
}
