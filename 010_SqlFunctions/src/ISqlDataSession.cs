/*
 * Extends the data-access contract with getters for a column collection and result options.
 */
using CData.Utilities.Core;

namespace SqlFunctions
{
    internal interface ISqlDataSession : EvdeFen.Sql.IDataAccess
    {
        ColumnCollection GetSession();

 ResultOptions GetTable3();
    }
}
