/*
 * Maps a result set and table, with import options, to an aggregate accumulator.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ISqlRowMapper
    {
        AggregateAccumulator MapRow(IResultSet resultSet, SqlTable sqlTable, ImportOptions options);
    }
}
