/*
 * Builds the fixed markup and child controls of a report-filters group tab on top of
 * ReportFiltersGroupTabCtrl, once, when ASP.NET initializes the control. FrameworkInitialize calls
 * __BuildControlTree, which asks __BuildControlMainDivGroupTab for the outer div, and that div in
 * turn calls the smaller builders in document order. The outer div holds a prompt label, a
 * two-pane splitter, a summary label and a formula paragraph. The left pane holds a data-fields
 * tree, an add button and a hidden help image; the right pane holds a grid and an edit area. Most
 * builders store the control they create in the inherited member of the same name, so the base
 * class code reaches these controls through those members after initialization.
 */
namespace ASP {
    using System.EnterpriseServices;
    using System.Web;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.SessionState;
    using System.Web.Profile;
    using WebReports.UI.Controls;
    using System.Data.SqlClient;
    using WebReports;
    
    
    /// <summary>
    /// User-control class whose behavior comes from ReportFiltersGroupTabCtrl; this class only sets
    /// its virtual path and supplies the control tree that the base class works with.
    /// </summary>
    public class reportfiltersgrouptabctrl_ascx : WebReports.UI.Controls.ReportFiltersGroupTabCtrl {
        
        /// <summary>
        /// Shared by every instance: the first constructor run sets it to true, and later
        /// constructions skip the assignment.
        /// </summary>
        private static bool @__initialized;

