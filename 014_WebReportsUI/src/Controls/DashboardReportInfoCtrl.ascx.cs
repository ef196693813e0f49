using System;
using System.IO;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI.Client;
using WebReports.Api.ReportMgmt;

namespace WebReports.UI.Controls {
  public partial class DashboardReportInfoCtrl : BaseDesignCtrl {
    /// <summary>
    /// One logger shared by every instance of this control.
    /// </summary>
    private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

    public bool IncludeDescriptionArea = true;

    // Localized text can be overridden with different keys
    public string NameLabelId;
    public string FolderLabelId;

    /// <summary>
    /// Must run before Page_Load, which reads PageInfo for placeholders and needs ReportsCtrl to
    /// have a PageInfo for LoadData.
    /// </summary>
    public override void Initialize(PageInfo pageInfo) {
      base.Initialize(pageInfo);
      this.ReportsCtrl.PageInfo = pageInfo;
    }

    protected void Page_Load(object sender, EventArgs e) {
      this.ReportsCtrl.ID = "DashboardReportInfoFolders";
      this.ReportsCtrl.LoadData("", null);
      this.ReportsCtrl.TreeCssClass = "wrDashboardReportInfoFolderTree";
      this.ReportsCtrl.Resizable = true;

      if (this.NameLabelId != null) {
        this.DashboardReportInfoNameTitle.Attributes["data-languageid"] = "DashboardConvertReportInfoName";
      }

      if (this.FolderLabelId != null) {
        this.DashboardReportInfoFolderTitle.Attributes["data-languageid"] = "DashboardConvertReportInfoFolder";
      }

      // Hides the description title and text area with CSS instead of removing them, so they still
      // render.
      if (!this.IncludeDescriptionArea) {
        this.DashboardReportInfoDescriptionTitle.Attributes.CssStyle.Add("display", "none");
        this.DashboardReportInfoDescriptionTextArea.Attributes.CssStyle.Add("display", "none");
      }

      this.DashboardReportInfoNameInput.Attributes["placeholder"] = this.PageInfo.LanguageDict.GetInfo("DashboardReportInfoNamePlaceholder").Html;
      this.DashboardReportInfoDescriptionTextArea.Attributes["placeholder"] = this.PageInfo.LanguageDict.GetInfo("DashboardReportInfoDescriptionPlaceholder").Html;
    }

    /// <summary>
    /// Attempts to update the given dashboard with the proper name and description.
    /// The given name will be rejected if it is either (a) in use by an existing dashboard, or (b) contains invalid characters
    /// The externally provided dashboard will be updated with the new information only if the name of the dashboard is valid.
    /// </summary>
    /// <param name="dashboard"></param>
    /// <param name="newFullName">The dashboard's new full name.  This might not just be a matter of changing the name, depending on the name and the report's folder path</param>
    /// <param name="newDescription">The dashboard's new description.</param>
    /// <returns>When validation fails, {IsValidName: false, Message: (string for why the name is invalid)}</returns>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static DashboardFileNameValidationResponse UpdateReportInfo(ClientDashboardReport dashboard, string newFullName, string newDescription) {
      var pageInfo = SessionVar.GetPageInfo();

      try {
        DashboardFileNameValidationResponse validationResult;

        // Only the last path segment is checked for empty or bad characters; the full name, folder
        // included, goes to ValidateReportName.
        string fileName = Path.GetFileName(newFullName);

        // This is a brand new dashboard.
        if (string.IsNullOrEmpty(dashboard.Name)) {
          validationResult = ValidFileNameCheck(pageInfo, fileName);
          if (!validationResult.IsValidName) return validationResult;

          // Problems found here come back as WrUserMessage, which the catch below turns into an
          // invalid-name response.
          ReportMgmtBase.GetObject(pageInfo, null).ValidateReportName(newFullName, null, false);

          dashboard.Name = newFullName;
          dashboard.Description = newDescription;
          DashboardDesignCtrl.SaveCallback(dashboard);
          return validationResult;
        }

        // Update the description
        if (dashboard.Description != newDescription) {
          dashboard.Description = newDescription;
        }

        // Update the name
        if (dashboard.Name != newFullName) {
          validationResult = ValidFileNameCheck(pageInfo, fileName);
          if (!validationResult.IsValidName) return validationResult;
          ReportMgmtBase.GetObject(pageInfo, null).ValidateReportName(newFullName, null, false);
          // The stored item is renamed under its old name before the model gets the new one; if
          // the order is swapped the rename would look for the new name.
          pageInfo.ReportObjectFactory.Rename(dashboard.Name, newFullName, null);
          dashboard.Name = newFullName;
        }

        DashboardDesignCtrl.SaveCallback(dashboard);
      } catch (WrUserMessage ex) {
        // Any user-facing validation error becomes an invalid-name result with its message instead
        // of an exception to the client.
        return new DashboardFileNameValidationResponse() { IsValidName = false, Message = ex.UserText };
      }

      return new DashboardFileNameValidationResponse() { IsValidName = true };
    }

    /// <summary>
    /// Validates a given file name 
    /// </summary>
    /// <param name="name">The file name to validate</param>
    /// <param name="pageInfo">The current user session information</param>
    /// <returns></returns>
    public static DashboardFileNameValidationResponse ValidFileNameCheck(PageInfo pageInfo, string name) {
      // Loads the language dictionary first, since this can be called before the dictionary is
      // ready and every message comes from it.
      pageInfo.LoadLanguageDict();

      // The name must not be empty
      if (String.IsNullOrEmpty(name)) {
        return new DashboardFileNameValidationResponse() { IsValidName = false, Message = pageInfo.LanguageDict.GetInfo("ReportNameEmptyFolderMsg").Html };
      }

      // The name must not contain invalid path characters
      string invalidPathChar = ReportMgmtFileSystem.GetInvalidPathChar(name);
      if (invalidPathChar != null) {
        // The localized message is a format string that takes the first invalid character found as
        // {0}.
        return new DashboardFileNameValidationResponse() { IsValidName = false, Message = String.Format(pageInfo.LanguageDict.GetInfo("ReportNameInvalidCharacterMsg").Html, invalidPathChar) };
      }

      // Name validation passed
      return new DashboardFileNameValidationResponse() { IsValidName = true };
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(bool includeDescriptionArea, string nameLabelId, string FolderLabelId) {
      var pageInfo = SessionVar.GetPageInfo();
      var controlLoader = new ControlLoader(pageInfo);
      controlLoader.LoadControl("DashboardReportInfoCtrl");
      var control = (DashboardReportInfoCtrl)controlLoader.UserControl;
      // Initialize has to run before Render so that Page_Load finds PageInfo set.
      control.Initialize(pageInfo);
      control.IncludeDescriptionArea = includeDescriptionArea;
      control.NameLabelId = nameLabelId;
      control.FolderLabelId = FolderLabelId;
      return controlLoader.Render("DashboardReportInfoCtrl");
    }
  }

  public class DashboardFileNameValidationResponse{
    public bool IsValidName;
    public string Message;
  }
}
