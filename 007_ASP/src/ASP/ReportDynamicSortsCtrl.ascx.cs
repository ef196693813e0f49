using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>The html options' dynamic sorts tab after its code-behind's fields (no markup or compiled class of it ships): the show-sorts box and the sorts grid.</summary>
    public class reportdynamicsortsctrl_ascx : WebReports.UI.Controls.ReportDynamicSortsCtrl
    {
        public reportdynamicsortsctrl_ascx() { AppRelativeVirtualPath = "~/ReportDynamicSortsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ShowInteractiveSortsCB = new HtmlInputCheckBox { ID = "ShowInteractiveSortsCB" };
            ShowInteractiveSortsLbl = new System.Web.UI.WebControls.Label { ID = "ShowInteractiveSortsLbl", CssClass = "wrLabel1", AssociatedControlID = "ShowInteractiveSortsCB" };
            var grid = new gridctrl_ascx();
            SortsGrid = grid;
            grid.InitializeAsUserControl(Page);
            grid.ID = "SortsGrid";
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrDialogMainDiv", ShowInteractiveSortsCB, ShowInteractiveSortsLbl, grid);
        }
    }
}
