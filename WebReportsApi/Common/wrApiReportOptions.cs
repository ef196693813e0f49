using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    /// <summary>
    /// The data object an Api session gives new reports: a named SQL statement on a data source, with its key
    /// columns (comma separated).
    /// </summary>
    public partial class wrApiReportOptions
    {
        public string EntityName { get; set; }
        public string SqlStmt { get; set; }
        public string Keys { get; set; }
        public int DataSourceId { get; set; }

        public bool HasEntityObject { get { return !string.IsNullOrEmpty(EntityName) && !string.IsNullOrEmpty(SqlStmt); } }

        /// <summary>The data object the options describe.</summary>
        public Entity CreateEntity(PageInfo pageInfo)
        {
            var entity = new Entity { Id = EntityName, Name = EntityName, DbName = EntityName, SqlStmt = SqlStmt, ObjectType = "sql", DataSourceId = DataSourceId, Setup = pageInfo.SetupData };
            foreach (var key in (Keys ?? "").Split(','))
                if (key.Trim() != "") entity.KeyColumns.Add(EntityName, key.Trim());
            return entity;
        }
    }

    public partial class SetupData
    {
        public wrApiReportOptions ApiReportOptions { get; set; } = new wrApiReportOptions();
    }
}
