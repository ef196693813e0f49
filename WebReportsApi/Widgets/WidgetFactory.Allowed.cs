using WebReports.Api.Common;

namespace WebReports.Api.Widgets
{
    public partial class WidgetFactory
    {
        /// <summary>True when the setup shows the wizard of this widget kind (chart, gauge, map) to the session's user.</summary>
        public bool IsWidgetTypeAllowed(PageInfo pageInfo)
        {
            var general = pageInfo.SetupData.General;
            if (WidgetType == typeof(FusionChart)) return general.IsShowChartWizard;
            if (WidgetType == typeof(GaugeWidget)) return general.IsShowGaugeWizard;
            if (WidgetType == typeof(MapWidget)) return general.MapsEnabled;
            return false;
        }
    }
}
