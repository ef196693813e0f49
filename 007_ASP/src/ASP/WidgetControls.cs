namespace ASP
{
    using WebReports.UI.Controls;

    // The chart, gauge and map designers' child controls and dialogs whose compiled class does not ship: one server control per field
    // their code-behind declares (see AdminMarkup.Fields), which their code fills.
    public class chartselectdatactrl_ascx : ChartSelectDataCtrl
    {
        public chartselectdatactrl_ascx() { this.AppRelativeVirtualPath = "~/ChartSelectDataCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(ChartSelectDataCtrl)); }
    }

    /// <summary>The Google map's number format dialog (no compiled class of it ships).</summary>
    public class googlemapnumberformatdialog_ascx : GoogleMapNumberFormatDialog
    {
        public googlemapnumberformatdialog_ascx() { this.AppRelativeVirtualPath = "~/GoogleMapNumberFormatDialog.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(GoogleMapNumberFormatDialog)); }
    }

    public class gaugedatactrl_ascx : GaugeDataCtrl
    {
        public gaugedatactrl_ascx() { this.AppRelativeVirtualPath = "~/GaugeDataCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(GaugeDataCtrl)); }
    }

    public class maptypectrl_ascx : MapTypeCtrl
    {
        public maptypectrl_ascx() { this.AppRelativeVirtualPath = "~/MapTypeCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(MapTypeCtrl)); }
    }

    public class maplocationsctrl_ascx : MapLocationsCtrl
    {
        public maplocationsctrl_ascx() { this.AppRelativeVirtualPath = "~/MapLocationsCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(MapLocationsCtrl)); }
    }

    public class mapdatactrl_ascx : MapDataCtrl
    {
        public mapdatactrl_ascx() { this.AppRelativeVirtualPath = "~/MapDataCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(MapDataCtrl)); }
    }

    public class googlemaplocationsctrl_ascx : GoogleMapLocationsCtrl
    {
        public googlemaplocationsctrl_ascx() { this.AppRelativeVirtualPath = "~/GoogleMapLocationsCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(GoogleMapLocationsCtrl)); }
    }

    /// <summary>The widget preview: the container div whose class its code-behind extends.</summary>
    public class widgetpreviewctrl_ascx : WidgetPreviewCtrl
    {
        public widgetpreviewctrl_ascx() { this.AppRelativeVirtualPath = "~/WidgetPreviewCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Add(this, this.WidgetPreviewContainer = AdminMarkup.Tag("div", "WidgetPreviewContainer"));
        }
    }

    /// <summary>The data dropdown: its code-behind draws the select itself.</summary>
    public class datadropdownctrl_ascx : DataDropDownCtrl
    {
        public datadropdownctrl_ascx() { this.AppRelativeVirtualPath = "~/DataDropDownCtrl.ascx"; }
    }
}
