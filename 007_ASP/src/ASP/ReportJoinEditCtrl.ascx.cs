/*
 * Builds the server control tree for a join editing dialog, then hands the finished control to
 * AdminMarkup.Fields. FrameworkInitialize calls __BuildControlTree, which adds a hidden var
 * element and a main div. The main div builder adds a label and a splitter. The splitter builder
 * fills two panes: one holds the data fields tree and two add buttons, the other holds the From
 * and To grids. Each builder assigns its control to a field before configuring it, so all fields
 * are set once FrameworkInitialize returns, and OnLoad relies on that when it gives the data
 * fields tree its page info.
 */
using System.Web.UI;
using WebReports.UI.Controls;

namespace ASP {
    public class reportjoineditctrl_ascx : WebReports.UI.Controls.ReportJoinEditCtrl {
        /// <summary>
        /// Protected fields for the named children. Each is null until its builder runs during
        /// FrameworkInitialize, and then holds the instance that was added to the tree.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportJoinEditLbl;
        protected global::ASP.datafieldsctrl_ascx DataFieldsCtrl;
        protected global::ASP.imagebtn_ascx JoinEditAddFromBtn;
        protected global::ASP.imagebtn_ascx JoinEditAddToBtn;
        protected global::ASP.gridctrl_ascx JoinEditFromGrid;
        protected global::ASP.gridctrl_ascx JoinEditToGrid;
        protected global::ASP.splitterctrl_ascx ReportJoinEditSplitter;
        
        #line hidden
        
        /// <summary>
        /// Static, so one value is shared by every instance; the first constructor call sets it,
        /// and later calls find it already true.
        /// </summary>
        private static bool @__initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public reportjoineditctrl_ascx() {
            this.AppRelativeVirtualPath = "~/ReportJoinEditCtrl.ascx";
            if ((global::ASP.reportjoineditctrl_ascx.@__initialized == false)) {
                global::ASP.reportjoineditctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Typed shortcut over Context.Profile; the cast throws InvalidCastException if the profile
        /// object is not a DefaultProfile.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed shortcut over Context.ApplicationInstance; the cast throws if the running
        /// application object is not a global_asax.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControldialogJoinEdit() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // A var element rather than a div, hidden with an inline display:none style. Its only
            // content is the literal text dialogJoinEdit, which matches its ID.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("var");
            
            #line 2 "ReportJoinEditCtrl.ascx"
            // This field comes from the base class, since this class does not declare
            // dialogJoinEdit.
            this.dialogJoinEdit = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "dialogJoinEdit";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("dialogJoinEdit"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlReportJoinEditLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 7 "ReportJoinEditCtrl.ascx"
            this.ReportJoinEditLbl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.Attributes.Add("class", "wrLabel1 wrFullWidth");
            @__ctrl.ID = "ReportJoinEditLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The label text is a fixed literal, so it renders the same on every request.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Select join fields"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.datafieldsctrl_ascx @__BuildControlDataFieldsCtrl() {
            global::ASP.datafieldsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.datafieldsctrl_ascx();
            
            #line 12 "ReportJoinEditCtrl.ascx"
            this.DataFieldsCtrl = @__ctrl;
            
            #line default
            #line hidden
            // Each nested user control is attached to the hosting page with
            // InitializeAsUserControl right after creation and before its other properties are
            // set.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx @__BuildControlJoinEditAddFromBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            
            #line 25 "ReportJoinEditCtrl.ascx"
            this.JoinEditAddFromBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "JoinEditAddFromBtn";
            // Both add buttons use the same image name; they differ only by ID, JoinEditAddFromBtn
            // versus JoinEditAddToBtn.
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx @__BuildControlJoinEditAddToBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            
            #line 28 "ReportJoinEditCtrl.ascx"
            this.JoinEditAddToBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "JoinEditAddToBtn";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane @__BuildControl__control2() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            // The first pane, styled as the left pane; both panes pass the same constructor
            // string.
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            #line 10 "ReportJoinEditCtrl.ascx"
            ((global::WebReports.UI.Controls.SplitterPane)(@__ctrl)).CssClass = "wrSplitterDataFieldsLeftPane";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Raw HTML opened in one literal and closed in a later one wraps each child control.
            // These divs are plain text, not server controls, so code-behind cannot reach them by
            // ID.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t\t\t\t"));
            
            #line 12 "ReportJoinEditCtrl.ascx"
            
            // The data fields tree is built inside this pane's builder, so DataFieldsCtrl is
            // assigned while the first pane is built.
            global::ASP.datafieldsctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFieldsCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            // Closes the tree container div and opens the container that holds both add buttons,
            // From first and then To.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrFillContainer wrJoinsAdvancedContainer\">\r\n\t\t\t\t\t"));
            
            #line 25 "ReportJoinEditCtrl.ascx"
            
            global::ASP.imagebtn_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlJoinEditAddFromBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            
            #line 28 "ReportJoinEditCtrl.ascx"
            
            global::ASP.imagebtn_ascx @__ctrl3;
            @__ctrl3 = this.__BuildControlJoinEditAddToBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx @__BuildControlJoinEditFromGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            
            #line 36 "ReportJoinEditCtrl.ascx"
            this.JoinEditFromGrid = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "JoinEditFromGrid";
            // Both grids share the same default row height, which is set before the grid is added
            // to its pane.
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx @__BuildControlJoinEditToGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            
            #line 39 "ReportJoinEditCtrl.ascx"
            this.JoinEditToGrid = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "JoinEditToGrid";
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane @__BuildControl__control3() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            #line 34 "ReportJoinEditCtrl.ascx"
            ((global::WebReports.UI.Controls.SplitterPane)(@__ctrl)).CssClass = "mainSplitterPane wrDialogGridDiv";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The From grid's container div carries a fixed client-side id attribute. As literal
            // text it is emitted as written, not renamed by the naming container the way server
            // control IDs are.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"JoinEditFromContainer\" class=\"wrFullWidth wrJoinEditFromContainer\"" +
                        ">\r\n\t\t\t\t\t"));
            
            #line 36 "ReportJoinEditCtrl.ascx"
            
            global::ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlJoinEditFromGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            // The From container closes and the To container opens in the same literal, so the To
            // grid follows the From grid in the markup.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div id=\"JoinEditToContainer\" class=\"wrFullWidth wrJoinEditToCo" +
                        "ntainer\">\r\n\t\t\t\t\t"));
            
