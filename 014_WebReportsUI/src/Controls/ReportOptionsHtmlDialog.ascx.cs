/*
 * Serves the HTML options dialog through the same load and OK callbacks as the general options
 * dialog, with a ClientReportOptionsHtml object as the exchanged data. Page_Load removes the
 * filters and sorts tabs when interactive HTML is disallowed, fills the toolbar dropdown, and caps
 * the row range input.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
  public partial class ReportOptionsHtmlDialog : UserControl
  {
    protected HtmlGenericControl MainDiv;
    protected TabCtrl ReportOptionsHtmlTabCtrl;

    protected HtmlGenericControl ReportOptionsHtmlDisplayLbl;
    protected HtmlInputCheckBox ShowGridCB;
    protected System.Web.UI.WebControls.Label ShowGridLbl;
    protected HtmlInputCheckBox SimulatePdfCB;
    protected System.Web.UI.WebControls.Label SimulatePDFLbl;
    protected HtmlInputCheckBox AllowColumnHideCB;
    protected System.Web.UI.WebControls.Label AllowColumnHideLbl;
    protected System.Web.UI.WebControls.Label ShowHtmlToolbarLbl;
    protected HtmlSelect ShowHtmlToolbarDD;

    protected HtmlGenericControl ReportRowRangeLbl;
    protected NumericEditCtrl ReportRowRangeValue;

    protected ReportDynamicFiltersCtrl DynamicFiltersCtrl;
    protected ReportDynamicSortsCtrl DynamicSortsCtrl;

    /// <summary>
    /// Null until the PageInfo setter runs; Page_Load and GetListItem both dereference it.
    /// </summary>
    private PageInfo pageInfo = null;

    protected void Page_Load(object sender, EventArgs e)
    {
      // Scripts for the nested dynamic filter and sort controls are registered alongside the
      // dialog's own script.
      UIUtilities.RegisterJavascriptResource(this, new[] { "ReportOptionsHtmlDialog", "ReportDynamicFiltersCtrl", "ReportDynamicSortsCtrl" });

      this.AddHelpKey("listItemReportHtmlOptionsGeneral");

      if (false == pageInfo.SetupData.General.AllowInteractiveHtml)
      {
        // Tabs are matched by their key strings, so renaming a tab key in the markup means this
        // code no longer finds it.
        TabItem filtersTabItem = ReportOptionsHtmlTabCtrl.TabItems.Find(
          delegate(TabItem tabItem) { return tabItem.Key == "exporthtmlfilters"; });
        TabItem sortsTabItem = ReportOptionsHtmlTabCtrl.TabItems.Find(
          delegate(TabItem tabItem) { return tabItem.Key == "exporthtmlsorts"; });

        ReportOptionsHtmlTabCtrl.TabItems.Remove(filtersTabItem);
        ReportOptionsHtmlTabCtrl.TabItems.Remove(sortsTabItem);
      }

      this.SetupShowHtmlToolbar();

      // A positive step size becomes the upper limit; zero or a negative value means no configured
      // limit, so int.MaxValue is used. For example, a step size of 500 caps the input at 500.
      if (pageInfo.SetupData.General.DbRowLimitStepSize > 0) {
        this.ReportRowRangeValue.MaxValue = pageInfo.SetupData.General.DbRowLimitStepSize;
      } else {
        this.ReportRowRangeValue.MaxValue = int.MaxValue;
      }
    }

    private void SetupShowHtmlToolbar()
    {
      // Default is listed first; the other three options carry their English names as values, and
      // the text and tooltips come from the language dictionary.
      ShowHtmlToolbarDD.Items.Add(this.GetListItem("ReportOptionsDefault", ""));
      ShowHtmlToolbarDD.Items.Add(this.GetListItem("ReportOptionsAuto", "Auto"));
      ShowHtmlToolbarDD.Items.Add(this.GetListItem("ReportOptionsAlways", "Always"));
      ShowHtmlToolbarDD.Items.Add(this.GetListItem("ReportOptionsNever", "Never"));
    }

    private ListItem GetListItem(string langId, string engId)
    {
      return GetListItem(langId, engId, false);
    }


    /// <summary>
    /// The displayed text and the Title tooltip both come from one dictionary lookup; the
    /// two-argument overload passes false, so no item starts selected.
    /// </summary>
    private ListItem GetListItem(string langId, string engId, bool setSelected)
    {
      LanguageInfo info = pageInfo.LanguageDict.GetInfo(langId, false);
      var result = new ListItem(info.Html, engId);

      result.Attributes["Title"] = info.Tooltip;
      result.Selected = setSelected;

      return result;
    }
    /// <summary>
    /// Write-only; the same PageInfo is propagated to the tab control, both dynamic controls and
    /// the row range input before the page renders.
    /// </summary>
    public PageInfo PageInfo
    {
      set
      {
        this.pageInfo = value;
        this.ReportOptionsHtmlTabCtrl.PageInfo = value;
        this.DynamicFiltersCtrl.PageInfo = value;
        this.DynamicSortsCtrl.PageInfo = value;
        this.ReportRowRangeValue.PageInfo = value;
      }
    }

    /// <summary>
    /// Load the dialog.
    /// </summary>
    /// <param name="reportData">The report data.</param>
    [AjaxMethodAttribute(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(String reportData)
    {
      // The report state is rebuilt from the posted data, and a new ClientReportOptionsHtml is
      // built from that PageInfo as the response data.
      PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo();
      pageInfo.ReportObjectFactory.LoadFromData(reportData);

      ControlLoader loader = new ControlLoader(pageInfo);
      loader.LoadControl("ReportOptionsHtmlDialog");
      ((ReportOptionsHtmlDialog)loader.UserControl).PageInfo = pageInfo;
      ResponseContent responseContent = loader.Render("ReportOptionsHtmlTitleLbl");
      responseContent.Data = new ClientReportOptionsHtml(pageInfo);
      return responseContent;
    }


    public class OkCallbackData
    {
      public string reportData;
      public ClientReportInfo reportInfo;

      public OkCallbackData(Report report, PageInfo pageInfo)
      {
        this.reportData = report.GetClientSideData();
        this.reportInfo = ClientReportInfo.Load(pageInfo, report);
      }
    }

    /// <summary>
    /// Do logic for exiting the dialog by pressing the OK button.
    /// </summary>
    /// <param name="clientOptions">The options set on the client.</param>
    /// <param name="reportData">The report data.</param>
    /// <returns>The updated report data and report info.</returns>
    [AjaxMethodAttribute(AjaxSessionStateRequirement.ReadOnly)]
    public static OkCallbackData OkCallback(ClientReportOptionsHtml clientOptions, String reportData)
    {
      // The report data is loaded first so that Save applies the client's options to it, and the
      // response is then built from the updated pageInfo.Report.
      PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo();
      pageInfo.ReportObjectFactory.LoadFromData(reportData);
      clientOptions.Save(pageInfo);
      return new OkCallbackData(pageInfo.Report, pageInfo);
    } // OkCallback
  }
}
