/*
 * Delegate for callbacks that receive a sender and RowUpdatedEventArgs.
 */
using System.Data.Common;
using System.Data.SqlClient;
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal delegate void RowUpdatedHandler(object obj, RowUpdatedEventArgs e);
}