            #line 39 "ReportJoinEditCtrl.ascx"
            
            global::ASP.gridctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlJoinEditToGrid();
            @__parser.AddParsedSubObject(@__ctrl2);
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.splitterctrl_ascx @__BuildControlReportJoinEditSplitter() {
            global::ASP.splitterctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.splitterctrl_ascx();
            
            #line 45 "ReportJoinEditCtrl.ascx"
            this.ReportJoinEditSplitter = @__ctrl;
            
            #line default
            #line hidden
            // The splitter is set up as a user control on the page before its panes are built and
            // assigned.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportJoinEditSplitter";
            
            #line 48 "ReportJoinEditCtrl.ascx"
            
            global::WebReports.UI.Controls.SplitterPane @__ctrl1;
            // Panes are built and assigned to SplitterPaneContent one after the other: the data
            // fields pane first, the grids pane second. The splitter receives them in that order.
            @__ctrl1 = this.__BuildControl__control2();
            @__ctrl.SplitterPaneContent = @__ctrl1;
            
            #line default
            #line hidden
            
            #line 49 "ReportJoinEditCtrl.ascx"
            
            global::WebReports.UI.Controls.SplitterPane @__ctrl2;
            @__ctrl2 = this.__BuildControl__control3();
            @__ctrl.SplitterPaneContent = @__ctrl2;
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 6 "ReportJoinEditCtrl.ascx"
            this.MainDiv = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "MainDiv";
            // Gets the dialog class. Inside it, the label and the wrapping wrDialogSplitter div
            // come before the splitter.
            @__ctrl.Attributes.Add("class", "wrDialogMainDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            
            #line 7 "ReportJoinEditCtrl.ascx"
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlReportJoinEditLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            // The wrDialogSplitter wrapper is literal HTML whose closing tag arrives in the
            // literal after the splitter.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    <div class=\"wrDialogSplitter\">\r\n\t\t"));
            
            #line 45 "ReportJoinEditCtrl.ascx"
            
            global::ASP.splitterctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlReportJoinEditSplitter();
            @__parser.AddParsedSubObject(@__ctrl2);
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.reportjoineditctrl_ascx @__ctrl) {
            // View state is off for the whole dialog, which covers the grids and buttons built
            // below.
            @__ctrl.EnableViewState = false;
            
            #line 2 "ReportJoinEditCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            // The hidden var element is added first and the main div second, each followed by a
            // newline literal.
            @__ctrl1 = this.__BuildControldialogJoinEdit();
            System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            
            #line 3 "ReportJoinEditCtrl.ascx"
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlMainDiv();
            @__parser.AddParsedSubObject(@__ctrl2);
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The tree is built after base initialization, so every field is assigned before
            // AdminMarkup.Fields runs.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
            // Called with this instance and the base control type, only after __BuildControlTree
            // has set all the child fields.
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ReportJoinEditCtrl));
        }
        
        /// <summary>The data fields tree, which the code-behind does not know, gets the session before it loads.</summary>
        protected override void OnLoad(global::System.EventArgs e) {
            // base.OnLoad raises the Load event first, so Load handlers run before
            // DataFieldsCtrl.PageInfo is assigned here.
            base.OnLoad(e);
            // DataFieldsCtrl is non-null here because FrameworkInitialize built the tree before
            // the Load stage.
            this.DataFieldsCtrl.PageInfo = global::WebReports.Api.Common.SessionVar.GetPageInfo(true);
        }
    }
}
