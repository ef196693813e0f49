/*
 * Builds the dynamic filters dialog as a fixed control tree. A full-size div holds a splitter. Its
 * left pane shows the data fields tree and an Add button. Its right pane shows a grid of filters
 * above an edit area for a single filter: title, type, sort direction, value format, a display
 * checkbox, the value editor and the aggregation break selector. FrameworkInitialize calls
 * BuildControlTree, which works down through the Build methods. Each method creates one control,
 * stores it in the member of the same name and returns it to its parent, so other members can
 * reach every named control once FrameworkInitialize returns. Literal controls carry the static
 * wrapper divs and the whitespace between server controls.
 */
namespace ASP {
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using WebReports.UI.Callbacks;
    using WebReports.UI.Controls;
    
    
    /// <summary>
    /// Every control member assigned below is declared outside this class, so each name and type
    /// used here must match ReportDynamicFiltersCtrl.
    /// </summary>
    public class reportdynamicfiltersctrl_ascx : ReportDynamicFiltersCtrl {
        
        public reportdynamicfiltersctrl_ascx() {
            // Sets the application-relative path that the control reports as its own location.
            AppRelativeVirtualPath = "~/ReportDynamicFiltersCtrl.ascx";
        }
        
        /// <summary>
        /// Profile property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected new global::System.Web.Profile.DefaultProfile Profile {
            // The new modifier hides the inherited member of the same name. The cast passes null
            // through and throws InvalidCastException if the context holds a profile of another
            // type.
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected new global::ASP.global_asax ApplicationInstance {
            get {
                // Same cast rule as Profile: null passes through, and a different application type
                // throws InvalidCastException.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Builds the data fields tree shown in the left pane.
        /// </summary>
        private datafieldsctrl_ascx BuildDataFieldsCtrl() {
            datafieldsctrl_ascx dataFields = new datafieldsctrl_ascx();
            DataFieldsCtrl = dataFields;
            // A user control created with new must be attached to the page with
            // InitializeAsUserControl. Every user control built in this class makes that call
            // before its ID and other properties are set.
            dataFields.InitializeAsUserControl(Page);
            dataFields.ID = "DataFieldsCtrl";
            // UiWindow is set before the control is returned, so the value is already in place
            // when the left pane adds the tree.
            dataFields.UiWindow = wrUiWindow.DynamicFilters;
            return dataFields;
        }
        
        /// <summary>
        /// Builds the button that adds a field as a dynamic filter.
        /// </summary>
        private imagebtn_ascx BuildAddBtn() {
            imagebtn_ascx addButton = new imagebtn_ascx();
            AddBtn = addButton;
            addButton.InitializeAsUserControl(Page);
            addButton.ID = "AddBtn";
            // The button gets its look from wrDialogAddButton and the Add2.png image; no click
            // handler is attached in this class.
            addButton.CssClass = "wrDialogAddButton";
            addButton.ImageName = "Add2.png";
            return addButton;
        }
        
        /// <summary>
        /// Builds the left splitter pane.
        /// </summary>
        private SplitterPane BuildLeftPane() {
            // Both panes are created with the same SplitterPaneContent argument and differ only in
            // their CSS class and content.
            SplitterPane leftPane = new SplitterPane("SplitterPaneContent");
            leftPane.CssClass = "wrSplitterDataFieldsLeftPane";
            IParserAccessor children = leftPane;
            // This literal opens a wrapper div that the literal after the tree closes. The data
            // fields tree sits inside that div, and the Add button follows outside it.
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t\t\t"));
            children.AddParsedSubObject(BuildDataFieldsCtrl());
            children.AddParsedSubObject(new LiteralControl(" <!-- [EX-5912] -->\r\n\t\t\t</div>\r\n\t\t\t"));
            children.AddParsedSubObject(BuildAddBtn());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
            return leftPane;
        }
        
        /// <summary>
        /// Builds the grid listing the dynamic filters.
        /// </summary>
        private gridctrl_ascx BuildFiltersGrid() {
            gridctrl_ascx grid = new gridctrl_ascx();
            FiltersGrid = grid;
            grid.InitializeAsUserControl(Page);
            grid.ID = "FiltersGrid";
            // Row height and row selection are set before the grid is placed in the right pane's
            // grid area.
            grid.DefaultRowHeight = 17;
            grid.RowSelectable = true;
            return grid;
        }
        
        private HtmlGenericControl BuildDynamicFiltersTitleLbl() {
            HtmlGenericControl label = new HtmlGenericControl("label");
            DynamicFiltersTitleLbl = label;
            label.ID = "DynamicFiltersTitleLbl";
            IParserAccessor children = label;
            children.AddParsedSubObject(new LiteralControl("Title"));
            return label;
        }
        
        private HtmlInputText BuildFilterTitle() {
            HtmlInputText input = new HtmlInputText();
            FilterTitle = input;
            IAttributeAccessor attributes = input;
            // The type and class attributes are written through IAttributeAccessor and render as
            // given; the class ties the input to the dialog's styling.
            attributes.SetAttribute("type", "text");
            attributes.SetAttribute("class", "wrDynamicFilterTitleFieldInput");
            input.ID = "FilterTitle";
            return input;
        }
        
        private HtmlGenericControl BuildDynamicFiltersTypeLbl() {
            HtmlGenericControl label = new HtmlGenericControl("label");
            DynamicFiltersTypeLbl = label;
            label.ID = "DynamicFiltersTypeLbl";
            IParserAccessor children = label;
            children.AddParsedSubObject(new LiteralControl("Type"));
            return label;
        }
        
        private HtmlSelect BuildTypeDD() {
            HtmlSelect select = new HtmlSelect();
            TypeDD = select;
            select.ID = "TypeDD";
            IAttributeAccessor attributes = select;
            // No options are added to this select, so it renders empty unless items are added
            // before rendering. The sort direction list shares the same two classes.
            attributes.SetAttribute("class", "wrSelect1 wrDynamicFilterDD");
            return select;
        }
        
        private HtmlGenericControl BuildDynamicFiltersSortDirectionLbl() {
            HtmlGenericControl label = new HtmlGenericControl("label");
            DynamicFiltersSortDirectionLbl = label;
            label.ID = "DynamicFiltersSortDirectionLbl";
            IParserAccessor children = label;
            children.AddParsedSubObject(new LiteralControl("Value Sort Direction"));
            return label;
        }
        
        private HtmlSelect BuildSortDirectionDD() {
            HtmlSelect select = new HtmlSelect();
            SortDirectionDD = select;
            select.ID = "SortDirectionDD";
            IAttributeAccessor attributes = select;
            attributes.SetAttribute("class", "wrSelect1 wrDynamicFilterDD");
            return select;
        }
        
        private HtmlGenericControl BuildDataFormatButton() {
            // DataFormatButton is an empty div, not a button element. Its look comes entirely from
            // wrFormatButton.
            HtmlGenericControl button = new HtmlGenericControl("div");
            DataFormatButton = button;
            button.ID = "DataFormatButton";
            IAttributeAccessor attributes = button;
            attributes.SetAttribute("class", "wrFormatButton");
            return button;
        }
        
        private HtmlGenericControl BuildDynamicFiltersFormatLbl() {
            // A span styled as wrLabel1 rather than a label element, so it is not tied to any
            // input.
            HtmlGenericControl label = new HtmlGenericControl("span");
            DynamicFiltersFormatLbl = label;
            IAttributeAccessor attributes = label;
            attributes.SetAttribute("class", "wrLabel1");
            label.ID = "DynamicFiltersFormatLbl";
            IParserAccessor children = label;
            children.AddParsedSubObject(new LiteralControl("Filter Value Format"));
            return label;
        }
        
        private HtmlInputCheckBox BuildDisplayFilterCB() {
            HtmlInputCheckBox checkBox = new HtmlInputCheckBox();
            DisplayFilterCB = checkBox;
            IAttributeAccessor attributes = checkBox;
            attributes.SetAttribute("type", "checkbox");
            checkBox.ID = "DisplayFilterCB";
            attributes.SetAttribute("class", "wrInlineCheckbox");
            return checkBox;
        }
        
        private HtmlGenericControl BuildDynamicFiltersDisplayFilterLbl() {
            HtmlGenericControl label = new HtmlGenericControl("label");
            DynamicFiltersDisplayFilterLbl = label;
            label.ID = "DynamicFiltersDisplayFilterLbl";
            IAttributeAccessor attributes = label;
            // The for attribute names DisplayFilterCB, the checkbox built just before this label
            // in the same row.
            attributes.SetAttribute("for", "DisplayFilterCB");
            IParserAccessor children = label;
            children.AddParsedSubObject(new LiteralControl("Initially Display Filter on Panel"));
            return label;
        }
        
        private HtmlGenericControl BuildDynamicFiltersValueLbl() {
            HtmlGenericControl label = new HtmlGenericControl("label");
            DynamicFiltersValueLbl = label;
            label.ID = "DynamicFiltersValueLbl";
            IParserAccessor children = label;
            children.AddParsedSubObject(new LiteralControl("Value"));
            return label;
        }
        
        private filtervalueeditctrl_ascx BuildFilterValue() {
            filtervalueeditctrl_ascx valueEdit = new filtervalueeditctrl_ascx();
            FilterValue = valueEdit;
            valueEdit.InitializeAsUserControl(Page);
            valueEdit.ID = "FilterValue";
            // The value editor shows no data dropdown button but keeps its border.
            valueEdit.ShowDataDropdownBtn = false;
            valueEdit.HideBorder = false;
            valueEdit.CssClass = "wrDynamicFilterValueFieldInput";
            return valueEdit;
        }
        
        private HtmlGenericControl BuildFilterValueContainer() {
            HtmlGenericControl container = new HtmlGenericControl("div");
            // The value row gets its own ID and member, so the Value label and the FilterValue
            // editor can be reached together as one control.
            FilterValueContainer = container;
            container.ID = "FilterValueContainer";
            IAttributeAccessor attributes = container;
            attributes.SetAttribute("class", "wrDialogFormSideBySideDiv");
            IParserAccessor children = container;
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFiltersValueLbl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildFilterValue());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t"));
            return container;
        }
        
        private HtmlGenericControl BuildDynamicFiltersBreakLbl() {
            HtmlGenericControl label = new HtmlGenericControl("label");
            DynamicFiltersBreakLbl = label;
            label.ID = "DynamicFiltersBreakLbl";
            IParserAccessor children = label;
            children.AddParsedSubObject(new LiteralControl("Calculate Value Every (Aggregation)"));
            return label;
        }
        
        private breakselectctrl_ascx BuildBreakSelectCtrl() {
            breakselectctrl_ascx breakSelect = new breakselectctrl_ascx();
            BreakSelectCtrl = breakSelect;
            breakSelect.InitializeAsUserControl(Page);
            breakSelect.ID = "BreakSelectCtrl";
            // The break selector in this dialog does not allow formulas.
            breakSelect.AllowFormulas = false;
            return breakSelect;
        }
        
        private HtmlGenericControl BuildBreakContainer() {
            HtmlGenericControl container = new HtmlGenericControl("div");
            // BreakSelectCtrl is wrapped twice. BreakContainer gives it the input styling, and
            // CalculateValueEveryContainer pairs that wrapper with its label.
            BreakContainer = container;
            container.ID = "BreakContainer";
            IAttributeAccessor attributes = container;
            attributes.SetAttribute("class", "wrDynamicFilterBreakFieldInput");
            IParserAccessor children = container;
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildBreakSelectCtrl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            return container;
        }
        
        private HtmlGenericControl BuildCalculateValueEveryContainer() {
            HtmlGenericControl container = new HtmlGenericControl("div");
            CalculateValueEveryContainer = container;
            container.ID = "CalculateValueEveryContainer";
            IAttributeAccessor attributes = container;
            attributes.SetAttribute("class", "wrDialogFormSideBySideDiv");
            IParserAccessor children = container;
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFiltersBreakLbl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildBreakContainer());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t"));
            return container;
        }
        
