using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	//Object to handle Data Source Tree
	public partial class AdminDataSourceMasterCtrl : UserControl
	{
		private PageInfo pageInfo;//current pageinfo

		protected void Page_Load(object sender, EventArgs e)
		{
			// The child receives pageInfo here. The parent's PageInfo must be set before load,
			// because the child's Page_Load reads the language dictionary from it.
			this.DataSourceCtrl.PageInfo = pageInfo;
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminDataSourceMasterCtrl", "AdminDataSourceCtrl", "AdminCheckableTextInputCtrlClass" }, false);
		}

		//Return PageInfo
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
		//Sets Name
		public string Name
		{
			// These setters forward straight to the child control, which applies the values in its
			// own Page_Load.
			set
			{
				DataSourceCtrl.Name = value;
			}
		}
		//Sets Data Source Type
		public string Type
		{
			set
			{
				DataSourceCtrl.Type = value;
			}
		}
		//Sets ODBC Delimiter
		public string OdbcDelim
		{
			set
			{
				DataSourceCtrl.OdbcDelim = value;
			}
		}
		//Sets Connection String
		public string Conn
		{
			set
			{
				DataSourceCtrl.Conn = value;
			}
		}
        //Sets Schema Name
        public string SchemaName
        {
            set
            {
                DataSourceCtrl.SchemaName = value;
            }
        }

		//Callback to refresh the Data Source Tree JavaScript
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback(string name, string type, string conn, string schemaName, string odbcDelim)
		{

            PageInfo pageInfo = SessionVar.GetPageInfo();//Session is needed, no writeback
			
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminDataSourceMasterCtrl");//this is the name of this file
            AdminDataSourceMasterCtrl childControl = (AdminDataSourceMasterCtrl)controlLoader.UserControl;
            childControl.PageInfo = pageInfo;
            childControl.Name = name;//This is used as the loadvalue
            childControl.Type = type;//This is used as the loadvalue
            childControl.OdbcDelim = odbcDelim;//This is used as the loadvalue
            childControl.Conn = conn;//This is used as the loadvalue
            childControl.SchemaName = schemaName;//This is used as the loadvalue

            return controlLoader.Render("AdminSourcesNode", "TreeDataSource.png");
		}
		//Callback for Okay Button
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static string OkCallback(AdminSourceParcelList sources)
		{
            // Unlike the load callbacks, this one is ReadWrite because saving changes the
            // session's setup data.
            AdminDataSourceSaveManager sourceMan = new AdminDataSourceSaveManager(SessionVar.GetPageInfo());
            return sourceMan.SaveData(sources);
		}
        //Callback for Delete Button
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static DataSourceDeleteList DeleteCallback(string sourceName)
        {
            // ReadWrite because deleting changes the session's setup data.
            AdminDataSourceSaveManager sourceMan = new AdminDataSourceSaveManager(SessionVar.GetPageInfo());
            return sourceMan.DeleteData(sourceName);
        }
        //Callback to get DataSource Object Information.
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static int GetObjectInfo(string sourceName)
        {
            AdminDataSourceSaveManager sourceMan = new AdminDataSourceSaveManager(SessionVar.GetPageInfo());
            return sourceMan.GetObjectInfo(sourceName);
        }
	}
}
