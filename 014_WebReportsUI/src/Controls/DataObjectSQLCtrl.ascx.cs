/*
 * Renders the custom SQL data-object editor and checks the SQL a user submits for it. Three Ajax
 * callbacks load the control through ControlLoader, set its write-only properties and render it.
 * Page_Load reads those values, so they must be set before rendering. It uses them to prefill the
 * name and SQL from a saved entity or parameter dropdown, and to fill the data source and
 * parameter lists. The test callbacks look up the chosen data source and run the statement through
 * its data object; the report-level variants first require the custom SQL privilege and pass the
 * statement through TestIfValidCustomSQL, which throws on the first forbidden source or unusable
 * @name@ parameter.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using System.Text.RegularExpressions;


namespace WebReports.UI.Controls
{
  public partial class DataObjectSQLCtrl : UserControl
  {
    /// <summary>
    /// Supplied only through the PageInfo setter; Page_Load dereferences it on every path, so it
    /// must be set before the control renders.
    /// </summary>
    private PageInfo pageInfo;
    /// <summary>
    /// Name of the entity or parameter whose saved SQL prefills the editor; null or empty skips the
    /// prefill entirely.
    /// </summary>
    private string name;
    /// <summary>
    /// Data source id written to SourceDD.Value after the list is built, so it takes precedence
    /// over the selection derived from the loaded object.
    /// </summary>
    private int sourceDDValue;
    /// <summary>
    /// Read only for entities: when true, the entity's filter SQL fields are loaded instead of its
    /// main SQL fields.
    /// </summary>
    private bool isFilter;
    /// <summary>
    /// When true, the parameter's dropdown SQL is loaded and isFilter is not consulted.
    /// </summary>
    private bool isParameter;
    private bool showUniqueKeyFieldsInput;
    private bool removeHiddenParameters;
    /// <summary>
    /// When true, data sources listed in the general ExcludeDataSourcesReportCustomSQL setting are
    /// left out of SourceDD.
    /// </summary>
    private bool excludeDataSources;

    protected void Page_Load(object sender, EventArgs e)
    {
      // Stays -1 when no SQL object is loaded; it is used only to flag the matching SourceDD item
      // as selected.
      int dsId = -1;
      if (!(string.IsNullOrEmpty(name)))
      {
        if (!isParameter)
        {
          // The result is dereferenced without a null check, so name must resolve to an existing
          // entity.
          Api.Reports.Entity entity = pageInfo.SetupData.Entities.GetEntity(name, false, true);

          if (isFilter)
          {
            // The filter fields are copied only when the filter is a SQL object; otherwise the
            // inputs stay empty and dsId stays -1.
            if (entity.FilterDbName != null && entity.FilterObjectType == "sql")
            {
              dsId = entity.FilterDataSourceId;
              NameString.Value = entity.FilterDbName;
              SQLArea.Value = entity.FilterSqlStmt;
            }
          }
          else
          {
            dsId = entity.DataSourceId;
            NameString.Value = entity.DbName;
            SQLArea.Value = entity.SqlStmt;
          }

        }
        else
        {
          Api.Common.Parameter param = pageInfo.SetupData.Parameters.GetParameter(name, true);

          // The same rule applies as for entity filters: dropdown SQL is copied only for a
          // SQL-type dropdown object.
          if (param.DropdownDbName != null && param.DropdownObjectType == "sql")
          {
            dsId = param.DropdownDataSourceId;
            NameString.Value = param.DropdownDbName;
            SQLArea.Value = param.DropdownSqlStmt;
          }

        }
      }

      // Cleared before filling, so the list holds only the data sources added by the loop below.
      SourceDD.Items.Clear();
      var excludedDataSources = Api.Common.Utilities.ParseQuotedCommaSepString(pageInfo.SetupData.General.ExcludeDataSourcesReportCustomSQL);
      foreach (Api.Data.DataSource ds in pageInfo.SetupData.DataSources)
      {
        // Example: with excludeDataSources true and the setting listing "Sales", the source named
        // Sales is skipped; with excludeDataSources false, every data source is listed.
        if (!excludeDataSources || excludedDataSources.IndexOf(ds.Name) == -1)
        {
          var item = new ListItem(ds.Name, ds.Id.ToString());
          item.Selected = (ds.Id == dsId);
          SourceDD.Items.Add(item);
        }
      }
      // Assigned after the loop, so this value decides the final selection over the Selected flags
      // set from dsId; LoadReportLevelCallback passes 0.
      SourceDD.Value = sourceDDValue.ToString();

      foreach (Api.Common.Parameter param in pageInfo.SetupData.Parameters)
      {
        // Internal parameters are never offered. Hidden ones are dropped only when
        // removeHiddenParameters is set, which is done for the report-level editor, where
        // TestIfValidCustomSQL rejects hidden parameters anyway.
        if (param.IsInternal) continue;
        if (removeHiddenParameters && param.IsHidden) continue;

        // The parameter id serves as both the text and the value of each option.
        ParameterDD.Items.Add(new ListItem(param.Id, param.Id));
      }

      // The unique key fields section is hidden unless requested; when shown, the code wrapper
      // gets an extra class for that layout.
      if (!showUniqueKeyFieldsInput)
      {
        ReportLevelUniqueKeyFieldsContainer.Visible = false;
      }
      else
      {
        AdminDataObjectSqlCodeWrapper.Attributes["class"] += " wrDataObjectSqlCodeWrapperAboveUniqueKeys";
      }

      // Registers the control's own scripts and the SQL editor and hint scripts it needs on the
      // client.
      UIUtilities.RegisterJavascriptResource(this, (new[] { "DataObjectSQLCtrl", "DataObjectKeyCtrl" }), false);
      UIUtilities.RegisterJavascriptResource(this, new[] { "codemirror", "sql", "show-hint", "sql-hint" }, false); 
    }

    private ListItem GetListItem(string langId, string engId)
    {
      LanguageInfo li = pageInfo.LanguageDict.GetInfo(langId);
      var item = new ListItem(li.Html, engId);
      item.Attributes["Title"] = li.Tooltip;
      return item;
    }

    public PageInfo PageInfo { set { this.pageInfo = value; } }

    public string Name { set { this.name = value; } }

    public int SourceDDValue { set { this.sourceDDValue = value; } }

    public bool IsFilter { set { this.isFilter = value; } }

    public bool IsParameter { set { this.isParameter = value; } }

    public bool ShowUniqueKeyFieldsInput { set { this.showUniqueKeyFieldsInput = value; } }

    public bool RemoveHiddenParameters { set { this.removeHiddenParameters = value; } }

    public bool ExcludeDataSources { set { this.excludeDataSources = value; } }

    /// <summary>
    /// Builds the editor for an entity's main SQL: IsFilter is false and the given source value
    /// sets the selection; the result is rendered with "AdminCustomSQLNode".
    /// </summary>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
    public static ResponseContent LoadCallback(string name, int sourceDDValue)
    {
      var pageInfo = SessionVar.GetPageInfo();
      var loader = new ControlLoader(pageInfo);
      loader.LoadControl("DataObjectSQLCtrl");
      var ctrl = (DataObjectSQLCtrl)loader.UserControl;
      ctrl.PageInfo = pageInfo;
      ctrl.Name = name;
      ctrl.SourceDDValue = sourceDDValue;
      ctrl.IsFilter = false;

      return loader.Render("AdminCustomSQLNode");
    }

    /// <summary>
    /// Refuses to build the editor unless setup allows report custom SQL objects. The editor opens
    /// empty (no name, source value 0) with unique key fields shown, hidden parameters removed and
    /// excluded data sources filtered out.
    /// </summary>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
    public static ResponseContent LoadReportLevelCallback()
    {
      var pageInfo = SessionVar.GetPageInfo();
      if (!pageInfo.SetupData.General.IsAllowReportCustomSQLObjects)
      {
        throw new Exception("User does not have report custom SQL privileges");
      }

      var loader = new ControlLoader(pageInfo);
      loader.LoadControl("DataObjectSQLCtrl");
      var ctrl = (DataObjectSQLCtrl)loader.UserControl;
      ctrl.PageInfo = pageInfo;
      ctrl.Name = null;
      ctrl.SourceDDValue = 0;
      ctrl.IsFilter = false;
      ctrl.IsParameter = false;

      ctrl.ShowUniqueKeyFieldsInput = true;
      ctrl.RemoveHiddenParameters = true;
      ctrl.ExcludeDataSources = true;


      return loader.Render("AdminCustomSQLNode");
    }

    /// <summary>
    /// Loads an entity's filter SQL, or a parameter's dropdown SQL when isParameter is true.
    /// IsFilter is set to true here, which Page_Load does not consult for parameters.
    /// </summary>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
    public static ResponseContent LoadDropdownObjectCallback(string name, int sourceDDValue, bool isParameter=false)
    {
      var pageInfo = SessionVar.GetPageInfo();
      var loader = new ControlLoader(pageInfo);
      loader.LoadControl("DataObjectSQLCtrl");
      var ctrl = (DataObjectSQLCtrl)loader.UserControl;
      ctrl.PageInfo = pageInfo;
      ctrl.Name = name;
      ctrl.SourceDDValue = sourceDDValue;
      ctrl.IsFilter = true;
      ctrl.IsParameter = isParameter;

      return loader.Render("AdminCustomSQLNode");
    }

    /// <summary>
    /// Runs sqlStmt against the data source with id sourceId through the data object built for its
    /// database type and connection string. Unlike the report-level test, it checks no privilege,
    /// excluded source or parameter.
    /// </summary>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
    public static void TestConnection(string name, int sourceId, string sqlStmt)
    {
      PageInfo pageInfo = SessionVar.GetPageInfo();

      // The lookup result is dereferenced directly, so sourceId is expected to name an existing
      // data source.
      Api.Data.DataSource ds = pageInfo.SetupData.DataSources.GetItem(sourceId);
      string dbType = ds.DbType;
      string dataConnStr = ds.DataConnStr;

      Api.Data.DataObjectBase dataObj = Api.Data.DataObjectBase.GetDataObject(pageInfo, dbType, dataConnStr);

      dataObj.TestDataSourceConnection(dbType, dataConnStr, sqlStmt);
    }

    /// <summary>
    /// The order matters: privilege check first, then the source and parameter checks, and only
    /// then a real database call, so a rejected statement never reaches the data source.
    /// </summary>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
    public static void TestReportLevelCustomSQLObjectConnection(string name, int sourceId, string sqlStmt)
    {
      PageInfo pageInfo = SessionVar.GetPageInfo();

      if (!pageInfo.SetupData.General.IsAllowReportCustomSQLObjects)
      {
        throw new Exception("User does not have report custom SQL privileges");
      }

      TestIfValidCustomSQL(sourceId, sqlStmt, pageInfo);

      Api.Data.DataSource ds = pageInfo.SetupData.DataSources.GetItem(sourceId);
      string dbType = ds.DbType;
      string dataConnStr = ds.DataConnStr;

      Api.Data.DataObjectBase dataObj = Api.Data.DataObjectBase.GetDataObject(pageInfo, dbType, dataConnStr);

      dataObj.TestDataSourceConnection(dbType, dataConnStr, sqlStmt);
    }

    /// <summary>
    /// Returns a localized duplicate-name message when an entity named objectName already exists.
    /// Returns null when the name is free and the connection test succeeds; other failures
    /// propagate as exceptions.
    /// </summary>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
    public static string IsValidDataObjectNameAndConnection(string objectName, int sourceId, string sqlStmt)
    {
      var pageInfo = SessionVar.GetPageInfo();
      // Loaded before any lookup in the language dictionary below.
      pageInfo.LoadLanguageDict();

      if (pageInfo.SetupData.Entities.GetEntity(objectName, false, true) != null)
      {
        return pageInfo.LanguageDict.GetInfo("AdminDataObjectDuplicateNameValidationMsg").Html;
      }

      // Throws exception if connection fails
      TestReportLevelCustomSQLObjectConnection(objectName, sourceId, sqlStmt);

      return null;
    }


    public static void TestIfValidCustomSQL(int dataSourceId, string sqlStmt, PageInfo pageInfo)
    {
      Api.Data.DataSource ds = pageInfo.SetupData.DataSources.GetItem(dataSourceId);

      var forbiddenSources = Utilities.ParseQuotedCommaSepString(pageInfo.SetupData.General.ExcludeDataSourcesReportCustomSQL);
      // The data source is matched by name against the same exclusion setting that filters
      // SourceDD.
      if (forbiddenSources.IndexOf(ds.Name) != -1)
      {
        throw new Exception("User does not have access to this data source");
      }

      // Captures text enclosed by two @ signs that contains no whitespace or @, without the signs
      // themselves. Example: "WHERE a = @Region@ AND b = @Year@" yields Region and Year, while "@a
      // b@" yields nothing.
      Regex paramRegex = new Regex(@"(?<=@)[^\s@]+(?=@)", RegexOptions.Compiled);
      foreach (Match m in paramRegex.Matches(sqlStmt))
      {
        // Each token is looked up by its text; an unknown name yields null, which is rejected
        // below.
        Api.Common.Parameter p = pageInfo.SetupData.Parameters.GetParameter(m.ToString(), true);
        pageInfo.LoadLanguageDict();

        // Not found
        if (p == null)
        { 
          // The localized message serves as a format string, with the match passed as its argument
          // so the error can name the offending token.
          throw new Exception(string.Format(pageInfo.LanguageDict.GetInfo("FormulaSyntaxErrorParmNotFound").Html, m));
        }

        // Report-level parameters are rejected in this SQL, and so are hidden ones.
        if (p.IsReportLevelParameter)
        {
          throw new Exception(string.Format(pageInfo.LanguageDict.GetInfo("FormulaSyntaxErrorReportLvlParm").Html, m));
        }

        if (p.IsHidden)
        {
          throw new Exception(string.Format(pageInfo.LanguageDict.GetInfo("FormulaSyntaxErrorInvalidParm").Html, m));
        }
      }
    }
  }
}
