/*
 * Maps one query column onto a column description, given a metadata reader and the root table.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;
using EvdeFen.Sql;

internal interface IColumnMapper2
{
    void MapColumn(ColumnMetaReader dataset, EvdeFen.Sql.SqlTable rootTable, EvdeFen.Sql.SqlColumn orgColumn, EvdeFen.Sql.ColumnInfo info);
}
