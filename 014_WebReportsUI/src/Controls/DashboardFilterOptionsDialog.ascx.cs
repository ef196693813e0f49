/*
 * Dialog for dashboard filter options, hosting a reports grid with a checkbox column and the
 * filter options tab. Its static helpers find what several data sources have in common.
 * FillCommonEntitiesAndSorts loads each report and builds a report for each client visualization,
 * gathers their entity and sort lists, and narrows them with GetCommonEntities and GetCommonSorts,
 * which intersect by entity name and by sort text. LoadCallback renders a fresh dialog for a set
 * of sources and hands it the shared entities and sorts, which are also returned to the client as
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public class DashboardFilterOptionsDialog : UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected TabCtrl FilterOptionsTabCtrl;
        protected HtmlGenericControl DashboardFilterOptionsReportsLbl;
        protected GridCtrl ReportsGrid;
        protected DashboardFilterOptionsCtrl DashboardFilterOptionsCtrl;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "DashboardFilterOptionsDialog");

            // The first column is 75 wide and renders a client-side checkbox under the key
            // "control". The second column, keyed "report", is resizable.
            var control = ReportsGrid.Columns.AddNewColumn(75);
            control.Id = "DashboardFilterOptionsReportsIsControlledText";
            control.Key = "control";
            control.Template.TemplateType = HtmlTableColumnTemplateType.ClientCheckBox;

            var report = ReportsGrid.Columns.AddNewColumn();
            report.Resizable = true;
            report.Id = "DashboardFilterOptionsReportsReportText";
            report.Key = "report";
        }

        /// <summary>
        /// Two entities count as the same when their Name matches, so copies of one entity from
        /// different reports intersect. The hash also uses Name, which keeps it consistent with
        /// Equals.
        /// </summary>
        private class EntityEqualityComparer : IEqualityComparer<Entity>
        {
            public bool Equals(Entity x, Entity y)
            {
                return x.Name == y.Name;
            }

            // If Equals() returns true for a pair of objects 
            // then GetHashCode() must return the same value for these objects.

            public int GetHashCode(Entity entity)
            {
                return entity.Name.GetHashCode();
            }
        }

        /// <summary>
        /// Sorts are matched on SortText in the same way, with the hash taken from SortText as
        /// well.
        /// </summary>
        private class SortEqualityComparer : IEqualityComparer<Sort>
        {
            public bool Equals(Sort x, Sort y)
            {
                return x.SortText == y.SortText;
            }

            // If Equals() returns true for a pair of objects 
            // then GetHashCode() must return the same value for these objects.

            public int GetHashCode(Sort sort)
            {
                return sort.SortText.GetHashCode();
            }
        }

        public PageInfo PageInfo
        {
            set
            {
                // These setters only forward to the nested filter tab; the dialog keeps no copy.
                DashboardFilterOptionsCtrl.PageInfo = value;
            }
        }

        public EntityCollection Entities
        {
            set
            {
                DashboardFilterOptionsCtrl.Entities = value;
            }
        }

        public ReportSortCollection Sorts
        {
            set
            {
                DashboardFilterOptionsCtrl.Sorts = value;
            }
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(ClientReportIdentifierList reportIdentifiers, ClientVisualizationCollection visualizations)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            // The dialog is loaded through ControlLoader because the callback has no page.
            // PageInfo is set before the data so that the nested filter tab receives it first.
            DashboardFilterOptionsDialog DashboardFilterOptionsDialog = (DashboardFilterOptionsDialog)loader.LoadControl("DashboardFilterOptionsDialog");
            DashboardFilterOptionsDialog.PageInfo = pageInfo;

            EntityCollection commonEntities = new EntityCollection(pageInfo);
            ReportSortCollection commonSorts = new ReportSortCollection(pageInfo);
            FillCommonEntitiesAndSorts(pageInfo, reportIdentifiers, visualizations.Visualizations, commonEntities, commonSorts);
            DashboardFilterOptionsDialog.Entities = commonEntities;
            DashboardFilterOptionsDialog.Sorts = commonSorts;

            var responseContent = loader.Render("DashboardFilterOptionsTitleLbl");
            // Data carries the common entities to client script alongside the dialog HTML.
            responseContent.Data = new ClientEntities(commonEntities);

            return responseContent;
        }

        public static List<Entity> GetCommonEntities(List<EntityCollection> entityCollections)
        {
            var commonEntities = new List<Entity>();
            // No collections means no sources, so the result is empty rather than everything.
            if (entityCollections.Count == 0)
            {
                return new List<Entity>();
            }

            // The result is seeded with the first collection, so each intersection below can only
            // shrink it.
            foreach (var entity in entityCollections[0])
            {
                commonEntities.Add(entity);
            }

            // The first pass intersects the first collection with its own copy, which only drops
            // duplicate names. Intersect yields distinct items in the order, and as the instances,
            // of the current collection. For example, [A,B,C], then [C,B,D], then [B,E] gives
            // A,B,C, then C,B, then B.
            foreach (var entityCollection in entityCollections)
            {
                commonEntities = entityCollection.Intersect(commonEntities, new EntityEqualityComparer()).ToList();
            }

            return commonEntities;
        }

        /// <summary>
        /// Works like GetCommonEntities for sorts: empty input gives an empty list; otherwise the
        /// result holds the sorts whose SortText occurs in every collection, taken as instances
        /// from the last collection.
        /// </summary>
        public static List<Sort> GetCommonSorts(List<ReportSortCollection> sortCollections)
        {
            var commonSorts = new List<Sort>();
            if (sortCollections.Count == 0)
            {
                return new List<Sort>();
            }

            foreach (var sort in sortCollections[0])
            {
                commonSorts.Add(sort);
            }

            foreach (var sortCollection in sortCollections)
            {
                commonSorts = sortCollection.Intersect(commonSorts, new SortEqualityComparer()).ToList();
            }

            return commonSorts;
        }

        /// <summary>
        /// Results are appended to the caller's commonEntities and commonSorts, which are not
        /// cleared first. The callers shown pass in new, empty collections.
        /// </summary>
        public static void FillCommonEntitiesAndSorts(PageInfo pageInfo, ClientReportIdentifierList reportIdentifiers, List<ClientVisualization> visualizations, EntityCollection commonEntities, ReportSortCollection commonSorts)
        {
            var entityCollections = new List<EntityCollection>();
            var sortCollections = new List<ReportSortCollection>();

            foreach (ClientReportIdentifier reportIdentifier in reportIdentifiers.ReportIdentifiers)
            {
                // A report that does not load as a Report, or that does not allow execution, is
                // skipped, so it places no limit on the shared set.
                var report = pageInfo.ReportObjectFactory.LoadFromRepository(reportIdentifier.FullReportName, reportIdentifier.UdfData, true) as Report;
                if (report != null && report.IsExecuteAllowed)
                {
                    // Entities are copied into a new EntityCollection, while the report's own
                    // Sorts collection is added as is.
                    var entityCollection = new EntityCollection(pageInfo);
                    entityCollections.Add(entityCollection);
                    foreach (var entity in report.Entities)
                    {
                        entityCollection.Add(entity);
                    }

                    sortCollections.Add(report.Sorts);
                }
            }

            foreach (ClientVisualization clientVisualization in visualizations)
            {
                // Each client visualization is saved into a server Visualization, turned into a
                // Suggestion and built into a report. Its entities and sorts are then compared the
                // same way as those of repository reports.
                var visualization = new Api.Visualization.Visualization();
                clientVisualization.Save(visualization, null);
                var visualizationSuggestion = new Api.Visualization.Suggestion(pageInfo, visualization);
                var report = Api.Visualization.Suggestion.CreateReport(pageInfo, visualizationSuggestion, false);

                var entityCollection = new EntityCollection(pageInfo);
                entityCollections.Add(entityCollection);
                foreach (var entity in report.Entities)
                {
                    entityCollection.Add(entity);
                }

                sortCollections.Add(report.Sorts);
            }

            var commonEntitiesList = GetCommonEntities(entityCollections);
            var commonSortsList = GetCommonSorts(sortCollections);

            foreach (var commonEntity in commonEntitiesList)
            {
                commonEntities.Add(commonEntity);
            }

            foreach (var commonSort in commonSortsList)
            {
                commonSorts.Add(commonSort);
            }
        }
    }
}
