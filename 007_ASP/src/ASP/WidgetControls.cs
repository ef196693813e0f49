namespace ASP
{
    // The chart, gauge and map designers' child controls and dialogs whose compiled class does not ship: one server control per field
    // their code-behind declares (see AdminMarkup.Fields), which their code fills.
    public class chartselectdatactrl_ascx : global::WebReports.UI.Controls.ChartSelectDataCtrl
    {
        public chartselectdatactrl_ascx() { this.AppRelativeVirtualPath = "~/ChartSelectDataCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ChartSelectDataCtrl)); }
    }

    /// <summary>The Google map's number format dialog (no compiled class of it ships).</summary>
    public class googlemapnumberformatdialog_ascx : global::WebReports.UI.Controls.GoogleMapNumberFormatDialog
    {
        public googlemapnumberformatdialog_ascx() { this.AppRelativeVirtualPath = "~/GoogleMapNumberFormatDialog.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.GoogleMapNumberFormatDialog)); }
    }

    public class gaugedatactrl_ascx : global::WebReports.UI.Controls.GaugeDataCtrl
    {
        public gaugedatactrl_ascx() { this.AppRelativeVirtualPath = "~/GaugeDataCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.GaugeDataCtrl)); }
    }

    public class maptypectrl_ascx : global::WebReports.UI.Controls.MapTypeCtrl
    {
        public maptypectrl_ascx() { this.AppRelativeVirtualPath = "~/MapTypeCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.MapTypeCtrl)); }
    }

    public class maplocationsctrl_ascx : global::WebReports.UI.Controls.MapLocationsCtrl
    {
        public maplocationsctrl_ascx() { this.AppRelativeVirtualPath = "~/MapLocationsCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.MapLocationsCtrl)); }
    }

    public class mapdatactrl_ascx : global::WebReports.UI.Controls.MapDataCtrl
    {
        public mapdatactrl_ascx() { this.AppRelativeVirtualPath = "~/MapDataCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.MapDataCtrl)); }
    }

    public class googlemaplocationsctrl_ascx : global::WebReports.UI.Controls.GoogleMapLocationsCtrl
    {
        public googlemaplocationsctrl_ascx() { this.AppRelativeVirtualPath = "~/GoogleMapLocationsCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.GoogleMapLocationsCtrl)); }
    }

    /// <summary>The widget preview: the container div whose class its code-behind extends.</summary>
    public class widgetpreviewctrl_ascx : global::WebReports.UI.Controls.WidgetPreviewCtrl
    {
        public widgetpreviewctrl_ascx() { this.AppRelativeVirtualPath = "~/WidgetPreviewCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Add(this, this.WidgetPreviewContainer = AdminMarkup.Tag("div", "WidgetPreviewContainer"));
        }
    }

    /// <summary>The data dropdown: its code-behind draws the select itself.</summary>
    public class datadropdownctrl_ascx : global::WebReports.UI.Controls.DataDropDownCtrl
    {
        public datadropdownctrl_ascx() { this.AppRelativeVirtualPath = "~/DataDropDownCtrl.ascx"; }
    }
}
