/*
 * Renders the main general settings and serves their test callbacks. These settings are the report
 * and temp paths, temp cloud service, language file, temp URL, direct access, viewer execution,
 * allowed output types, default output type, report-tree shortcut action and active role.
 * Page_Load builds the true/false selects and points each output-type label at its checkbox, then
 * LoadData copies the General settings into the controls and builds the selects that depend on
 * them. The order matters: the default output select is filled only after the allowed-output
 * checkboxes are set. The static callbacks render the control, test the report path, temp cloud
 * service and a theme folder, and check for the map polygon database file.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Roles;
using WebReports.Api.CloudStorage;

#endregion

namespace WebReports.UI.Controls
{
    public partial class AdminGeneralMainCtrl : UserControl
    {
        #region Private Fields

        private PageInfo pageInfo;

        #endregion Private Fields

        #region Public Properties

        public PageInfo PageInfo { get { return pageInfo; } set { pageInfo = value; } }

        #endregion Public Properties

        #region Protected Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup the 'T' and 'F' options
            HtmlSelect[] selects = { AllowHomeDirect, AllowExecutionToViewer };
            SetupTrueFalseDD(selects);
            // The client ID is used because the rendered element id differs from the server id;
            // with "for" set this way, clicking the label toggles its checkbox.
            ExcelOutputLbl.Attributes["for"] = AllowExcelOutputCB.ClientID;
            PdfOutputLbl.Attributes["for"] = AllowPdfOutputCB.ClientID;
            CsvOutputLbl.Attributes["for"] = AllowCsvOutputCB.ClientID;
            RtfOutputLbl.Attributes["for"] = AllowRtfOutputCB.ClientID;

            LoadData();

            // Registering only the AdminGeneralMainCtrl.js file
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminGeneralMainCtrl" });
        }

        #endregion Protected Methods



        #region Public Methods

        public void LoadData()
        {
            General general = pageInfo.SetupData.General;

            ReportPath.Value = general.ReportPath;
            TempPath.Value = general.TempPath;
            TempCloudService.Value = general.TempCloudService;
            LanguageFile.Value = general.LanguageFile;
            TempUrl.Value = general.TempUrl;
            SetDropdownValue(AllowHomeDirect, general.AllowHomeDirect.ToString().ToLower());
            // This select gets its value assigned directly instead of going through
            // SetDropdownValue.
            AllowExecutionToViewer.Value = general.AllowHtmlOutput.ToString().ToLower();
            AllowExcelOutputCB.Checked = general.AllowExcelOutput;
            AllowPdfOutputCB.Checked = general.AllowPdfOutput;
            AllowRtfOutputCB.Checked = general.AllowRtfOutput;
            AllowCsvOutputCB.Checked = general.AllowCsvOutput;
            // This has to follow the checkbox assignments, because only checked output types
            // become options. For example, with Excel and Pdf checked the options are excel and
            // pdf; a stored default of Csv then matches nothing and no option is explicitly
            // selected.
            SetupDefaultOutputDD();
            // The option values are lower-case, so the enum name is lowered before matching.
            SetDropdownValue(DefaultOutputDD, general.DefaultOutputType.ToString().ToLower());

            SetupReportTreeShortcutDD();
            // The boolean setting maps to the option values "Run" (true) or "Export" (false).
            SetDropdownValue(ReportTreeShortcutDD, general.ReportTreeShortcutRun ? "Run" : "Export");

            SetupActiveRoleDD();
            // An empty ActiveRoleId matches the None item, whose value is String.Empty.
            SetDropdownValue(ActiveRoleDD, general.ActiveRoleId);
        }

        #endregion Public Methods

        #region Private Methods

        private void SetDropdownValue(HtmlSelect dd, string value)
        {
            ListItem item = dd.Items.FindByValue(value);
            if (item != null)
                item.Selected = true;
        }

        private string GetDropdownValue(HtmlSelect dd)
        {
            return dd.Items[dd.SelectedIndex].Value;
        }

        private ListItem GetListItem(String langId, String engId)
        {
            return GetListItem(langId, engId, false);
        }

        private ListItem GetListItem(String langId, String engId, Boolean setSelected)
        {
            LanguageInfo info = pageInfo.LanguageDict.GetInfo(langId);
            return new ListItem(info.Html, engId)
            {
                Attributes = { ["Title"] = info.Tooltip },
                Selected = setSelected
            };
        }

        /// <summary>
        /// The options are added in the order Excel, Pdf, Rtf, Csv. The list is not cleared first,
        /// so each call adds to whatever is already there.
        /// </summary>
        private void SetupDefaultOutputDD()
        {
            // This is the expected order of display.
            if (AllowExcelOutputCB.Checked)
                DefaultOutputDD.Items.Add(GetListItem("ExcelOutputLbl", "excel"));
            if (AllowPdfOutputCB.Checked)
                DefaultOutputDD.Items.Add(GetListItem("PdfOutputLbl", "pdf"));
            if (AllowRtfOutputCB.Checked)
                DefaultOutputDD.Items.Add(GetListItem("RtfOutputLbl", "rtf"));
            if (AllowCsvOutputCB.Checked)
                DefaultOutputDD.Items.Add(GetListItem("CsvOutputLbl", "csv"));
        }

        private void SetupTrueFalseDD(HtmlSelect[] selects)
        {
            foreach (HtmlSelect select in selects)
            {
                select.Items.Clear();
                select.Items.Add(GetListItem("True", "true"));
                select.Items.Add(GetListItem("False", "false"));
            }
        }

        private void SetupReportTreeShortcutDD()
        {
            ReportTreeShortcutDD.Items.Add(GetListItem("ReportTreeShortcutViewerLbl", "Run"));
            ReportTreeShortcutDD.Items.Add(GetListItem("ReportTreeShortcutExportLbl", "Export"));
        }

        private void SetupActiveRoleDD()
        {
            ActiveRoleDD.Items.Clear();
            List<Role> roleList = pageInfo.SetupData.Roles.ToList();
            // The roles are copied into a list so they can be sorted by Id without reordering
            // SetupData.Roles.
            roleList.Sort((x, y) => x.Id.CompareTo(y.Id));
            ActiveRoleDD.Items.Add(GetListItem("AdminActiveRoleNone", String.Empty));
            // Role items use the role Id as both text and value and are not localized.
            foreach (Role role in roleList)
                ActiveRoleDD.Items.Add(role.Id);
        }
        #endregion Private Methods

        #region Callbacks

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminGeneralMainCtrl");
            ((AdminGeneralMainCtrl)loader.UserControl).PageInfo = pageInfo;

            return loader.Render("AdminGeneralMainSettings", "TreeGeneral.png");
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static void TestReportPath(string path)
        {
            ReportMgmtBase reportMgmt = ReportMgmtBase.GetObject(SessionVar.GetPageInfo(), path);
            // The method returns nothing, so the caller learns the outcome of TestConnection only
            // through whether it throws.
            reportMgmt.TestConnection();
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static void TestTempCloudService(string tempCloudService)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // The candidate service is written into the session's General settings before the
            // test, because TestTempStorageConnection takes the whole PageInfo; the value stays on
            // the session object afterwards.
            pageInfo.SetupData.General.TempCloudService = tempCloudService;
            CloudStorageBase.TestTempStorageConnection(pageInfo);
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static string TestThemeFolder(string folderName)
        {
            var pageInfo = SessionVar.GetPageInfo();

            string appPath = pageInfo.SetupData.RawData.appPath;
            // Builds appPath + "ApplicationThemes\<folder>\Css" with backslashes. Css is checked
            // first, so if both subfolders fail the result is "css". Only WrUserMessage is caught;
            // any other exception propagates.
            var template = ReportMgmtBase.GetObject(pageInfo, appPath+@"ApplicationThemes\"+folderName+@"\Css");
            try
            {
                template.TestConnection();
            }
            catch (WrUserMessage)
            {
                return "css";
            }

            template = ReportMgmtBase.GetObject(pageInfo, appPath + @"ApplicationThemes\" + folderName + @"\Images");
            try
            {
                template.TestConnection();
            }
            catch (WrUserMessage)
            {
                return "images";
            }

            // An empty result means both the Css and Images connections succeeded.
            return "";

        }


        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static bool CheckPolygonDatabase()
        {
            var pageInfo = SessionVar.GetPageInfo();
            // Returns true only if appPath\MapCache\MapPolygonDataBase.sqlite exists as a file.
            return File.Exists(Path.Combine(pageInfo.SetupData.RawData.appPath,
                "MapCache", "MapPolygonDataBase.sqlite"));
        }

        #endregion Callbacks
    }
}
