using System;
using System.Web;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Common.Constants;
using WebReports.UI.Callbacks;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{
    public partial class DataObjectKeyCtrl : System.Web.UI.UserControl
    {
        private readonly static Logger logger = Log.GetLogger("Lanvalin Logger");
        #region Private Members
        private PageInfo pageInfo;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Imports data from a parcel
        /// </summary>
        /// <param name="parcel"></param>
        public void LoadData(AdminObjectParcel parcel)
        {
            // Logs the parcel's Name and Alias when loading starts.
            logger.Debug("LoadData: Start Name:" + parcel.Name + " Alias:" + parcel.Alias);

            // Setup the column
            HtmTableColumn widget = KeyGrid.Columns.AddNewColumn();
            widget.Resizable = true;
            widget.Id = "AdminObjectsKeyFields";
            widget.Key = "keys";
            widget.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;

            // Load collection
            new AdminDataObjectCtrlManager(pageInfo).LoadColumnsProcess(widget, parcel);

            //A remove button column - necessary to remove key fields - end user will not see this column
            widget = KeyGrid.Columns.AddNewColumn();
            widget.Template.TemplateType = HtmlTableColumnTemplateType.DeleteRowButton;

            // Load the data
            if (!string.IsNullOrEmpty(parcel.KeyString)) // Edge case where the validation occurs before the user makes any modifications
            {
                // The key string is HTML-decoded before splitting on commas; each part becomes one
                // row with that column selected. An empty string adds no rows.
                foreach (string column in HttpUtility.HtmlDecode(parcel.KeyString).Split(','))
                {
                    KeyGrid.Rows.AddNewRow().Cells.GetCell("keys").SelectedValue = column;
                }
            }

            logger.Debug("LoadData: End");
        }
        #region Public Properties

        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        #endregion

        #region Callback Methods
        /// <summary>
        /// Loads the dialog after the dropdown has been populated
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
        public static ResponseContent LoadCallback(AdminObjectParcel parcel)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            // Get the user control
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("DataObjectKeyCtrl");
            DataObjectKeyCtrl ctrl = (DataObjectKeyCtrl)loader.UserControl;

            ctrl.PageInfo = pageInfo;
            ctrl.LoadData(parcel);
            return loader.Render();
        }

        #endregion

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
        public static ResponseContent LoadReportLevelUniqueKeyFieldsCtrlCallback(AdminObjectParcel parcel)
        {
            // Get page info
            PageInfo pageInfo = SessionVar.GetPageInfo();

            // Custom SQL from a report is refused unless the general settings allow report custom
            // SQL objects.
            if (!pageInfo.SetupData.General.IsAllowReportCustomSQLObjects) // Should not be possible to get to this code, but one can never be too safe
                throw new Exception("User does not have report custom SQL privileges");

            // The SQL is tested against the source before any columns are loaded from it.
            DataObjectSQLCtrl.TestIfValidCustomSQL(parcel.SourceId, parcel.SQLText, pageInfo);

            // Get the user control
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("DataObjectKeyCtrl");

            var dataObjectKeyControl = (DataObjectKeyCtrl)loader.UserControl;

            dataObjectKeyControl.PageInfo = pageInfo;
            dataObjectKeyControl.LoadData(parcel);
            return loader.Render();
        }

    }
}
