/*
 * Hosts the chart wizard tabs and keeps a report's widget list in step with a chart being edited
 * on the client. Initialize passes the page info down to the type, data, appearance and
 * size/preview child controls, while Page_Load registers the chart and SimpleReport widget scripts
 * and records an audit entry. The Ajax callback rebuilds the report from client data, adds the
 * chart widget when its id is missing, and returns the report's client-side data.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Widgets;
using WebReports.UI.Client;
using WebReports.UI.Controls;
using WebReports.UI.Core;

namespace WebReports.UI.Controls
{
    public class ChartCtrl : BaseCtrl
    {
        protected HtmlGenericControl MainDiv;
        protected TabCtrl ChartTabCtrl;
        protected ChartTypeCtrl ChartTypeCtrl;
        protected ChartSelectDataCtrl ChartSelectDataCtrl;
        protected ChartAppearanceCtrl ChartAppearanceCtrl;
        protected ChartSizeAndPreviewCtrl ChartSizeAndPreviewCtrl;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "Widget","WidgetPreviewCtrl", "ChartNumberFormatDialog", "SimpleReport", "ChartCtrl" });
            UIUtilities.RegisterWidgetJavascriptResource(this, BuiltInWidgetType.SimpleReport.ToString(), PageInfo);

            Utilities.SystemAuditMgr(PageInfo, AuditTransactionType.ChartCtrl);
        }

        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);

            this.ChartTypeCtrl.PageInfo = pageInfo;
            this.ChartSelectDataCtrl.PageInfo = pageInfo;
            this.ChartAppearanceCtrl.PageInfo = pageInfo;
            this.ChartSizeAndPreviewCtrl.PageInfo = pageInfo;
        }

        [Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
        public static string UpdateReportCallback(object widgetParcel, string reportData)
        {
            // check to see if the chart has been added to the report widget collection, if not add it.
            // so we can get the correct client data for it.

            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            Report origReport = pageInfo.ReportObjectFactory.LoadFromData(reportData);

            // widgetParcel arrives as object and is cast to string, so a non-string value throws
            // at this point.
            WidgetParcel parcel = Widget.LoadWidgetParcelFromJson(pageInfo, (string)widgetParcel);

            // If a widget with the parcel's id already exists, it is kept as is; the parcel only
            // supplies widgets that are missing.
            if(origReport.Widgets.GetById(parcel.id) == null)
            {
                origReport.Widgets.Add(WidgetFactory.LoadFromWidgetParcel(new SessionInfo(pageInfo), parcel.name, parcel));
            }

            return origReport.GetClientSideData(true);
        }
    }
}
