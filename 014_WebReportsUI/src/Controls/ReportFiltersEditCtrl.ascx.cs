/*
 * Holds the server side of the report filter value editor: a main edit control, a second edit
 * control for the upper end of a range, and a list box for picking several values. Page load
 * registers the client scripts and hides the range and list parts, leaving the client scripts to
 * show them. Setting PageInfo passes the same page state to both edit controls.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class ReportFiltersEditCtrl : System.Web.UI.UserControl
    {
        #region controls
        protected HtmlGenericControl EditCtrl1Div;
        protected EditCtrl MainEditCtrl;
        protected HtmlGenericControl EditCtrl2Div;
        protected HtmlGenericControl ReportFiltersAnd;
        protected EditCtrl BetweenEditCtrl;
        protected HtmlGenericControl OneOfEditCtrlDiv;
        protected System.Web.UI.WebControls.ListBox OneofLB;
        protected HtmlImage ReportFiltersOneOfAddBtn;
        #endregion

        #region events
        protected void Page_Load(object sender, System.EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "EditCtrl", "ReportFiltersBetweenEditCtrl", "ReportFiltersNormalEditCtrl", "ReportFiltersOneOfEditCtrl", "ListBoxCtrl" }, false);

            EditCtrl2Div.Style["display"] = "none";
            OneOfEditCtrlDiv.Style["display"] = "none";
        }
        #endregion

        #region private properties
        private PageInfo pageInfo;
        #endregion

        public PageInfo PageInfo { set
            {
                pageInfo = value;
                MainEditCtrl.PageInfo = value;
                BetweenEditCtrl.PageInfo = value;
                // Both edit controls get the same setting: input is constrained in every function
                // mode except Design. A null value throws here, because FunctionMode is read from
                // it.
                MainEditCtrl.ConstrainInput = (pageInfo.FunctionMode != FunctionMode.Design);
                BetweenEditCtrl.ConstrainInput = (pageInfo.FunctionMode != FunctionMode.Design);
            }
        }

    }
}
