/*
 * Serves report execution and report listing over a WebReports Api held by the accessor. The
 * instance GetExecuteData loads a report by path, turns the requested type name into an export
 * type, and converts an ExpressView into an advanced report. It then adds the client's sorts and
 * filters and passes the result to the static GetExecuteData. That method runs the export and
 * returns the output inline as text or Base64, or writes it to temp files and returns a link to
 * ExecuteExport.aspx. GetReportTree fetches the report list XML and parses it into a ReportTree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Rest.Services.Accessors;
using WebReports.Api.Execute;
using Newtonsoft.Json;

namespace WebReports.Rest.Services
{
    public class ReportsAccessor : PrimarySingleResourceAccessor<ReportsResource>
    {
        /// <summary>
        /// The instance methods GetExecuteData and GetReportTree use this Api, so an accessor built
        /// with the parameterless constructor has none for them.
        /// </summary>
        private WebReports.Api.Api currentApi;

        public ReportsAccessor()
        {
        }
        public ReportsAccessor(string sid)
        {
            currentApi = AuthCreateApi(sid);
        }
        public ReportsAccessor(WebReports.Api.Api api)
        {
            currentApi = api;
        }

        protected override ReportsResource CreateClientResource(WebReports.Api.Api apiResource, bool isAuthorized)
        {
            throw new NotImplementedException();
        }

        protected override void SaveApiResource(ReportsResource clientResource, WebReports.Api.Api apiResource, bool isComplete, bool isAuthorized)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Serialized with JsonConvert into the ".syncexec" file of a URL-mode run. fileName is the
        /// full temp path of the written output, and downloadFn is the report's base name plus the
        /// extension.
        /// </summary>
        public struct SynchronousExecutionData
        {
            public wrExportType exportType;
            public string fileName;
            public bool deleteOnLoad;
            public string downloadFn;
        }

        public ReportExecuteResource GetExecuteData(ReportsResource reportResource, string type)
        {
            var retVal = new ReportExecuteResource();
            retVal.ReportPath = reportResource.ReportPath;

            Report report = null;
            // A path that loads nothing is rejected here; a loaded object that is neither an
            // ExpressView nor a Report is rejected at the null check below.
            ReportObject repNoCast = currentApi.ReportObjectFactory.LoadFromRepository(reportResource.ReportPath, true, null, true);
            if(repNoCast == null)
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "The requested report is either missing, or is not supported for this service.");

            wrExportType exportType = wrExportType.None;
            // The type text is normalized to an enum name by capitalizing the first letter and
            // lower-casing the rest. For example, "pdf" becomes "Pdf" and "EXCEL" becomes "Excel".
            char first = Char.ToUpper(type[0]);
            if(!Enum.TryParse<wrExportType>(first + type.ToLower().Substring(1), out exportType))
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, string.Format("Invalid export type '{0}' specified.", type));
            }
            // None means "use the report's own export type".
            if(exportType == wrExportType.None)
            {
                exportType = repNoCast.ExecExportType;
            }
            repNoCast.ExportType = exportType;

            // Any other type must equal the report's ExecExportType, so a client can only confirm
            // that type. For example, requesting "csv" for a report set to Pdf throws.
            if(exportType != repNoCast.ExecExportType)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, string.Format("Report does not support export to '{0}'", type));
            }

            if(repNoCast.ReportType == wrReportType.ExpressView)
            {
                WebReports.Api.ExpressView.ExpressView expRep = repNoCast as WebReports.Api.ExpressView.ExpressView;

                // Groups are flattened only when the setting is on and the export is Excel or Csv.
                // For those two types, group colors are also dropped when flattening or when cell
                // styling is off. Blank padding rows are added only when not flattening.
                bool flatten = expRep.ExportSettings.FlattenGroupsInExcelAndCsv &&
                    (expRep.ExportType == wrExportType.Excel || expRep.ExportType == wrExportType.Csv);
                bool useGroupColors = expRep.ExportSettings.UseGroupColors;
                if(expRep.ExportType == wrExportType.Excel || expRep.ExportType == wrExportType.Csv)
                {
                    if(expRep.ExportSettings.FlattenGroupsInExcelAndCsv || !expRep.ExportSettings.StyleCellsInExcel)
                    {
                        useGroupColors = false;
                    }
                }

                report = WebReports.Api.ExpressView.ExpressViewConverter.ConvertToAdvancedReport(currentApi.PageInfo, expRep,
                    new WebReports.Api.ExpressView.ExpressViewConverterOptions()
                    {
                        FlattenGroups = flatten,
                        IncludeAllAggTypes = false,
                        IncludeColumnHeaderText = true,
                        IncludePageHeader = true,
                        IncludeTotalsText = true,
                        PadSectionsWithBlankRows = !flatten,
                        UseGroupColors = useGroupColors
                    }, true);
                // The converted report takes the ExpressView's name and id, and the static
                // GetExecuteData later uses the name as ReportPath and in the output file name.
                report.Name = expRep.Name;
                report.Id = expRep.Id;
            }
            else
            {
                report = repNoCast as Report;
            }

            if(report == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "The requested report is either missing, or is not supported for this service.");
            }

            if(reportResource.Sorts != null)
            {
                foreach(var sortResource in reportResource.Sorts)
                {
                    // Sorts are keyed as "Entity.Column", for example "Orders.Date", and are added
                    // after any sorts already on the report.
                    report.Sorts.Add(new Sort(currentApi.PageInfo, sortResource.EntityName + "." + sortResource.ColumnName, sortResource.AscendingFlag));
                }
            }

            if(reportResource.Filters != null)
            {
                foreach(var filterResource in reportResource.Filters)
                {
                    var filter = new Filter(currentApi.PageInfo);
                    // A filter with its own text is always typed as String and uses that text as
                    // given. Otherwise the type comes from DataType and the text is built from the
                    // entity and column names.
                    if(!string.IsNullOrEmpty(filterResource.FilterText))
                    {
                        filter.DataType = (int)wrDataType.String;
                        filter.FilterText = filterResource.FilterText;
                    }
                    else
                    {
                        switch(filterResource.DataType.ToLower())
                        {
                            // The default label shares the string case, so an unrecognized type
                            // name such as "money" gives a String filter.
                            default:
                            case "string":
                                filter.DataType = (int)wrDataType.String;
                                break;
                            case "date":
                                filter.DataType = (int)wrDataType.Date;
                                break;
                            case "integer":
                                filter.DataType = (int)wrDataType.Integer;
                                break;
                            case "boolean":
                                filter.DataType = (int)wrDataType.Boolean;
                                break;
                            case "numeric":
                                filter.DataType = (int)wrDataType.Numeric;
                                break;
                            case "float":
                                filter.DataType = (int)wrDataType.Float;
                                break;
                            case "decimal":
                                filter.DataType = (int)wrDataType.Decimal;
                                break;
                            case "guid":
                                filter.DataType = (int)wrDataType.Guid;
                                break;
                            case "datetime":
                                filter.DataType = (int)wrDataType.DateTime;
                                break;
                        }
                        filter.FilterText = string.Format("{0}.{1}", filterResource.EntityName, filterResource.ColumnName);
                    }

                    // The client's integer operator is cast straight to the enum.
                    filter.Operator = (wrFilterOperator) filterResource.Operator;
                    foreach(var item in filterResource.Values)
                    {
                        filter.AddValue(item);
                    }
                    report.Filters.Add(filter);
                }
            }

            return GetExecuteData(currentApi.PageInfo, report, exportType, reportResource.DataType, reportResource.DeleteOnLoad);
        }

        public static ReportExecuteResource GetExecuteData(PageInfo pageInfo, ReportObject reportObject, wrExportType exportType, ExecuteDataType executeDataType = ExecuteDataType.Auto, bool deleteOnLoad = true)
        {
            ReportExecuteResource retVal = new ReportExecuteResource();
            retVal.ReportPath = reportObject.Name;
            retVal.ExportType = exportType.ToString();

            Report report = reportObject as Report;

            // Auto resolves by output kind. Csv, Html and Json are always returned inline as Data.
            // The binary types are returned as Data when the temp cloud service is not Local, and
            // as Url otherwise; for example, a Pdf with a Local service becomes Url.
            if(executeDataType == ExecuteDataType.Auto)
            {
                if(exportType == wrExportType.Csv || exportType == wrExportType.Html || exportType == wrExportType.Json)
                {
                    executeDataType = ExecuteDataType.Data;
                }
                else if(pageInfo.SetupData.General.TempCloudServiceType != wrCloudServiceType.Local)
                {
                    executeDataType = ExecuteDataType.Data;
                }
                else
                {
                    executeDataType = ExecuteDataType.Url;
                }
            }

            // the run's filters, prompted ones too, must have their values (as ExecuteReport.Execute checks them)
            report.ExecFilters = report.ExecFilters ?? report.Filters;
            // A report with validation errors is not run; the names of the error types are
            // returned instead.
            if(report.ValidationErrors.Count == 0)
            {
                string strData = null;
                byte[] bData = null;
                bool useTextOutput = true;

                // Csv, Html and Json produce text directly. Excel, Pdf and Rtf produce bytes,
                // which are also Base64-encoded for inline return when execution succeeds. Any
                // other export type throws.
                switch(exportType)
                {
                    case wrExportType.Csv:
                        strData = report.GetExecuteCsv();
                        break;
                    case wrExportType.Html:
                        strData = report.GetExecuteHtml();
                        break;
                    case wrExportType.Json:
                        strData = report.GetExecuteJson();
                        break;
                    case wrExportType.Excel:
                    case wrExportType.Pdf:
                    case wrExportType.Rtf:
                        useTextOutput = false;
                        bData = report.GetExecuteData();
                        if(report.ExecuteReturnValue == wrExecuteReturnValue.Success)
                        {
                            strData = Convert.ToBase64String(bData);
                        }
                        else
                        {
                            // A failed binary run returns the name of the ExecuteReturnValue as
                            // its only error, and no output is written.
                            retVal.IsError = true;
                            retVal.ErrorList = new string[] { report.ExecuteReturnValue.ToString() };
                        }
                        break;
                    default:
                        throw new Exception("The requested export type is unsupported.");
                }

                if(!retVal.IsError)
                {
                    if(executeDataType == ExecuteDataType.Data)
                    {
                        // For binary types this is the Base64 string, not the raw bytes.
                        retVal.ExecuteData = strData;
                    }
                    else
                    {
                        // A fresh Guid ties the ".syncexec" descriptor file to the output file,
                        // since both names in TempPath start with it.
                        Guid uniqueId = Guid.NewGuid();
                        var execInfoFile = Path.Combine(pageInfo.SetupData.TempPath, uniqueId.ToString() + ".syncexec");
                        // Text exports ask ExecuteReport for the download extension. Binary
                        // exports reuse the extension of the file the run produced, without its
                        // dot; for example, "x.pdf" gives "pdf".
                        var ext = useTextOutput ? ExecuteReport.GetDownloadExt(exportType, report.TemplateType, pageInfo) : Path.GetExtension(report.ExecuteDataFile).Substring(1);
                        var execData = new SynchronousExecutionData()
                        {
                            deleteOnLoad = deleteOnLoad,
                            exportType = exportType,
                            fileName = Path.Combine(pageInfo.SetupData.TempPath, string.Format("{0}_{1}.{2}", uniqueId, System.IO.Path.GetFileName(report.Name), ext)),
                            downloadFn = report.BaseName + "." + ext
                        };
                        var execDataString = JsonConvert.SerializeObject(execData);
                        System.IO.File.WriteAllText(execInfoFile, execDataString);

                        if(useTextOutput)
                        {
                            System.IO.File.WriteAllText(execData.fileName, strData);
                        }
                        else
                        {
                            // Binary output is written as raw bytes, not as the Base64 text.
                            System.IO.File.WriteAllBytes(execData.fileName, bData);
                        }

                        string query = string.Format("eid={0}", uniqueId);
                        query += "&re=1";
                        query += "&ii=1";
                        // The temp path is passed to the page Base64-encoded from its UTF-8 bytes,
                        // alongside the Guid as eid.
                        query += "&tp=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(pageInfo.SetupData.TempPath));

                        string url = "ExecuteExport.aspx?" + query;

                        retVal.ExecuteData = url;
                    }
                }
            }
            else
            {
                retVal.IsError = true;
                var errs = new List<string>();
                foreach(ReportValidationError item in report.ValidationErrors)
                {
                    errs.Add(item.ReportErrorType.ToString());
                }
                retVal.ErrorList = errs.ToArray();
            }
            // Reports the resolved mode, so a caller that asked for Auto learns whether
            // ExecuteData holds output or a URL; this is set on error results too.
            retVal.DataType = executeDataType.ToString();
            return retVal;
        }

        public ReportTree GetReportTree()
        {
            var retVal = new ReportTree();
            // The list XML's root element must hold the entity elements, because ReportTree walks
            // only the root's direct children.
            retVal.PopulateFromXml(currentApi.ReportManagement.GetReportListXml());
            return retVal;
        }
    }
}
