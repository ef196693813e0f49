using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.Api.Scheduler
{
    // A parameter's dropdown read through a scheduler host, where data sources are reached remotely.
    public partial class ReportScheduler
    {
        /// <summary>
        /// The parameter dropdown's rows as DataObjectBase.GetDropdownData gives them locally: the field's values, then the
        /// parameter's other column (its display text after the value searched, or its value after the display text);
        /// one column when both are the same. The parameter's own statement (its ParamEntityName data object) goes to the host in the setup.
        /// </summary>
        DataTable GetParameterDropdownData(string field, string value, int dataType, ReportFilterCollection filters, DropDownValueSearchDirection direction, ParameterDropdownContent content)
        {
            var param = content == null ? null : pageInfo.SetupData.Parameters.GetParameter(content.parameterName);
            if (param == null) return GetFilterDropdownData(field, value, dataType, filters, direction);
            string prefix = field.Substring(0, field.LastIndexOf('.') + 1);
            string other = prefix + (string.Equals(field, prefix + param.DropdownValueField, StringComparison.OrdinalIgnoreCase) ? param.DropdownDisplayValueField : param.DropdownValueField);
            var columns = string.Equals(other, field, StringComparison.OrdinalIgnoreCase) ? new[] { field } : new[] { field, other };
            var report = DataObjectBase.GetDropdownReport(pageInfo, field, value, dataType, filters, direction);
            report.Name = field;
            if (columns.Length > 1) report.Rows[0].Cells.Add(new Cell { Type = CellType.Data, Text = other });
            Entity own = null;
            if (prefix == Parameter.ParamEntityName + "." && pageInfo.SetupData.Entities.GetEntity(Parameter.ParamEntityName, false, false) == null)
            {
                own = pageInfo.SetupData.Entities.NewEntity(Parameter.ParamEntityName);
                own.DbName = param.DropdownDbName;
                own.SqlStmt = param.DropdownSqlStmt;
                own.ObjectType = param.DropdownObjectType;
                own.DataSourceId = param.DropdownDataSourceId;
                own.Schema = param.DropdownSchemaName;
                own.IsParameterEntity = true;
            }
            byte[] data;
            try { data = ExecuteSynchronous(report, wrExportType.Json, () => false); }
            finally { if (own != null) pageInfo.SetupData.Entities.Remove(own); }
            var table = new DataTable();
            foreach (var c in columns) table.Columns.Add(c);
            var seen = new HashSet<string>();
            foreach (var r in JObject.Parse(Encoding.UTF8.GetString(data))["rows"])
            {
                var row = columns.Select((c, i) => (string)r["values"][i]).ToArray();
                if (table.Rows.Count < 100 && seen.Add(string.Join("\u0001", row))) table.Rows.Add(row);
            }
            return table;
        }
    }
}
