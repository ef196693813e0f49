/*
 * Builds the report-name panel: a MainDiv holding an instruction div, a text box for the name, a
 * folder instruction div, and a nested reports control inside its own wrapper div.
 * FrameworkInitialize disables view state and builds the tree, which holds only MainDiv and a
 * trailing literal. MainDiv's factory calls the four child factories in display order. Each named
 * element is stored in an inherited field so the base class can reach it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP {
    /// <summary>
    /// reportnamectrl_ascx
    ///Represents the UI for entering the report name and selecting the folder for the report.
    /// </summary>
    public class reportnamectrl_ascx : global::WebReports.UI.Controls.ReportNameCtrl {
        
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
        public reportnamectrl_ascx() {
            // Ties this instance to its markup file under the application root.
            this.AppRelativeVirtualPath = "~/ReportNameCtrl.ascx";
            if ((global::ASP.reportnamectrl_ascx.__initialized == false)) {
                global::ASP.reportnamectrl_ascx.__initialized = true;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportNameLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // This div is stored in ReportNameLbl and starts with the text Enter the report name.
            this.ReportNameLbl = @__ctrl;
            @__ctrl.ID = "ReportNameLbl";
            @__ctrl.Attributes["class"] = "wrLabel1 wrFullWidth wrReportNameInstructions";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enter the report name"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlReportNameTb() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            // Only type, ID and class are set, so the name box starts empty. With view state off,
            // its value on a postback comes from the posted form.
            this.ReportNameTb = @__ctrl;
            @__ctrl.Attributes["type"] = "text";
            @__ctrl.ID = "ReportNameTb";
            @__ctrl.Attributes["class"] = "wrFullWidthInput wrInputText wrReportNameTb";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportNameFolderLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The folder label is a div, like the name label, and is stored in
            // ReportNameFolderLbl.
            this.ReportNameFolderLbl = @__ctrl;
            @__ctrl.ID = "ReportNameFolderLbl";
            @__ctrl.Attributes["class"] = "wrLabel1 wrFullWidth wrReportNameFolderLbl";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Select folder for the report"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.reportsctrl_ascx __BuildControlReportsCtrl() {
            global::ASP.reportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportsctrl_ascx();
            // The reports control is stored in ReportsCtrl and initialized against this page
            // before its ID is set. It is the folder picker placed under the folder label.
            this.ReportsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportsCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // MainDiv gets no class; its layout comes from the classes on its children and on the
            // wrapper div.
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlReportNameLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl2;
            @__ctrl2 = this.__BuildControlReportNameTb();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlReportNameFolderLbl();
            @__parser.AddParsedSubObject(@__ctrl3);
            // This literal opens the wrReportNameReportsCtrl wrapper. The reports control goes
            // inside it, and the next literal closes both the wrapper and MainDiv.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    <div class=\"wrFullWidth wrReportNameReportsCtrl\">\r\n        "));
            global::ASP.reportsctrl_ascx @__ctrl4;
            @__ctrl4 = this.__BuildControlReportsCtrl();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    </div>\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.reportnamectrl_ascx __ctrl) {
            // View state is off for this control and, through it, for every child.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            // MainDiv is fully built with all its descendants before it is added to this control.
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
