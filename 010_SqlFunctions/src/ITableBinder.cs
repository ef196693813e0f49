/*
 * Binds rows into a DataTable for a SqlTable and its columns under a DbTransaction, reports the
 * table name, and completes.
 */
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal interface ITableBinder
    {
        void SetTransaction(DbTransaction transaction);

        void SetTable(SqlTable table);

        void SetColumns(ColumnInfo[] columns);

        string GetTableName();

        void Fill(DataTable table);

        void Complete();
    }
}
