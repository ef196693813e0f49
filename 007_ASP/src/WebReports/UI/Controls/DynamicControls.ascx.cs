/*
 * Declares two Web Forms user control classes that hold no logic, only protected fields for their
 * child controls. ASP.NET assigns each field when the control's markup declares a server control
 * with the same ID. The first class groups filter settings, and the second groups an admin role's
 * ID and flag checkboxes.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace WebReports.UI.Controls {
    /// <summary>

    /// This control is used to edit any type of Dynamic Filter.

    /// </summary>

	public class DashboardFilterOptionsCtrl : System.Web.UI.UserControl {
		protected HtmlGenericControl MainDiv;
		/// <summary>
		/// Fields ending in Lbl are generic HTML elements rather than Label controls, so their text
		/// is set through InnerText or InnerHtml.
		/// </summary>
		protected HtmlGenericControl DashboardFilterOptionsFilterTextLbl;
		protected CategoriesSelectCtrl CategoriesSelectCtrl;
		protected HtmlGenericControl DynamicFiltersBreakLbl;
		protected BreakSelectCtrl BreakSelectCtrl;
		protected HtmlGenericControl DynamicFiltersTypeLbl;
		/// <summary>
		/// As HtmlSelect controls, these dropdowns expose the chosen option through Value or
		/// SelectedIndex after a postback.
		/// </summary>
		protected HtmlSelect TypeDD;
		protected HtmlGenericControl DynamicFiltersStyleLbl;
		protected HtmlSelect FilterStyleDD;
		protected HtmlGenericControl DynamicFiltersSortDirectionLbl;
		protected HtmlSelect SortDirectionDD;
		protected HtmlGenericControl DataFormatButton;
		protected HtmlGenericControl DynamicFiltersFormatLbl;
  }

	public class AdminRoleMainCtrl : System.Web.UI.UserControl {
		protected HtmlImage CloseBtn;
		protected HtmlGenericControl AdminRoleMain;
		protected HtmlGenericControl AdminRoleID;
		protected HtmlGenericControl AdminRoleActiveLbl;
		protected HtmlGenericControl AdminRoleIncludeAllFoldersLbl;
		protected HtmlGenericControl AdminRoleFoldersReadOnlyLbl;
		protected HtmlGenericControl AdminRoleFolderMgmtLbl;
		protected HtmlGenericControl AdminRoleIncludeAllObjectsLbl;
		protected AdminWrappedInputCtrl IdString;
		/// <summary>
		/// After a postback, each checkbox's Checked property reflects the posted state of one role
		/// flag.
		/// </summary>
		protected HtmlInputCheckBox ActiveCB;
		protected HtmlInputCheckBox AllFoldersCB;
		protected HtmlInputCheckBox FoldersReadOnlyCB;
		protected HtmlInputCheckBox FolderMgmtCB;
		protected HtmlInputCheckBox AllObjectsCB;
  }
}
