/*
 * Renders a grid editor for an admin data object's key fields. The static LoadCallback loads this
 * user control, gives it the session PageInfo and calls LoadData. LoadData adds a drop-down column
 * of fields and a delete-button column, then one row for each comma-separated entry in the
 * parcel's key string. PageInfo has to be set before LoadData, because the column choices are
 * filled by an AdminDataObjectCtrlManager built from it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectKeyCtrl : UserControl
    {
        #region Members and Accessors
        private static readonly Api.Common.Logger logger = Log.GetLogger();
        /// <summary>
        /// Stays null until the PageInfo setter runs; LoadCallback sets it before calling LoadData.
        /// </summary>
        private PageInfo pageInfo = null;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Loads Admin Object data into the grid
        /// </summary>
        /// <param name="parcel">parcel containing the admin object data</param>
        public void LoadData(AdminObjectParcel parcel)
        {
            logger.Debug("LoadData: Start");

            HtmTableColumn keyCol = this.KeyGrid.Columns.AddNewColumn();
            keyCol.Id = "AdminObjectsKeyFields";
            keyCol.Key = "keys";
            keyCol.Resizable = true;
            keyCol.Template.TemplateType = HtmlTableColumnTemplateType.DropDownList;
            AdminDataObjectCtrlManager adminObjMgr = new AdminDataObjectCtrlManager(this.pageInfo);
            // The manager fills this drop-down column's choices from the parcel.
            adminObjMgr.LoadColumnsProcess(keyCol, parcel);

            // For deleting the object
            HtmTableColumn deleteCol = this.KeyGrid.Columns.AddNewColumn();
            deleteCol.Template.TemplateType = HtmlTableColumnTemplateType.DeleteButton;

            // Add row based on columns in objet keystring
            if (!string.IsNullOrEmpty(parcel.KeyString))
            {
                // Example: a decoded key string "OrderId,LineNo" gives two rows preselecting
                // OrderId and LineNo. Entries are not trimmed, so a space after a comma stays part
                // of the value, and a null or empty key string adds no rows.
                string[] vals = HttpUtility.HtmlDecode(parcel.KeyString).Split(',');
                foreach (string val in vals)
                {
                    HtmTableRow row = this.KeyGrid.Rows.AddNewRow();
                    // The cell is looked up by the column Key "keys" assigned above.
                    HtmTableCell cell = row.Cells.GetCell(keyCol.Key);
                    cell.SelectedValue = val;
                }
            }

            logger.Debug("LoadData: End");
        }
        public PageInfo PageInfo
        {
            set { pageInfo = value; }
            get { return pageInfo; }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Loads the Admin Object key editor
        /// </summary>
        /// <param name="parcel">parcel containing the admin object data</param>
        /// <returns>ResponseContent</returns>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static ResponseContent LoadCallback(AdminObjectParcel parcel)
        {
            //*********************************************************
            // Build the client object
            //********************************************************* 
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // Instantiate object and set properties
            ControlLoader control;
            control = new ControlLoader(pageInfo);
            control.LoadControl("AdminDataObjectKeyCtrl");  
            AdminDataObjectKeyCtrl ctrl = (AdminDataObjectKeyCtrl)control.UserControl;
            // Set before LoadData so the manager is built with the session PageInfo and not null.
            ctrl.PageInfo = pageInfo;
            ctrl.LoadData(parcel);

            // build the response
            return control.Render();
        }
        #endregion

    }
}
