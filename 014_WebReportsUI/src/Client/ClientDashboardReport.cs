/*
 * Converts a dashboard between the server-side DashboardReport model and a set of client classes
 * made of plain public fields, and back again. Each client class has a constructor that reads a
 * server object and a Save method that fills or returns a new server object from its own fields.
 * ClientDashboardReport drives the round trip and hands off to ClientDashboardCanvasFormat and
 * ClientDashboardLayout, which in turn uses one client item class per kind of tile.
 * AddLinkingFilters also appends dashboard-level filter tiles built from a parent's filters and
 * linked values, and it reads the layout's report tiles, so Layout must already be filled. On the
 * way back to the server model, tile titles, text content and parameter titles go through
 * Utilities.RemoveScriptAttacks.
 */
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using static WebReports.UI.Callbacks.Execute;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WebReports.UI.Client
{
    /// <summary>
    /// Client form of a whole dashboard. It holds the top-level settings, parameter models, canvas
    /// format and layout, and can add linking filters to the layout.
    /// </summary>
    public class ClientDashboardReport
    {
        public string Id;
        public string BackgroundColor;
        public bool ShowReportTitleBar;
        public string PromptAtExecution;
        public string Name;
        public string Description;
        public List<DashboardParameterModel> ParameterModels;
        public ClientDashboardLayout Layout;
        public ClientDashboardCanvasFormat CanvasFormat;
        public List<int> CustomSQLReportsToLoad;
        public int ReportLevelParametersReportToLoad;

        /// <summary>
        /// Leaves every field at its default, so Layout, CanvasFormat and ParameterModels stay null
        /// until assigned. Save and AddLinkingFilters dereference them, so they must be set before
        /// either is called.
        /// </summary>
        public ClientDashboardReport()
        {

        }

        /// <summary>
        /// Fills the client model from a server dashboard. The canvas format and layout each come
        /// from their own constructors, which read the same DashboardReport.
        /// </summary>
        public ClientDashboardReport(PageInfo pageInfo, DashboardReport dashboardReport)
        {
            Id = dashboardReport.Id;
            ShowReportTitleBar = dashboardReport.Main.ShowReportTitleBar;
            // PromptAtExecution is held as a string here. Save turns it back with
            // ClientHelper.StringToDefaultBoolean, so both conversions must stay paired.
            PromptAtExecution = ClientHelper.DefaultBooleanToString(dashboardReport.Main.PromptAtExecution);
            BackgroundColor = dashboardReport.Main.BackgroundColor;
            Name = dashboardReport.Name;
            Description = dashboardReport.Description;
            CanvasFormat = new ClientDashboardCanvasFormat(dashboardReport);
            ParameterModels = new List<DashboardParameterModel>();
            foreach (var pm in dashboardReport.ParameterModels)
            {
                // Each parameter model goes through DashboardParameterModel.CloneFromObject
                // instead of being added as it is.
                ParameterModels.Add(DashboardParameterModel.CloneFromObject(pageInfo, pm));
            }
            Layout = new ClientDashboardLayout(pageInfo, dashboardReport);
        }

        /// <summary>
        /// Builds a new server DashboardReport from the client fields. It works in this order:
        /// identity and main settings, canvas, parameters, then layout.
        /// </summary>
        public DashboardReport Save(PageInfo pageInfo)
        {
            var dashboardReport = new DashboardReport(pageInfo);

            // The Id is copied only when it holds visible characters. A null, empty or blank Id
            // (for example "  ") keeps whatever Id the DashboardReport constructor assigned.
            if (string.IsNullOrWhiteSpace(Id) == false)
            {
                dashboardReport.Id = Id;
            }

            dashboardReport.Main.PromptAtExecution = ClientHelper.StringToDefaultBoolean(PromptAtExecution);
            dashboardReport.Main.ShowReportTitleBar = ShowReportTitleBar;
            dashboardReport.Main.BackgroundColor = BackgroundColor;

            dashboardReport.Name = Name;
            dashboardReport.Description = Description;

            // CanvasFormat.Save returns a new DashboardCanvasFormat, which replaces the one on the
            // new report.
            dashboardReport.CanvasFormat = CanvasFormat.Save(dashboardReport);

            dashboardReport.ParameterModels = new List<DashboardParameterModel>();
            foreach (var pm in this.ParameterModels)
            {
                var clonedParam = DashboardParameterModel.CloneFromObject(pageInfo, pm);
                // Only the parameter title is passed through RemoveScriptAttacks. The other
                // parameter fields come across through CloneFromObject unchanged.
                clonedParam.ParameterTitle = Utilities.RemoveScriptAttacks(clonedParam.ParameterTitle);
                dashboardReport.ParameterModels.Add(clonedParam);
            }

            // Layout.Save replaces dashboardReport.Layout with a new DashboardLayout and fills it,
            // so any layout the DashboardReport constructor made is discarded.
            Layout.Save(pageInfo, dashboardReport);

            return dashboardReport;
        }

        /// <summary>
        /// Appends filter tiles to Layout.FilterItems in a fixed order: parent interactive filters,
        /// then parent hard filters, then the linked field filters. A null collection on
        /// parentFilters is skipped, but parentFilters itself must not be null.
        /// </summary>
        public void AddLinkingFilters(PageInfo pageInfo, string linkedFieldNameStr, string linkedValueStr, bool hasCondition, LinkedDashboardParentFilters parentFilters)
        {
            if (parentFilters.InteractiveFilters != null)
            {
                AddParentInteractiveFilters(pageInfo, parentFilters.InteractiveFilters);
            }

            if (parentFilters.Filters != null)
            {
                AddParentHardFilters(pageInfo, parentFilters.Filters);
            }

            AddLinkFilters(pageInfo, linkedFieldNameStr, linkedValueStr, hasCondition);
        }

        /// <summary>
        /// Adds one dashboard filter per linked field name. Without a condition, field i gets the
        /// single value at position i. With a condition, the value string holds rows separated by
        /// "|^|", and field i collects the i-th entry of every row. Example: fields
        /// "A[wrFieldSeparator]B" and values "1[wrFieldSeparator]x|^|2[wrFieldSeparator]x" with
        /// hasCondition give A the values 1 and 2, and B the single value x.
        /// </summary>
        private void AddLinkFilters(PageInfo pageInfo, string linkedFieldNameStr, string linkedValueStr, bool hasCondition)
        {
            var fieldNames = Utilities.SplitString(linkedFieldNameStr, "[wrFieldSeparator]");
            // When the split yields no field names, nothing is added and the value string is not
            // read.
            if (fieldNames.Length == 0)
            {
                return;
            }

            // The separator for the values depends on hasCondition. Rows are split on "|^|" here,
            // and each row is split into per-field entries inside the loop.
            string[] linkedValues = Utilities.SplitString(linkedValueStr, hasCondition ? "|^|" : "[wrFieldSeparator]");

            // Without a condition, the counts must match one to one. Two fields with one value log
            // "Found 2 fields but only 1 values." and throw, before any filter reaches the layout.
            if (!hasCondition && fieldNames.Length != linkedValues.Length)
            {
                var exceptionMessage = string.Format("Found {0} fields but only {1} values.", fieldNames.Length, linkedValues.Length);
                Api.Common.Log.GetLogger("Lanvalin Logger").Error(exceptionMessage);
                throw new Exception(exceptionMessage);
            }

            List<ClientDashboardFilterItem> linkedFilters = new List<ClientDashboardFilterItem>();

            for (var i = 0; i < fieldNames.Length; i++)
            {
                var linkedFilter = InitializeLinkingFilter(pageInfo, fieldNames[i]);

                if (hasCondition)
                {
                    // A HashSet collapses repeated values across rows, so the same value in
                    // several rows appears once in the filter.
                    var valueSet = new HashSet<string>();
                    // Filters built from a condition use the contains operator with the Value
                    // style in place of the Dropdown default set by InitializeLinkingFilter.
                    linkedFilter.Operator = (Int32)wrFilterOperator.contains;
                    linkedFilter.InteractiveBasicStyle = DashboardFilterInteractiveBasicStyle.Value;
                    foreach (var linkedValue in linkedValues)
                    {
                        // Empty rows are skipped, for example the empty piece left by a trailing
                        // "|^|".
                        if (linkedValue == "")
                        {
                            continue;
                        }

                        var parameters = Utilities.SplitString(linkedValue, "[wrFieldSeparator]");
                        valueSet.Add(parameters[i]);
                    }

                    linkedFilter.Values = valueSet.ToList();
                }
                else
                {
                    // Without a condition, the filter keeps the Contains-free default operator 0
                    // and receives exactly one value.
                    linkedFilter.Values.Add(linkedValues[i]);
                }

                linkedFilters.Add(linkedFilter);
            }

            // The linked filters are appended after any filter tiles already in the layout,
            // including the parent filters added just before.
            this.Layout.FilterItems.AddRange(linkedFilters);
        }

        /// <summary>
        /// Turns each parent interactive filter into a dashboard filter tile. The field comes from
        /// filter.Text and the operator from the parent filter.
        /// </summary>
        private void AddParentInteractiveFilters(PageInfo pageInfo, ReportDynamicFilterCollection filters)
        {
            var parentInteractiveFilters = new List<ClientDashboardFilterItem>();
            foreach (var filter in filters)
            {
                var parentFilter = InitializeLinkingFilter(pageInfo, filter.Text);
                parentFilter.Operator = (Int32)filter.FilterOperator;
                // Only these two operators change the style. Any other operator keeps the Dropdown
                // style set in InitializeLinkingFilter.
                if (filter.FilterOperator == wrFilterOperator.valueLessThanEqual)
                {
                    parentFilter.InteractiveBasicStyle = DashboardFilterInteractiveBasicStyle.RangeLowerBoundIsValue;
                }
                if (filter.FilterOperator == wrFilterOperator.contains)
                {
                    parentFilter.InteractiveBasicStyle = DashboardFilterInteractiveBasicStyle.Value;
                }
                parentFilter.Values = filter.Values;
                parentInteractiveFilters.Add(parentFilter);
            }

            this.Layout.FilterItems.AddRange(parentInteractiveFilters);
        }

        /// <summary>
        /// Turns each parent hard filter into a dashboard filter tile flagged through
        /// LinkingInfo.IsHardFilter.
        /// </summary>
        private void AddParentHardFilters(PageInfo pageInfo, ReportFilterCollection filters)
        {
            var hardParentFilters = new List<ClientDashboardFilterItem>();
            foreach (var filter in filters)
            {
                var parentFilter = InitializeLinkingFilter(pageInfo, filter.FilterText);
                parentFilter.LinkingInfo.IsHardFilter = true;
                parentFilter.Operator = (int)filter.Operator;
                // The tile stays interactive only when both checks pass: the field is visible
                // (from ShouldShow) and the parent filter prompts.
                parentFilter.Interactive = parentFilter.Interactive && filter.Prompt;
                parentFilter.Values = filter.ValueArray();
                hardParentFilters.Add(parentFilter);
            }

            this.Layout.FilterItems.AddRange(hardParentFilters);
        }

        /// <summary>
        /// Creates a dashboard-level filter tile with fixed defaults. It has a new Id from
        /// Utilities.GetGuidInt, null Bounds, operator 0, the Dropdown style and an empty Values
        /// list. Callers then overwrite the operator, style and values. FieldName gets the name
        /// after Entity's formula-field replacement, while FilterTitle keeps the name as passed in.
        /// </summary>
        private ClientDashboardFilterItem InitializeLinkingFilter(PageInfo pageInfo, string fieldName)
        {
            var linkedFilter = new ClientDashboardFilterItem();
            linkedFilter.Id = Utilities.GetGuidInt();
            linkedFilter.AllowAlign = false;
            linkedFilter.IsAnchor = false;
            linkedFilter.IsAnchorable = false;
            linkedFilter.AllowElementInteraction = false;
            linkedFilter.Bounds = null;
            linkedFilter.Format = new DashboardTileFormat();
            linkedFilter.FieldName = Entity.ReplaceLanvalinFormulaFields(pageInfo, fieldName);
            linkedFilter.Operator = 0;
            linkedFilter.FilterLevel = "Dashboard";
            linkedFilter.Prompting = false;
            // A filter on a field that ShouldShow reports as hidden is created but not
            // interactive.
            linkedFilter.Interactive = ShouldShow(pageInfo, fieldName); //if field is hidden, also hide the link
            linkedFilter.WithOperator = false;
            linkedFilter.ReportFilterIndex = -1;
            linkedFilter.Break = "";
            linkedFilter.PullReportSettings = false;
            linkedFilter.InteractiveBasicStyle = DashboardFilterInteractiveBasicStyle.Dropdown;
            linkedFilter.IsFromReport = false;
            linkedFilter.ReportFilterIndex = -1;
            linkedFilter.Orientation = "Horizontal";
            linkedFilter.ContentFormatting = new DashboardTileTextFormatting();
            linkedFilter.DataFormat = new ClientCellFormat();
            linkedFilter.SortDirection = "ascending";
            linkedFilter.PullFromDatabase = false;
            linkedFilter.FilterTitle = fieldName;
            linkedFilter.SelectorColor = "#4E80F4";
            linkedFilter.HasReportLevelParameter = false;
            linkedFilter.Values = new List<string>();
            linkedFilter.LinkingInfo = new LinkingFiltersInfo();
            // SetDataType runs after FieldName and the other fields above are assigned.
            linkedFilter.SetDataType(pageInfo);


            //Make sure we toggle each of them on/off
            linkedFilter.ReportTiles = new List<int>();
            foreach (var reportTile in Layout.AdvancedReportItems)
            {
                linkedFilter.ReportTiles.Add(reportTile.Id);
            }

            foreach (var expressTile in Layout.ExpressViewItems)
            {
                linkedFilter.ReportTiles.Add(expressTile.Id);
            }

            foreach (var visTile in Layout.VisualizationItems)
            {
                linkedFilter.ReportTiles.Add(visTile.Id);
            }

            return linkedFilter;
        }

        /// <summary>
        /// Decides whether a field or formula may be shown. It returns false when any referenced
        /// column's metadata has IsVisible equal to ConditionalBoolean.False, and true otherwise.
        /// filterText must not be null.
        /// </summary>
        private bool ShouldShow(PageInfo pageInfo, string filterText)
        {
            if (!filterText.StartsWith("="))
            {
                // A plain field name is looked up directly. If no metadata is found, the
                // null-conditional comparison is false, so unknown columns count as visible.
                var column = pageInfo.SetupData.Entities.GetColumnMetaData(filterText);
                if (column?.IsVisible == ConditionalBoolean.False)
                {
                    return false;
                }
            }
            else
            {
                // Text starting with "=" is treated as a formula. It is flattened first, and then
                // every data field that DataFieldRegex matches is checked in turn.
                var flatFormula = FormulaDataTypeParser.FlattenFormulaFilterText(pageInfo, filterText);
                var matches = EntityColumnsCollection.DataFieldRegex.Matches(flatFormula);
                foreach (Match match in matches)
                {
                    var fieldColumn = pageInfo.SetupData.Entities.GetColumnMetaData(match.Value);
                    // The first hidden field ends the search. A formula that references two
                    // fields, where the second is hidden, returns false at the second match.
                    if (fieldColumn?.IsVisible == ConditionalBoolean.False)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Client form of the dashboard layout, with one list per kind of tile. The lists are kept
    /// separate so that each kind round-trips through its own server item type.
    /// </summary>
    public class ClientDashboardLayout
    {
        public List<ClientDashboardEmptyItem> EmptyItems;
        public List<ClientDashboardTextItem> TextItems;
        public List<ClientDashboardAdvancedReportItem> AdvancedReportItems;
        public List<ClientDashboardExpressViewItem> ExpressViewItems;
        public List<ClientDashboardImageItem> ImageItems;
        public List<ClientDashboardUrlItem> UrlItems;
        public List<ClientDashboardFilterItem> FilterItems;
        public List<ClientDashboardVisualizationItem> VisualizationItems;

        /// <summary>
        /// Allocates every list empty, so AddRange and Add work on a layout that was not built from
        /// a server report.
        /// </summary>
        public ClientDashboardLayout()
        {
            this.EmptyItems = new List<ClientDashboardEmptyItem>();
            this.TextItems = new List<ClientDashboardTextItem>();
            this.AdvancedReportItems = new List<ClientDashboardAdvancedReportItem>();
            this.ExpressViewItems = new List<ClientDashboardExpressViewItem>();
            this.ImageItems = new List<ClientDashboardImageItem>();
            this.UrlItems = new List<ClientDashboardUrlItem>();
            this.FilterItems = new List<ClientDashboardFilterItem>();
            this.VisualizationItems = new List<ClientDashboardVisualizationItem>();
        }

        /// <summary>
        /// Builds each list from the matching server list using that kind's constructor. Advanced
        /// report and express view items also receive the dashboard report, and most kinds receive
        /// pageInfo.
        /// </summary>
        public ClientDashboardLayout(PageInfo pageInfo, DashboardReport dashboardReport)
        {
            this.EmptyItems = new List<ClientDashboardEmptyItem>();
            foreach (var emptyItem in dashboardReport.Layout.EmptyItems)
            {
                EmptyItems.Add(new ClientDashboardEmptyItem(emptyItem));
            }

            this.TextItems = new List<ClientDashboardTextItem>();
            foreach (var textItem in dashboardReport.Layout.TextItems)
            {
                TextItems.Add(new ClientDashboardTextItem(textItem));
            }

            this.AdvancedReportItems = new List<ClientDashboardAdvancedReportItem>();
            foreach (var advItem in dashboardReport.Layout.AdvancedReportItems)
            {
                AdvancedReportItems.Add(new ClientDashboardAdvancedReportItem(pageInfo, advItem, dashboardReport));
            }

            this.ExpressViewItems = new List<ClientDashboardExpressViewItem>();
            foreach (var exItem in dashboardReport.Layout.ExpressViewItems)
            {
                ExpressViewItems.Add(new ClientDashboardExpressViewItem(pageInfo, exItem, dashboardReport));
            }

            this.ImageItems = new List<ClientDashboardImageItem>();
            foreach (var imgItem in dashboardReport.Layout.ImageItems)
            {
                ImageItems.Add(new ClientDashboardImageItem(pageInfo, imgItem));
            }

            this.UrlItems = new List<ClientDashboardUrlItem>();
            foreach (var urlItem in dashboardReport.Layout.UrlItems)
            {
                UrlItems.Add(new ClientDashboardUrlItem(urlItem));
            }

            this.FilterItems = new List<ClientDashboardFilterItem>();
            foreach (var filterItem in dashboardReport.Layout.FilterItems)
            {
                FilterItems.Add(new ClientDashboardFilterItem(pageInfo, filterItem));
            }

            this.VisualizationItems = new List<ClientDashboardVisualizationItem>();
            foreach (var visItem in dashboardReport.Layout.VisualizationItems)
            {
                VisualizationItems.Add(new ClientDashboardVisualizationItem(pageInfo, visItem));
            }
        }

        /// <summary>
        /// Writes the layout into a new DashboardLayout on the given report. The kinds are written
        /// in the same order as the constructor reads them.
        /// </summary>
        public void Save(PageInfo pageInfo, DashboardReport dashboardReport)
        {
            dashboardReport.Layout = new DashboardLayout();

            foreach (var emptyItem in EmptyItems)
            {
                DashboardEmptyItem newItem = new DashboardEmptyItem();
                // The new server item is added to the list before the client item fills it.
                // Because the list holds that same instance, the values written by Save end up in
                // the layout.
                dashboardReport.Layout.EmptyItems.Add(newItem);
                emptyItem.Save(newItem);
            }
            foreach (var textItem in TextItems)
            {
                DashboardTextItem newItem = new DashboardTextItem();
                dashboardReport.Layout.TextItems.Add(newItem);
                textItem.Save(newItem);
            }
            foreach (var advItem in AdvancedReportItems)
            {
                DashboardAdvancedReportItem newItem = new DashboardAdvancedReportItem();
                dashboardReport.Layout.AdvancedReportItems.Add(newItem);
                advItem.Save(pageInfo, newItem);
            }
            foreach (var exItem in ExpressViewItems)
            {
                DashboardExpressViewItem newItem = new DashboardExpressViewItem();
                dashboardReport.Layout.ExpressViewItems.Add(newItem);
                exItem.Save(pageInfo, newItem);
            }
            foreach (var imgItem in ImageItems)
            {
                DashboardImageItem newItem = new DashboardImageItem();
                dashboardReport.Layout.ImageItems.Add(newItem);
                imgItem.Save(pageInfo, newItem);
            }
            foreach (var urlItem in UrlItems)
            {
                DashboardUrlItem newItem = new DashboardUrlItem();
                dashboardReport.Layout.UrlItems.Add(newItem);
                urlItem.Save(newItem);
            }
            foreach (var filterItem in FilterItems)
            {
                DashboardFilterItem newItem = new DashboardFilterItem();
                dashboardReport.Layout.FilterItems.Add(newItem);
                filterItem.Save(pageInfo, newItem);
            }
            foreach (var visItem in VisualizationItems)
            {
                DashboardVisualizationItem newItem = new DashboardVisualizationItem();
                dashboardReport.Layout.VisualizationItems.Add(newItem);
                visItem.Save(pageInfo, newItem);
            }
        }

        /// <summary>
        /// Flattens every tile into one list of the shared base type. The fixed order is empty,
        /// image, text, URL, filter, advanced report, express view, then visualization, which
        /// differs from the order used in storage. An empty layout returns an empty list.
        /// </summary>
        public List<ClientDashboardItem> GetAllTileModels()
        {
            List<ClientDashboardItem> items = new List<ClientDashboardItem>();

            foreach (var emptyItem in this.EmptyItems)
            {
                items.Add(emptyItem);
            }
            foreach (var imgItem in ImageItems)
            {
                items.Add(imgItem);
            }
            foreach (var textItem in TextItems)
            {
                items.Add(textItem);
            }
            foreach (var urlItem in UrlItems)
            {
                items.Add(urlItem);
            }
            foreach (var filterItem in FilterItems)
            {
                items.Add(filterItem);
            }
            foreach (var advItem in AdvancedReportItems)
            {
                items.Add(advItem);
            }
            foreach (var exItem in ExpressViewItems)
            {
                items.Add(exItem);
            }
            foreach (var visItem in VisualizationItems)
            {
                items.Add(visItem);
            }

            return items;
        }
    }

    /// <summary>
    /// Client form of the canvas settings: fit, size, background, default tile styling, grid
    /// snapping and reflow.
    /// </summary>
    public class ClientDashboardCanvasFormat
    {
        public DashboardLayoutFit CanvasFit;
        public int CanvasHeight;
        public int CanvasWidth;
        public string CanvasBackgroundColor;
        public int CanvasBackgroundOpacity;
        public bool DefaultTileHasBackground;
        public string DefaultTileBackgroundColor;
        public int DefaultTileBackgroundOpacity;
        public string DefaultTileTitleBackgroundColor;
        public int DefaultTileTitleBackgroundOpacity;
        public TileBorderFormat DefaultTileBorders;
        public bool DefaultTileHasShadows;
        public bool IsGridSnappingEnabled;
        public bool IsDashboardReflowEnabled;

        /// <summary>
        /// Only DefaultTileBorders is allocated here. The other fields keep their defaults (null
        /// strings, zero numbers, false flags) until set.
        /// </summary>
        public ClientDashboardCanvasFormat()
        {
            this.DefaultTileBorders = new TileBorderFormat();
        }

        public ClientDashboardCanvasFormat(DashboardReport dashboardReport)
        {
            CanvasFit = dashboardReport.CanvasFormat.CanvasFit;
            CanvasWidth = dashboardReport.CanvasFormat.CanvasWidth;
            CanvasHeight = dashboardReport.CanvasFormat.CanvasHeight;
            IsDashboardReflowEnabled = dashboardReport.CanvasFormat.IsDashboardReflowEnabled;
            CanvasBackgroundColor = dashboardReport.CanvasFormat.CanvasBackgroundColor;
            CanvasBackgroundOpacity = dashboardReport.CanvasFormat.CanvasBackgroundOpacity;
            DefaultTileHasBackground = dashboardReport.CanvasFormat.DefaultTileHasBackground;
            DefaultTileBackgroundColor = dashboardReport.CanvasFormat.DefaultTileBackgroundColor;
            DefaultTileBackgroundOpacity = dashboardReport.CanvasFormat.DefaultTileBackgroundOpacity;
            DefaultTileTitleBackgroundColor = dashboardReport.CanvasFormat.DefaultTileTitleBackgroundColor;
            DefaultTileTitleBackgroundOpacity = dashboardReport.CanvasFormat.DefaultTileTitleBackgroundOpacity;
            // The border settings go through TileBorderFormat.CloneFromObject in both directions.
            // The other settings are assigned field by field.
            DefaultTileBorders = TileBorderFormat.CloneFromObject(dashboardReport.CanvasFormat.DefaultTileBorders);
            DefaultTileHasShadows = dashboardReport.CanvasFormat.DefaultTileHasShadows;
            IsGridSnappingEnabled = dashboardReport.CanvasFormat.IsGridSnappingEnabled;
        }

        /// <summary>
        /// Returns a new DashboardCanvasFormat built from these fields. The dashboardReport
        /// argument is not read.
        /// </summary>
        public DashboardCanvasFormat Save(DashboardReport dashboardReport)
        {
            return new DashboardCanvasFormat
            {
                CanvasFit = CanvasFit,
                CanvasWidth = CanvasWidth,
                CanvasHeight = CanvasHeight,
                IsDashboardReflowEnabled = IsDashboardReflowEnabled,
                CanvasBackgroundColor = CanvasBackgroundColor,
                CanvasBackgroundOpacity = CanvasBackgroundOpacity,
                DefaultTileHasBackground = DefaultTileHasBackground,
                DefaultTileBackgroundColor = DefaultTileBackgroundColor,
                DefaultTileBackgroundOpacity = DefaultTileBackgroundOpacity,
                DefaultTileTitleBackgroundColor = DefaultTileTitleBackgroundColor,
                DefaultTileTitleBackgroundOpacity = DefaultTileTitleBackgroundOpacity,
                DefaultTileBorders = TileBorderFormat.CloneFromObject(DefaultTileBorders),
                DefaultTileHasShadows = DefaultTileHasShadows,
                IsGridSnappingEnabled = IsGridSnappingEnabled
            };
        }
    }

    /// <summary>
    /// Base for every client tile. It holds the id, alignment and anchoring flags, bounds and
    /// format, and provides the shared load and save steps.
    /// </summary>
    public abstract class ClientDashboardItem
    {
        public int Id;
        public bool AllowAlign;
        public bool IsAnchor;
        public bool IsAnchorable;
        public bool AllowElementInteraction;
        public DashboardTileDimensions Bounds;
        public DashboardTileFormat Format;

        public ClientDashboardItem()
        {

        }
        /// <summary>
        /// Bounds is copied only when the server item has one. Otherwise it stays null, as it does
        /// for filter tiles made by InitializeLinkingFilter.
        /// </summary>
        public ClientDashboardItem(DashboardItem item)
        {
            Id = item.Id;
            AllowAlign = item.AllowAlign;
            IsAnchor = item.IsAnchor;
            IsAnchorable = item.IsAnchorable;
            AllowElementInteraction = item.AllowElementInteraction;
            if (item.Bounds != null)
            {
                Bounds = DashboardTileDimensions.CloneFromObject(item.Bounds);
            }
            Format = DashboardTileFormat.CloneFromObject(item.Format);
        }

        /// <summary>
        /// Each subclass's Save calls this first to write the shared tile fields. A null Bounds
        /// leaves the target's Bounds as it was instead of clearing it.
        /// </summary>
        protected void SaveBase(DashboardItem reportItem)
        {
            reportItem.Id = Id;
            reportItem.AllowAlign = AllowAlign;
            reportItem.IsAnchor = IsAnchor;
            reportItem.IsAnchorable = IsAnchorable;
            reportItem.AllowElementInteraction = AllowElementInteraction;
            if (Bounds != null)
            {
                reportItem.Bounds = DashboardTileDimensions.CloneFromObject(Bounds);
            }
            reportItem.Format = DashboardTileFormat.CloneFromObject(Format);
            // The format title is passed through RemoveScriptAttacks after cloning, so the server
            // item never receives the client's title string unchanged.
            reportItem.Format.Title = Utilities.RemoveScriptAttacks(reportItem.Format.Title);
        }
    }

    /// <summary>
    /// Tile with no content of its own. Only the shared base fields round-trip.
    /// </summary>
    public class ClientDashboardEmptyItem : ClientDashboardItem
    {
        public ClientDashboardEmptyItem()
        {
        }

        public ClientDashboardEmptyItem(DashboardEmptyItem emptyItem) : base(emptyItem) { }

        public void Save(DashboardEmptyItem emptyItem)
        {
            SaveBase(emptyItem);
        }
    }

    /// <summary>
    /// Text tile that carries free text and its text formatting.
    /// </summary>
    public class ClientDashboardTextItem : ClientDashboardItem
    {
        public string Text;
        public DashboardTileTextFormatting TextSettings;

        /// <summary>
        /// Starts with empty text and new formatting, so neither field is null on a new tile.
        /// </summary>
        public ClientDashboardTextItem()
        {
            this.Text = "";
            this.TextSettings = new DashboardTileTextFormatting();
        }

        public ClientDashboardTextItem(DashboardTextItem reportTextItem) : base(reportTextItem)
        {
            // Text goes through RemoveScriptAttacks on load as well as in Save, so it is processed
            // in both directions.
            Text = Utilities.RemoveScriptAttacks(reportTextItem.Text);
            TextSettings = DashboardTileTextFormatting.CloneFromObject(reportTextItem.TextSettings);
        }

        public void Save(DashboardTextItem textItem)
        {
            SaveBase(textItem);
            textItem.Text = Utilities.RemoveScriptAttacks(Text);
            textItem.TextSettings = DashboardTileTextFormatting.CloneFromObject(TextSettings);
        }
    }

    /// <summary>
    /// Tile that shows a stored report. It carries display options, a reload interval, UDF data,
    /// and the filter and parameter values and prompts for that report.
    /// </summary>
    public class ClientDashboardAdvancedReportItem : ClientDashboardItem
    {
        public string ReportName;
        public string TitleText;
        public bool AllowSearching;
        public bool AllowScrolling;
        public bool DesignSuppressExecution;
        public bool AutoSizeExecution;
        public int ReloadInterval;
        public string UdfData;
        public string ParentId;

        public ClientCompositeFilterValueCollection FilterValues;
        public ClientCompositeParameterValueCollection ParameterValues;
        public ClientCompositeFilterPromptCollection FilterPrompts;
        public ClientCompositeParameterPromptCollection ParameterPrompts;

        /// <summary>
        /// Defaults for a new tile: scrolling and auto-size on, searching and suppressed execution
        /// off, reload interval 0, empty strings, and empty filter and parameter collections.
        /// </summary>
        public ClientDashboardAdvancedReportItem()
        {
            this.ReportName = "";
            this.TitleText = "";
            this.AllowSearching = false;
            this.AllowScrolling = true;
            this.DesignSuppressExecution = false;
            this.AutoSizeExecution = true;
            this.ReloadInterval = 0;
            this.UdfData = "";
            this.ParentId = "";
            this.FilterValues = new ClientCompositeFilterValueCollection();
            this.ParameterValues = new ClientCompositeParameterValueCollection();
            this.FilterPrompts = new ClientCompositeFilterPromptCollection();
            this.ParameterPrompts = new ClientCompositeParameterPromptCollection();
        }

        public ClientDashboardAdvancedReportItem(PageInfo pageInfo, DashboardAdvancedReportItem advancedReportItem, DashboardReport dashboardReport) : base(advancedReportItem)
        {
            this.ReportName = advancedReportItem.Report;
            this.TitleText = advancedReportItem.TitleText;
            this.AllowSearching = advancedReportItem.AllowSearching;
            this.AllowScrolling = advancedReportItem.AllowScrolling;
            this.DesignSuppressExecution = advancedReportItem.DesignSuppressExecution;
            this.AutoSizeExecution = advancedReportItem.AutoSizeExecution;
            this.ReloadInterval = advancedReportItem.ReloadInterval;
            this.UdfData = advancedReportItem.UdfData;
            // ParentId is taken from the dashboard's Id, not from the server item. Save does not
            // write it back.
            this.ParentId = dashboardReport.Id;

            FilterValues = new ClientCompositeFilterValueCollection(pageInfo, advancedReportItem.FilterValues);
            ParameterValues = new ClientCompositeParameterValueCollection(pageInfo, advancedReportItem.ParameterValues);
            FilterPrompts = new ClientCompositeFilterPromptCollection(advancedReportItem.FilterPrompts);
            ParameterPrompts = new ClientCompositeParameterPromptCollection(advancedReportItem.ParameterPrompts);
        }

        /// <summary>
        /// Writes the shared fields through SaveBase, then the report settings. ReportName is
        /// stored as Report.
        /// </summary>
        public void Save(PageInfo pageInfo, DashboardAdvancedReportItem advItem)
        {
            SaveBase(advItem);
            advItem.Report = this.ReportName;
            advItem.TitleText = Utilities.RemoveScriptAttacks(TitleText);
            advItem.AllowSearching = this.AllowSearching;
            advItem.AllowScrolling = this.AllowScrolling;
            advItem.DesignSuppressExecution = this.DesignSuppressExecution;
            advItem.AutoSizeExecution = this.AutoSizeExecution;
            advItem.ReloadInterval = this.ReloadInterval;
            advItem.UdfData = this.UdfData;

            // Each collection builds its own server form. FilterPrompts.Save takes pageInfo, while
            // ParameterPrompts.Save takes no arguments.
            advItem.FilterValues = this.FilterValues.Save(pageInfo);
            advItem.ParameterValues = this.ParameterValues.Save(pageInfo);
            advItem.FilterPrompts = this.FilterPrompts.Save(pageInfo);
            advItem.ParameterPrompts = this.ParameterPrompts.Save();
        }
    }
}
