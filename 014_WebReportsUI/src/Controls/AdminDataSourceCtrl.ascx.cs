using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.Data;

namespace WebReports.UI.Controls
{
    //object for Data Source Tree handling
	public partial class AdminDataSourceCtrl : UserControl
	{
		private PageInfo pageInfo;//Current pageinfo
		/// <summary>
		/// These fields are only set through the property setters before load; on a plain page load
		/// they stay null.
		/// </summary>
		private string name;//default value
		private string type;//default value
		private string odbcDelim;//default value
        private string conn;//default value
        private string schemaName;//default value
		/// <summary>
		/// Page_Load builds the dropdown every time, because the selected option depends on type,
		/// which must already be set.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			SetupDataSourceDD();//Set up the Dropdown
			// A non-empty name selects the edit path. The other values are copied as given, even
			// when null.
			if (!String.IsNullOrEmpty(this.name))
			{//If there's a Name string, it's likely that it's a callback, and we can set the new information

				this.NameString.Value = this.name;
				this.NewDataSourceTitle.InnerText = this.name;
				this.OdbcDelimiterInput.Value = this.odbcDelim;
                this.ConnectionString.Value = this.conn;
                this.SchemaNameInput.Value = this.schemaName;  
			}
			else
			{//otherwise, it's becomes a new data source
				// A new source shows the localized default title.
				this.NewDataSourceTitle.InnerText = pageInfo.LanguageDict.GetInfo("NewDataSourceName").Html;
			}

		}
        //Creates one option for a dropdown list.
        private HtmlGenericControl GetOption(string langId, string engId) 
        {
            // langId is a language key for the label and tooltip. engId is both the option value
            // and the stored type. The option whose engId equals type is preselected; for example,
            // GetOption("Mssql", "mssql") is selected when type is "mssql".
            LanguageInfo langInfo = pageInfo.LanguageDict.GetInfo(langId, true);
            HtmlGenericControl newOption = new HtmlGenericControl("option");
            newOption.Attributes["value"] = engId;
            newOption.InnerHtml = langInfo.Html;
            newOption.Attributes["Title"] = langInfo.Tooltip;
            if (this.type == engId)
            {
                newOption.Attributes.Add("selected", "selected");
            }
            return newOption;
        }
        //Creates the dropdown list for data source type.
        private void SetupDataSourceDD()
        {
            // Order: the relational group first, then CData groups in driver order, then "Other"
            // with the built-in non-relational types last.
            Dictionary<string, HtmlGenericControl> groupdictionary = new Dictionary<string, HtmlGenericControl>();
            HtmlGenericControl newJson = new HtmlGenericControl("select");
            newJson.ID = "SourceTypeDD";
            newJson.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD xgSelect xgSelect--Slim");
            this.SourceTypeWrapper.Controls.Add(newJson);

            HtmlGenericControl newGroup = new HtmlGenericControl("optgroup");
            newJson.Controls.Add(newGroup);
            newGroup.Attributes["label"] = pageInfo.LanguageDict.GetInfo("SourceCategoryRelational").Html;
            // Registered by key so that a CData driver whose DisplayGroup is
            // "SourceCategoryRelational" joins this group instead of creating a duplicate.
            groupdictionary.Add("SourceCategoryRelational", newGroup);
            newGroup.Controls.Add(GetOption("Mssql", "mssql"));
            newGroup.Controls.Add(GetOption("Mysql", "mysql"));
            newGroup.Controls.Add(GetOption("Oracle", "oracle"));
            newGroup.Controls.Add(GetOption("Postgres", "postgres"));
            newGroup.Controls.Add(GetOption("DB2", "db2"));
            newGroup.Controls.Add(GetOption("Informix", "informix"));
            newGroup.Controls.Add(GetOption("ODBC", "odbc"));

            Dictionary<string, CDataConfig> cdataDrivers = CDataConnect.GetDriverCollection(pageInfo);

            //CData data sources (from the framework)
            foreach (string key in cdataDrivers.Keys)
            {
                HtmlGenericControl currentGroup;
                //If it has a valid display group, find or create the optgroup
                string optGroupName = cdataDrivers[key].DisplayGroup;
                // A driver with a blank DisplayGroup goes into "Other", which is created on first
                // need.
                if (!string.IsNullOrWhiteSpace(optGroupName))
                {
                    if(groupdictionary.ContainsKey(optGroupName))
                    {
                        currentGroup = groupdictionary[optGroupName];
                    }
                    else
                    {
                        currentGroup = new HtmlGenericControl("optgroup");
                        newJson.Controls.Add(currentGroup);
                        currentGroup.Attributes["label"] = pageInfo.LanguageDict.GetInfo(optGroupName, true).Html;
                        groupdictionary.Add(optGroupName, currentGroup);
                    }
                }
                else if (!groupdictionary.TryGetValue("SourceCategoryOther", out currentGroup))
                {
                    currentGroup = new HtmlGenericControl("optgroup");
                    newJson.Controls.Add(currentGroup);
                    currentGroup.Attributes["label"] = pageInfo.LanguageDict.GetInfo("SourceCategoryOther").Html;
                    groupdictionary.Add("SourceCategoryOther", currentGroup);
                }
                // The value "cdata[key]" is what the object name control collapses to "cdata" with
                // StartsWith. FriendlyName is used as a language key for the label.
                currentGroup.Controls.Add(GetOption(cdataDrivers[key].FriendlyName, "cdata[" + key + "]"));
            }

            // "Other" is reused if a CData driver already created it, so the built-in types land
            // in the same group after those drivers.
            if (!groupdictionary.TryGetValue("SourceCategoryOther", out newGroup))
            {
                newGroup = new HtmlGenericControl("optgroup");
                newJson.Controls.Add(newGroup);
                newGroup.Attributes["label"] = pageInfo.LanguageDict.GetInfo("SourceCategoryOther").Html;
                groupdictionary.Add("SourceCategoryOther", newGroup);
            }

            newGroup.Controls.Add(GetOption("File", "file"));
            newGroup.Controls.Add(GetOption("Assembly", "assembly"));
            newGroup.Controls.Add(GetOption("WebSvc", "websvc"));
            newGroup.Controls.Add(GetOption("MsOlap", "msolap"));
        }
        //Returns PageInfo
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
            // These setters are write-only; their values are applied in Page_Load.
            set
            {
                this.name = value;
            }
        }
        //Sets Data Source Type
        public string Type
        {
            set
            {
                this.type = value;
            }
        }
        //Sets ODBC Delimiter
        public string OdbcDelim
        {
            set
            {
                this.odbcDelim = value;
            }
        }
        //Sets Connection String
        public string Conn {
            set {
                this.conn = value;
            }
        }
        //Sets Schema Name
        public string SchemaName
        {
            set
            {
                this.schemaName = value;
            }
        }

        //Callback to refresh javascript for Data Source Tree externally.
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(string name, string type, string conn, string schemaName, string odbcDelim)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();//Session needed for language data
			
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminDataSourceCtrl");//this is the name of this file
            AdminDataSourceCtrl childControl = (AdminDataSourceCtrl)controlLoader.UserControl;
            childControl.PageInfo = pageInfo;
            childControl.Name = name;//This is used as the loadvalue
            childControl.SchemaName = schemaName;//This is used as the loadvalue
            childControl.Type = type;//This is used as the loadvalue
            childControl.OdbcDelim = odbcDelim;//This is used as the loadvalue
            childControl.Conn = conn;//This is used as the loadvalue

            return controlLoader.Render("AdminSourcesNode");
        }

        //Callback to test connection info for object.
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static void TestConnection(string dbType, string connectStr)
        {
            // There is no return value. A failed test surfaces as the exception thrown by
            // TestDataSourceConnection.
            PageInfo pageInfo = SessionVar.GetPageInfo();//Need data object
            DataObjectBase objectDetermineSql = DataObjectBase.GetDataObject(pageInfo, dbType, connectStr);//so we can gain access to DataObjectBase object overrides.
            objectDetermineSql.TestDataSourceConnection(dbType, connectStr);
        }
	}
}
