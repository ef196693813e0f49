using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectSQLCtrl : UserControl
    {
        #region Members and Accessors

        private PageInfo pageInfo = null;
        private string name;
        private int sourceDDValue;
        private bool isFilter;
        private bool isParameter;

        /// <summary>
        /// Populate the data source DropDownList and hide the Obj Name textbox
        /// if the selected entity (or parameter) is an sql object
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // -1 means no data source is matched unless a SQL object is found below.
            int dataSourceId = -1;
            if (!string.IsNullOrEmpty(name))
            {
                if (!isParameter)
                {
                    // Assumes the entity exists; a null result would fail on the next member
                    // access.
                    Entity ent = this.pageInfo.SetupData.Entities.GetEntity(name, false, true);

                    // In filter mode the fields are filled only when the filter object is of type
                    // "sql". Otherwise they stay empty.
                    if (isFilter)
                    {
                        if (ent.FilterDbName != null && ent.FilterObjectType == "sql")
                        {
                            dataSourceId = ent.FilterDataSourceId;
                            NameString.Value = ent.FilterDbName;
                            SQLArea.Value = ent.FilterSqlStmt;
                        }
                    }
                    else
                    {
                        // The entity's main object is loaded without checking its object type.
                        dataSourceId = ent.DataSourceId;
                        NameString.Value = ent.DbName;
                        SQLArea.Value = ent.SqlStmt;
                    }
                }
                else
                {
                    // Parameters always use their dropdown object, and only when it is of type
                    // "sql".
                    Api.Common.Parameter parameter = this.pageInfo.SetupData.Parameters.GetParameter(name);
                    if (parameter.DropdownDbName != null && parameter.DropdownObjectType == "sql")
                    {
                        dataSourceId = parameter.DropdownDataSourceId;
                        NameString.Value = parameter.DropdownDbName;
                        SQLArea.Value = parameter.DropdownSqlStmt;
                    }
                }

            }

            // Populate the Dropdown
            SourceDD.Items.Clear();
            foreach (Api.Data.DataSource ds in this.pageInfo.SetupData.DataSources)
            {
                ListItem item = new ListItem(ds.Name, ds.Id.ToString());
                // Marks the data source whose id matches the object being edited.
                item.Selected = ds.Id == dataSourceId;
                SourceDD.Items.Add(item);

            }
            // Applied after all items exist and after the id-based Selected flags, using the value
            // sent by the client.
            SourceDD.Value = sourceDDValue.ToString();

            // Internal parameters are left out. Each item uses the parameter id as both its text
            // and its value.
            foreach (Api.Common.Parameter parameter in this.pageInfo.SetupData.Parameters)
            {
                if (!parameter.IsInternal)
                    ParameterDD.Items.Add(new ListItem(parameter.Id, parameter.Id));
            }
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminDataObjectSQLCtrl" });
            UIUtilities.RegisterJavascriptResource(this, new string[] { "codemirror", "sql", "show-hint", "sql-hint" });
        }

        /// <summary>
        /// Shows the language entry's HTML with its tooltip as the title, while the item value
        /// stays the English id.
        /// </summary>
        private ListItem GetListItem(string langId, string engId)
        {
            // Define the title attributes of each menu item from the lang dic
            Api.Common.LanguageInfo langInfo = this.pageInfo.LanguageDict.GetInfo(langId, false);
            return new ListItem(langInfo.Html, engId) { Attributes = { ["Title"] = langInfo.Tooltip } };
        }

        /// <summary>
        /// Setter for pageInfo
        /// </summary>
        public PageInfo PageInfo
        {
            set { pageInfo = value; ; }
        }

        /// <summary>
        /// Setter for the name of the selected table
        /// </summary>
        public string Name
        {
            set { name = value; }
        }

        /// <summary>
        /// Setter for the index of the Data Source DropDownList
        /// </summary>
        public int SourceDDValue
        {
            set { sourceDDValue = value; }
        }
        public bool IsFilter
        {
            set { isFilter = value; }
        }
        public bool IsParameter
        {
            set { isParameter = value; }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Loads the Admin Object editor to the NODE_NAMES.AdminSQL in AdminLogic.js
        /// </summary>
        /// <param name="name">object name</param>
        /// <returns>ResponseContent</returns>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static ResponseContent LoadCallback(string name, int sourceDDValue)
        {
            //*********************************************************
            // Build the client object
            //********************************************************* 

            PageInfo pageInfo = SessionVar.GetPageInfo();
            // Instantiate object and set properties

            ControlLoader control;
            control = new ControlLoader(pageInfo);
            control.LoadControl("AdminDataObjectSQLCtrl");

            AdminDataObjectSQLCtrl ctrl = (AdminDataObjectSQLCtrl)control.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.Name = name;
            ctrl.SourceDDValue = sourceDDValue;
            // Loads the entity's main SQL object. IsParameter keeps its default of false.
            ctrl.IsFilter = false;

            // build the response
            return control.Render("AdminCustomSQLNode");
        }

            /// <summary>
            /// Loads the Admin Object editor so the dropdown populates with a custom SQL query
            /// </summary>
            /// <param name="name">object name</param>
            /// <returns>ResponseContent</returns>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static ResponseContent LoadDropdownObjectCallback(string name, int sourceDDValue, bool isParameter = false)
        {
            //********************************************************* 
            // Build the client object
            //********************************************************* 

            PageInfo pageInfo = SessionVar.GetPageInfo();
            // Instantiate object and set properties

            ControlLoader control;
            control = new ControlLoader(pageInfo);
            control.LoadControl("AdminDataObjectSQLCtrl");

            AdminDataObjectSQLCtrl ctrl = (AdminDataObjectSQLCtrl)control.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.Name = name;
            ctrl.SourceDDValue = sourceDDValue;
            // Filter mode. isParameter then chooses the parameter dropdown over the entity filter.
            ctrl.IsFilter = true;
            ctrl.IsParameter = isParameter;

            // build the response
            return control.Render("AdminCustomSQLNode");
        }

        /// <summary>
        /// Test if the dynamically created connection is successful/has a valid SQL query
        /// </summary>
        /// <param name="name">placeholder</param>
        /// <param name="sourceId">the index of the connection</param>
        /// <param name="sqlStmt">SQL query</param>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static void TestConnection(string name, int sourceId, string sqlStmt)
        {
            // sourceId is a data source id, not a list index. The statement is tested on a data
            // object built for that source's database type and connection string.
            PageInfo pageInfo = SessionVar.GetPageInfo();
            Api.Data.DataSource source = pageInfo.SetupData.DataSources.GetItem(sourceId);
            string dbType = source.DbType;
            string dataConn = source.DataConnStr;
            Api.Data.DataObjectBase dataObj = Api.Data.DataObjectBase.GetDataObject(pageInfo, dbType, dataConn);
            dataObj.TestDataSourceConnection(dbType, dataConn, sqlStmt);
        }

        #endregion
    }
}
