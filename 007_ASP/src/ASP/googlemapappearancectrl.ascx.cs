/*
 * Builds the server-side control tree for an appearance dialog: one MainDiv holding two fieldsets,
 * the first for metric colors and the second for metric levels and drop pins. FrameworkInitialize
 * calls __BuildControlTree, which calls __BuildControlMainDiv. That method calls each small
 * builder in turn and interleaves its result with literal HTML, so call order equals render order.
 * Each builder creates one control, stores it in an inherited field, sets its ID and attributes,
 * and returns it. Elements written inside literal strings, such as both select lists, exist only
 * as markup and have no server object.
 */
namespace ASP {
    
    
    /// <summary>
    /// googlemapappearancectrl_ascx 的Class
    /// </summary>
    public class googlemapappearancectrl_ascx : WebReports.UI.Controls.GoogleMapAppearanceCtrl {
        
        private static bool __initialized;
        
        /// <summary>
        /// googlemapappearancectrl_ascx 构造器
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public googlemapappearancectrl_ascx() {
            // Set on every construction. The static flag turns true on the first construction and
            // stays true for all later instances in the same AppDomain.
            this.AppRelativeVirtualPath = "~/GoogleMapAppearanceCtrl.ascx";
            if ((global::ASP.googlemapappearancectrl_ascx.__initialized == false)) {
                global::ASP.googlemapappearancectrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Profile 属性。
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // Casts the current request's profile; a profile that is not a DefaultProfile
                // makes the cast throw InvalidCastException. Nothing is cached, so each read
                // repeats the lookup.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance 属性。
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Casts the running HttpApplication to global_asax; an application of any other
                // type makes the cast throw.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }



        
        /// <summary>
        /// BuildControlGoogleMapPrimaryMetricColorLbl 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGoogleMapPrimaryMetricColorLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            // A legend element with literal text. __BuildControlMainDiv adds it right after the
            // literal that opens the first fieldset, so it becomes that fieldset's caption.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.GoogleMapPrimaryMetricColorLbl = @__ctrl;
            @__ctrl.ID = "GoogleMapPrimaryMetricColorLbl";
            // The class attribute renders verbatim. Both legends in this class share
            // wrGoogleMapLegend, so one style rule covers both.
            @__ctrl.Attributes["class"] = "wrGoogleMapLegend";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The caption is a child LiteralControl, so "Primary Metric Colors" renders between
            // the legend tags rather than as an attribute.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Primary Metric Colors"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceSelectTree 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.treectrl_ascx __BuildControlGoogleMapAppearanceSelectTree() {
            global::ASP.treectrl_ascx @__ctrl;
            
            @__ctrl = new global::ASP.treectrl_ascx();
            // Each tree and dropdown builder follows the same order. It stores the control in the
            // inherited field, calls InitializeAsUserControl with the hosting page so the nested
            // control runs its own setup, and then sets the ID that names it within this user
            // control.
            this.GoogleMapAppearanceSelectTree = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapAppearanceSelectTree";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceThemeSelectTree 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.treectrl_ascx __BuildControlGoogleMapAppearanceThemeSelectTree() {
            global::ASP.treectrl_ascx @__ctrl;
            
            @__ctrl = new global::ASP.treectrl_ascx();
            // The second tree. __BuildControlMainDiv places it inside the
            // GoogleMapAppearanceThemeContainer div in the second side-by-side column, beside the
            // first tree.
            this.GoogleMapAppearanceThemeSelectTree = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapAppearanceThemeSelectTree";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearancePiecewiseCellValueIDs 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.datadropdownctrl_ascx __BuildControlGoogleMapAppearancePiecewiseCellValueIDs() {
            global::ASP.datadropdownctrl_ascx @__ctrl;
            
            @__ctrl = new global::ASP.datadropdownctrl_ascx();
            // This dropdown ends up inside the piecewise container, which the markup gives style
            // display:none. It therefore starts hidden along with that container.
            this.GoogleMapAppearancePiecewiseCellValueIDs = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapAppearancePiecewiseCellValueIDs";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapDrillLevelsLbl 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGoogleMapDrillLevelsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            // Same shape as the primary-color legend. It is added right after the literal that
            // opens the second fieldset, so it becomes that fieldset's caption, with the text
            // "Metric Levels".
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.GoogleMapDrillLevelsLbl = @__ctrl;
            @__ctrl.ID = "GoogleMapDrillLevelsLbl";
            @__ctrl.Attributes["class"] = "wrGoogleMapLegend";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Metric Levels"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceMetricLevelInfo 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlGoogleMapAppearanceMetricLevelInfo() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.GoogleMapAppearanceMetricLevelInfo = @__ctrl;
            @__ctrl.ID = "GoogleMapAppearanceMetricLevelInfo";
            @__ctrl.Attributes["class"] = "wrGoogleMapAppearanceMetricLevelInfo";
            // Shares its Src with GoogleMapAppearanceShowDropPins; only the ID and class attribute
            // tell the two images apart.
            @__ctrl.Src = "Images/DiscoveryObjectInfoNeeded.png";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceDrillAllLevelsCB 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlGoogleMapAppearanceDrillAllLevelsCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.GoogleMapAppearanceDrillAllLevelsCB = @__ctrl;
            // The five level-checkbox builders differ only in field and ID. All of them share the
            // wrInlineCheckbox class, and none sets Checked here.
            @__ctrl.Attributes["type"] = "checkbox";
            @__ctrl.ID = "GoogleMapAppearanceDrillAllLevelsCB";
            @__ctrl.Attributes["class"] = "wrInlineCheckbox";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceDrillCountryLevelCB 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlGoogleMapAppearanceDrillCountryLevelCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // The country checkbox goes into its own container div, right after the All Levels
            // checkbox and its label in the same select container. State, county and zipcode
            // follow the same pattern.
            this.GoogleMapAppearanceDrillCountryLevelCB = @__ctrl;
            @__ctrl.Attributes["type"] = "checkbox";
            @__ctrl.ID = "GoogleMapAppearanceDrillCountryLevelCB";
            @__ctrl.Attributes["class"] = "wrInlineCheckbox";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceDrillStateLevelCB 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlGoogleMapAppearanceDrillStateLevelCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Added to the tree after the country container closes; its "State Level" label
            // follows in the next literal.
            this.GoogleMapAppearanceDrillStateLevelCB = @__ctrl;
            @__ctrl.Attributes["type"] = "checkbox";
            @__ctrl.ID = "GoogleMapAppearanceDrillStateLevelCB";
            @__ctrl.Attributes["class"] = "wrInlineCheckbox";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceDrillCountyLevelCB 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlGoogleMapAppearanceDrillCountyLevelCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Added after the state container closes; its "County Level" label follows in the next
            // literal.
            this.GoogleMapAppearanceDrillCountyLevelCB = @__ctrl;
            @__ctrl.Attributes["type"] = "checkbox";
            @__ctrl.ID = "GoogleMapAppearanceDrillCountyLevelCB";
            @__ctrl.Attributes["class"] = "wrInlineCheckbox";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceDrillZipcodeLevelCB 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlGoogleMapAppearanceDrillZipcodeLevelCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // The last checkbox in the level list; its "Zipcode Level" label and the closing tags
            // of all level containers come in the next literal.
            this.GoogleMapAppearanceDrillZipcodeLevelCB = @__ctrl;
            @__ctrl.Attributes["type"] = "checkbox";
            @__ctrl.ID = "GoogleMapAppearanceDrillZipcodeLevelCB";
            @__ctrl.Attributes["class"] = "wrInlineCheckbox";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceShowDropPins 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlGoogleMapAppearanceShowDropPins() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            // Placed right after the drop-pin select in the drop-pins container, and before the
            // message div.
            this.GoogleMapAppearanceShowDropPins = @__ctrl;
            @__ctrl.ID = "GoogleMapAppearanceShowDropPins";
            @__ctrl.Attributes["class"] = "wrGoogleMapAppearanceShowDropPins";
            @__ctrl.Src = "Images/DiscoveryObjectInfoNeeded.png";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlGoogleMapAppearanceDropPinsMsg 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGoogleMapAppearanceDropPinsMsg() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            // A plain div whose only child is the fixed message text; it is the last control in
            // the drop-pins container.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.GoogleMapAppearanceDropPinsMsg = @__ctrl;
            @__ctrl.ID = "GoogleMapAppearanceDropPinsMsg";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Only available when mapping street addresses, latitude/longitude points, and/or cities."));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlMainDiv 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // This is the root returned to __BuildControlTree. Every other control in this class
            // is added beneath it, so it is the only direct child of this user control.
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl.Attributes["class"] = "wrDialogForm";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the first fieldset, and the legend added next becomes its caption. MainDiv's
            // own class wrDialogForm is an attribute, not part of this literal.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<fieldset class=\"wrDialogFormFieldSet\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlGoogleMapPrimaryMetricColorLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            // A literal may open tags that a later literal closes, so a control added between them
            // renders inside those tags. Moving, removing or splitting AddParsedSubObject calls
            // changes the nesting of the rendered HTML.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t"));
            global::ASP.treectrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlGoogleMapAppearanceSelectTree();
            @__parser.AddParsedSubObject(@__ctrl2);
            // Closes the first tree's column and opens the second column plus the theme container;
            // the theme tree added next lands inside both.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t<div id=\"GoogleMapAppearanceThemeContainer\">\r\n\t\t\t\t"));
            global::ASP.treectrl_ascx @__ctrl3;
            @__ctrl3 = this.__BuildControlGoogleMapAppearanceThemeSelectTree();
            @__parser.AddParsedSubObject(@__ctrl3);
            // Closes the theme container, then writes the linear and piecewise containers as plain
            // markup. The piecewise container starts with display:none, while the linear container
            // has no inline style. The color-by select offers Percentage, StaticValue and
            // CellValue.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div id=\"GoogleMapAppearanceLinearRangeContainer\" class=\"wrGoogleMapAppearanceLinearRange" +
                    "Container\">\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t<label id=\"Lin" +
                    "earStartLbl\" class=\"wrGoogleMapPickerLabel\">Begin (Min)</label>\r\n\t\t\t\t</div>\r\n\t\t\t" +
                    "\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t<div id=\"LinearStartPickerContain" +
                    "er\"></div>\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t\t<div class=\"wrDi" +
                    "alogFormSideBySideDiv\">\r\n\t\t\t\t\t<label id=\"LinearEndLbl\" class=\"wrGoogleMapPickerLabel" +
                    "\">End (Max)</label>\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t<div " +
                    "id=\"LinearEndPickerContainer\"></div>\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t\t<div id=\"GoogleMapAppearance" +
                    "PiecewiseContainer\" class=\"wrGoogleMapAppearancePiecewiseContainer\" style =\"display" +
                    ":none\">\r\n\t\t\t\t<label id=\"GoogleMapAppearancePiecewiseColorBySelectLbl\">Color By" +
                    ":</label>\r\n\t\t\t\t<select id=\"GoogleMapAppearancePiecewiseColorByDD\">\r\n\t\t\t\t\t<option value=\"" +
                    "Percentage\">Percentage</option>\r\n\t\t\t\t\t<option value=\"StaticValue\">Static Value</" +
                    "option>\r\n\t\t\t\t\t<option value=\"CellValue\">Cell Value</option>\r\n\t\t\t\t</select>\r\n\t\t\t\t<div " +
                    "id=\"GoogleMapAppearancePiecewiseSegmentsContainer\"></div>\r\n\t\t\t\t"));
            global::ASP.datadropdownctrl_ascx @__ctrl4;
            @__ctrl4 = this.__BuildControlGoogleMapAppearancePiecewiseCellValueIDs();
            // The dropdown is added while the piecewise container is still open, after the empty
            // segments div.
            @__parser.AddParsedSubObject(@__ctrl4);
            // Closes the piecewise container, the second column and the first fieldset, then opens
            // the second fieldset, whose legend comes next.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\t\t\t\t\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t</fieldset>\r\n\t<fieldset class=\"wrDialogFormF" +
                    "ieldSet\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlGoogleMapDrillLevelsLbl();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t<div class=\"wrDialogFormSideBySide" +
                    "Div wrGoogleMapAppearanceMetricLevelDiv\">\r\n\t\t\t\t<label id=\"GoogleMapAppearanceDrill" +
                    "LevelSelectLbl\" class=\"wrGoogleMapAppearanceMetricLevelLabels\">Calculate Metrics Per:" +
                    "</label>\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrDialogFormSideBySideDiv wrGoogleMapAppearanceMetricLe" +
                    "velDiv\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl6;
            // The info image sits in the second column of the "Calculate Metrics Per:" row, after
            // its label column.
            @__ctrl6 = this.__BuildControlGoogleMapAppearanceMetricLevelInfo();
            @__parser.AddParsedSubObject(@__ctrl6);
            // Opens the drill-level container and its select container; both stay open until the
            // literal after the zipcode checkbox.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\t\r\n\t\t\t</div> <br />\r\n\t\t\t<div id=\"GoogleMapAppearanceDrillLevelContainer\" class=\"wrGoogl" +
                    "eMapAppearanceDrillLevelContainer\">\t\t\t\t\r\n\t\t\t\t<div id=\"GoogleMapAppearanceDrillLevelS" +
                    "electContainer\" class=\"wrGoogleMapAppearanceDrillLevelCBContainer\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl7;
            @__ctrl7 = this.__BuildControlGoogleMapAppearanceDrillAllLevelsCB();
            @__parser.AddParsedSubObject(@__ctrl7);
            // Writes the All Levels label and opens the country container, so the country checkbox
            // added next lands inside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<label id=\"GoogleMapAppearanceDrillAllLevelsLbl\">All Levels<" +
                    "/label> <br />\r\n\t\t\t\t\t<div id=\"GoogleAppearanceCountryLevelCBContainer\" class=\"wrG" +
                    "oogleMapAppearanceDrillLevelCBContainer\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl8;
            @__ctrl8 = this.__BuildControlGoogleMapAppearanceDrillCountryLevelCB();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<label id=\"GoogleMapAppearanceDrillCountryLevelLbl\">Country Lev" +
                    "el</label> <br />\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"GoogleAppearanceStateLevelCBContainer\" cl" +
                    "ass=\"wrGoogleMapAppearanceDrillLevelCBContainer\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl9;
            @__ctrl9 = this.__BuildControlGoogleMapAppearanceDrillStateLevelCB();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<label id=\"GoogleMapAppearanceDrillStateLevelLbl\">State Level</l" +
                    "abel> <br />\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"GoogleAppearanceCountyLevelCBContainer\" class=\"wrGoo" +
                    "gleMapAppearanceDrillLevelCBContainer\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl10;
            @__ctrl10 = this.__BuildControlGoogleMapAppearanceDrillCountyLevelCB();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<label id=\"GoogleMapAppearanceDrillCountyLevelLbl\">County Leve" +
                    "l</label> <br />\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"GoogleAppearanceZipcodeLevelCBContainer\"" +
                    " class=\"wrGoogleMapAppearanceDrillLevelCBContainer\">\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl11;
            @__ctrl11 = this.__BuildControlGoogleMapAppearanceDrillZipcodeLevelCB();
            @__parser.AddParsedSubObject(@__ctrl11);
            // Closes every level container, then opens the drop-pins container with its select,
            // whose option values are the strings false and true. The info image is added next.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<label id=\"GoogleMapAppearanceDrillZipcodeLevelLbl\">Zipcode L" +
                    "evel</label> <br />\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</div>\t\t\t\r\n\t\t</div>\r\n\t\t<div" +
                    " class=\"wrDialogFormSideBySideDiv\" id=\"GoogleMapAppearanceDropPinsContainer\">\r\n\t\t\t<lab" +
                    "el id=\"GoogleMapAppearanceDropPinsSelectLbl\" class=\"wrGoogleMapAppearanceDropPinsLa" +
                    "bel\">Display Drop Pins?</label>\r\n\t\t\t<select ID = \"GoogleMapAppearanceDropPinsDD\" cl" +
                    "ass=\"wrGoogleMapAppearanceDrillLevelDropPinDD\">\r\n\t\t\t\t<option value=\"false\" class=\"wr" +
                    "ChartDataDropdownSelectOption\">No</option>\r\n\t\t\t\t<option value=\"true\" class=\"wrChart" +
                    "DataDropdownSelectOption\">Yes</option>\r\n\t\t\t</select>\t\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl12;
            @__ctrl12 = this.__BuildControlGoogleMapAppearanceShowDropPins();
            @__parser.AddParsedSubObject(@__ctrl12);
            // Only whitespace separates the image from the message div.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\t\t\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13;
            @__ctrl13 = this.__BuildControlGoogleMapAppearanceDropPinsMsg();
            @__parser.AddParsedSubObject(@__ctrl13);
            // Closes the drop-pins container and the second fieldset. MainDiv's own closing tag is
            // rendered by the HtmlGenericControl, not by any literal.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</fieldset>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlTree 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.googlemapappearancectrl_ascx __ctrl) {
            // The whole subtree is built first and then attached through IParserAccessor, which
            // adds it to this control's Controls collection.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        /// <summary>
        /// FrameworkInitialize 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs before the tree is built, so every inherited control field
            // is filled by the time FrameworkInitialize returns.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
