/*
 * Reads a bound column's value or text from a result set and exposes its column description.
 */
namespace MongoDbProvider;

using EvdeFen.Sql;
using System.Data.CData.MongoDB;

internal interface ColumnBinding
{
    bool HasValue();

    object GetValue(EvdeFen.Sql.IResultSet rs, int colId);

    string GetText(EvdeFen.Sql.IResultSet rs);

    EvdeFen.Sql.ColumnInfo GetColumn();
}
