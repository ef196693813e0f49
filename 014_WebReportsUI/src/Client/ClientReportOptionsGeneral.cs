/*
 * Maps the report's general options to and from client-friendly values. Enums and export types
 * become strings, the execution window uses a string form, and Excel freeze counts are shifted by
 * one. Load and Save convert the same fields in opposite directions, so a round trip returns the
 * values that were loaded. RowRangeLimit and the export permissions are also written by other
 * option classes, so the one saved last wins.
 */
using System;

using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientReportOptionsGeneral 
	{
		public string ExportType;
        public Report.TreeShortcut ReportTreeShortcut;

		public string IncludeSetupInfo;
        public bool ShowExecuteForm;
		public string NoDataRenderType;

		public bool SuppressFormatting;

		public string FilterExecutionWindow;

		public string PageSize;
		public string PageOrientation;
		public bool FitToPageWidth;

		public bool AllowExportHtml;
		public bool AllowExportExcel;
		public bool AllowExportPdf;
		public bool AllowExportRtf;
		public bool AllowExportCsv;

		public bool UseCachedExecution;

		public int ExcelFreezeRows;
		public int ExcelFreezeColumns;
		/// <summary>
		/// Defaults to true only for instances created without Load.
		/// </summary>
		public bool ExcelShowGridLines = true;

		public int ReportRangeSize;
		
		public void Save(PageInfo pageInfo)
		{
			pageInfo.Report.IncludeSetupInfo = IncludeSetupInfo;
            pageInfo.Report.ShowExecuteForm = ShowExecuteForm;
			// The name is parsed ignoring case. A null or unknown name throws from Enum.Parse.
			// Load supplies the enum's own name, so loaded values parse back.
			pageInfo.Report.NoDataRenderType = (Report.ReportNoDataRenderType) Enum.Parse( typeof( Report.ReportNoDataRenderType ), NoDataRenderType, true );

			pageInfo.Report.SuppressFormatting = SuppressFormatting;

			pageInfo.Report.PageSize = PageSize;
			pageInfo.Report.PageOrientation = PageOrientation;
			pageInfo.Report.FitToPageWidth = FitToPageWidth;

			pageInfo.Report.AllowOutputHtml = AllowExportHtml;
			pageInfo.Report.AllowOutputExcel = AllowExportExcel;
			pageInfo.Report.AllowOutputPdf = AllowExportPdf;
			pageInfo.Report.AllowOutputRtf = AllowExportRtf;
			pageInfo.Report.AllowOutputCsv = AllowExportCsv;

			// Converts the client's export type text back to the report's export type, the reverse
			// of GetExportTypeText in Load.
			pageInfo.Report.ExportType = Utilities.GetExportType( ExportType );
            pageInfo.Report.ReportTreeShortcut = ReportTreeShortcut;

			// Uses the reverse of the FilterExecutionWindowToString conversion done in Load.
			pageInfo.Report.FilterExecutionWindow = ClientHelper.StringToFilterExecutionWindow( FilterExecutionWindow );

			pageInfo.Report.UseCacheExecution = UseCachedExecution;

			// The client counts are one lower than the stored ones. For example, 0 from the client
			// is stored as 1, and Load turns 1 back into 0.
			pageInfo.Report.ExcelFreezeRows = ExcelFreezeRows + 1;
			pageInfo.Report.ExcelFreezeColumns = ExcelFreezeColumns + 1;
			pageInfo.Report.ExcelShowGridLines = ExcelShowGridLines;

			// Shares the report's RowRangeLimit with ClientReportOptionsHtml. Whichever object
			// saves later sets the final value.
			pageInfo.Report.RowRangeLimit = ReportRangeSize;
		}

		public static ClientReportOptionsGeneral Load( PageInfo pageInfo )
		{
			ClientReportOptionsGeneral clientReportOptionsGeneral = new ClientReportOptionsGeneral
			{
				ExportType = Utilities.GetExportTypeText( pageInfo.Report.ExportType ),

				IncludeSetupInfo = pageInfo.Report.IncludeSetupInfo,
                ShowExecuteForm = pageInfo.Report.ShowExecuteForm,
				NoDataRenderType = pageInfo.Report.NoDataRenderType.ToString(),

				SuppressFormatting = pageInfo.Report.SuppressFormatting,

				PageSize = pageInfo.Report.PageSize,
				PageOrientation = pageInfo.Report.PageOrientation,
				FitToPageWidth = pageInfo.Report.FitToPageWidth,

				AllowExportHtml = pageInfo.Report.AllowOutputHtml,
                ReportTreeShortcut = pageInfo.Report.ReportTreeShortcut,
				AllowExportExcel = pageInfo.Report.AllowOutputExcel,
				AllowExportPdf = pageInfo.Report.AllowOutputPdf,
				AllowExportRtf = pageInfo.Report.AllowOutputRtf,
				AllowExportCsv = pageInfo.Report.AllowOutputCsv,

				FilterExecutionWindow = ClientHelper.FilterExecutionWindowToString( pageInfo.Report.FilterExecutionWindow ),

				UseCachedExecution = pageInfo.Report.UseCacheExecution,

				ExcelFreezeRows = pageInfo.Report.ExcelFreezeRows - 1,
				ExcelFreezeColumns = pageInfo.Report.ExcelFreezeColumns - 1,
				ExcelShowGridLines = pageInfo.Report.ExcelShowGridLines,

				ReportRangeSize = pageInfo.Report.RowRangeLimit
			};

			return clientReportOptionsGeneral;
		}
	}
}
