namespace ASP
{
    /// <summary>~/AdminGettingStartedCtrl.ascx: AdminGettingStartedCtrl adds its content element in code.</summary>
    public class admingettingstartedctrl_ascx : global::WebReports.UI.Controls.AdminGettingStartedCtrl
    {
        public admingettingstartedctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/AdminGettingStartedCtrl.ascx";
        }

        protected global::ASP.global_asax ApplicationInstance
        {
            get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
        }
    }
}
