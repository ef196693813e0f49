using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Represents a saver class to save data via ADO.NET
    /// </summary>
    internal class BulkInsertWriter : ISqlRowMapper
    {
        /// <summary>
        /// Internal data access instance associated with the target database
        /// </summary>
        internal IDataAccess DataAccess;

        /// <summary>
        /// Instantiates the saver instance
        /// </summary>
        /// <param name="pImportDriver">Import driver instance</param>
        public BulkInsertWriter(IDataAccess pImportDriver)
        {
            // The data access object is held and used for DDL, statement preparation and each
            // insert.
            DataAccess = pImportDriver;
        }

        /// <summary>
        /// Save the records of the specified reader via ADO.NET
        /// </summary>
        /// <param name="pReader">Dataset reader</param>
        /// <param name="pTable">Target table information</param>
        /// <param name="pOptions">Save options</param>
        /// <returns>Save result</returns>
        public AggregateAccumulator MapRow(IResultSet pReader, SqlTable pTable, ImportOptions pOptions)
        {
            AggregateAccumulator result = new AggregateAccumulator();

            // Prepare target database if necessary
            if (pOptions.HasParseFlag(1) && pOptions.HasMatchFlag(1))
            {
                TableSql.DropTable(DataAccess, pTable);
                TableSql.CreateTable(DataAccess, pTable, pReader.GetMetadata());
            }

            // We construct a dynamic SQL for executing INSERT statement
            IDataStatement dataStatement = DataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(BuildInsertSql(pTable, pReader.GetMetadata())), 1));

            // We prepare query execution
            DataAccess.PrepareQuery(dataStatement);

            int count = 0;
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            while (pReader.Next())
            {
                for (int i = 0; i < pReader.GetMetadata().Length; i++)
                {
                    // The names @p1, @p2 and so on must match the placeholders BuildInsertSql
                    // generates for the same column order.
                    queryParameterCollection.Add(new QueryParameter("@p" + (i + 1), pReader.GetValue(i)));
                }
                try
                {
                    DataAccess.ExecuteQuery(dataStatement, queryParameterCollection, 0);
                }
                catch (Exception error)
                {
                    // A failed row doesn't stop the loop. Only the most recent error is kept, and
                    // the failed row still counts.
                    result.Error = error;
                }
                count++;
                // The collection is cleared so the next row starts from parameter @p1 again,
                // instead of adding to the previous row's values.
                queryParameterCollection.Clear();
            }

            // We update the count of saved record
            result.Count = count;

            return result;
        }

        /// <summary>
        /// Construct the dynamic SQL string for insert
        /// </summary>
        /// <param name="pTargetTable">Target table for insert</param>
        /// <param name="pFields">Fields to bind</param>
        /// <returns>Dynamic SQL for insert</returns>
        private string BuildInsertSql(SqlTable pTargetTable, ColumnInfo[] pFields)
        {
            SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
            for (int i = 0; i < pFields.Length; i++)
            {
                // Column i gets placeholder "@p" plus i+1, so the first field binds to @p1.
                sqlColumns.Add(new SqlGeneralColumn(pFields[i].GetColumnName(), new SqlValueExpression("@p" + (i + 1))));
            }
            SqlInsertStatement sqlInsertStatement = new SqlInsertStatement(null);
            sqlInsertStatement.SetTable(pTargetTable);
            sqlInsertStatement.SetColumns(sqlColumns);
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
            return sqlBuilder.Build(sqlInsertStatement);
        }
    }
}
