/*
 * Sets up the dynamic sorts grid. Page_Load registers the control's scripts and the edit controls
 * it uses, then adds a resizable sort field column keyed "sort" and a resizable title column keyed
 * "title" whose cells use a custom input control. No rows are loaded here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class ReportDynamicSortsCtrl : System.Web.UI.UserControl
    {
        // to avoid compiler warning "is never assigned to and will always have its default value null":
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox ShowInteractiveSortsCB;
        protected System.Web.UI.WebControls.Label ShowInteractiveSortsLbl;
        protected GridCtrl SortsGrid;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportDynamicSortsCtrl", "EditCtrl", "NumericEditCtrl", "DateTimeEditCtrl" });

            // field text
            HtmTableColumn fieldText = SortsGrid.Columns.AddNewColumn(50);
            fieldText.Resizable = true;
            fieldText.Id = "DynamicSortsFieldText";
            fieldText.Key = "sort";

            // sort title
            HtmTableColumn cTitle = SortsGrid.Columns.AddNewColumn(50);
            cTitle.Resizable = true;
            cTitle.Id = "DynamicSortsFieldTitle";
            cTitle.Key = "title";
            // With this template type, each title cell is edited through the user control assigned
            // below.
            cTitle.Template.TemplateType = HtmlTableColumnTemplateType.CustomUserControlInputControl;

            GridCustomInputCtrl ctrl = new GridCustomInputCtrl();
            // The new GridCustomInputCtrl instance becomes the title column's custom cell control.
            cTitle.Template.Custom.UserControl = ctrl;
        }

        /// <summary>
        /// The getter is private, so outside code can only set PageInfo; nothing in this class
        /// reads it.
        /// </summary>
        public PageInfo PageInfo { private get; set; }
    }
}
