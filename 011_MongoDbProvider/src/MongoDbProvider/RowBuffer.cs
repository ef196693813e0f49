/*
 * Reports enabled and ready state, string settings, column definitions, and whether a cross apply
 * clause can be applied.
 */
namespace MongoDbProvider;

using EvdeFen.Sql;

internal interface RowBuffer
{
    void SetFlag(bool traceMode);

    bool IsEnabled();

    bool IsReady();

    string GetSetting(string str);

    EvdeFen.Sql.SqlColumnDefinition GetColumnDefinition(EvdeFen.Sql.SqlColumn column);

    bool CanApply(EvdeFen.Sql.SqlCrossApply clause);
}
