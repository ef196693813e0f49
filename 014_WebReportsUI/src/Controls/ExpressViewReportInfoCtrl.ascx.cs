/*
 * Serves an Express View report-info panel with name, description and folder-tree inputs, plus two
 * Ajax endpoints. LoadCallback builds and renders the control on demand, setting its public fields
 * before Render. Page_Load reads them to label or hide parts of the markup. UpdateReportInfo saves
 * a new report or renames and updates an existing one, using ValidFileNameCheck for the name and
 * turning WrUserMessage exceptions into failed responses.
 */
using System;
using System.Web.UI;
using System.IO;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class ExpressViewReportInfoCtrl : BaseDesignCtrl
    {
        /// <summary>
        /// When false, Page_Load hides both the description title and its text area with
        /// display:none.
        /// </summary>
        public bool IncludeDescriptionArea = true;

        /// <summary>
        /// Only null versus non-null matters here; a non-null value makes Page_Load tag the name
        /// title with a language id.
        /// </summary>
        public string NameLabelId;
        public string FolderLabelId;

        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);
            // The nested folder tree gets the same PageInfo so it can load folders during
            // Page_Load.
            this.ReportsCtrl.PageInfo = pageInfo;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.ReportsCtrl.ID = "ExpressViewReportInfoFolders";
            this.ReportsCtrl.LoadData("");
            this.ReportsCtrl.TreeCssClass = "wrExpressViewReportInfoFolderTree";
            this.ReportsCtrl.Resizable = true;

            if (NameLabelId != null)
            {
                this.ExpressViewReportInfoNameTitle.Attributes["data-languageid"] = "ExpressViewConvertReportInfoName";
            }

            if (FolderLabelId != null)
            {
               this.ExpressViewReportInfoFolderTitle.Attributes["data-languageid"] = "ExpressViewConvertReportInfoFolder";
            }
            
            if (!this.IncludeDescriptionArea)
            {
                this.ExpressViewReportInfoDescriptionTitle.Attributes.CssStyle.Add("display", "none");
                this.ExpressViewReportInfoDescriptionTextArea.Attributes.CssStyle.Add("display", "none");
            }

            // Reads PageInfo.LanguageDict, so Initialize must already have run.
            this.ExpressViewReportInfoNameInput.Attributes["placeholder"] = this.PageInfo.LanguageDict.GetInfo("DashboardReportInfoNamePlaceholder").Html;
            this.ExpressViewReportInfoDescriptionTextArea.Attributes["placeholder"] = this.PageInfo.LanguageDict.GetInfo("DashboardReportInfoDescriptionPlaceholder").Html;
        }

        /// <summary>
        /// Get the Report Controller.
        /// </summary>
        public ReportsCtrl GetReportsCtrl()
        {
            return this.ReportsCtrl;
        }

        [Ajax.AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExpressViewFileNameValidationResponse UpdateReportInfo(ClientExpressView report, string newFullName, string newDescription)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            try
            {
                ExpressViewFileNameValidationResponse response;

                // Only the last path segment is checked for emptiness and bad characters, e.g.
                // "Reports\Sales" gives "Sales", while the full path is used for the duplicate
                // check, rename and save.
                string fileName = Path.GetFileName(newFullName);

                //if there is no report name then we are creating a new report
                if (String.IsNullOrEmpty(report.Name))
                {
                    // A new report is validated, named and saved in one pass; the response
                    // returned is the passing one from the check.
                    response = ValidFileNameCheck(pageInfo, fileName);
                    if (!response.IsValidName)
                    {
                        return response;
                    }

                    //Check to see if there is a report with the same name in the chosen directory
                    var rom = ReportMgmtBase.GetObject(pageInfo);

                    rom.ValidateReportName(newFullName, null);

                    report.Name = newFullName;
                    report.Description = newDescription;

                    ExpressViewDesignCtrl.SaveCallback(report);
                    return response;
                }
                else
                {
                    if( report.Description != newDescription)
                    {
                        report.Description = newDescription;
                    }

                    // Renaming happens only when the path changed; otherwise only the description
                    // may differ and the report is simply saved again.
                    if (report.Name != newFullName)
                    {
                        response = ValidFileNameCheck(pageInfo, fileName);
                        if (!response.IsValidName)
                        {
                            return response;
                        }
                        
                        //Check to see if there is a report with the same name in the chosen directory
                        var rom = ReportMgmtBase.GetObject(pageInfo);

                        rom.ValidateReportName(newFullName, null);

                        // Runs before report.Name is overwritten because it needs the old name to
                        // find the stored report.
                        pageInfo.ReportObjectFactory.Rename(report.Name, newFullName, null);

                        report.Name = newFullName;
                    }
                    ExpressViewDesignCtrl.SaveCallback(report);
                }
            }
            catch (WrUserMessage e)
            {
                // Failures from ValidateReportName or Rename that throw WrUserMessage come back as
                // an invalid name with their user text instead of an error.
                return new ExpressViewFileNameValidationResponse() { IsValidName = false, Message = e.UserText };
            }

            // Reached only by the existing-report branch after a successful save.
            return new ExpressViewFileNameValidationResponse() { IsValidName = true };
        }

        public static ExpressViewFileNameValidationResponse ValidFileNameCheck(PageInfo pageInfo, string name)
        {
            // Loaded here because this static method may run from an Ajax call where the
            // dictionary is not yet loaded.
            pageInfo.LoadLanguageDict();

            if (String.IsNullOrEmpty(name))
            {
                return new ExpressViewFileNameValidationResponse() { IsValidName = false, Message = pageInfo.LanguageDict.GetInfo("ReportNameEmptyFolderMsg").Html };
            }
            else
            {
                // Yields the first character not allowed in a path, or null; string.Format places
                // it into the localized message.
                string invalidChar = ReportMgmtFileSystem.GetInvalidPathChar(name);
                if (invalidChar != null)
                {
                    return new ExpressViewFileNameValidationResponse() { IsValidName = false, Message = string.Format(pageInfo.LanguageDict.GetInfo("ReportNameInvalidCharacterMsg").Html, invalidChar)};
                }
                else
                {
                    return new ExpressViewFileNameValidationResponse() { IsValidName = true };
                }
            }
        }

        [Ajax.AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ResponseContent LoadCallback(bool includeDescriptionArea, string nameLabelId, string FolderLabelId)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader cl = new ControlLoader(pageInfo);
            // A fresh control instance is built per call, so state from earlier requests is not
            // carried over.
            cl.LoadControl("ExpressViewReportInfoCtrl");

            ExpressViewReportInfoCtrl ctrl = (ExpressViewReportInfoCtrl)cl.UserControl;
            ctrl.Initialize(pageInfo);
            // These fields are set after Initialize and before Render is called, so the rendered
            // markup reflects the caller's choices.
            ctrl.IncludeDescriptionArea = includeDescriptionArea;
            ctrl.NameLabelId = nameLabelId;
            ctrl.FolderLabelId = FolderLabelId;

            return cl.Render("ExpressViewReportInfoCtrl");
        }

        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");
    }

    /// <summary>
    /// Result of a name check or update; Message is filled only when IsValidName is false, and
    /// udfData is not set by the code here.
    /// </summary>
    public class ExpressViewFileNameValidationResponse
    {
        public bool IsValidName;
        public string Message;
        public string udfData;
    }
}
