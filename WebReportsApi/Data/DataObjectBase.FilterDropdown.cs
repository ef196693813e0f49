using System.Data;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;

namespace WebReports.Api.Data
{
    // A data object as a filter's value dropdown reads it: its own filters, and the distinct values of a field.
    public partial class DataObjectBase
    {
        Entity entity;

        /// <summary>The data object of a setup's data object, for reading its values.</summary>
        public static DataObjectBase GetDataObject(PageInfo pageInfo, Entity entity, bool unused)
        {
            var o = GetDataObject(pageInfo, entity.DataSourceId, entity.ObjectType);
            o.entity = entity;
            o.BaseDataObjectName = entity.DbName;
            return o;
        }

        public ReportFilterCollection Filters { get; } = new ReportFilterCollection();
        /// <summary>The values come from the data object's filter source (its FilterDbName) rather than itself.</summary>
        public bool IsFilterDropdownObject { get; set; }
        public string ObjectType { get { return objectType; } }

        /// <summary>
        /// The distinct values of the field (Entity.Column) under the object's filters, from value on (or up to it,
        /// searching up; or those starting with or containing it, as searchMode asks), as a one-column table; the values
        /// of its DataColumns follow in the next columns.
        /// </summary>
        public DataTable GetDropdownData(string field, string value, int dataType, DropDownValueSearchDirection direction, wrReportFilterSearchMode searchMode = wrReportFilterSearchMode.MinValue)
        {
            var report = GetDropdownReport(pageInfo, field, value, dataType, Filters, direction, searchMode);
            DataColumns.ForEach(c => report.Rows[0].Cells.Add(new Cell { Type = CellType.Data, Text = c.FullName }));
            // a parameter dropdown's own data object is one of the setup's only while its query is built
            bool own = entity != null && entity.Id == Parameter.ParamEntityName;
            if (own) pageInfo.SetupData.Entities.Add(entity);
            ReportQuery q;
            try { q = ReportQuery.Build(pageInfo, report, pageInfo.SetupData.Parameters); }
            finally { if (own) pageInfo.SetupData.Entities.Remove(entity); }
            if (IsSqlGenerationOnly) throw new WrAllSqlStatementsGeneratedException(new[] { q.Sql });
            var table = new DataTable();
            table.Columns.Add(field);
            DataColumns.ForEach(c => table.Columns.Add(c.FullName));
            var seen = new System.Collections.Generic.HashSet<string>();
            foreach (var row in q.Run(null, 0, 100).Select(r => r.Take(table.Columns.Count).ToArray()))
                if (seen.Add(string.Join("\u0001", row)))
                    table.Rows.Add(row);
            return table;
        }

        /// <summary>The one-column report whose run gives a dropdown's values (see GetDropdownData).</summary>
        public static Report GetDropdownReport(PageInfo pageInfo, string field, string value, int dataType, ReportFilterCollection filters, DropDownValueSearchDirection direction,
            wrReportFilterSearchMode searchMode = wrReportFilterSearchMode.MinValue)
        {
            var report = new Report(pageInfo);
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { new Cell { Type = CellType.Data, Text = field } } });
            report.Sorts.Add(new Sort(pageInfo, field, direction != DropDownValueSearchDirection.Descending));
            // a filter before it that has no value yet (the user cleared it) narrows nothing
            report.Filters.AddRange(filters.Where(f => f.HasEnoughValues));
            bool down = direction == DropDownValueSearchDirection.Descending;
            wrFilterOperator op = down ? wrFilterOperator.LessThanOrEqualTo : wrFilterOperator.GreaterThanOrEqualTo;
            if (searchMode == wrReportFilterSearchMode.StartsWith)
            {
                op = wrFilterOperator.StartsWith;
            }
            else if (searchMode == wrReportFilterSearchMode.Contains)
            {
                op = wrFilterOperator.Contains;
            }
            if (!string.IsNullOrEmpty(value))
                report.Filters.Add(new Filter(pageInfo, dataType) { FilterText = field, Operator = op, Value = value });
            return report;
        }
    }
}
