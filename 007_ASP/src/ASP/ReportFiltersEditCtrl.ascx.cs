/*
 * Builds the fixed child-control tree of a report-filter editing control when the framework
 * initializes it. FrameworkInitialize calls __BuildControlTree, which appends three sibling blocks
 * in this order. The first is a div holding MainEditCtrl. The second is a div with an "And" label
 * followed by a wrapper div holding BetweenEditCtrl. The third is a div whose table sets the
 * OneofLB list box beside stacked add and delete images. Most builders both return their control
 * and store it in a member, so other code reaches each part by name rather than by walking
 * Controls.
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


    public class reportfilterseditctrl_ascx : WebReports.UI.Controls.ReportFiltersEditCtrl {
        /// <summary>
        /// Only the delete image is declared in this class. The other members the builders assign,
        /// such as MainEditCtrl, OneofLB and ReportFiltersOneOfAddBtn, are not declared here, so
        /// they come from the base class.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlImage ReportFiltersOneOfDeleteBtn;

        /// <summary>
        /// Casts the current request's profile. A null profile stays null, while a profile of any
        /// other type makes the cast throw InvalidCastException.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Same cast pattern for the application object: it throws if the running application
        /// instance is not a global_asax.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public reportfilterseditctrl_ascx() {
            // Relative URLs in this control, such as the image sources below, resolve against the
            // folder of this path, which is the application root.
            this.AppRelativeVirtualPath = "~/ReportFiltersEditCtrl.ascx";
            if ((global::ASP.reportfilterseditctrl_ascx.__initialized == false)) {
                    global::ASP.reportfilterseditctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Creates the first nested edit control and stores it in MainEditCtrl.
        /// InitializeAsUserControl runs against the host page so the nested control builds its own
        /// children before its Id is set and it is handed back to __BuildControlEditCtrl1Div.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.editctrl_ascx __BuildControlMainEditCtrl() {
            global::ASP.editctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.editctrl_ascx();
            this.MainEditCtrl = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.Id = "MainEditCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEditCtrl1Div() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.EditCtrl1Div = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "EditCtrl1Div";
            // The literal whitespace children only reproduce the markup's spacing around the
            // nested control in the rendered HTML.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::ASP.editctrl_ascx __ctrl1 = this.__BuildControlMainEditCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("       \t\t\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds a label with the fixed text "And" that renders ahead of the second edit control
        /// inside EditCtrl2Div. Nothing here sets its visibility.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportFiltersAnd() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ReportFiltersAnd = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "ReportFiltersAnd";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrEditCtrl2FiltersAnd");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("And"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Same pattern as __BuildControlMainEditCtrl, but this builds a separate instance stored
        /// in BetweenEditCtrl.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.editctrl_ascx __BuildControlBetweenEditCtrl() {
            global::ASP.editctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.editctrl_ascx();
            this.BetweenEditCtrl = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.Id = "BetweenEditCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// This inner wrapper gets no ID and no member, so code can reach it only through
        /// EditCtrl2Div.Controls. It shares the wrFiltersEditCtrl2 class with its parent.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFiltersEditCtrl2");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.editctrl_ascx __ctrl1 = this.__BuildControlBetweenEditCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("  \t\t\r\n\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEditCtrl2Div() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.EditCtrl2Div = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "EditCtrl2Div";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFiltersEditCtrl2 wrFiltersEditCtrlWrapper");
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            // The label is appended before the wrapper, so "And" renders ahead of BetweenEditCtrl.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlReportFiltersAnd();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControl__control2();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.ListBox __BuildControlOneofLB() {
            global::System.Web.UI.WebControls.ListBox @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.ListBox();
            this.OneofLB = @__ctrl;
            // Skin values are applied first, so the CssClass and Rows set on the next lines
            // override anything the stylesheet theme gives.
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ID = "OneofLB";
            @__ctrl.CssClass = "wrListBox wrInputText";
            // Four items are visible at once, and longer lists scroll inside the box.
            @__ctrl.Rows = 4;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlReportFiltersOneOfAddBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ReportFiltersOneOfAddBtn = @__ctrl;
            // The path is relative, so it resolves against the control's folder when rendered.
            @__ctrl.Src = "Images/AddItem.png";
            @__ctrl.ID = "ReportFiltersOneOfAddBtn";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "cursor:pointer;");
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlReportFiltersOneOfDeleteBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ReportFiltersOneOfDeleteBtn = @__ctrl;
            @__ctrl.Src = "Images/DeleteItem.png";
            @__ctrl.ID = "ReportFiltersOneOfDeleteBtn";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "cursor:pointer;");
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlOneOfEditCtrlDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.OneOfEditCtrlDiv = @__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "OneOfEditCtrlDiv";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFullWidth wrFiltersOneOfWrapper");
            // The table's first cell holds the list box. The second cell is 18px wide and stacks
            // the add image above the delete image, both top-aligned beside the list.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<table class=\"wrTable\" cellspacing=\"0\" cellpadding=\"0\">\r\n\t\t<tr>\r\n\t\t" +
                            "\t<td valign=\"top\">\r\n\t\t\t\t"));
            System.Web.UI.WebControls.ListBox __ctrl1 = this.__BuildControlOneofLB();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n\t\t\t<td style=\"width:18px;\" align=\"center\" valign=\"top\">\r\n" +
                            "\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlImage __ctrl2 = this.__BuildControlReportFiltersOneOfAddBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlImage __ctrl3 = this.__BuildControlReportFiltersOneOfDeleteBtn();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n\t\t</tr>\r\n\t</table>\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.reportfilterseditctrl_ascx __ctrl) {
// Children inherit the disabled view state, so list items or other values set in code do not
// survive a postback unless they are rebuilt on each request.
this.EnableViewState = false;

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlEditCtrl1Div();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // The append order here is the render order: MainEditCtrl's div, then the
            // "And"/BetweenEditCtrl div, then the list box block.
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlEditCtrl2Div();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlOneOfEditCtrlDiv();
            __parser.AddParsedSubObject(__ctrl3);
        }
        
        /// <summary>
        /// Runs before the Init events. The base call comes first, then the child tree is built so
        /// the named members are populated before any lifecycle handler uses them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
