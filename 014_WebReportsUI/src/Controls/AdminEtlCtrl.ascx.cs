/*
 * Provides the admin editor for ETL jobs, each of which ties a report to a destination data
 * source, a target object name, options and a recurrence schedule. LoadCallback requires an ETL
 * report path, loads the control, sets PageInfo, and fills the inputs from an existing job or from
 * a default daily schedule. It then hands a SchedulerJob to the recurrence control. Page_Load
 * builds the data source dropdown, preselecting the DataSourceId that LoadCallback set before
 * rendering. OkCallback creates or updates a job, copies the recurrence settings onto it and
 * schedules it. DeleteCallback removes the scheduler job and then the entry.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using Constants = WebReports.Api.Common.Constants;
using WebReports.Api.Data;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Scheduler;


namespace WebReports.UI.Controls
{
  /// <summary>
  /// Client data for OkCallback. OrigEtlName is the job's name before editing and is blank for a
  /// new job.
  /// </summary>
  public class AdminEtlParcel
  {
    public string OrigEtlName;
    public string EtlName;
    public string ReportName;
    public int DataSourceId;
    public string ObjectName;
    public bool IsEnabled;
    public bool ClearExistingData;
  }

  public class AdminEtlCtrl : UserControl
  {
    public PageInfo pageInfo;
    /// <summary>
    /// -1 means no preselection. LoadCallback sets it from an existing job, and SetupSourceNameDD
    /// reads it during Page_Load.
    /// </summary>
    public int DataSourceId = -1;

    protected HtmlGenericControl EtlNameInputLabel;
    protected HtmlInputText EtlNameInput;
    protected HtmlGenericControl EtlDataSourceNameLabel;
    protected HtmlGenericControl EtlDataSourceNameDescription;
    protected HtmlSelect DataSourceDD;
    protected HtmlGenericControl EtlReportInputLabel;
    protected HtmlGenericControl EtlReportInputDescription;
    protected HtmlInputText ReportInput;
    protected HtmlButton EtlReportEditButton;
    protected HtmlGenericControl EtlReportNewButtonLabel;
    protected HtmlGenericControl EtlDataObjectNameLabel;
    protected HtmlGenericControl EtlDataObjectNameDescription;
    protected HtmlInputText DataObjectInput;
    protected HtmlButton EtlExecuteBtn;
    protected HtmlGenericControl EtlExecuteNowLabel;
    protected HtmlGenericControl EtlOptionsLabel;
    protected CustomCheckboxCtrl EtlClearExistingDataCB;
    protected CustomCheckboxCtrl ScheduleEnabledCB;
    protected ScheduleRecurrenceCtrl ScheduleRecurrenceCtrl;

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new[] { "AdminEtlCtrl", "CustomCheckboxCtrl" });
      Initialize();
    }

    private void Initialize()
    {
      SetupSourceNameDD();

      EtlNameInput.Attributes.Add("placeholder", LanguageDictionary.GetLanguageInfo("EtlNameInputPlaceholder", false).Html);
      DataObjectInput.Attributes.Add("placeholder", LanguageDictionary.GetLanguageInfo("EtlDataObjectNamePlaceholder", false).Html);
      // Without a valid license that registers the "ETL" feature, the execute button only gets an
      // explanatory tooltip.
      if (!pageInfo.SetupData.General.License.ValidLicense || !Array.Exists(pageInfo.SetupData.General.License.RegisteredFeatures, (feature) => feature == "ETL"))
      {
        EtlExecuteBtn.Attributes.Add("title", LanguageDictionary.GetLanguageInfo("AdminEtlInvalidLicense", false).Html);
      }
    }

    public PageInfo PageInfo
    {
      set
      {
        pageInfo = value;
        ScheduleRecurrenceCtrl.PageInfo = value;
      }
    }

    private void SetupSourceNameDD()
    {
      // The first item has an empty value and serves as the "choose" prompt.
      DataSourceDD.Items.Add(new ListItem(LanguageDictionary.GetLanguageInfo("EtlDataSourceChooseOption", false).Html, ""));
      foreach (var dataSource in pageInfo.SetupData.DataSources.GetListSortedByName())
      {
        // Only data sources whose DbType is a valid ETL destination are listed, in name order. The
        // data-type attribute carries the DbType to client script.
        if (Constants.DatabaseType.IsValidEtlDestinationType(dataSource.DbType))
        {
          var listItem = new ListItem(dataSource.Name, dataSource.Id.ToString());
          listItem.Attributes.Add("data-type", dataSource.DbType);
          DataSourceDD.Items.Add(listItem);
        }
      }

      // The value is set after the items exist, so the id string can select the matching option.
      if (DataSourceId != -1)
      {
        DataSourceDD.Value = DataSourceId.ToString();
      }
    }

    /// <summary>
    /// Checks that scheduling is enabled and that a remoting host is configured before trying to
    /// connect. Any failure of the connection test is rethrown as an error message carrying the
    /// original text after a line break.
    /// </summary>
    public void TestSchedulerConnection()
    {
      if (!pageInfo.SetupData.General.IsEnableScheduling)
        throw new WrUserMessage("Scheduler is not active", WrUserMessageType.Error);
      if (String.IsNullOrWhiteSpace(pageInfo.SetupData.General.ScheduleRemotingHost))
        throw new WrUserMessage("Scheduler remoting host needs to be setup first", WrUserMessageType.Error);

      try
      {
        new WebReports.Api.Scheduler.ReportScheduler(pageInfo, pageInfo.SetupData.General.ScheduleRemotingHost).TestConnection();
      }
      catch (Exception ex)
      {
        const string noConnectionMsg = "Error accessing scheduler service:<br/>{0}";
        throw new WrUserMessage(String.Format(noConnectionMsg, ex.Message), WrUserMessageType.Error);
      }
    }

    #region Ajax

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(string etlName)
    {
      PageInfo pi = SessionVar.GetPageInfo();

      // The form refuses to load until an ETL report path is configured.
      if (String.IsNullOrWhiteSpace(pi.SetupData.General.EtlReportPath))
        throw new WrUserMessage("AdminEtlBlankReportPath");

      var loader = new ControlLoader(pi);
      loader.LoadControl("AdminEtlCtrl");

      var ctrl = (AdminEtlCtrl) loader.UserControl;
      ctrl.PageInfo = pi;
      var sj = new SchedulerJob(pi);
      var rs = new ReportSchedule(pi);
      if (pi.ReportObjectFactory.Active == null) // the admin session has no report; the recurrence control reads one
        pi.ReportObjectFactory.Active = new WebReports.Api.Reports.Report(pi);

      ctrl.ScheduleEnabledCB.PageInfo = pi;
      ctrl.EtlClearExistingDataCB.PageInfo = pi;
      // "Clear existing data" defaults to checked for new jobs. An existing job's own setting
      // replaces it below.
      ctrl.EtlClearExistingDataCB.Checked = true;

      if (etlName != null)
      {
        var etlObject = pi.SetupData.EtlObjects.GetItem(etlName);
        // An unknown name throws rather than opening an empty form.
        if (etlObject == null)
          throw new Exception(String.Format("ETL ID: [{0}] not found", etlName));

        ctrl.EtlNameInput.Value = etlName;
        ctrl.ReportInput.Value = etlObject.ReportName;
        ctrl.DataSourceId = etlObject.DataSourceId;
        ctrl.DataObjectInput.Value = etlObject.ObjectName;
        // The job's schedule is copied by round-tripping its XML into rs.
        rs.LoadXml(etlObject.ScheduleInfo.GetXml());
        ctrl.ScheduleEnabledCB.Checked = etlObject.IsEnabled;
        ctrl.EtlClearExistingDataCB.Checked = etlObject.ClearExistingData;
      }
      else
      {
        // A new job starts with a daily schedule.
        rs.CreateScheduleInfo("daily", true);
      }
      // For both new and existing jobs, the schedule name is set to the literal string "null" and
      // the job type to repeating before loading it into sj.
      rs.ScheduleInfo.ScheduleName = "null";
      rs.ScheduleInfo.SchedulerJobType = wrSchedulerJobType.RepeatinglJob;
      sj.LoadSchedule(rs, null);
      ctrl.ScheduleRecurrenceCtrl.SchedulerJob = sj;

      ResponseContent rc = loader.Render("AdminEtlTitle");

      // Returned as rc.Data with dailyOnly set for the client side of the recurrence control.
      var data = new ScheduleReportCtrlData(pi, null, 0);
      data.dailyOnly = true;
      rc.Data = data;
      return rc;
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static bool IsDataObjectNameValid(int dataSourceId, string dataObjectName)
    {
      PageInfo pi = SessionVar.GetPageInfo();
      DataSource selectedDataSource = pi.SetupData.DataSources.GetItem(dataSourceId);
      DbConnect dbObject = DbConnect.CreateObject(pi, selectedDataSource.DbType, selectedDataSource.DataConnStr, selectedDataSource.OdbcDelim);

      return !dbObject.ExistTable(dataObjectName);
    }
    
    [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
    public static string OkCallback(AdminEtlParcel package, ScheduleReportFinishPackage recurrencePackage, bool executeOnce = false)
    {
      PageInfo pi = SessionVar.GetPageInfo();

      // Edits look up by the original name and new jobs by the typed name.
      string etlNameLookupKey = String.IsNullOrWhiteSpace(package.OrigEtlName) ? package.EtlName : package.OrigEtlName;
      var etlObject = pi.SetupData.EtlObjects.GetItem(etlNameLookupKey);
      // A new job is added to the collection before its fields are filled, so it is already
      // present when ScheduleAndSave runs.
      if (etlObject == null) // create
      {
        etlObject = new EtlJobObject(pi);
        pi.SetupData.EtlObjects.Add(etlObject);
      }
      else
      {
        // A match with a blank OrigEtlName means a new job reused an existing name. Renaming "A"
        // to "B" while "B" exists also warns. Renaming "A" to an unused "C" updates "A" in place.
        if (String.IsNullOrWhiteSpace(package.OrigEtlName) || (package.OrigEtlName != package.EtlName && pi.SetupData.EtlObjects.GetItem(package.EtlName) != null))
          throw new WrUserMessage("EtlNameInputDuplicateAlert", WrUserMessageType.Warning);
      }

      etlObject.Name = package.EtlName;
      etlObject.ReportName = package.ReportName;
      etlObject.DataSourceId = package.DataSourceId;
      etlObject.ObjectName = package.ObjectName;
      etlObject.IsEnabled = package.IsEnabled;
      etlObject.ClearExistingData = package.ClearExistingData;

      // Copies every recurrence field one by one into the ETL-specific package.
      var rPackage = new EtlRecurrencePackage()
        {
          jobId = recurrencePackage.jobId,
          hostIdx = recurrencePackage.hostIdx,
          reportName = recurrencePackage.reportName,
          scheduleTime = recurrencePackage.scheduleTime,
          recurrencePattern = recurrencePackage.recurrencePattern,
          isImmediate = recurrencePackage.isImmediate,
          repeatEvery = recurrencePackage.repeatEvery,
          repeatEveryHours = recurrencePackage.repeatEveryHours,
          repeatEveryMinutes = recurrencePackage.repeatEveryMinutes,
          repeatEveryEndTime = recurrencePackage.repeatEveryEndTime,
          onceDate = recurrencePackage.onceDate,
          isDailyEveryNDays = recurrencePackage.isDailyEveryNDays,
          dailyEveryNDays = recurrencePackage.dailyEveryNDays,
          weeklyEveryNWeeks = recurrencePackage.weeklyEveryNWeeks,
          weeklyDayOfWeek = recurrencePackage.weeklyDayOfWeek,
          isSpecificDayOfMonth = recurrencePackage.isSpecificDayOfMonth,
          monthlySpecificDayNumber = recurrencePackage.monthlySpecificDayNumber,
          monthlySpecificEveryNMonths = recurrencePackage.monthlySpecificEveryNMonths,
          monthlyDayPosition = recurrencePackage.monthlyDayPosition,
          monthlyDayOfWeek = recurrencePackage.monthlyDayOfWeek,
          monthlyRelativeEveryNMonths = recurrencePackage.monthlyRelativeEveryNMonths,
          isSpecificDayOfYear = recurrencePackage.isSpecificDayOfYear,
          yearlySpecificMonth = recurrencePackage.yearlySpecificMonth,
          yearlySpecificDayNumber = recurrencePackage.yearlySpecificDayNumber,
          yearlyRelativeDayPosition = recurrencePackage.yearlyRelativeDayPosition,
          yearlyRelativeDayOfWeek = recurrencePackage.yearlyRelativeDayOfWeek,
          yearlyRelativeMonth = recurrencePackage.yearlyRelativeMonth,
          rangeStartDate = recurrencePackage.rangeStartDate,
          isRangeNoEnd = recurrencePackage.isRangeNoEnd,
          isRangeEndNOccurences = recurrencePackage.isRangeEndNOccurences,
          rangeOccurrenceNumber = recurrencePackage.rangeOccurrenceNumber,
          rangeEndDate = recurrencePackage.rangeEndDate
        };
      // executeOnce is passed through with the recurrence settings.
      etlObject.SetSchedulerInfo(rPackage, executeOnce);

      etlObject.ScheduleAndSave();
      
      // The schedule XML is attribute-encoded, so the client can place it inside an HTML
      // attribute.
      return HttpUtility.HtmlAttributeEncode(etlObject.ScheduleInfo.GetXml());
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
    public static void DeleteCallback(string etlName)
    {
      PageInfo pi = SessionVar.GetPageInfo();

      EtlJobObject etlObject = pi.SetupData.EtlObjects.GetItem(etlName);
      // An unknown name throws, and nothing is removed or saved.
      if (etlObject == null)
        throw new Exception(String.Format("Could not find ETL Job '{0}'", etlName));

      // Only a job with a non-empty JobId has a scheduler job to delete. Because this runs first,
      // a failure here leaves the entry in place and unsaved.
      if (etlObject.JobId != Guid.Empty)
      {
        new WebReports.Api.Scheduler.ReportScheduler(pi, false).DeleteSchedulerJob(etlObject.JobId.ToString());
      }
      
      pi.SetupData.EtlObjects.Remove(etlObject);

      pi.SetupData.SaveAdminData();
    }

    #endregion
  }
}
