using WebReports.Api.Composite.Dashboard;

namespace WebReports.Api.Visualization
{
    /// <summary>A dashboard tile holding its own visualization (columns, widget and filters) rather than a stored report.</summary>
    public partial class EmbeddedVisualizationItem : DashboardItem
    {
        public Visualization Visualization { get; set; }
        public int ReloadInterval { get; set; }
        public string Name { get; set; }
    }
}
