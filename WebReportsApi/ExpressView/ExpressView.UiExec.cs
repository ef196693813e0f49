using System.Collections.Generic;
using WebReports.Api.Reports;

namespace WebReports.Api.ExpressView
{
    /// <summary>Changes the viewer made to a running ExpressView (passed back to its conversion).</summary>
    public partial class ExpressViewAdjustments
    {
    }

    public partial class ExpressViewConverterOptions
    {
        public ExpressViewAdjustments Adjustments { get; set; }
        public bool ExportAsDashboardVisualization { get; set; }
        public List<SerializableFilter> DashboardVisualizationFilters { get; set; }
        public List<string> JsApiEntitiesNames { get; set; }
    }
}
