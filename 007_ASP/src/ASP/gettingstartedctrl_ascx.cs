namespace ASP
{
    /// <summary>~/GettingStartedCtrl.ascx: GettingStartedCtrl adds its content element in code.</summary>
    public class gettingstartedctrl_ascx : global::WebReports.UI.Controls.GettingStartedCtrl
    {
        public gettingstartedctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/GettingStartedCtrl.ascx";
        }

        protected global::ASP.global_asax ApplicationInstance
        {
            get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
        }
    }
}
