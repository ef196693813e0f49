/*
 * Carries the simple editor's output options: setup info, execute form, no-data rendering, grid,
 * formatting, page setup, PDF simulation, export permissions, export type and filter execution
 * window. Load turns enum and export values into strings, and Save parses them back onto
 * pageInfo.Report. ShowGrid and SimulatePdf are also written by ClientReportOptionsHtml, and the
 * export flags by ClientReportOptionsGeneral, so the later save wins.
 */
using System;

using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientSimpleOptions
	{
		public string ExportType;

		public string IncludeSetupInfo;
        public bool ShowExecuteForm;
		public string NoDataRenderType;
		public bool ShowGrid;

		public bool SuppressFormatting;

		public string FilterExecutionWindow;

		public string PageSize;
		public string PageOrientation;
		public bool FitToPageWidth;
		public bool SimulatePdf;

		public bool AllowExportHtml;
        public Report.TreeShortcut ReportTreeShortcut;
		public bool AllowExportExcel;
		public bool AllowExportPdf;
		public bool AllowExportRtf;
		public bool AllowExportCsv;

		public void Save( PageInfo pageInfo )
		{
			pageInfo.Report.IncludeSetupInfo = IncludeSetupInfo;
            pageInfo.Report.ShowExecuteForm = ShowExecuteForm;
			// Case-insensitive parse. A null or unrecognized name throws, which stops the later
			// assignments in this method.
			pageInfo.Report.NoDataRenderType = (Report.ReportNoDataRenderType) Enum.Parse( typeof( Report.ReportNoDataRenderType ), NoDataRenderType, true );
			// Overwrites any ShowGrid value saved earlier by ClientReportOptionsHtml.
			pageInfo.Report.ShowGrid = ShowGrid;

			pageInfo.Report.SuppressFormatting = SuppressFormatting;

			pageInfo.Report.PageSize = PageSize;
			pageInfo.Report.PageOrientation = PageOrientation;
			pageInfo.Report.FitToPageWidth = FitToPageWidth;
			pageInfo.Report.SimulatePdf = SimulatePdf;

			pageInfo.Report.AllowOutputHtml = AllowExportHtml;
            pageInfo.Report.ReportTreeShortcut = ReportTreeShortcut;
			pageInfo.Report.AllowOutputExcel = AllowExportExcel;
			pageInfo.Report.AllowOutputPdf = AllowExportPdf;
			pageInfo.Report.AllowOutputRtf = AllowExportRtf;
			pageInfo.Report.AllowOutputCsv = AllowExportCsv;

			// Export type text is turned back into the report's export type value.
			pageInfo.Report.ExportType = Utilities.GetExportType( ExportType );

			// Uses the reverse of the string conversion done in Load.
			pageInfo.Report.FilterExecutionWindow = ClientHelper.StringToFilterExecutionWindow( FilterExecutionWindow );
		}

		/// <summary>
		/// Reads every field Save writes, so saving a freshly loaded instance rewrites the same
		/// values.
		/// </summary>
		public static ClientSimpleOptions Load( PageInfo pageInfo )
		{
			ClientSimpleOptions clientReportSelection = new ClientSimpleOptions
			{
				ExportType = Utilities.GetExportTypeText( pageInfo.Report.ExportType ),

				IncludeSetupInfo = pageInfo.Report.IncludeSetupInfo,
                ShowExecuteForm = pageInfo.Report.ShowExecuteForm,
				NoDataRenderType = pageInfo.Report.NoDataRenderType.ToString(),
				ShowGrid = pageInfo.Report.ShowGrid,

				SuppressFormatting = pageInfo.Report.SuppressFormatting,

				PageSize = pageInfo.Report.PageSize,
				PageOrientation = pageInfo.Report.PageOrientation,
				FitToPageWidth = pageInfo.Report.FitToPageWidth,
				SimulatePdf = pageInfo.Report.SimulatePdf,

				AllowExportHtml = pageInfo.Report.AllowOutputHtml,
                ReportTreeShortcut = pageInfo.Report.ReportTreeShortcut,
				AllowExportExcel = pageInfo.Report.AllowOutputExcel,
				AllowExportPdf = pageInfo.Report.AllowOutputPdf,
				AllowExportRtf = pageInfo.Report.AllowOutputRtf,
				AllowExportCsv = pageInfo.Report.AllowOutputCsv,

				FilterExecutionWindow = ClientHelper.FilterExecutionWindowToString( pageInfo.Report.FilterExecutionWindow )
			};

			return clientReportSelection;
		}
	}
}
