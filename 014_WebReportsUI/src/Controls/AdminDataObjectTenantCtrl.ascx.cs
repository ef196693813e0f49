/*
 * Builds the tenant grid for a data object, where each row pairs one of the object's columns with
 * a parameter, and returns it as rendered markup for an AJAX call. LoadCallback reads PageInfo
 * from session, loads the control, sets PageInfo and then calls LoadData with the parcel. LoadData
 * adds a column dropdown filled from the parcel, a dropdown of non-internal parameter ids and a
 * remove-button column. It then adds one row for each entry in the parcel's TenantString.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{
    //Control to encapsulate tree structure that names DataObjects
	public partial class AdminDataObjectTenantCtrl : UserControl
	{
        /// <summary>
        /// Must be set before LoadData, which reads parameters and setup data from it.
        /// </summary>
        private PageInfo pageInfo;//current pageinfo object
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");//Log
		protected void Page_Load(object sender, EventArgs e)
		{
			
		}
        //Loads Information of the DataObject Parameters Tree
        public void LoadData(AdminObjectParcel parcel)
        {
            logger.Debug("LoadData: Begin");

            HtmTableColumn firstColumn = this.TenantGrid.Columns.AddNewColumn();
            firstColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            firstColumn.Resizable = true;
            firstColumn.Id = "AdminObjectsTenantColumns";
            // The keys "columns" and "parameters" are how the row loop below finds each cell.
            firstColumn.Key = "columns";

            // The manager receives both the column and the parcel and fills the column's dropdown
            // choices from the parcel.
            new AdminDataObjectCtrlManager(pageInfo).LoadColumnsProcess(firstColumn, parcel);

            HtmTableColumn secondColumn = this.TenantGrid.Columns.AddNewColumn();
            secondColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            secondColumn.Id = "AdminObjectsTenantParameters";
            secondColumn.Key = "parameters";
            foreach (WebReports.Api.Common.Parameter param in pageInfo.SetupData.Parameters)
            {
                // Internal parameters are not offered.
                if (!param.IsInternal)
                {
                    secondColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, param.Id, param.Id));
                }
            }

            HtmTableColumn buttonColumn = this.TenantGrid.Columns.AddNewColumn();
            buttonColumn.Template.TemplateType = HtmlTableColumnTemplateType.RemoveButton;

            // Entries are comma-separated, and each pairs a column with a parameter joined by '-'.
            // For example, "RegionId-UserRegion,OrgId-UserOrg" adds two rows. Because the split is
            // on every '-', only the first two pieces of each entry are used.
            if (!String.IsNullOrEmpty(parcel.TenantString))
            {
                foreach (string existingTenant in parcel.TenantString.Split(','))
                {
                    string[] tenantParameters = existingTenant.Split('-');

                    HtmTableRow row = this.TenantGrid.Rows.AddNewRow();
                    row.Cells.GetCell("columns").SelectedValue = tenantParameters[0];
                    row.Cells.GetCell("parameters").SelectedValue = tenantParameters[1];
                }
            }
            logger.Debug("LoadData: End");
        }

        public PageInfo PageInfo
        {
            get
            {
                return this.pageInfo;
            }
            set
            {
                this.pageInfo = value;
            }
        }

        //Callback to refresh JavaScript for this object over AJAX
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(AdminObjectParcel parcel)
        {
            // The session is only read here, and a fresh control is built for each call.
            PageInfo pageInfo = SessionVar.GetPageInfo();//Session is needed, no writeback
            
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminDataObjectTenantCtrl");//this is the name of this file
            AdminDataObjectTenantCtrl childControl = (AdminDataObjectTenantCtrl)controlLoader.UserControl;
            childControl.PageInfo = pageInfo;
            childControl.LoadData(parcel);

            return controlLoader.Render("AdminObjectsTenants");
        }
	}
}
