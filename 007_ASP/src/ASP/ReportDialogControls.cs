using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>
    /// The filter dialog's top-N tab after its markup (ReportFiltersTopnTabCtrl.ascx): use check box and description,
    /// top/bottom, count (with the all box its code-behind reads), value cell, direction, and the for-each groups.
    /// </summary>
    public class reportfilterstopntabctrl_ascx : WebReports.UI.Controls.ReportFiltersTopnTabCtrl
    {
        public reportfilterstopntabctrl_ascx() { AppRelativeVirtualPath = "~/ReportFiltersTopnTabCtrl.ascx"; }

        static HtmlGenericControl Label(string tag, string id, string languageId, string text)
        {
            var label = new HtmlGenericControl(tag) { ID = id, InnerText = text };
            if (languageId != null) label.Attributes["data-languageid"] = languageId;
            return label;
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ReportFiltersUseTopN = new HtmlInputCheckBox { ID = "ReportFiltersUseTopN" };
            ReportFiltersDescriptionLabel = Label("div", "ReportFiltersDescriptionLabel", "ReportFiltersTopNFilterDescription", "Limit the report to the top or bottom values of a defined dataset");
            ReportFiltersTopNTopBottomLabel = Label("label", "ReportFiltersTopNTopBottomLabel", "ReportFiltersTopnTabLbl", "Top/Bottom");
            ReportFiltersTopnTopBottomDD = new HtmlSelect { ID = "ReportFiltersTopnTopBottomDD" };
            ReportFiltersTopnNLabel = Label("label", "ReportFiltersTopnNLabel", null, "#");
            ReportFiltersTopnNInput = new HtmlInputText { ID = "ReportFiltersTopnNInput", Value = "10" };
            ReportFiltersTopNAllCB = new HtmlInputCheckBox { ID = "ReportFiltersTopNAllCB" };
            ReportFiltersTopNValueLabel = Label("label", "ReportFiltersTopNValueLabel", "ReportFiltersValueLabel", "Value");
            ReportFiltersTopNCellDD = new WebReports.UI.Controls.DataDropDownCtrl { ID = "ReportFiltersTopNCellDD" };
            ReportFiltersTopNCellDD.Attributes["CssClass"] = "wrChartDataDropdownSelect wrReportFiltersTopNText";
            ReportFiltersTopnDirectionDD = new HtmlSelect { ID = "ReportFiltersTopnDirectionDD" };
            ReportFiltersTopNForeachLabel = Label("label", "ReportFiltersTopNForeachLabel", "ReportFiltersForeachLabel", "For Each");
            var group = new searchabledropdownctrl_ascx();
            ReportFiltersTopNGroupDD = group;
            group.InitializeAsUserControl(Page);
            group.ID = "ReportFiltersTopNGroupDD";
            group.CssClass = "wrReportFiltersTopNForeachGroupDD";

            MainDivTopNTab = SimpleTab.Div(this, "MainDivTopNTab", "wrReportFiltersTopNMainDiv");
            ReportFiltersTopNDescription = SimpleTab.Div(MainDivTopNTab, "ReportFiltersTopNDescription", "wrReportFiltersTopNFilterDescription wrReportFiltersTopNFilterBody", ReportFiltersUseTopN, ReportFiltersDescriptionLabel);
            var body = SimpleTab.Div(MainDivTopNTab, "wrReportFiltersTopNFilterBody", "wrReportFiltersTopNFilterBody");
            SimpleTab.Div(body, null, "wrReportFiltersTopNBodyForItem", ReportFiltersTopNTopBottomLabel, ReportFiltersTopnTopBottomDD);
            SimpleTab.Div(body, null, "wrReportFiltersTopNBodyItem", ReportFiltersTopnNLabel, ReportFiltersTopnNInput, ReportFiltersTopNAllCB);
            SimpleTab.Div(body, "ReportFiltersTopNCellDDDiv", "wrReportFiltersTopNBodyValueItem", ReportFiltersTopNValueLabel, ReportFiltersTopNCellDD, ReportFiltersTopnDirectionDD);
            ReportFiltersForeachDiv = SimpleTab.Div(MainDivTopNTab, "ReportFiltersForeachDiv", "wrReportFiltersTopNFilterForeachDiv wrReportFiltersTopNFilterBody",
                new HtmlGenericControl("div") { ID = "TopNForEachGroupContainer" });
            var template = SimpleTab.Div(ReportFiltersForeachDiv, "TopNForEachGroupTemplate", "wrReportFiltersTopNFilterBody", ReportFiltersTopNForeachLabel, group);
            template.Attributes["data-seriestemplate"] = "1";
            template.Style["display"] = "none";
        }
    }
}
