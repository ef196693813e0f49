/*
 * Copies an ExpressView's export options between a client object and the API's
 * ExpressViewExportSettings. Most values are assigned directly. NoDataQualifiedMode is held as a
 * string on the client and converted to and from the Report.ReportNoDataRenderType enum.
 */
using System;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
    /// <summary>
    /// The defaults apply to a new client object: Letter, Portrait, no setup info, group colors on,
    /// "ShowMessage", flattened groups and styled Excel cells.
    /// </summary>
    public class ClientExpressViewExportSettings
    {
        public string PageSize = "Letter";
        public string PageOrientation = "Portrait";
        public bool FitToPageWidth;
        public string IncludeSetupInfo = "No";
        public bool UseGroupColors = true;
        public string NoDataQualifiedMode = "ShowMessage";
        public bool FlattenGroupsInExcelAndCsv = true;
        public bool StyleCellsInExcel = true;

        public void Save(PageInfo pageInfo, ExpressViewExportSettings exportSettings)
        {
            exportSettings.PageSize = this.PageSize;
            exportSettings.PageOrientation = this.PageOrientation;
            exportSettings.FitToPageWidth = this.FitToPageWidth;
            exportSettings.IncludeSetupInfo = this.IncludeSetupInfo;
            exportSettings.UseGroupColors = this.UseGroupColors;
            // Enum.Parse is called without ignoreCase, so the string must match a member name
            // exactly in case, or be a numeric value. Any other string throws ArgumentException,
            // and null throws ArgumentNullException, after the earlier fields are already written.
            exportSettings.NoDataQualifiedMode = (Report.ReportNoDataRenderType)Enum.Parse(typeof(Report.ReportNoDataRenderType), this.NoDataQualifiedMode);
            exportSettings.FlattenGroupsInExcelAndCsv = this.FlattenGroupsInExcelAndCsv;
            exportSettings.StyleCellsInExcel = this.StyleCellsInExcel;
        }

        public static ClientExpressViewExportSettings Load(PageInfo pageInfo, ExpressViewExportSettings exportSettings)
        {
            ClientExpressViewExportSettings clientExportSettings = new ClientExpressViewExportSettings
            {
                PageSize = exportSettings.PageSize,
                PageOrientation = exportSettings.PageOrientation,
                FitToPageWidth = exportSettings.FitToPageWidth,
                IncludeSetupInfo = exportSettings.IncludeSetupInfo,
                UseGroupColors = exportSettings.UseGroupColors,
                NoDataQualifiedMode = exportSettings.NoDataQualifiedMode.ToString(),
                FlattenGroupsInExcelAndCsv = exportSettings.FlattenGroupsInExcelAndCsv,
                StyleCellsInExcel = exportSettings.StyleCellsInExcel
            };
            return clientExportSettings;
        }
    }
}
