namespace ASP
{
    /// <summary>
    /// The compiled form of 014's FilterValueEditCtrl (one, two or a list of values), which builds its own tree in
    /// RenderControl: no markup of its own.
    /// </summary>
    public class filtervalueeditctrl_ascx : global::WebReports.UI.Controls.FilterValueEditCtrl
    {
        public filtervalueeditctrl_ascx()
        {
            AppRelativeVirtualPath = "~/FilterValueEditCtrl.ascx";
        }
    }
}
