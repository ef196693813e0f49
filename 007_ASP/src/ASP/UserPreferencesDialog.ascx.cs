/*
 * Builds the fixed child-control tree of a user-preferences dialog when the framework initializes
 * it. FrameworkInitialize calls __BuildControlTree, which places a single MainDiv holding a tab
 * control. __BuildControlUserPreferencesTabs feeds that control four tabs in order: General, with
 * a dashboard checkbox; Startup Reports, whose splitter pairs a report tree and add button with a
 * grid; User Reports, with a second grid; and the tab returned by BuildTutorialsTab. The builders
 * run depth-first. Each one calls the builders of its children, appends them between literal
 * markup, and stores named parts in members so the dialog's other code can reach them.
 */
namespace ASP {
    using System.Web;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.Security;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using WebReports;
    using WebReports.Api;
    using WebReports.Api.Widgets;
    using WebReports.UI.Controls;


    public partial class userpreferencesdialog_ascx : WebReports.UI.Controls.UserPreferencesDialog {

        /// <summary>
        /// Casts the request's profile. A null profile stays null, while a profile of another type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Same cast for the application object: it throws if the running application instance is
        /// not a global_asax.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public userpreferencesdialog_ascx() {
            // Relative URLs inside this control resolve against the folder of this path, which is
            // the application root.
            this.AppRelativeVirtualPath = "~/UserPreferencesDialog.ascx";
            if ((global::ASP.userpreferencesdialog_ascx.__initialized == false)) {
                    global::ASP.userpreferencesdialog_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Fixed explanatory text shown at the top of the General tab. It is stored in a member so
        /// its content can be replaced later.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUserPreferencesGeneralDescription() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.UserPreferencesGeneralDescription = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferencesGeneralDescription";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrFullWidth");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Change general user settings."));
            return @__ctrl;
        }
        
        /// <summary>
        /// The legend gets an ID and class but no inner text here. Its caption is left empty in
        /// this builder.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUserPreferenceDashboardFieldsetLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.UserPreferenceDashboardFieldsetLbl = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferenceDashboardFieldsetLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLegend2");
            return @__ctrl;
        }
        
