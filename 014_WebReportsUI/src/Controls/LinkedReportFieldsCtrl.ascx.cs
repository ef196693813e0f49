/*
 * Lets the user pair a category of the current report with a category of a linked report, and
 * hands the chosen pair to LinkedReportFieldsGridCtrl for field-level linking. ReloadCallback is
 * the Ajax entry point. It loads the posted report data into the session's factory, creates the
 * control, sets PageInfo and then calls SetLinkedReportData, and renders the control. PageInfo
 * must be set first because SetLinkedReportData reads pageInfo. When Page_Load finds an accepted
 * linked report, it fills both dropdowns, preselects them from the stored link string and passes
 * the selected category names to the grid.
 */
namespace WebReports.UI.Controls
{
    using Api;
    using Api.Common;
    using Api.Reports;
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Ajax;

    public partial class LinkedReportFieldsCtrl : UserControl
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        private PageInfo pageInfo = null;

        protected HtmlGenericControl LinkedReportFieldsMainDiv;
        protected HtmlGenericControl LinkedReportFieldInfoLbl;
        protected HtmlGenericControl LinkedReportFromCategoryLbl;
        protected HtmlSelect LinkedReportFromCategoryDD;
        protected HtmlGenericControl LinkedReportToCategoryLbl;
        protected HtmlSelect LinkedReportToCategoryDD;
        protected HtmlGenericControl FieldsGridContainer;
        protected LinkedReportFieldsGridCtrl LinkedReportFieldsGridCtrl;

        private ReportObject linkedReportObject = null;

        private string linkedFields = null;

        /// <summary>
        /// Apart from registering the script, nothing happens unless SetLinkedReportData accepted a
        /// linked report. Without one, the grid receives no entity names and its own Page_Load
        /// skips building columns.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "LinkedReportFieldsCtrl");

            if (linkedReportObject != null)
            {
                SetupDDs();
                LoadData();
                LinkedReportFieldsGridCtrl.EntityFromName = LinkedReportFromCategoryDD.Items[LinkedReportFromCategoryDD.SelectedIndex].Text;

                // A linked report with no entities leaves the To dropdown empty. The empty
                // EntityToName then makes the grid's Page_Load skip LoadData.
                if (LinkedReportToCategoryDD.Items.Count > 0)
                {
                    LinkedReportFieldsGridCtrl.EntityToName = LinkedReportToCategoryDD.Items[LinkedReportToCategoryDD.SelectedIndex].Text;
                }
                else
                {
                    LinkedReportFieldsGridCtrl.EntityToName = "";
                }
            }
        }

        /// <summary>
        /// From lists the entities of pageInfo.Report and To lists those of the linked report. Each
        /// ListItem is built from the entity name alone, so its text also serves as its value,
        /// which LoadData relies on when it sets Value.
        /// </summary>
        protected void SetupDDs()
        {
            foreach (Entity entity in pageInfo.Report.Entities)
            {
                System.Web.UI.WebControls.ListItem item = new System.Web.UI.WebControls.ListItem(entity.Name);
                LinkedReportFromCategoryDD.Items.Add(item);
            }


            // Gets DropDown Options
            foreach (Entity entity in linkedReportObject.Entities)
            {
                System.Web.UI.WebControls.ListItem item = new System.Web.UI.WebControls.ListItem(entity.Name);
                LinkedReportToCategoryDD.Items.Add(item);
            }

        }

        /// <summary>
        /// Preselects both dropdowns from the first link only. Links are separated by |~|, the two
        /// sides of a link by |^|, and each side is written category.field. For
        /// "Orders.Id|^|Customers.OrderId|~|..." From becomes Orders and To becomes Customers.
        /// Index 1 of the |^| split is read, so each link is expected to hold both sides.
        /// </summary>
        protected void LoadData()
        {
            // All the linked fields are stored in one delimited string.
            if (!string.IsNullOrEmpty(linkedFields))
            {
                string[] linkedFieldsArray = Utilities.SplitString(linkedFields, "|~|");       // Stores the array of fields separated by |~|

                if (linkedFieldsArray != null && linkedFieldsArray.Length > 0)
                {
                    string[] lastLinkFields = Utilities.SplitString(linkedFieldsArray[0], "|^|");                 // Gets the first linked fields
                    string[] lastFromCategoryNFieldName = Utilities.SplitString(lastLinkFields[0], ".");          // stores "fromCategory.FieldName"
                    string[] lastToCategoryNFieldName = Utilities.SplitString(lastLinkFields[1], ".");            // stores "toCategory.FieldName"

                    LinkedReportFromCategoryDD.Value = lastFromCategoryNFieldName[0];
                    LinkedReportToCategoryDD.Value = lastToCategoryNFieldName[0];
                }
            }
        }

        /// <summary>
        /// Write-only. The chained assignment hands the same PageInfo to the child grid, so the
        /// grid control must already exist when this is set.
        /// </summary>
        public PageInfo PageInfo
        {
            set { pageInfo = LinkedReportFieldsGridCtrl.PageInfo = value; }
        }

        /// <summary>
        /// Loads reportName from the repository and keeps it only if it is an Adhoc, Express or
        /// SqlExpress report; any other type, or a null result, clears linkedReportObject. The
        /// factory's Active report is read before the load and put back afterwards in every case,
        /// so the primary report stays active whatever the load left there.
        /// </summary>
        public void SetLinkedReportData(string reportName, string udfData)
        {
            Report primary = pageInfo.ReportObjectFactory.Active as Report;

            // load the selected report from the DD
            ReportObject ro = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData, false);

            if (ro != null && (ro.ReportType == wrReportType.Adhoc || ro.ReportType == wrReportType.Express || ro.ReportType == wrReportType.SqlExpress))
            {
                linkedReportObject = ro;
            }
            else
            {
                linkedReportObject = null;
            }

            pageInfo.ReportObjectFactory.Active = primary;
        }

        /// <summary>
        /// Write-only. The same delimited string goes to this control's LoadData and to the grid,
        /// which builds one row per link from it.
        /// </summary>
        public string LinkedFields
        {
            set { linkedFields = LinkedReportFieldsGridCtrl.LinkedFields = value; }
        }

        [AjaxMethod(AjaxSessionStateRequirement.RequiresSessionReadWrite, false, false)]
        public static ResponseContent ReloadCallback(string linkedReportName, string reportData, string udfData)
        {
            // Load Necessary Data
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // Loads the posted report data into the session's factory ahead of
            // SetLinkedReportData, which reads and then restores the factory's Active report.
            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            // Load the control into session
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("LinkedReportFieldsCtrl");

            LinkedReportFieldsCtrl linkedReportFieldsCtrl = (LinkedReportFieldsCtrl)loader.UserControl;

            // Set parameters
            linkedReportFieldsCtrl.PageInfo = pageInfo;
            // LinkedFields is not set on this path, so LoadData has nothing to preselect from.
            linkedReportFieldsCtrl.SetLinkedReportData(linkedReportName, udfData);

            return loader.Render();
        }
    }
}
