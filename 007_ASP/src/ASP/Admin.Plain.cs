namespace ASP
{
    /// <summary>The compiled NumericEditCtrl: its base builds its markup in code.</summary>
    public class numericeditctrl_ascx : global::WebReports.UI.Controls.NumericEditCtrl
    {
        public numericeditctrl_ascx() { this.AppRelativeVirtualPath = "~/NumericEditCtrl.ascx"; }
    }

    /// <summary>The compiled DateTimeEditCtrl: its base builds its markup in code.</summary>
    public class datetimeeditctrl_ascx : global::WebReports.UI.Controls.DateTimeEditCtrl
    {
        public datetimeeditctrl_ascx() { this.AppRelativeVirtualPath = "~/DateTimeEditCtrl.ascx"; }
    }
}
