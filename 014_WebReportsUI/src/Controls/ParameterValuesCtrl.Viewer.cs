using System.Collections.Generic;
using System.Web.UI;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// What the report viewer (ExecuteCtrl) uses of the parameter values control until ParameterValuesCtrl.aspx.cs
    /// joins the build (it waits on the engine's data object query layer): a parameter's dropdown values, from its
    /// dropdown SQL run on its data source (value column, then display column). Drop this file when that one compiles.
    /// </summary>
    public partial class ParameterValuesCtrl : UserControl
    {
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValues(string parameterName, string parameterValue, string lastValue, bool isInitial = false, string reportData = null, ClientParameterValueList clientParams = null, string reportIds = null, DropDownValueSearchDirection ddOptionSearchDirection = DropDownValueSearchDirection.SearchDown)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            if (reportData != null)
                pageInfo.ReportObjectFactory.LoadFromData(reportData);
            Parameter param = pageInfo.SetupData.Parameters.GetParameter(parameterName);
            var values = new List<ReportFilterCollection.EditCtrlValue>();
            if (param.DataType == DataType.Boolean && !param.HasDropdownData)
            {
                values.Add(new ReportFilterCollection.EditCtrlValue { Value = "0", Title = LanguageDictionary.GetLanguageInfo("False").Html });
                values.Add(new ReportFilterCollection.EditCtrlValue { Value = "1", Title = LanguageDictionary.GetLanguageInfo("True").Html });
                return new ReportFilterCollection.EditCtrlDropDownReturnValue(values, false);
            }
            var dataSource = pageInfo.SetupData.DataSources.GetItem(param.DropdownDataSourceId);
            using (var conn = ReportQuery.Open(dataSource))
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = param.DropdownSqlStmt;
                using (var reader = cmd.ExecuteReader())
                {
                    int valueIdx = string.IsNullOrEmpty(param.DropdownValueField) ? 0 : reader.GetOrdinal(param.DropdownValueField);
                    int titleIdx = string.IsNullOrEmpty(param.DropdownDisplayValueField) ? (reader.FieldCount > 1 ? 1 : 0) : reader.GetOrdinal(param.DropdownDisplayValueField);
                    while (reader.Read())
                        values.Add(new ReportFilterCollection.EditCtrlValue { Value = System.Convert.ToString(reader.GetValue(valueIdx)), Title = System.Convert.ToString(reader.GetValue(titleIdx)) });
                }
            }
            return new ReportFilterCollection.EditCtrlDropDownReturnValue(values, false);
        }
    }
}
