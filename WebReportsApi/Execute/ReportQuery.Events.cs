using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // The server events a run fires on its statement: OnFilterSqlStatmentConstructed on the filter SQL (the WHERE
    // condition), OnExecuteSqlStatementConstructed on the whole statement.
    public partial class ReportQuery
    {
        /// <summary>
        /// Hands sql to each event of the type in turn (with the run's session and an SqlObject of the run's data source)
        /// and gives back the SQL the last one returned; an event that returns no text leaves the SQL as it was.
        /// </summary>
        private string FireSqlEvent(PageInfo pageInfo, Report report, ServerEventType type, string sql)
        {
            var sessionInfo = new SessionInfo(pageInfo, report);
            var sqlObject = new SqlObject { DbConnect = DbConnect.CreateObject(pageInfo, DataSource.DbType, DataSource.DataConnStr, DataSource.OdbcDelim) };
            foreach (ServerEvent serverEvent in pageInfo.SetupData.ServerEvents.GetItems(type))
                sql = serverEvent.Execute(sessionInfo, new object[] { sql, sqlObject }) as string ?? sql;
            return sql;
        }
    }
}
