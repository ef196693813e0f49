/*
 * Builds the parameters panel for a control derived from ReportLevelParametersCtrl: a MainDiv with
 * a header holding a description and an add button, and below it a container holding a grid.
 * __BuildControlTree, run from FrameworkInitialize, calls __BuildControlMainDiv. That method calls
 * the description, button and grid builders in that order and appends each between literal markup,
 * so the header comes before the grid in the output. Each of these controls is stored in an
 * inherited field before it is appended. View state is left at its default here.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using WebReports.UI.Controls;
    
    public class reportlevelparametersctrl_ascx : ReportLevelParametersCtrl {

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public reportlevelparametersctrl_ascx() {
            this.AppRelativeVirtualPath = "~/ReportLevelParametersCtrl.ascx";
            if ((global::ASP.reportlevelparametersctrl_ascx.__initialized == false)) {
                global::ASP.reportlevelparametersctrl_ascx.__initialized = true;
            }
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportLevelParametersDescription() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ReportLevelParametersDescription = @__ctrl;
            @__ctrl.ID = "ReportLevelParametersDescription";
            @__ctrl.Attributes["class"] = "wrReportLevelParameterDescription";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Fixed explanatory text placed inside the description div. It is the div's only
            // child.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("A parameter is a reusable bucket for values. Parameters can prompt for a value wh" +
                        "en the report is executed."));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.AddBtn = @__ctrl;
            // Binds the image button to this page and builds its tree before any of its properties
            // are set.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            // Only the file name Add2.png is given; turning it into a URL is left to the image
            // button control.
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.gridctrl_ascx __BuildControlReportParametersGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.ReportParametersGrid = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportParametersGrid";
            // DefaultRowHeight 17 and RowSelectable true are assigned after the grid is bound to
            // the page. They therefore replace any values the grid's own setup gave them.
            @__ctrl.DefaultRowHeight = 17;
            @__ctrl.RowSelectable = true;
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl.Attributes["class"] = "wrDialogMainDiv";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The header div opened here holds both the description and the add button. It is
            // closed in the literal after the button.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrReportLevelParameterHeader\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlReportLevelParametersDescription();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.imagebtn_ascx __ctrl2 = this.__BuildControlAddBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            // Closes the header and opens the full-width container that holds the grid. The
            // literal after the grid closes this container.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t\r\n\t<div class=\"wrFullWidth wrReportLevelParamatersGridParentContainer\">" +
                    "\r\n\t\t"));
            global::ASP.gridctrl_ascx __ctrl3 = this.__BuildControlReportParametersGrid();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.reportlevelparametersctrl_ascx __ctrl) {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // MainDiv is the only child and no literal follows it, so the output ends at its
            // closing tag.
            __parser.AddParsedSubObject(__ctrl1);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base setup runs first. Once this returns, the description, button and grid fields
            // are all set.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
