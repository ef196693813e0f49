/*
 * Builds the sort-fields panel: a label above a splitter. The splitter's left pane holds a
 * data-fields tree with Add and Add Formula buttons, and its right pane holds the sorts grid.
 * FrameworkInitialize disables view state and adds MainDiv, whose factory builds the label and
 * then the splitter. The splitter factory builds both panes and hands each one to the splitter
 * through SplitterPaneContent, left pane first. Named children are stored in inherited fields:
 * DataFieldsCtrl, AddBtn, AddFormulaBtn, SortsGrid and ReportSortsSplitter. The two panes have no
 * field and are reached only through the splitter.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP {
    /// <summary>
    /// reportsortsctrl_ascx
    ///Represents the UI for the Report / Sort section, which lets you select the fields to use for sorting the report.
    /// </summary>
    public class reportsortsctrl_ascx : global::WebReports.UI.Controls.ReportSortsCtrl {
        
        ///<summary>
        ///Gets the <see cref="System.Web.Profile.DefaultProfile"/> object.
        ///</summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
        // Casts the request's profile to DefaultProfile; any other profile type makes the cast
        // throw.
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
        }
        
        ///<summary>
        ///Gets the <see cref="global_asax"/> object.
        ///</summary>
        protected global::ASP.global_asax ApplicationInstance
        {
        // Casts the running application object to global_asax; any other type makes the cast
        // throw.
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
        }
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public reportsortsctrl_ascx() {
            // Ties this instance to its markup file under the application root.
            this.AppRelativeVirtualPath = "~/ReportSortsCtrl.ascx";
            if ((global::ASP.reportsortsctrl_ascx.__initialized == false)) {
                global::ASP.reportsortsctrl_ascx.__initialized = true;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportSortsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The class is set before the ID here, but both are plain property writes, so their
            // order does not change the result.
            this.ReportSortsLbl = @__ctrl;
            @__ctrl.Attributes["class"] = "wrLabel1 wrFullWidth";
            @__ctrl.ID = "ReportSortsLbl";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Select sort fields to include on report"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.datafieldsctrl_ascx __BuildControlDataFieldsCtrl() {
            global::ASP.datafieldsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.datafieldsctrl_ascx();
            this.DataFieldsCtrl = @__ctrl;
            // The data-fields control is initialized against this page before its ID is set, in
            // the same order used for every user-control child.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.AddBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            // Add and Add Formula both use the image Add2.png and differ only in ID, field and CSS
            // class.
            @__ctrl.CssClass = "wrDialogAddButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlAddFormulaBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.AddFormulaBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddFormulaBtn";
            @__ctrl.CssClass = "wrDialogAddFormulaButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control2() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            // The pane is constructed with the string SplitterPaneContent, the same name as the
            // splitter property it is later assigned to. Its CSS class marks it as the left
            // data-fields pane.
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrSplitterDataFieldsLeftPane";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The data-fields control sits inside a tree-container div. The two buttons come after
            // that div closes, so they are outside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t\t\t\t"));
            global::ASP.datafieldsctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFieldsCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t"));
            global::ASP.imagebtn_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlAddBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.imagebtn_ascx @__ctrl3;
            @__ctrl3 = this.__BuildControlAddFormulaBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.gridctrl_ascx __BuildControlSortsGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.SortsGrid = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SortsGrid";
            // The grid's DefaultRowHeight is set to 17 when the grid is created.
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control3() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            // The right pane holds only the sorts grid, surrounded by whitespace literals.
            @__ctrl.CssClass = "mainSplitterPane wrDialogGridDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlSortsGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.splitterctrl_ascx __BuildControlReportSortsSplitter() {
            global::ASP.splitterctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.splitterctrl_ascx();
            this.ReportSortsSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportSortsSplitter";
            // Both panes go to the same SplitterPaneContent property in turn: first the
            // data-fields pane, then the grid pane. That is the order in which the splitter
            // receives them.
            global::WebReports.UI.Controls.SplitterPane @__ctrl1;
            @__ctrl1 = this.__BuildControl__control2();
            @__ctrl.SplitterPaneContent = @__ctrl1;
            global::WebReports.UI.Controls.SplitterPane @__ctrl2;
            @__ctrl2 = this.__BuildControl__control3();
            @__ctrl.SplitterPaneContent = @__ctrl2;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlReportSortsLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            // This literal opens the wrDialogSplitter div around the splitter; the literal after
            // the splitter closes it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    <div class=\"wrDialogSplitter\">\r\n\t\t"));
            global::ASP.splitterctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlReportSortsSplitter();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.reportsortsctrl_ascx __ctrl) {
            // View state is off for this control and, through it, for the whole splitter subtree.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // MainDiv, with its label and splitter already attached, is the only server child
            // added here.
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base call runs first, then the tree is built before Init.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
