using System.Web.UI;
using WebReports.UI.Controls;

namespace ASP
{
    /// <summary>
    /// The compiled dashboard designer. The one shipped (dashboarddesignctrl_ascx.cs) is of another version of its
    /// code-behind, so this one builds the code-behind's controls from its fields (see AdminMarkup.Fields); the
    /// visualization menu compiles from its markup (ExpressViewVizMenuCtrl.ascx).
    /// </summary>
    public class dashboarddesignctrl_ascx : DashboardDesignCtrl
    {
        public dashboarddesignctrl_ascx() { AppRelativeVirtualPath = "~/DashboardDesignCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            DashboardExpressViewVizMenuCtrl = (ExpressViewVizMenuCtrl)LoadControl("~/ExpressViewVizMenuCtrl.ascx");
            DashboardExpressViewVizMenuCtrl.ID = "DashboardExpressViewVizMenuCtrl";
            AdminMarkup.Add(this, DashboardExpressViewVizMenuCtrl);
            AdminMarkup.Fields(this, typeof(DashboardDesignCtrl));
        }
    }

    /// <summary>The compiled dashboard viewer (the one shipped is of another version of its code-behind): the designer it initializes.</summary>
    public class dashboardexecutectrl_ascx : DashboardExecuteCtrl
    {
        public dashboardexecutectrl_ascx() { AppRelativeVirtualPath = "~/DashboardExecuteCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            AdminMarkup.Fields(this, typeof(DashboardExecuteCtrl));
        }
    }
}
