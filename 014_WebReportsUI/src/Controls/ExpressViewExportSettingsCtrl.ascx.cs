/*
 * Design control for the export settings. Initialize must run before Page_Load because it passes
 * the page info to each of the eight CustomCheckboxCtrl children, and those throw in their own
 * Page_Load if it is missing. Page_Load reads the inherited PageInfo. It fills the page size,
 * orientation, export type, setup info, no-data and tree shortcut selects with localized text,
 * then hides the parts for output formats that the setup does not allow. AddPageSizeOptions is
 * public and static, so any list can be filled with the same sizes.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;

using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
	public partial class ExpressViewExportSettingsCtrl : WebReports.UI.Client.BaseDesignCtrl
	{
		private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

		/// <summary>
		/// The base class is initialized first. Then each checkbox receives the same page info,
		/// which it needs to look up its label text.
		/// </summary>
		public override void Initialize( PageInfo pageInfo )
		{
			base.Initialize(pageInfo);
			CsvOutputCheckbox.PageInfo = pageInfo;
			ExcelOutputCheckbox.PageInfo = pageInfo;
			FitToPageWidthCheckbox.PageInfo = pageInfo;
			FlattenGroupsInExcelCheckbox.PageInfo = pageInfo;
			PdfOutputCheckbox.PageInfo = pageInfo;
			RtfOutputCheckbox.PageInfo = pageInfo;
			StyleCellsInExcelCheckbox.PageInfo = pageInfo;
			UseGroupColorsCheckbox.PageInfo = pageInfo;
		}

		protected void Page_Load( object sender, EventArgs e )
		{
			// Page size options
			AddPageSizeOptions( PageSizeSelect.Items, this.PageInfo );

			// Page orientation options
			PageOrientationSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "Portrait", false ).Html, "Portrait" ) );
			// The option values stay untranslated ("Portrait", "Landscape"), while the visible
			// text comes from the language dictionary.
			PageOrientationSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "Landscape", false ).Html, "Landscape" ) );

			// Default Export Type
			ExportTypeSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "DefaultOutputLbl", false ).Html, "default" ) );
			// "default" is always the first option, and each allowed format is added after it. For
			// example, if only PDF and CSV are allowed, the options are default, pdf, csv.
			if ( this.PageInfo.SetupData.General.AllowExcelOutput )
				ExportTypeSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "ExcelOutputLbl", false ).Html, "excel" ) );
			if ( this.PageInfo.SetupData.General.AllowPdfOutput )
				ExportTypeSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "PdfOutputLbl", false ).Html, "pdf" ) );
			if ( this.PageInfo.SetupData.General.AllowRtfOutput )
				ExportTypeSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "RtfOutputLbl", false ).Html, "rtf" ) );
			if (this.PageInfo.SetupData.General.AllowCsvOutput)
				ExportTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(this.PageInfo.LanguageDict.GetInfo("CsvOutputLbl", false).Html, "csv"));


			// Include Setup Info Types
			IncludeSetupInfoSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "SetupInfoNo", false ).Html, "No" ) );
			// The values No, Top and Bottom are fixed strings; only the displayed text is
			// localized.
			IncludeSetupInfoSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "SetupInfoTop", false ).Html, "Top" ) );
			IncludeSetupInfoSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "SetupInfoBottom", false ).Html, "Bottom" ) );

			// No data Types
			NoDataRenderTypeSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "NoDataRenderTypeShowMessage", false ).Html, Report.ReportNoDataRenderType.ShowMessage.ToString() ) );
			// Each value is the enum member's name, produced by ToString().
			NoDataRenderTypeSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "NoDataRenderTypeShowReport", false ).Html, Report.ReportNoDataRenderType.ShowReport.ToString() ) );

			// Report tree shortcut options
			this.ReportTreeShortcutSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "ReportTreeShortcutDefaultLbl", false ).Html, ((int)Report.TreeShortcut.Default).ToString("D") ) );
			// Unlike the no-data select, these values are the enum's integer values formatted with
			// "D" as plain decimal digits, not member names.
			this.ReportTreeShortcutSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "ReportTreeShortcutViewerLbl", false ).Html, ((int)Report.TreeShortcut.Viewer).ToString("D") ) );
			this.ReportTreeShortcutSelect.Items.Add( new System.Web.UI.WebControls.ListItem( this.PageInfo.LanguageDict.GetInfo( "ReportTreeShortcutExportLbl", false ).Html, ((int)Report.TreeShortcut.Export).ToString("D") ) );

			// If report tree shortcut is disabled, hide such options too				
			if ( !this.PageInfo.SetupData.General.AllowHtmlOutput )
			{
				// When HTML output is not allowed, the whole tree shortcut container is hidden.
				// Setting Visible to false means ASP.NET does not render it at all.
				ReportTreeShortcutContainer.Visible = false;
			}

			// Hide output options which are not configured as enabled as setup level
			if ( !this.PageInfo.SetupData.General.AllowExcelOutput )
			{
				// Each format checkbox is hidden under the same setup flag that controls whether
				// that format appears in the export type select.
				this.ExcelOutputCheckbox.Visible = false;
			}
			if ( !this.PageInfo.SetupData.General.AllowPdfOutput )
			{
				this.PdfOutputCheckbox.Visible = false;
			}
			if ( !this.PageInfo.SetupData.General.AllowRtfOutput )
			{
				this.RtfOutputCheckbox.Visible = false;
			}
            if (!this.PageInfo.SetupData.General.AllowCsvOutput)
            {
                this.CsvOutputCheckbox.Visible = false;
            }
			// If none of the four formats is allowed, the export type select would contain only
			// "default". In that case both the default type and the allowed types sections are
			// hidden.
			if ( !this.PageInfo.SetupData.General.AllowExcelOutput && !this.PageInfo.SetupData.General.AllowPdfOutput && !this.PageInfo.SetupData.General.AllowRtfOutput && !this.PageInfo.SetupData.General.AllowCsvOutput )
			{
				this.DefaultExportTypeContainer.Visible = false;
                this.AllowedExportTypesContainer.Visible = false;
			}
		}

        /// <summary>
        /// Adds seventeen page sizes in a fixed order: Letter, Legal, Executive, Ledger, Tabloid,
        /// A0 to A5 and B0 to B5. Each value is the untranslated size name. The boolean passed to
        /// GetInfo differs from entry to entry, so keep each one as it is when adding or editing
        /// sizes.
        /// </summary>
        public static void AddPageSizeOptions(System.Web.UI.WebControls.ListItemCollection itemList, PageInfo pageInfo)
        {
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Letter", false).Html, "Letter"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Legal", false).Html, "Legal"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Executive", true).Html, "Executive"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Ledger", true).Html, "Ledger"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Tabloid", true).Html, "Tabloid"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("A0", true).Html, "A0"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("A1", true).Html, "A1"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("A2", true).Html, "A2"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("A3", true).Html, "A3"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("A4", false).Html, "A4"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("A5", false).Html, "A5"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("B0", true).Html, "B0"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("B1", true).Html, "B1"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("B2", true).Html, "B2"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("B3", true).Html, "B3"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("B4", true).Html, "B4"));
            itemList.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("B5", false).Html, "B5"));
        }
	}
}
