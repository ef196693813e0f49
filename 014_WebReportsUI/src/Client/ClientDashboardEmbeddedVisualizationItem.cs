/*
 * Converts an embedded-visualization dashboard item between its API form and a client form, in
 * both directions. The constructor reads from an API item, and Save builds a new one. Layout data
 * shared with other dashboard items passes through the base constructor and SaveBase.
 */
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Visualization;

namespace WebReports.UI.Client
{
    public class ClientDashboardEmbeddedVisualizationItem : ClientDashboardItem
    {
        public ClientVisualization Visualization;
        public int ReloadInterval;
        public string Name;

        public ClientDashboardEmbeddedVisualizationItem()
        {
            this.ReloadInterval = 0;
        }

        public ClientDashboardEmbeddedVisualizationItem(PageInfo pageInfo, EmbeddedVisualizationItem reportEmbeddedVisualizationItem)
            : base(reportEmbeddedVisualizationItem)
        {
            // A missing visualization stays null. Otherwise ClientVisualization.Load converts its
            // columns, widget data and filters.
            if (reportEmbeddedVisualizationItem.Visualization == null)
                this.Visualization = null;
            else
                this.Visualization = ClientVisualization.Load(pageInfo, reportEmbeddedVisualizationItem.Visualization);
            this.ReloadInterval = reportEmbeddedVisualizationItem.ReloadInterval;
            this.Name = reportEmbeddedVisualizationItem.Name;
        }

        public EmbeddedVisualizationItem Save(PageInfo pageInfo)
        {
            EmbeddedVisualizationItem result = new EmbeddedVisualizationItem();
            SaveBase(result);
            if (this.Visualization == null)
                result.Visualization = null;
            else
            {
                // Save passes pageInfo here, so client column names are mapped back to entity ids
                // and actual field names.
                Visualization visualization = new Visualization();
                this.Visualization.Save(visualization, pageInfo);
                result.Visualization = visualization;
            }
            result.ReloadInterval = this.ReloadInterval;
            result.Name = Api.Common.Utilities.RemoveScriptAttacks(this.Name);

            return result;
        }


    }
}
