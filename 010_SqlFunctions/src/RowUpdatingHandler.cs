/*
 * Delegate for callbacks that receive a sender and RowUpdatingEventArgs.
 */
using System.Data.Common;
using System.Data.SqlClient;
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal delegate void RowUpdatingHandler(object obj, RowUpdatingEventArgs e);
}
