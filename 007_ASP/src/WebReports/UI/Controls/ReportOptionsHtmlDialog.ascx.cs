/*
 * Holds protected references to the dialog's child controls and has no logic of its own: three
 * checkboxes, each with a label, a toolbar drop-down, and controls for dynamic filters and sorts.
 */
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Utilities;
using UserControl = System.Web.UI.UserControl;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// A dialog for exporting to simple html.
	/// </summary>
	public class ReportOptionsHtmlDialog : UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected ListContentCtrl ListContentCtrl;
		protected HtmlGenericControl ReportOptionsHtmlDisplayLbl;
		protected HtmlInputCheckBox ShowGridCB;
		protected Label ShowGridLbl;
		protected HtmlInputCheckBox SimulatePdfCB;
		protected Label SimulatePDFLbl;
		protected HtmlInputCheckBox AllowColumnHideCB;
		protected Label AllowColumnHideLbl;
		protected Label ShowHtmlToolbarLbl;
		/// <summary>
		/// Unlike the three checkbox options, the toolbar choice is an HtmlSelect drop-down,
		/// labelled by ShowHtmlToolbarLbl declared just above.
		/// </summary>
		protected HtmlSelect ShowHtmlToolbarDD;
		protected ReportDynamicFiltersCtrl DynamicFiltersCtrl;
		protected ReportDynamicSortsCtrl DynamicSortsCtrl;
	}
}
