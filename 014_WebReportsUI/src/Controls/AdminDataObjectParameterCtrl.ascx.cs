/*
 * Builds the grid that picks which parameters a data object uses and returns it as rendered markup
 * for an AJAX call. The grid has a dropdown column listing every non-internal parameter id and a
 * remove-button column. It then gets one row for each entry in a comma-separated list of existing
 * parameters, with that entry preselected. LoadCallback sets PageInfo before LoadData because
 * LoadData reads the parameters from it.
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

namespace WebReports.UI.Controls
{
    //Control to encapsulate tree structure that names DataObjects
	public partial class AdminDataObjectParameterCtrl : UserControl
	{
		private PageInfo pageInfo;//current pageinfo object
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");//log
		protected void Page_Load(object sender, EventArgs e)
		{
			
		}
        //Loads Information of the DataObject Parameters Tree
        public void LoadData(String existingParameters)
        {
            logger.Debug("LoadData: Start");

            HtmTableColumn firstColumn = this.ParameterGrid.Columns.AddNewColumn();
            firstColumn.Id = "AdminObjectsParameterFields";
            // The key "parameters" is what the row loop below uses to find this column's cell.
            firstColumn.Key = "parameters";
            firstColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            firstColumn.Resizable = true;
            foreach (WebReports.Api.Common.Parameter param in pageInfo.SetupData.Parameters)
            {
                // Internal parameters are left out of the choices.
                if (!param.IsInternal)
                {
                    firstColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, param.Id, param.Id));
                }
            }

            HtmTableColumn buttonColumn = this.ParameterGrid.Columns.AddNewColumn();
            buttonColumn.Template.TemplateType = HtmlTableColumnTemplateType.RemoveButton;

            // For example, "A,B" adds two rows that preselect A and B, while null or an empty
            // string adds no rows. Entries are not trimmed, so "A, B" selects " B".
            if (!String.IsNullOrEmpty(existingParameters))
            {
                foreach (string existingParam in existingParameters.Split(','))
                {
                    this.ParameterGrid.Rows.AddNewRow().Cells.GetCell("parameters").SelectedValue = existingParam;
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

        //callback to refresh JavaScript for this object over AJAX
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(string existingParameters)
        {
            // The session is only read here, and a new control instance is built for each call.
            PageInfo pageInfo = SessionVar.GetPageInfo();//Session is needed, no writeback
            
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminDataObjectParameterCtrl");//this is the name of this file
            AdminDataObjectParameterCtrl childControl = (AdminDataObjectParameterCtrl)controlLoader.UserControl;
            childControl.PageInfo = pageInfo;
            childControl.LoadData(existingParameters);

            return controlLoader.Render("AdminParametersNode");
        }
	}
}
