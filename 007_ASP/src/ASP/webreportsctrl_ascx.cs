namespace ASP
{
    /// <summary>~/WebReportsCtrl.ascx: the home control; WebReportsCtrl builds its children in code.</summary>
    public class webreportsctrl_ascx : global::WebReports.UI.Controls.WebReportsCtrl
    {
        public webreportsctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/WebReportsCtrl.ascx";
        }

        protected global::ASP.global_asax ApplicationInstance
        {
            get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
        }
    }
}
