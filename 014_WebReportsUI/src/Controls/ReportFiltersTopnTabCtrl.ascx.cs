using System;
using System.Collections.Generic;
using System.Linq;

using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class ReportFiltersTopnTabCtrl : System.Web.UI.UserControl
    {

        /// <summary>
        /// Gets and sets the pageInfo.
        /// </summary>
        private PageInfo pageInfo;

        /// <summary>
        /// Page Load Event.
        /// </summary>
        /// <param name="sender">The Object containing the event.</param>
        /// <param name="e">The event arguemnts.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Scripts are registered before LoadData fills the drop-downs they drive.
            UIUtilities.RegisterJavascriptResource(this, new string[] {"EditCtrl", "EditableListCtrl", "ReportFiltersEditCtrl", "ReportCategoriesCtrl", "SearchableDropDownCtrl"});
            this.LoadData();
        }

        /// <summary>
        /// Gets or sets the PageInfo object.
        /// </summary>
        public PageInfo PageInfo
        {
            set { this.pageInfo = value; }
        }

        /// <summary>
        /// Create a list item based on language text.
        /// </summary>
        /// <param name="langId">The language id to use.</param>
        /// <param name="engId">The english language id to use.</param>
        /// <returns>The created list item.</returns>
        private System.Web.UI.WebControls.ListItem GetListItem(string langId, string engId)
        {
            return this.GetListItem(langId, engId, false);
        }

        /// <summary>
        /// Create a list item based on language text.
        /// </summary>
        /// <param name="langId">The language id to use.</param>
        /// <param name="engId">The englsih language id to use.</param>
        /// <param name="setSelected">Should this item be set to slected.</param>
        /// <returns>The created list item.</returns>
        private System.Web.UI.WebControls.ListItem GetListItem(string langId, string engId, bool setSelected)
        {
            LanguageInfo langInfo = this.pageInfo.LanguageDict.GetInfo(langId);
            // The option value is the untranslated id, and the localized tooltip goes into the
            // Title attribute.
            return new System.Web.UI.WebControls.ListItem(langInfo.Html, engId) { Attributes = { ["Title"] = langInfo.Tooltip }, Selected = setSelected};
        }

        /// <summary>
        /// Load the data.
        /// </summary>
        private void LoadData()
        {
            this.ReportFiltersTopNCellDD.PageInfo = pageInfo;
            // The cell drop-down needs PageInfo set before it can load from the report.
            this.ReportFiltersTopNCellDD.LoadFromReport(true);

            
            this.ReportFiltersTopnTopBottomDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ReportFiltersTopNTop").Html, "top"));
            this.ReportFiltersTopnTopBottomDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ReportFiltersTopNBottom").Html, "bottom"));

            this.ReportFiltersTopnDirectionDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ColumnMenuSortAscending").Html, "asc"));
            this.ReportFiltersTopnDirectionDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ColumnMenuSortDescending").Html, "desc"));
            this.ReportFiltersTopnDirectionDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ColumnMenuSortNone").Html, "none"));

            // Multi-value lists are joined with this separator so client script can split them; it
            // must match the script's separator.
            string itemSeperator = "|~|";
            // Only the first TopN item is shown; with none, the TopN fields keep their defaults.
            if (pageInfo.Report.TopNItems.Count > 0) //TopN
            {
                TopNItem topNItem = pageInfo.Report.TopNItems[0];
                this.ReportFiltersTopNCellDD.Value = topNItem.CellId.ToString();

                // -1 means all rows, so the All box is checked and the count box shows a default
                // of 10 instead of -1.
                if (topNItem.Number == -1)
                {
                    this.ReportFiltersTopNAllCB.Checked = true;

                    this.ReportFiltersTopnNInput.Value = "10";
                }
                else
                {
                    this.ReportFiltersTopnNInput.Value = topNItem.Number.ToString();
                }

                this.ReportFiltersTopnTopBottomDD.Value = topNItem.Action.ToString();
                this.ReportFiltersTopnDirectionDD.Value = topNItem.Direction.ToString();


                this.ReportFiltersUseTopN.Checked = topNItem.UseTopNItem;

                string foreachs = "";
                foreach (string foreach_ in topNItem.ForEachGroup)
                {
                    foreachs = foreachs + foreach_ + itemSeperator;
                }
                // Removes the trailing separator, so ["A","B"] gives "A|~|B"; an empty group list
                // stays "".
                if (foreachs.Length > 0)
                {
                    foreachs = foreachs.Substring(0, foreachs.Length - itemSeperator.Length);
                }

                this.ReportFiltersForeachDiv.Attributes["data-foreach"] = foreachs;
            }

            string reportGroups = "";
            foreach (string reportGroup in this.CreateReportGroupOrder(pageInfo))
            {
                reportGroups = reportGroups + reportGroup + itemSeperator;
            }

            // Same trailing-separator trim for the group list; an empty report writes an empty
            // attribute.
            if (reportGroups != string.Empty)
            {
                reportGroups = reportGroups.Substring(0, reportGroups.Length - itemSeperator.Length);
            }
            this.ReportFiltersForeachDiv.Attributes["data-reportgroups"] = reportGroups;
        }


        /// <summary>
        /// Create a list of the report group order.
        /// </summary>
        /// <param name="pageInfo">The PageInfo object.</param>
        /// <returns>The order of the report group.</returns>
        private List<string> CreateReportGroupOrder(PageInfo pageInfo)
        {
            List<string> ret = new List<string>();
            List<string> sorts = this.CreateSortList();
            
            foreach (Section section in pageInfo.Report.Sections)
            {
                string sgbn = section.GroupBreakName;
                // Collects each non-detail group break name once, in section order.
                if (ret.IndexOf(sgbn) == -1 && !section.IsDetail)
                {
                    ret.Add(sgbn);
                }
            }

            // Orders groups by their position in the report sorts, then reverses. A name with no
            // sort gets index -1, sorts first, and so ends up last after the reverse. For sorts
            // [A,B] and groups [B,A,C] the result is [B,A,C].
            return ret.OrderBy(o => sorts.IndexOf(o)).Reverse().ToList();
        }

        /// <summary>
        /// Create a list of the sort text in report sorts.
        /// </summary>
        /// <returns>The list of sort text from the report's sorts.</returns>
        private List<string> CreateSortList()
        {
            List<string> ret = new List<string>();
            foreach (Sort sort in this.pageInfo.Report.Sorts)
            {
                ret.Add(sort.SortText);
            }

            return ret;
        }
    }
}
