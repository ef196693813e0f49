/*
 * Builds a grouping-field drop-down from a sort collection, and works out which sorts and entities
 * a set of dashboard items all share. On a normal page load, the select is filled from the
 * assigned Sorts or, when none were assigned, from the session report's sorts. The dashboard
 * callback instead loads each selected report, express view and visualization. It intersects their
 * entity lists by name and their sort lists by text, then hands the shared sorts to a freshly
 * loaded copy of this control before rendering it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{

    public class BreakSelectCtrl : UserControl
    {
        /// <summary>
        /// Outer container from the markup. Page_Load gives it this control's ID and appends the
        /// input wrapper and, when AllowFormulas is set, the formula button.
        /// </summary>
        protected HtmlGenericControl MainDiv;

        /// <summary>
        /// Write-only from outside. It must be set before Page_Load, which reads the fallback sorts
        /// and the language dictionary from it.
        /// </summary>
        public PageInfo PageInfo { private get; set; }

        /// <summary>
        /// Indicates whether or not a formula button should be rendered.
        /// </summary>
        public bool AllowFormulas { get; set; }

        /// <summary>
        /// Optional source of the options shown. When null, Page_Load falls back to
        /// PageInfo.Report.Sorts.
        /// </summary>
        public ReportSortCollection Sorts { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "BreakSelectCtrl");
            // Copies the user control's ID onto the outer div, so the rendered element carries the
            // ID the page assigned to this control.
            MainDiv.ID = ID;

            
            HtmlGenericControl inputWrapperDiv = new HtmlGenericControl("div");
            // For example, AllowFormulas true gives the classes "wrInputWrapper
            // wrBreakSelectWrapperWithFormulaButton", and false gives "wrInputWrapper
            // wrBreakSelectWrapperFull".
            inputWrapperDiv.Attributes["class"] = $"wrInputWrapper {(AllowFormulas ? "wrBreakSelectWrapperWithFormulaButton" : "wrBreakSelectWrapperFull")}";

            HtmlGenericControl groupFieldSelect = new HtmlGenericControl("select");
            groupFieldSelect.ID = "GroupFieldSel";
            groupFieldSelect.Attributes["class"] = "wrFullWidthSelect";
            inputWrapperDiv.Controls.Add(groupFieldSelect);

            ReportSortCollection sorts = Sorts ?? PageInfo.Report.Sorts;

            // With an empty collection, the select is rendered with no groups and no options at
            // all.
            if (sorts.Count > 0)
            {
                HtmlGenericControl dataCategoryOptGroup = CreateOptionGroup("GroupDataCategoryLbl");
                groupFieldSelect.Controls.Add(dataCategoryOptGroup);
                // The first group lists the entity names exposed by the sort collection, not the
                // sorts themselves.
                foreach (string entityName in sorts.EntityNames)
                {
                    dataCategoryOptGroup.Controls.Add(CreateOption(entityName));
                }

                HtmlGenericControl sortFieldOptGroup = CreateOptionGroup("GroupSortFieldLbl");
                groupFieldSelect.Controls.Add(sortFieldOptGroup);
                foreach (Sort sort in sorts)
                {
                    // Options get no value attribute, so under HTML rules each option submits its
                    // displayed text as its value.
                    sortFieldOptGroup.Controls.Add(CreateOption(sort.SortText));
                }
            }

            MainDiv.Controls.Add(inputWrapperDiv);

            // The button is added to MainDiv after the wrapper div, so it follows the select in
            // the markup.
            if (AllowFormulas)
            {
                HtmlGenericControl formulaButton = new HtmlGenericControl("button");
                formulaButton.ID = "BreakSelectFormulaBtn";
                formulaButton.Attributes["type"] = "button";
                formulaButton.Attributes["class"] = "wrImageOnlyButton wrBreakSelectFormulaBtn";
                formulaButton.Attributes["title"] = PageInfo.LanguageDict.GetInfo("GroupFormulasFormulaButton", false).Html;
                MainDiv.Controls.Add(formulaButton);
            }
        }

        /// <summary>
        /// The optgroup label is the localized HTML text looked up by labelId in the language
        /// dictionary.
        /// </summary>
        private HtmlGenericControl CreateOptionGroup(string labelId)
        {
            HtmlGenericControl optionGroup = new HtmlGenericControl("optgroup");
            optionGroup.Attributes.Add("label", PageInfo.LanguageDict.GetInfo(labelId, false).Html);
            optionGroup.Attributes.Add("class", "wrSelectOptionGroup wrInputText");
            return optionGroup;
        }

        private HtmlGenericControl CreateOption(string text, string value = null)
        {
            HtmlGenericControl option = new HtmlGenericControl("option");

            option.InnerText = text;

            // Both callers in this class pass only text, so options are always rendered without a
            // value attribute.
            if(value != null)
            {
                option.Attributes["value"] = value;
            }

            option.Attributes["class"] = "wrSelectOptionGroupItem";

            return option;
        }

        #region Callback Methods
        /// <summary>
        /// Ajax entry point for the dashboard. It gathers the sorts shared by all selected reports,
        /// express views and visualizations and returns a rendered BreakSelectCtrl built from them;
        /// if nothing is selected or no sort text is shared, the select renders empty.
        /// </summary>
        [Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
        public static ResponseContent LoadFromDashboardCallback(List<ClientReportIdentifier> reportIdentifiers, List<ClientExpressView> expressViews, List<ClientDashboardVisualizationItem> visualizations)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader cl = new ControlLoader(pageInfo);

            EntityCollection commonEntities = new EntityCollection();
            ReportSortCollection commonSorts = new ReportSortCollection(pageInfo);

            FillCommonEntitiesAndSorts(pageInfo, reportIdentifiers, expressViews, visualizations, commonEntities, commonSorts);

            BreakSelectCtrl bsCtrl = (BreakSelectCtrl)cl.LoadControl("BreakSelectCtrl");
            bsCtrl.PageInfo = pageInfo;
            // Assigning a non-null Sorts makes the control's Page_Load use these common sorts
            // instead of the session report's own sorts.
            bsCtrl.Sorts = commonSorts;

            return cl.Render();
        }

        /// <summary>
        /// Gets the common entities from the already loaded entity collections.
        /// </summary>
        /// <returns>A list of entities that are shared by all of the sources in session</returns>
        public static List<Entity> GetCommonEntities(List<EntityCollection> entityCollections)
        {
            // Starts from a copy of the first collection and intersects it with each collection in
            // turn, the first included. Intersect keeps distinct matches in the current
            // collection's order and instances; for example, names [A,B,C], [B,C,D], [C,B] give
            // [A,B,C], then [B,C], then [C,B].
            List<Entity> commonEntities = new List<Entity>();

            // No collections means nothing can be shared, so an empty list is returned before
            // element 0 is indexed.
            if(entityCollections.Count == 0)
            {
                return new List<Entity>();
            }

            foreach (Entity entity in entityCollections[0])
            {
                commonEntities.Add(entity);
            }

            foreach (EntityCollection entityCollection in entityCollections)
            {
                commonEntities = entityCollection.Intersect<Entity>(commonEntities, new EntityEqualityComparer()).ToList();
            }

            return commonEntities;
        }

        /// <summary>
        /// Gets the common <see cref="ReportSortCollection"/> from the already loaded <see cref="ReportSortCollection"/>s.
        /// </summary>
        public static List<Sort> GetCommonSorts(List<ReportSortCollection> sortCollections)
        {
            // Uses the same seed-then-intersect scheme as GetCommonEntities but matches on
            // SortText. Duplicate texts collapse to one entry because Intersect yields distinct
            // elements.
            List<Sort> commonSorts = new List<Sort>();

            if (sortCollections.Count == 0)
            {
                return new List<Sort>();
            }

            foreach (Sort sort in sortCollections[0])
            {
                commonSorts.Add(sort);
            }

            foreach (ReportSortCollection sortCollection in sortCollections)
            {
                commonSorts = sortCollection.Intersect<Sort>(commonSorts, new SortEqualityComparer()).ToList();
            }

            return commonSorts;
        }

        /// <summary>
        /// Gets common entities and sorts between the selected items from the dashboard.
        /// This is used for populating the group commond drop downs with the information that they should have available.
        /// </summary>
        public static void FillCommonEntitiesAndSorts(PageInfo pageInfo, List<ClientReportIdentifier> reportIdentifiers, List<ClientExpressView> expressViews, List<ClientDashboardVisualizationItem> visualizations,  EntityCollection commonEntities, ReportSortCollection commonSorts)
        {
            // Each accepted source adds one entity collection and one sort collection, so both
            // lists grow in step for reports, express views and visualizations alike.
            List<EntityCollection> entityCollections = new List<EntityCollection>();
            List<ReportSortCollection> sortCollections = new List<ReportSortCollection>();

            foreach (ClientReportIdentifier reportIdentifier in reportIdentifiers)
            {
                Report report = pageInfo.ReportObjectFactory.LoadFromRepository(reportIdentifier.FullReportName, reportIdentifier.UdfData, true) as Report;

                // Reports that fail to load or may not be executed are skipped entirely, so they
                // do not narrow the shared sets.
                if (report != null && report.IsExecuteAllowed)
                {
                    EntityCollection newEc = new EntityCollection();
                    entityCollections.Add(newEc);

                    foreach (Entity entity in report.Entities)
                    {
                        newEc.Add(entity, true);
                    }

                    sortCollections.Add(report.Sorts);
                }
            }

            foreach (ClientExpressView clientExpressView in expressViews)
            {
                Api.ExpressView.ExpressView tempEv = new Api.ExpressView.ExpressView(pageInfo);

                // The client express view is written into a new server-side object, so its
                // entities and advanced sorts can be read the same way a report's are.
                clientExpressView.Save(pageInfo, tempEv);

                EntityCollection newEc = new EntityCollection();

                foreach (Entity entity in tempEv.Entities)
                {
                    newEc.Add(entity, true);
                }

                entityCollections.Add(newEc);
                sortCollections.Add(tempEv.AdvancedSorts);
            }

                foreach (ClientDashboardVisualizationItem clietnItem in visualizations)
                {
                    Api.Composite.Dashboard.DashboardVisualizationItem visualization = new Api.Composite.Dashboard.DashboardVisualizationItem();

                    clietnItem.Save(pageInfo, visualization);

                    // Each visualization is converted to an advanced report, so its entities and
                    // sorts can be compared with those of ordinary reports.
                    Report tempReport = Api.Composite.Dashboard.DashboardReport.ConvertVisualizationToAdvancedReport(new Api.Composite.Dashboard.DashboardVisualizationConverterOptions() { PageInfo = pageInfo, VisualizationItem = visualization });

                    EntityCollection newEc = new EntityCollection();

                    entityCollections.Add(newEc);

                    foreach (Entity entity in tempReport.Entities)
                    {
                        newEc.Add(entity, true);
                    }

                    sortCollections.Add(tempReport.Sorts);
                }


            List<Entity> entities = GetCommonEntities(entityCollections);
            List<Sort> sorts = GetCommonSorts(sortCollections);

            // Results are appended to the caller's collections. With no sources at all, both
            // collections are left unchanged.
            foreach (Entity entity in entities)
            {
                commonEntities.Add(entity, true);
            }

            foreach (Sort sort in sorts)
            {
                commonSorts.Add(sort);
            }

        }

        /// <summary>
        /// Entities are equal when their Name strings match exactly, using ordinal, case-sensitive
        /// comparison. The hash uses the same name, so every Name must be non-null for Intersect to
        /// run.
        /// </summary>
        private class EntityEqualityComparer : IEqualityComparer<Entity>
        {
            public bool Equals(Entity x, Entity y)
            {
                return x.Name == y.Name;
            }

            public int GetHashCode(Entity entity)
            {
                return entity.Name.GetHashCode();
            }
        }

        /// <summary>
        /// Sorts match on SortText alone, so two sorts that differ in anything other than SortText
        /// are treated as one.
        /// </summary>
        private class SortEqualityComparer : IEqualityComparer<Sort>
        {
            public bool Equals(Sort x, Sort y)
            {
                return x.SortText == y.SortText;
            }

            public int GetHashCode(Sort sort)
            {
                return sort.SortText.GetHashCode();
            }
        }

        #endregion

    }
}