        /// <summary>
        /// Builds the edit area for the selected dynamic filter.
        /// </summary>
        private HtmlGenericControl BuildDynamicFilterEditContainer() {
            // Children are added in render order, forming three blocks separated by wrLineBreak
            // divs: title, type and sort direction; format button and display checkbox; value and
            // aggregation break.
            HtmlGenericControl container = new HtmlGenericControl("div");
            DynamicFilterEditContainer = container;
            IAttributeAccessor attributes = container;
            attributes.SetAttribute("class", "wrDynamicFilterEditArea wrDialogForm");
            container.ID = "DynamicFilterEditContainer";
            IParserAccessor children = container;
            // Each literal closes the divs opened by the one before it. When a control is added or
            // removed, edit the adjacent literals together so the markup stays balanced.
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t<div>\r\n\t\t\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFiltersTitleLbl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildFilterTitle());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFiltersTypeLbl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildTypeDD());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFiltersSortDirectionLbl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildSortDirectionDD());
            // DataFormatButtonContainer exists only as plain markup inside this literal, not as a
            // server control, so no member refers to it.
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</div>\r\n\r\n\t\t\t\t\t<div class=\"wrLineBreak\"></div>\r\n\r\n\t\t\t\t\t<div>\r\n\t\t\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t\t\t<div id=\"DataFormatButtonContainer\" class=\"wrFormatButtonContainer\">\r\n\t\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDataFormatButton());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFiltersFormatLbl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDisplayFilterCB());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFiltersDisplayFilterLbl());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</div>\r\n\r\n\t\t\t\t\t<div class=\"wrLineBreak\"></div>\r\n\r\n\t\t\t\t\t<div>\r\n\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildFilterValueContainer());
            children.AddParsedSubObject(new LiteralControl("\r\n\r\n\t\t\t\t\t\t"));
            children.AddParsedSubObject(BuildCalculateValueEveryContainer());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t"));
            return container;
        }
        
        /// <summary>
        /// Builds the right splitter pane.
        /// </summary>
        private SplitterPane BuildRightPane() {
            SplitterPane rightPane = new SplitterPane("SplitterPaneContent");
            rightPane.CssClass = "wrDialogRightPane";
            IParserAccessor children = rightPane;
            // Inside wrDynamicFiltersMainArea, the grid area comes first and the edit container
            // follows it.
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t<div class=\"wrDynamicFiltersMainArea\">\r\n\t\t\t\t<div class=\"wrDynamicFilterGridArea\">\r\n\t\t\t\t\t"));
            children.AddParsedSubObject(BuildFiltersGrid());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t"));
            children.AddParsedSubObject(BuildDynamicFilterEditContainer());
            children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return rightPane;
        }
        
        private splitterctrl_ascx BuildReportFiltersSplitter() {
            splitterctrl_ascx splitter = new splitterctrl_ascx();
            ReportFiltersSplitter = splitter;
            splitter.InitializeAsUserControl(Page);
            splitter.ID = "ReportFiltersSplitter";
            // Each pane is built completely, with all nested controls, before it is assigned. The
            // left pane is assigned to SplitterPaneContent first, then the right pane.
            splitter.SplitterPaneContent = BuildLeftPane();
            splitter.SplitterPaneContent = BuildRightPane();
            return splitter;
        }
        
        private HtmlGenericControl BuildMainDiv() {
            HtmlGenericControl mainDiv = new HtmlGenericControl("div");
            MainDiv = mainDiv;
            mainDiv.ID = "MainDiv";
            IAttributeAccessor attributes = mainDiv;
            // wrFillContainer is the only class on the outermost div of the dialog.
            attributes.SetAttribute("class", "wrFillContainer");
            IParserAccessor children = mainDiv;
            children.AddParsedSubObject(new LiteralControl("\r\n\t"));
            children.AddParsedSubObject(BuildReportFiltersSplitter());
            children.AddParsedSubObject(new LiteralControl("\r\n"));
            return mainDiv;
        }
        
        private void BuildControlTree() {
            // With view state off here, no view state is saved for this control or for any control
            // in its tree.
            EnableViewState = false;
            IParserAccessor children = this;
            children.AddParsedSubObject(BuildMainDiv());
            children.AddParsedSubObject(new LiteralControl("\r\n"));
        }
        
        protected override void FrameworkInitialize() {
            // The base setup finishes first; only then is the dialog's tree built.
            base.FrameworkInitialize();
            BuildControlTree();
        }
    }
}