        [DebuggerNonUserCodeAttribute()]
        public reportfiltersgrouptabctrl_ascx() {
            // Sets the app-relative path of the .ascx markup this control stands for, so path
            // resolution works as if the control had been loaded from that file.
            base.AppRelativeVirtualPath = "~/ReportFiltersGroupTabCtrl.ascx";
            if ((global::ASP.reportfiltersgrouptabctrl_ascx.@__initialized == false)) {
                global::ASP.reportfiltersgrouptabctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Typed view of Context.Profile; the cast throws InvalidCastException if the profile
        /// object is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed view of the running application object; the cast throws InvalidCastException if
        /// Context.ApplicationInstance is not the site's global_asax type.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlReportFiltersSelectFiltersLbl() {
            HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ReportFiltersSelectFiltersLbl = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrFullWidth");
            @__ctrl.ID = "ReportFiltersSelectFiltersLbl";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Adds the prompt text as a literal child, so it renders inside the div as static
            // text.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Select filter fields to include on report"));
            return @__ctrl;
        }

        [DebuggerNonUserCodeAttribute()]
        private ASP.datafieldsctrl_ascx @__BuildControlDataFieldsGroupCtrl() {
            ASP.datafieldsctrl_ascx @__ctrl;
            @__ctrl = new ASP.datafieldsctrl_ascx();
            this.DataFieldsGroupCtrl = @__ctrl;
            // A user control created in code has to be tied to the hosting page before it is used,
            // so the page can drive its lifecycle. The ID is assigned only after this call.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsGroupCtrl";
            return @__ctrl;
        }

        [DebuggerNonUserCodeAttribute()]
        private ASP.imagebtn_ascx @__BuildControlAddBtn() {
            ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new ASP.imagebtn_ascx();
            this.AddBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            // The CSS class and image file name go to properties of imagebtn_ascx; how they are
            // rendered is decided inside that control.
            @__ctrl.CssClass = "wrDialogAddButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlFilterHelpGroupBtn() {
            HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.FilterHelpGroupBtn = @__ctrl;
            @__ctrl.ID = "FilterHelpGroupBtn";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFiltersHelpBtn");
            @__ctrl.Src = "Images/Help.png";
            @__ctrl.Alt = "";
            // The help image starts hidden and is not rendered unless code elsewhere sets Visible
            // to true.
            @__ctrl.Visible = false;
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.SplitterPane @__BuildControl__control2() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            // The constructor is passed "SplitterPaneContent", the name of the splitter property
            // that the pane is later assigned to in __BuildControlReportFiltersSplitterGroup.
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrSplitterDataFieldsLeftPane";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t\t\t\t"));
            global::ASP.datafieldsctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControlDataFieldsGroupCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t"));
            global::ASP.imagebtn_ascx @__ctrl2;
            @__ctrl2 = this.@__BuildControlAddBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            HtmlImage @__ctrl3;
            @__ctrl3 = this.@__BuildControlFilterHelpGroupBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private ASP.gridctrl_ascx @__BuildControlFiltersGroupGrid() {
            ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new ASP.gridctrl_ascx();
            this.FiltersGroupGrid = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FiltersGroupGrid";
            // Sets the grid's default row height to 17 and makes rows selectable. Both values are
            // handled by gridctrl_ascx.
            @__ctrl.DefaultRowHeight = 17;
            @__ctrl.RowSelectable = true;
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlMinMaxDD() {
            HtmlSelect @__ctrl;
            // A server-side select with no options added here; any options have to be filled in by
            // other code before it renders.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.MinMaxDD = @__ctrl;
            @__ctrl.ID = "MinMaxDD";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFiltersSelect wrFiltersEditAreaColumnTop wrInputText");
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlReportFiltersForeachLabel() {
            HtmlGenericControl @__ctrl;
            // The label starts out empty; text is added only if other code sets it at run time.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ReportFiltersForeachLabel = @__ctrl;
            @__ctrl.ID = "ReportFiltersForeachLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFullWidth wrFiltersRelativeFloatRight wrLabel1");
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlFiltersGroupDataField() {
            HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.FiltersGroupDataField = @__ctrl;
            @__ctrl.ID = "FiltersGroupDataField";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFullWidth wrFiltersRelativeMargin wrLabel1 wrStrong wrFiltersEditAreaColumnTop");
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlGroupDDDiv() {
            HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.GroupDDDiv = @__ctrl;
            @__ctrl.ID = "GroupDDDiv";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFiltersRelativeMargin wrFiltersGroupDD wrFiltersForEachDiv");
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control4() {
            HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("for", "IgnoreOtherGroupsCB");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ReportFiltersGroupFilterIgnoreOtherGroupsLabel");
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Ignore other groups"));
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlFiltersGroupEditArea() {
            HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.FiltersGroupEditArea = @__ctrl;
            @__ctrl.ID = "FiltersGroupEditArea";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrGroupFiltersEditArea");
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<div id=\"FiltersGroupLeftColumn\" class=\"wrDialogContentLeftColumn\">\r\n\t\t\t\t\t\t\t"));
            HtmlSelect @__ctrl1;
            @__ctrl1 = this.@__BuildControlMinMaxDD();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<div id =\"FiltersForEachLblDiv\" class=\"wrFiltersForEachDiv\">\r\n\t\t\t\t\t\t\t\t"));
            HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.@__BuildControlReportFiltersForeachLabel();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div id=\"FiltersGroupRightColumn\" class = \"wrDialogContentRightColumn\">\r\n\t\t\t\t\t\t\t"));
            HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.@__BuildControlFiltersGroupDataField();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
            HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.@__BuildControlGroupDDDiv();
            @__parser.AddParsedSubObject(@__ctrl4);
            // IgnoreOtherGroupsCB is written as literal HTML rather than a server control, so no
            // member refers to it. Its checked state is not available through a server-side
            // property of this class.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<div class=\"wrFiltersIgnoreOtherGroupsContainer\">\r\n\t\t\t\t\t\t\t\t<input id=\"IgnoreOtherGroupsCB\" type=\"checkbox\" class=\"wrInlineCheckbox wrFiltersIgnoreOtherGroupsCB\" />"));
            HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.@__BuildControl__control4();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t"));
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.SplitterPane @__BuildControl__control3() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrDialogRightPane";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"FiltersGroupMainDiv\" class=\"wrDialogFiltersMainSplitterDisplay\">\t\t\t\t\r\n\t\t\t\t\t<div id=\"FiltersGroupGridDiv\" class=\"wrGroupGridDiv\">\r\n\t\t\t\t\t\t"));
            ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControlFiltersGroupGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("       \t\t\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t"));
            HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.@__BuildControlFiltersGroupEditArea();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private ASP.splitterctrl_ascx @__BuildControlReportFiltersSplitterGroup() {
            ASP.splitterctrl_ascx @__ctrl;
            @__ctrl = new ASP.splitterctrl_ascx();
            this.ReportFiltersSplitterGroup = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportFiltersSplitterGroup";
            WebReports.UI.Controls.SplitterPane @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control2();
            // The same property is set twice, and how the two panes end up arranged depends on
            // that property's setter inside splitterctrl_ascx. Swapping these two assignments
            // changes which pane is passed first.
            @__ctrl.SplitterPaneContent = @__ctrl1;
            WebReports.UI.Controls.SplitterPane @__ctrl2;
            @__ctrl2 = this.@__BuildControl__control3();
            @__ctrl.SplitterPaneContent = @__ctrl2;
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlReportFiltersSummaryLabel() {
            HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ReportFiltersSummaryLabel = @__ctrl;
            @__ctrl.ID = "ReportFiltersSummaryLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrDialogFiltersSummaryLbl");
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Static placeholder text for the summary heading.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("SUMMARY"));
            return @__ctrl;
        }

        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlFilterFormula() {
            HtmlGenericControl @__ctrl;
            // Empty paragraph that holds the filter formula text. It has no children here, so its
            // content has to be set at run time.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("p");
            this.FilterFormula = @__ctrl;
            @__ctrl.ID = "FilterFormula";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFlowlabel8pt wrFilterSummaryP");
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDivGroupTab() {
            HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDivGroupTab = @__ctrl;
            @__ctrl.ID = "MainDivGroupTab";
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.@__BuildControlReportFiltersSelectFiltersLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    <div class=\"wrDialogSplitter wrDialogFilterSplitter\">\r\n\t\t"));
            ASP.splitterctrl_ascx @__ctrl2;
            @__ctrl2 = this.@__BuildControlReportFiltersSplitterGroup();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t\t"));
            HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.@__BuildControlReportFiltersSummaryLabel();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrDialogFiltersSummaryDiv wrBorderBox\">\r\n\t\t"));
            HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.@__BuildControlFilterFormula();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.reportfiltersgrouptabctrl_ascx @__ctrl) {
            // With view state off, this control and its children do not save property changes in
            // view state across postbacks. Values set at run time have to be set again on every
            // request or kept somewhere else.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.@__BuildControlMainDivGroupTab();
            System.Web.UI.IParserAccessor @__parser;
            @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }

        [DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base implementation runs first, and only then is the tree built. The child
            // controls therefore exist and the inherited members are assigned before later
            // lifecycle stages such as Init and Load run.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
