/*
 * Declares the server-side handles for the Top N filter tab's markup elements and holds no logic
 * of its own.
 */
#region Using Directives

using System.Web.UI;
using System.Web.UI.HtmlControls;

#endregion

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Control for the Report Top N filter tab.
	/// </summary>
	public class ReportFiltersTopnTabCtrl : System.Web.UI.UserControl
	{
		#region Protected Fields

		/// <summary>
		/// ASP.NET assigns each protected field to the markup control whose id matches its name, so
		/// renaming a field without its markup leaves that field null at run time.
		/// </summary>
		protected HtmlGenericControl MainDivTopNTab;
		protected HtmlGenericControl ReportFiltersTopNDescription;
		protected HtmlInputCheckBox ReportFiltersUseTopN;
		protected HtmlGenericControl ReportFiltersDescriptionLabel;
		protected HtmlGenericControl ReportFiltersTopNTopBottomLabel;
		protected HtmlSelect ReportFiltersTopnTopBottomDD;
		protected HtmlGenericControl ReportFiltersTopnNLabel;
		protected HtmlInputText ReportFiltersTopnNInput;
		protected HtmlGenericControl ReportFiltersTopNValueLabel;
		/// <summary>
		/// This field is typed only as UserControl, so reaching members specific to the nested
		/// dropdown control needs a cast.
		/// </summary>
		protected UserControl ReportFiltersTopNCellDD;
		protected HtmlGenericControl ReportFiltersForeachDiv;
		protected HtmlGenericControl ReportFiltersTopNForeachLabel;
		protected UserControl ReportFiltersTopNGroupDD;

		#endregion
	}
}