        /// <summary>
        /// The label is likewise built without text. It ties to the checkbox only through its for
        /// attribute.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUserPreferenceDashboardPromptKeywordByDefaultLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.UserPreferenceDashboardPromptKeywordByDefaultLbl = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferenceDashboardPromptKeywordByDefaultLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("for", "DashboardPromptKeywordByDefaultCB");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the General tab with key "general". It sets no Selected flag and gets no member,
        /// so after construction it is reachable only through the tab control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control2() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferencesGeneralTab";
            @__ctrl.Key = "general";
            @__ctrl.Name = "General";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "UserPreferencesGeneralTab");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrUserPreferenceTabDescription\">\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlUserPreferencesGeneralDescription();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrUserPreferenceTabContent wrDialogForm\">\r\n"
                            + "                <fieldset>\r\n\t\t\t        "));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlUserPreferenceDashboardFieldsetLbl();
            @__parser.AddParsedSubObject(__ctrl2);
            // The checkbox is literal markup, not a server control, so no server member holds its
            // state. Its checked value has to be read or set on the client.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                    <input id=\"DashboardPromptKeywordByDefaultCB\" type=\"checkbox" +
                            "\" />\r\n                    "));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlUserPreferenceDashboardPromptKeywordByDefaultLbl();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                </fieldset>\r\n\t\t\t</div>\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Fixed description for the Startup Reports tab, stored in a member like the other tab
        /// descriptions.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUserPreferencesStartupReportsDescription() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.UserPreferencesStartupReportsDescription = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferencesStartupReportsDescription";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrFullWidth");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Reports assigned as a startup report are executed whenever the application " +
                            "is entered."));
            return @__ctrl;
        }
        
        /// <summary>
        /// The report tree is created with ReportFoldersDisabled set to true.
        /// InitializeAsUserControl runs first so the nested control has built its own children
        /// before its properties are assigned.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.reportsctrl_ascx __BuildControlReportsCtrl() {
            global::ASP.reportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportsctrl_ascx();
            this.ReportsCtrl = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportsCtrl";
            @__ctrl.ReportFoldersDisabled = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// The image button that sits under the report tree in the left splitter pane. It uses the
        /// Add2.png image and the wrDialogAddButton class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.AddBtn = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            @__ctrl.CssClass = "wrDialogAddButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        /// <summary>
        /// Left pane of the startup splitter: the report tree wrapped in a wrDialogTreeContainer
        /// div, followed by AddBtn, so the button renders below the tree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control4() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.CssClass = "wrStartupReportsLeftPane";
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t\t\t\t\t" +
                            "\t"));
            global::ASP.reportsctrl_ascx __ctrl1 = this.__BuildControlReportsCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t"));
            global::ASP.imagebtn_ascx __ctrl2 = this.__BuildControlAddBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Grid for the startup list. DefaultRowHeight is 17, the same value used for
        /// UserReportsGrid.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.gridctrl_ascx __BuildControlStartupReportsGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.StartupReportsGrid = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "StartupReportsGrid";
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        /// <summary>
        /// The right splitter pane holds only StartupReportsGrid, surrounded by whitespace
        /// literals.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control5() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::ASP.gridctrl_ascx __ctrl1 = this.__BuildControlStartupReportsGrid();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.splitterctrl_ascx __BuildControlStartupReportsSplitter() {
            global::ASP.splitterctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.splitterctrl_ascx();
            this.StartupReportsSplitter = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "StartupReportsSplitter";
            global::WebReports.UI.Controls.SplitterPane __ctrl1 = this.__BuildControl__control4();
            // Both panes go through the same SplitterPaneContent property, the tree-and-button
            // pane first and the grid pane second. Reordering these assignments changes which pane
            // is handed over first.
            @__ctrl.SplitterPaneContent = __ctrl1;
            global::WebReports.UI.Controls.SplitterPane __ctrl2 = this.__BuildControl__control5();
            @__ctrl.SplitterPaneContent = __ctrl2;
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the Startup Reports tab with key "startup". Its content is the description span
        /// above the two-pane splitter.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control3() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferencesStartupReportsTab";
            @__ctrl.Key = "startup";
            @__ctrl.Name = "Startup Reports";
            // Of the three tabs built in this class, only this one sets Selected, so it is the tab
            // marked as chosen when the dialog first renders.
            @__ctrl.Selected = true;
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "UserPreferencesStartupReportsTab");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrUserPreferenceTabDescription\">\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlUserPreferencesStartupReportsDescription();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrUserPreferenceTabContent\">\r\n\t\t\t\t"));
            global::ASP.splitterctrl_ascx __ctrl2 = this.__BuildControlStartupReportsSplitter();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Fixed description for the User Reports tab.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUserPreferencesUserReportsDescription() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.UserPreferencesUserReportsDescription = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferencesUserReportsDescription";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrFullWidth");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Reports that have user adjustments saved on top of them."));
            return @__ctrl;
        }
        
        /// <summary>
        /// Grid for reports carrying saved user adjustments. It is configured like
        /// StartupReportsGrid, with row height 17.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.gridctrl_ascx __BuildControlUserReportsGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.UserReportsGrid = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UserReportsGrid";
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the User Reports tab with key "user". It holds only the description and
        /// UserReportsGrid, with no splitter.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control6() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "UserPreferencesUserReportsTab";
            @__ctrl.Key = "user";
            @__ctrl.Name = "User Reports";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "UserPreferencesUserReportsTab");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrUserPreferenceTabDescription\">\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlUserPreferencesUserReportsDescription();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrUserPreferenceTabContent\">\r\n\t\t\t\t"));
            global::ASP.gridctrl_ascx __ctrl2 = this.__BuildControlUserReportsGrid();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the tab control and hands it tabs one at a time through the TabItem property.
        /// The order of the assignments below is the order in which they are supplied: general,
        /// startup, user, then tutorials.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.tabctrl_ascx __BuildControlUserPreferencesTabs() {
            global::ASP.tabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.tabctrl_ascx();
            this.UserPreferencesTabs = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UserPreferencesTabs";
            global::WebReports.UI.Controls.TabItem __ctrl1 = this.__BuildControl__control2();
            @__ctrl.TabItem = __ctrl1;
            global::WebReports.UI.Controls.TabItem __ctrl2 = this.__BuildControl__control3();
            @__ctrl.TabItem = __ctrl2;
            global::WebReports.UI.Controls.TabItem __ctrl3 = this.__BuildControl__control6();
            @__ctrl.TabItem = __ctrl3;
            // The fourth tab comes from BuildTutorialsTab rather than from a builder in this
            // class, and it is supplied last.
            @__ctrl.TabItem = this.BuildTutorialsTab();
            return @__ctrl;
        }
        
        /// <summary>
        /// The outer dialog container, with the wrDialogMainDiv class. Its only server child is the
        /// tab control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "MainDiv";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::ASP.tabctrl_ascx __ctrl1 = this.__BuildControlUserPreferencesTabs();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.userpreferencesdialog_ascx __ctrl) {
// Every child inherits the disabled view state, including the grids, the report tree and the tab
// control. Anything set in code must be reapplied on each request to survive a postback.
this.EnableViewState = false;

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        /// Runs before the Init events. The base call comes first, then the whole tree is built, so
        /// members such as ReportsCtrl and the two grids exist before any lifecycle handler reads
        /// them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
