namespace ASP
{
    /// <summary>The admin login dialog (Controls/AdminLoginCtrl.ascx.cs): its markup is not in the parts; its controls are built from its fields.</summary>
    public class adminloginctrl_ascx : global::WebReports.UI.Controls.AdminLoginCtrl
    {
        public adminloginctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminLoginCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminLoginCtrl));
        }
    }

    /// <summary>AdminEtlReportDesignCtrl's compiled class is not in the parts; its controls are built from its fields.</summary>
    public class adminetlreportdesignctrl_ascx : global::WebReports.UI.Controls.AdminEtlReportDesignCtrl
    {
        public adminetlreportdesignctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminEtlReportDesignCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminEtlReportDesignCtrl));
        }
    }
}
