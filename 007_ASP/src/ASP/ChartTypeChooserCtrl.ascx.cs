using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>
    /// The chart type chooser (ChartTypeChooserCtrl.ascx, whose markup does not ship): in its container, a button per chart
    /// family with that family's popup menu (the code-behind fills the menus), the tabular button and the 3D check box.
    /// </summary>
    public class charttypechooserctrl_ascx : WebReports.UI.Controls.ChartTypeChooserCtrl
    {
        public charttypechooserctrl_ascx() { AppRelativeVirtualPath = "~/ChartTypeChooserCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            ChartTypeChooserCtrlContainer = new HtmlGenericControl("div") { ID = "ChartTypeChooserCtrlContainer" };
            wrChartTypePiePopupMenu = Family("Pie", "ChartTypePie.png", out ChartWizardChartTypePieButton);
            wrChartTypeLinePopupMenu = Family("Line", "ChartTypeLine.png", out ChartWizardChartTypeLineButton);
            wrChartTypeBarPopupMenu = Family("Bar", "ChartTypeBar.png", out ChartWizardChartTypeBarButton);
            wrChartTypeColumnPopupMenu = Family("Column", "ChartTypeColumn.png", out ChartWizardChartTypeColumnButton);
            wrChartTypeScatterPopupMenu = Family("Scatter", "ChartTypeScatter.png", out ChartWizardChartTypeScatterButton);
            wrChartTypeCombinationPopupMenu = Family("Combination", "ChartTypeCombination.png", out ChartWizardChartTypeCombinationButton);
            ChartWizardChartTypeTabularButton = Button("Tabular", "ChartTypeTabular.png");
            ChartTypeChooserCtrlContainer.Controls.Add(ChartWizardChartTypeTabularButton);
            var is3d = new customcheckboxctrl_ascx();
            is3d.InitializeAsUserControl(Page);
            is3d.ID = "ChartWizardIs3DCB";
            is3d.LabelLanguageId = "ChartWizard3DLbl";
            ChartWizardIs3DCB = is3d;
            ChartTypeChooserCtrlContainer.Controls.Add(is3d);
            ((IParserAccessor)this).AddParsedSubObject(ChartTypeChooserCtrlContainer);
        }

        HtmlImage Button(string family, string image)
        {
            var button = new HtmlImage { ID = "ChartWizardChartType" + family + "Button", Src = "Images/" + image };
            button.Attributes["class"] = "wrChartTypeChooserButton";
            button.Attributes["data-charttype"] = family.ToLowerInvariant();
            return button;
        }

        popupmenuctrl_ascx Family(string family, string image, out HtmlImage button)
        {
            button = Button(family, image);
            var menu = new popupmenuctrl_ascx();
            menu.InitializeAsUserControl(Page);
            menu.ID = "wrChartType" + family + "PopupMenu";
            ChartTypeChooserCtrlContainer.Controls.Add(button);
            ChartTypeChooserCtrlContainer.Controls.Add(menu);
            return menu;
        }
    }
}
