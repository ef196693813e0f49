/*
 * Builds an entity-and-field picker. It fills the EntitiesDD dropdown and adds one list-style
 * TreeCtrl per dropdown entry to DataFieldsDiv, with tree ids "DataFieldsTree" plus the entry's
 * position so each tree lines up with its item. Page_Load registers the script and calls LoadData,
 * which picks one source in this order: an injected Entities list, the setup entities for the
 * Metadata window, a generated parameter list for the ConditionalFormat window, or else the
 * entities of a report. In the conditional case, the chart or map info is first turned into a
 * dictionary keyed by localized labels, and a second method lists which of those labels apply;
 * each tree node then takes its data attributes from that dictionary. PageInfo, UiWindow and the
 * other setters must be assigned before load, and PageInfo before ReportName, because that setter
 * reads it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks;
using Ajax = WebReports.Ajax;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Charts;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Data Fields user control class
    /// </summary>
    public partial class DataFieldsCtrl : UserControl
    {
        /// <summary>
        /// Source of the setup entities, the active report or ExpressView, the language texts used
        /// as parameter labels and the report cells looked up by id; every load path reads it.
        /// </summary>
        private PageInfo pageInfo;
        /// <summary>
        /// Chooses the load path in LoadData and, for entity trees, the column filter used for
        /// visibility; in the report path only the Base window colours the dropdown items.
        /// </summary>
        private wrUiWindow uiWindow;
        /// <summary>
        /// Entity name and field name joined by a dot, used by the report path to preselect; when
        /// empty, LoadData selects the first dropdown item instead.
        /// </summary>
        private string defaultValue;
        /// <summary>
        /// Set only through ReportName; when non-null, its entities take priority over the active
        /// report or ExpressView in LoadDataFromReport.
        /// </summary>
        private Report report;
        /// <summary>
        /// When non-null in the ConditionalFormat window, chart parameters are built; it is checked
        /// before the map info, which is used only when this is null.
        /// </summary>
        private ConditionalChartInfo conditionalChartInfo;
        /// <summary>
        /// When set, it also marks DataFieldsDiv with the map-parameter attribute in LoadData.
        /// </summary>
        private ConditionalMapInfo conditionalMapInfo;
        /// <summary>
        /// Label-to-definition map written by the two Initialize methods and read in
        /// LoadEntitiesForConditionalFormat; its keys are the same localized texts the param-array
        /// methods return, which is what lets every lookup succeed.
        /// </summary>
        private Dictionary<string, ConditionalWidgetDictionaryDefinition> conditionalFormatDictionary;
        /// <summary>
        /// When true, entity trees leave out columns whose format data type is 10; the Sorts window
        /// turns it on while building trees.
        /// </summary>
        private bool excludeImages;

        #region "Events"

        /// <summary>
        /// page load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Register JS
            this.RegisterJavascriptResource("DataFieldsCtrl", false);

            // data
            LoadData();
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Get/Set ConditionalChartInfo
        /// </summary>
        public ConditionalChartInfo ConditionalChartInfo
        {
            get { return conditionalChartInfo; }
            set { conditionalChartInfo = value;}
        }

        public ConditionalMapInfo ConditionalMapInfo
        {
            get { return conditionalMapInfo; }
            set { conditionalMapInfo = value; }
        }

        /// <summary>
        /// Sets PageInfo object
        /// </summary>
        public PageInfo PageInfo
        {
            // Write-only; the class reads the backing field directly.
            set { pageInfo = value; }
        }

        /// <summary>
        /// UI window
        /// </summary>
        public wrUiWindow UiWindow
        {
            get { return uiWindow; }
            set { uiWindow = value; }
        }

        /// <summary>
        /// Fills the dropdown and the trees from one entity collection, chosen by priority: a
        /// report loaded through ReportName, then the active object when it is an ExpressView, then
        /// pageInfo.Report.
        /// </summary>
        private void LoadDataFromReport()
        {
            // If not report from pageInfo must be a ExpressView
            ReportEntityCollection ent;
            if (report != null)
            {
                ent = report.Entities;
            }
            else if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.ExpressView)
            {
                ent = ((ExpressView)pageInfo.ReportObjectFactory.Active).Entities;
            }
            else
            {
                ent = pageInfo.Report.Entities;
            }

            // Without a default value both stay null, so no node is preselected and no item is
            // selected here.
            string entityName = null;
            string fieldName = null;
            if (!string.IsNullOrEmpty(this.defaultValue))
            {
                // For example, "Orders.Total" gives entityName "Orders" and fieldName "Total";
                // only the first two parts are read.
                var values = Utilities.SplitString(this.defaultValue, ".");
                entityName = values[0];
                fieldName = values[1];
            }

            foreach (Entity entity in ent)
            {
                // IndexOf gives this entity's position in the collection, so tree ids here start
                // at zero and line up with the dropdown order, as in the setup path.
                int count = ent.IndexOf(entity);
                // The item value is the entity's CanFilterDropdown flag as text, not its name.
                ListItem item = new ListItem(entity.Name, entity.CanFilterDropdown.ToString());
                // Only the Base window colours items in this path; data-color repeats the colour
                // name as its own attribute next to the inline style.
                if (this.uiWindow == wrUiWindow.Base)
                {
                    item.Attributes.Add("style", String.Format("color:{0};", entity.Color.Name));
                    item.Attributes.Add("data-color", entity.Color.Name);
                }
                this.EntitiesDD.Items.Add(item);

                // Only add the particular entity along with the datafield we are setting.
                if (!string.IsNullOrEmpty(entityName) && entity.Name == entityName)
                {
                    // Only the entity named in the default value passes fieldName, so at most that
                    // tree gets a preselected node; every entity still gets a tree, which keeps
                    // ids aligned with dropdown positions.
                    this.AddEntityDataTree(entity, count, this.uiWindow, fieldName);
                }
                else
                {
                    this.AddEntityDataTree(entity, count, this.uiWindow);
                }


                // Marks the matching entity's item, because LoadData forces index 0 only when
                // defaultValue is empty.
                if (!string.IsNullOrEmpty(entityName) && entity.Name == entityName)
                {
                    item.Selected = true;
                }
            }
        }

        /// <summary>
        /// The setup path always colours the dropdown items, whatever the window, and numbers trees
        /// from zero to match the dropdown positions.
        /// </summary>
        private void LoadDataFromSetup()
        {
            int count = 0;
            // Entities come from setup data, not from a report, and no default value is applied
            // here.
            foreach (Entity entity in pageInfo.SetupData.Entities)
            {
                ListItem item = new ListItem(entity.Name, entity.CanFilterDropdown.ToString());
                item.Attributes.Add("style", String.Format("color:{0};", entity.Color.Name));
                item.Attributes.Add("data-color", entity.Color.Name);
                this.EntitiesDD.Items.Add(item);
                // The first tree is "DataFieldsTree0", matching the first dropdown position.
                AddEntityDataTree(entity, count++, uiWindow);
            }
        }

        /// <summary>
        /// A non-null list overrides every window-based path in LoadData, the ConditionalFormat
        /// path included; the getter is private.
        /// </summary>
        public List<Entity> Entities { private get; set; }
        /// <summary>
        /// Write-only; read by LoadDataFromReport for preselection and by LoadData to decide
        /// whether to force the first selection.
        /// </summary>
        public string DefaultValue { set { defaultValue = value; } }
        public string ReportName
        {
            set
            {
                // Reads pageInfo, so PageInfo must be assigned first. If the loaded object is not
                // a Report, the as-cast leaves report null and LoadDataFromReport falls back to
                // the active object or pageInfo.Report.
                var obj = pageInfo.ReportObjectFactory.LoadFromRepository(value);
                report = obj as Report;
            }
        }

        /// <summary>
        /// This is an additional filter for column dataformattype for contentmodules and filters where we shouldnt show images
        /// </summary>
        public bool ExcludeImages
        {
            private get { return excludeImages; }
            set { excludeImages = value; }
        }



        /// <summary>
        /// Simplest path: no colour styling and no preselection. count++ numbers trees from zero so
        /// their ids follow the dropdown order.
        /// </summary>
        private void LoadDataFromEntityCollection()
        {
            int count = 0;
            foreach (Entity entity in Entities)
            {
                ListItem item = new ListItem(entity.Name, entity.CanFilterDropdown.ToString());
                this.EntitiesDD.Items.Add(item);
                AddEntityDataTree(entity, count++, uiWindow);
            }
        }

        /// <summary>
        /// loads data
        /// </summary>
        private void LoadData()
        {
            // Only the dropdown is cleared here; trees are added to DataFieldsDiv by the load
            // paths.
            this.EntitiesDD.Items.Clear();

            // load data
            if (Entities != null)
            {
                // An injected list wins over the window setting, so a caller that sets Entities
                // gets entity trees even in the ConditionalFormat window.
                LoadDataFromEntityCollection();
            }
            else if (uiWindow == wrUiWindow.Metadata)
            {
                LoadDataFromSetup();
            }
            else if (uiWindow == wrUiWindow.ConditionalFormat)
            {
                // This path needs ConditionalChartInfo or ConditionalMapInfo; it produces one
                // parameter item instead of entity items.
                LoadEntitiesForConditionalFormat();
            }
            else
            {
                // Every other window, such as Base, Filters, Sorts, DynamicFilters or
                // FormulaEntities, uses the report path.
                LoadDataFromReport();
            }

            // select first entity and tree
            if (string.IsNullOrEmpty(this.defaultValue) && EntitiesDD.Items.Count > 0)
            {
                // With a default value, selection is left to the report path, which marks the
                // matching entity.
                EntitiesDD.SelectedIndex = 0;
            }

            // set [data-isconditionalchartparameters]
            if (this.ConditionalChartInfo != null)
            {
                // Empty-valued attributes act as markers on the div; both are added if both infos
                // are set.
                DataFieldsDiv.Attributes.Add("data-isconditionalchartparameters", "");
            }
            if (this.ConditionalMapInfo != null)
            {
                DataFieldsDiv.Attributes.Add("data-isconditionalmapparameters", "");
            }
        }

        #region "Conditional Chart Format Load Helper Functions"
        /// <summary>
        /// Looks up each cell id in pageInfo.Report and joins their display texts with ", "; for
        /// example, ids {3, 7} whose cells show "Region" and "Sales" give "Region, Sales", and an
        /// empty array gives "". It uses pageInfo.Report, not the report loaded through ReportName.
        /// </summary>
        private string GetDisplayTextByCellId(int[] itemArray)
        {
            string displayText = "";
            var displayTextList = new List<string>();
            if (itemArray.Length > 0)
            {
                foreach (int cellId in itemArray)
                {
                    WebReports.Api.Reports.Cell cell = pageInfo.Report.Cells.GetCellById(cellId);
                    displayTextList.Add(cell.DisplayText);
                }
                displayText = string.Join(", ", displayTextList.ToArray());
            }
            return displayText;
        }

        /// <summary>
        /// Builds the chart parameter dictionary. Several labels share one definition: Point Label,
        /// X Value and Data Label all map to "data_label" with the same text, and Point Value, Y
        /// Value and Data Value to "data_value", so whichever of them the param array lists, the
        /// node carries the same data.
        /// </summary>
        private void InitializeConditionalChartFormatData()
        {
            // load data needed for both scatter, bubble, and normal chart types
            string seriesName = string.Join(", ", this.conditionalChartInfo.seriesNames);
            // dataLabels and dataValues feed every chart type; the bubble lookups below run even
            // for other types and give "" when their arrays are empty.
            string pointLabel = GetDisplayTextByCellId(this.conditionalChartInfo.dataLabels);
            string pointValue = GetDisplayTextByCellId(this.conditionalChartInfo.dataValues);

            // load data for bubble
            string bubbleSize = GetDisplayTextByCellId(this.conditionalChartInfo.bubbleSizes);
            string bubbleLabel = GetDisplayTextByCellId(this.conditionalChartInfo.bubbleLabels);

            // load data for normal chart - series label only
            string seriesLabel = "";
            // A first legacy entry of -1 means there is no series label cell; for example, {-1}
            // leaves seriesLabel "", while {5} looks up cell 5. An empty array also leaves it "".
            if (conditionalChartInfo.seriesLegacy.Length > 0 && !this.conditionalChartInfo.seriesLegacy[0].ToString().Equals("-1"))
            {
                seriesLabel = GetDisplayTextByCellId(this.conditionalChartInfo.seriesLegacy);
            }

            // Generate Dictionary for conditional formatting parameter: { param: [ { paramText: "", displayString: "" }, { paramText: "", displayString: "" } ] }
            var paramDict = new Dictionary<string, ConditionalWidgetDictionaryDefinition>();
            // Keys are localized texts, so all ten must differ; Dictionary.Add throws on a
            // duplicate key. Series Label and Series Name share param text "series_label" but
            // carry different display strings.
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatSeriesLabel").Html, new ConditionalWidgetDictionaryDefinition("series_label", seriesLabel));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatSeriesName").Html, new ConditionalWidgetDictionaryDefinition("series_label", seriesName));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatPointLabel").Html, new ConditionalWidgetDictionaryDefinition("data_label", pointLabel));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatXValue").Html, new ConditionalWidgetDictionaryDefinition("data_label", pointLabel));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatDataLabel").Html, new ConditionalWidgetDictionaryDefinition("data_label", pointLabel));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatPointValue").Html, new ConditionalWidgetDictionaryDefinition("data_value", pointValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatYValue").Html, new ConditionalWidgetDictionaryDefinition("data_value", pointValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatDataValue").Html, new ConditionalWidgetDictionaryDefinition("data_value", pointValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatBubbleSize").Html, new ConditionalWidgetDictionaryDefinition("bubble_size", bubbleSize));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatBubbleLabel").Html, new ConditionalWidgetDictionaryDefinition("bubble_label", bubbleLabel));
            // Stored for LoadEntitiesForConditionalFormat, which looks up each label returned by
            // GetConditionalChartParamArray.
            conditionalFormatDictionary = paramDict;
        }

        /// <summary>
        /// Initializes the data displaybox
        /// Standard: Label (Choose One Displays), DataValue (Any Cell Can Be Dragged), SeriesName (Click the Add Button to Show Input)
        /// Scatter: XValue (Matching Cell Type Displays), YValue (Matching Cell Type Displays), SeriesName (Click the Add Button to Show Input)
        /// Bubble: XValue (Matching Cell Type Displays), YValue (Matching Cell Type Displays), BubbleSize (Matching Cell Type Displays), BubbleLabel (Any Cell Can Be Dragged), SeriesName (Click the Add Button to Show Input)
        /// </summary>
        /// <returns></returns>
        private string[] GetConditionalChartParamArray()
        {
            // The cast accepts any number; values other than Column, Grouped and RowMajor reach
            // the default branches below and throw.
            ChartDataMethod
                chartDM = (ChartDataMethod)conditionalChartInfo.dataMethod;

            // Conditional formatting param is based on chart data method
            bool seriesNameBool = conditionalChartInfo == null || conditionalChartInfo.seriesNames.Length < 2;
            List<string> paramList = new List<string>();

            // Any empty name also suppresses Series Name, so it is offered only with at least two
            // names, none empty; for example, {"A","B"} offers it, while {"A"} and {"A",""} do
            // not.
            foreach (string seriesName in conditionalChartInfo.seriesNames)
            {
                if (seriesName == "")
                {
                    seriesNameBool = true;
                }
            }

            // Scatter, zoomscatter and bubble charts use Y and X value labels; every other chart
            // type takes the standard branch.
            if (conditionalChartInfo.chartType == "scatter" || conditionalChartInfo.chartType == "zoomscatter" || conditionalChartInfo.chartType == "bubble")
            {
                // if scatter or bubble chart type
                switch (chartDM)
                {
                    case ChartDataMethod.Column:
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatYValue").Html);
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatXValue").Html);
                        // add 2 more parameter for bubble: "Bubble Size", "Bubble Label"
                        if (conditionalChartInfo.chartType == "bubble")
                        {
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatBubbleSize").Html);
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatBubbleLabel").Html);
                        }
                        if (!seriesNameBool)
                        {
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatSeriesName").Html);
                        }
                        break;
                    // Grouped yields the same two parameters in both branches and never offers
                    // Series Name.
                    case ChartDataMethod.Grouped:
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatPointValue").Html);
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatPointLabel").Html);
                        break;
                    // RowMajor adds Series Label unless the chart is a bubble chart, which gets
                    // Bubble Size and Bubble Label instead.
                    case ChartDataMethod.RowMajor:
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatYValue").Html);
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatXValue").Html);
                        // add 2 more parameter for bubble: "Bubble Size", "Bubble Label"; or 1 parameter is series label
                        if (conditionalChartInfo.chartType == "bubble")
                        {
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatBubbleSize").Html);
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatBubbleLabel").Html);
                        }
                        else
                        {
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatSeriesLabel").Html);
                        }
                        if (!seriesNameBool)
                        {
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatSeriesName").Html);
                        }
                        break;
                    default:
                        throw new Exception("Error: Unrecognized DataMethod: " + chartDM.ToString());
                }
            }
            else
            {
                // if standard chart type
                switch (chartDM)
                {
                    // Standard Column gives Data Label and Data Value, plus Series Name only under
                    // the rule above.
                    case ChartDataMethod.Column:
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatDataLabel").Html);
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatDataValue").Html);
                        if (!seriesNameBool)
                        {
                            paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatSeriesName").Html);
                        }
                        break;
                    case ChartDataMethod.Grouped:
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatPointValue").Html);
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatPointLabel").Html);
                        break;
                    // Standard RowMajor always adds Series Label and never Series Name, whatever
                    // seriesNameBool holds.
                    case ChartDataMethod.RowMajor:
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatDataLabel").Html);
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatDataValue").Html);
                        paramList.Add(pageInfo.LanguageDict.GetInfo("ChartWizardConditionalChartFormatSeriesLabel").Html);
                        break;
                    default:
                        throw new Exception("Error: Unrecognized DataMethod: " + chartDM.ToString());
                }
            }

            // List order becomes the order of nodes in the parameter tree.
            return paramList.ToArray();
        }

        #endregion

        #region "Conditional Map Format Load Helper Functions"

        /// <summary>
        /// Builds the map parameter dictionary. For each region type, its position in regionTypes
        /// picks the cell id at the same position in regionCellIds, so the two must be parallel; a
        /// type that is not present yields "".
        /// </summary>
        private void InitializeConditionalMapFormatData()
        {
            // load data needed for map
            int latIndex = conditionalMapInfo.regionTypes.IndexOf("latitude");
            // For example, regionTypes {"city","latitude"} with regionCellIds {12, 15} reads cell
            // 15 here and cell 12 for the city.
            string latValue = latIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[latIndex] }) : "";

            int longIndex = conditionalMapInfo.regionTypes.IndexOf("longitude");
            string longValue = longIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[longIndex] }) : "";

            // Combined types such as "latitude, longitude" and "city, admin1" are matched as whole
            // strings, separately from their parts.
            int latLongIndex = conditionalMapInfo.regionTypes.IndexOf("latitude, longitude");
            string latLongValue = latLongIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[latLongIndex] }) : "";

            int houseNumIndex = conditionalMapInfo.regionTypes.IndexOf("house number");
            string houseNumValue = houseNumIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[houseNumIndex] }) : "";

            int streetNameIndex = conditionalMapInfo.regionTypes.IndexOf("street name");
            string streetNameValue = streetNameIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[streetNameIndex] }) : "";

            int streetAddressIndex = conditionalMapInfo.regionTypes.IndexOf("street address");
            string streetAddressValue = streetAddressIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[streetAddressIndex] }) : "";

            int cityIndex = conditionalMapInfo.regionTypes.IndexOf("city");
            string cityValue = cityIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[cityIndex] }) : "";

            int admin1Index = conditionalMapInfo.regionTypes.IndexOf("admin1");
            // admin1 feeds the state entry and admin2 the county entry.
            string stateValue = admin1Index != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[admin1Index] }) : "";

            int cityAdmin1Index = conditionalMapInfo.regionTypes.IndexOf("city, admin1");
            string cityStateValue = cityAdmin1Index != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[cityAdmin1Index] }) : "";

            int zipcodeIndex = conditionalMapInfo.regionTypes.IndexOf("zipcode");
            string zipCodeValue = zipcodeIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[zipcodeIndex] }) : "";

            int admin2Index = conditionalMapInfo.regionTypes.IndexOf("admin2");
            string countyValue = admin2Index != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[admin2Index] }) : "";

            int countryIndex = conditionalMapInfo.regionTypes.IndexOf("country");
            string countryValue = countryIndex != -1 ? GetDisplayTextByCellId(new int[] { conditionalMapInfo.regionCellIds[countryIndex] }) : "";

            var metricValueList = new List<string>();
            // metricValueCellIds and metricAggTypes are read at the same index, so metricAggTypes
            // needs at least as many entries; each entry reads like "Sum: Amount".
            for (int i = 0; i < conditionalMapInfo.metricValueCellIds.Length; i++)
            {
                metricValueList.Add(conditionalMapInfo.metricAggTypes[i] + ": " + GetDisplayTextByCellId(new int[] { conditionalMapInfo.metricValueCellIds[i] }));
            }

            // Generate Dictionary for conditional formatting parameter: { param: [ { paramText: "", displayString: "" }, { paramText: "", displayString: "" } ] }
            var paramDict = new Dictionary<string, ConditionalWidgetDictionaryDefinition>();
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatLatValue").Html, new ConditionalWidgetDictionaryDefinition("lat_value", latValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatLongValue").Html, new ConditionalWidgetDictionaryDefinition("long_value", longValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatLatLongValue").Html, new ConditionalWidgetDictionaryDefinition("lat_long_value", latLongValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatHouseNumValue").Html, new ConditionalWidgetDictionaryDefinition("house_num_value", houseNumValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatStreetNameValue").Html, new ConditionalWidgetDictionaryDefinition("street_name_value", streetNameValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatStreetAddrValue").Html, new ConditionalWidgetDictionaryDefinition("street_address_value", streetAddressValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCityValue").Html, new ConditionalWidgetDictionaryDefinition("city_value", cityValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatStateValue").Html, new ConditionalWidgetDictionaryDefinition("state_value", stateValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCityStateValue").Html, new ConditionalWidgetDictionaryDefinition("city_state_value", cityStateValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatZipcodeValue").Html, new ConditionalWidgetDictionaryDefinition("zipcode_value", zipCodeValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCountyValue").Html, new ConditionalWidgetDictionaryDefinition("county_value", countyValue));
            paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCountryValue").Html, new ConditionalWidgetDictionaryDefinition("country_value", countryValue));
            // Loops over metricLabels and reads metricValueList at the same index. Numbering
            // starts at 1: a first label "Sales" with "Sum: Amount" gives key "<metric text> 1",
            // param text "metric_value_1" and display "Sales: Sum: Amount", and an empty label
            // drops the "Sales: " prefix.
            for (int i = 0; i < conditionalMapInfo.metricLabels.Length; i++)
            {
                var label = string.IsNullOrEmpty(conditionalMapInfo.metricLabels[i]) ? "" : conditionalMapInfo.metricLabels[i] + ": ";
                paramDict.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatMetricValue").Html + " " + (i + 1), new ConditionalWidgetDictionaryDefinition("metric_value_" + (i + 1), label + metricValueList[i]));
            }
            // All twelve region entries are stored even when unused; only those whose type is
            // present are listed by GetConditionalMapParamArray.
            conditionalFormatDictionary = paramDict;
        }

        /// <summary>
        /// Lists labels in a fixed order for each region type present, then one metric label per
        /// entry of metricLabels; these strings must equal the keys built in
        /// InitializeConditionalMapFormatData, and they do because both use the same language
        /// entries and numbering.
        /// </summary>
        private string[] GetConditionalMapParamArray()
        {
            var paramList = new List<string>();
            if (conditionalMapInfo.regionTypes.IndexOf("latitude") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatLatValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("longitude") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatLongValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("latitude, longitude") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatLatLongValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("house number") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatHouseNumValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("street name") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatStreetNameValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("street address") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatStreetAddrValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("city") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCityValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("admin1") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatStateValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("city, admin1") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCityStateValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("zipcode") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatZipcodeValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("admin2") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCountyValue").Html);
            }
            if (conditionalMapInfo.regionTypes.IndexOf("country") != -1)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatCountryValue").Html);
            }

            // Counts from 1 to match the "+ (i + 1)" keys built in the dictionary.
            for (int i = 1; i <= conditionalMapInfo.metricLabels.Length; i++)
            {
                paramList.Add(pageInfo.LanguageDict.GetInfo("MapWizardConditionalDropPinFormatMetricValue").Html + " " + i.ToString());
            }

            return paramList.ToArray();
        }

        #endregion

        /// <summary>
        /// Builds the conditional view as one dropdown item and one tree. Chart info is checked
        /// first, and with no chart info the map branch runs, which reads conditionalMapInfo.
        /// </summary>
        private void LoadEntitiesForConditionalFormat()
        {
            // Initialize Conditional Format Data
            if (this.ConditionalChartInfo != null)
            {
                InitializeConditionalChartFormatData();
            }
            else
            {
                InitializeConditionalMapFormatData();
            }
            

            // set entity dropdown
            ListItem item = new ListItem("Conditional Format Parameters", "true");
            // The single item sits at index 0, which matches the tree id DataFieldsTree0 below.
            this.EntitiesDD.Items.Add(item);
            item.Selected = true;

            // Tree with conditional format parameters
            string[] paramArray = this.ConditionalChartInfo != null ? GetConditionalChartParamArray() : GetConditionalMapParamArray();
            var tree = new TreeCtrl();
            tree.ID = "DataFieldsTree0";
            tree.Visible = false;
            tree.TreatAsListBox = true;
            foreach (string param in paramArray)
            {
                var newNode = new TreeNode(TreeNode.NodeType.Any);
                newNode.Html = param;
                // The indexer throws if a label were missing from the dictionary.
                // data-dataCellInfo carries the cells' display text, and data-title carries the
                // param text such as "data_value".
                newNode.Attributes["data-dataCellInfo"] = conditionalFormatDictionary[param].DisplayString;
                newNode.Attributes["data-title"] = conditionalFormatDictionary[param].ParamText;
                tree.Nodes.Add(newNode);
            }

            DataFieldsDiv.Controls.Add(tree);
        }

        /// <summary>
        /// Builds one entity's tree. Rows come from the Base data source, and each column is kept
        /// only if it passes the image filter and IsVisibleColumn for the window's filter type.
        /// </summary>
        private void AddEntityDataTree(Entity entity, int idx, wrUiWindow uiWindow, string fieldNameToSelect = null)
        {
            TreeCtrl tree = new TreeCtrl();
            tree.ID = "DataFieldsTree" + idx.ToString();
            tree.Visible = false;
            tree.TreatAsListBox = true;
            // The add-node setting is copied only into entity trees; the conditional parameter
            // tree does not set it.
            tree.IncludeAddNodeButton = this.IncludeAddNodeButton;

            // Windows not listed in the switch, such as Base or Metadata, keep the Base filter.
            Entity.ColumnTypeFilter columnType = Entity.ColumnTypeFilter.Base;
            switch (uiWindow)
            {
                case wrUiWindow.Filters:
                    columnType = Entity.ColumnTypeFilter.Filter;
                    break;

                case wrUiWindow.DynamicFilters:
                    columnType = Entity.ColumnTypeFilter.DynamicFilter;
                    break;

                case wrUiWindow.Sorts:
                    columnType = Entity.ColumnTypeFilter.Sort;
                    // This sets the control's field, so the filter stays on for this tree and for
                    // every tree built after it.
                    this.ExcludeImages = true;
                    break;

                case wrUiWindow.FormulaEntities:
                    columnType = Entity.ColumnTypeFilter.Base;
                    break;
            }

            // Always reads Base rows; the window-specific filter is applied per column through
            // IsVisibleColumn.
            var values = entity.GetDataSourceForDisplay(Entity.ColumnTypeFilter.Base);
            
            foreach (System.Data.DataRow dr in values.Rows)
            {
                EntityColumn column = new EntityColumn(this.pageInfo, entity.Name, dr);
                if (!this.ExcludeImages || column.FormatDataType != 10)
                {
                    if (entity.IsVisibleColumn(column.ActualName, false, columnType))
                    {
                        TreeNode node = new TreeNode(TreeNode.NodeType.Any);
                        node.Html = column.Name;
                        node.NodeTooltip = entity.ColumnMetadatas.GetColumnDescription(column.Name);
                        node.Attributes["data-data"] = column.ColumnData;
                        // data-type is null when the column has no metadata entry.
                        node.Attributes["data-type"] = entity.ColumnMetadatas.GetMetadata(column.Name) != null ? entity.ColumnMetadatas.GetMetadata(column.Name).ColumnType : null;
                        node.Attributes.Add("data-datatype", EntityColumn.GetDataType(column.FormatDataType));
                        // Selection matches the column's display Name, which is what the default
                        // value holds after the dot.
                        if (!string.IsNullOrEmpty(fieldNameToSelect) && fieldNameToSelect == column.Name)
                        {
                            node.Selected = true;
                        }

                        tree.Nodes.Add(node);
                    }
                }
            }

            // Trees are appended in call order, so their order in DataFieldsDiv also follows the
            // dropdown.
            DataFieldsDiv.Controls.Add(tree);
        }
        #endregion

        #region "AJAX Callbacks"

        /// <summary>
        /// loads data callback
        /// </summary>
        /// <returns></returns>
        [Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(string uiWindow)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("DataFieldsCtrl");
            DataFieldsCtrl ctrl = (DataFieldsCtrl)loader.UserControl;
            ctrl.PageInfo = pageInfo;
            // Null maps to Metadata; any other string must name a wrUiWindow member, or Enum.Parse
            // throws. PageInfo and UiWindow are set before Render is called.
            ctrl.UiWindow = uiWindow == null ? wrUiWindow.Metadata : (wrUiWindow)Enum.Parse(typeof(wrUiWindow), uiWindow);

            return loader.Render();
        }
        #endregion

        /// <summary>
        /// Public field copied into each entity tree's IncludeAddNodeButton; it defaults to true,
        /// so a caller must set it to false before load to hide the button.
        /// </summary>
        public bool IncludeAddNodeButton = true;
    }
}
