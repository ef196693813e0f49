/*
 * Builds a form for naming and describing a dashboard and choosing its folder, for a control
 * derived from DashboardReportInfoCtrl. __BuildControlTree, run from FrameworkInitialize, pairs
 * three caption labels with a text input, a text area and a nested reports control. It appends
 * each one in order between literal markup. The labels, input, text area and reports control are
 * kept in inherited fields. The error paragraphs, the folder paragraph and the Save Dashboard Info
 * button exist only as literal HTML, so server code cannot address them as controls. They can be
 * selected only by the classes, data attributes and ID they carry.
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
    
    public class dashboardreportinfoctrl_ascx : DashboardReportInfoCtrl {

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public dashboardreportinfoctrl_ascx() {
            this.AppRelativeVirtualPath = "~/DashboardReportInfoCtrl.ascx";
            if ((global::ASP.dashboardreportinfoctrl_ascx.__initialized == false)) {
                global::ASP.dashboardreportinfoctrl_ascx.__initialized = true;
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
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportInfoNameTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.DashboardReportInfoNameTitle = @__ctrl;
            @__ctrl.ID = "DashboardReportInfoNameTitle";
            // The data-languageid value differs from the element ID. Anything that looks labels up
            // by that key must use DashboardReportInfoName, not the ID.
            @__ctrl.Attributes["data-languageid"] = "DashboardReportInfoName";
            @__ctrl.Attributes["class"] = "wrDashboardReportInfoLabel";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlDashboardReportInfoNameInput() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.DashboardReportInfoNameInput = @__ctrl;
            @__ctrl.ID = "DashboardReportInfoNameInput";
            @__ctrl.Attributes["type"] = "text";
            // Both text fields share the wrModernTextInput class. Their first class is what tells
            // the name input apart from the description area.
            @__ctrl.Attributes["class"] = "wrDashboardReportInfoNameInput wrModernTextInput";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportInfoDescriptionTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.DashboardReportInfoDescriptionTitle = @__ctrl;
            @__ctrl.ID = "DashboardReportInfoDescriptionTitle";
            @__ctrl.Attributes["class"] = "wrDashboardReportInfoLabel";
            @__ctrl.Attributes["data-languageid"] = "DashboardReportInfoDescription";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // A caption only. The label element has no for attribute, so it is not tied to the
            // description area it precedes.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Description"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlTextArea __BuildControlDashboardReportInfoDescriptionTextArea() {
            global::System.Web.UI.HtmlControls.HtmlTextArea @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlTextArea();
            // No content is preset, so the text area renders empty until its Value is set.
            this.DashboardReportInfoDescriptionTextArea = @__ctrl;
            @__ctrl.ID = "DashboardReportInfoDescriptionTextArea";
            @__ctrl.Attributes["class"] = "wrDashboardReportInfoDescriptionInput wrModernTextInput";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportInfoFolderTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.DashboardReportInfoFolderTitle = @__ctrl;
            @__ctrl.ID = "DashboardReportInfoFolderTitle";
            @__ctrl.Attributes["class"] = "wrDashboardReportInfoLabel";
            @__ctrl.Attributes["data-languageid"] = "DashboardReportInfoFolder";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Folder"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.reportsctrl_ascx __BuildControlReportsCtrl() {
            global::ASP.reportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportsctrl_ascx();
            this.ReportsCtrl = @__ctrl;
            // Binds the nested reports control to this page and builds its tree before it is
            // appended inside the folder container div.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportsCtrl";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.dashboardreportinfoctrl_ascx __ctrl) {
            // Each label comes just before its field in the child list, so each label and field
            // render next to each other, separated only by a line break.
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlDashboardReportInfoNameTitle();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl2 = this.__BuildControlDashboardReportInfoNameInput();
            __parser.AddParsedSubObject(__ctrl2);
            // The name error paragraph starts hidden through inline display:none. Its empty
            // data-nameerror attribute sets it apart from the folder error paragraph further down.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<p class=\"wrDashboardReportInfoErrorText\" data-nameerror=\"\" style=\"display:n" +
                        "one;\"></p>\r\n\t\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlDashboardReportInfoDescriptionTitle();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            global::System.Web.UI.HtmlControls.HtmlTextArea __ctrl4 = this.__BuildControlDashboardReportInfoDescriptionTextArea();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5 = this.__BuildControlDashboardReportInfoFolderTitle();
            __parser.AddParsedSubObject(__ctrl5);
            // The folder container div, with a fixed id, is opened here in literal text.
            // ReportsCtrl is appended inside it, and the next literal closes it.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<div id=\"DashboardReportInfoFolderContainer\" class=\"wrDashboardReportInfoFold" +
                        "erContainer\">\r\n\t"));
            global::ASP.reportsctrl_ascx __ctrl6 = this.__BuildControlReportsCtrl();
            __parser.AddParsedSubObject(__ctrl6);
            // After the container come three more elements: an empty folder display paragraph, a
            // hidden folder error paragraph marked by data-foldererror, and a plain button with id
            // SaveDashboardInfoButton. The button's type=button stops it from submitting a form.
            // Because it is not a server control, no server click handler is attached to it here.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n<p class=\"wrDashboardReportInfoFolder\"></p>\r\n<p class=\"wrDashboardRe" +
                        "portInfoErrorText\" data-foldererror=\"\" style=\"display:none;\"></p>\r\n\r\n<button " +
                        "id=\"SaveDashboardInfoButton\" type=\"button\" class=\"wrRippleButton wrRippleButt" +
                        "onBold wrDashboardMenuButton wrDashboardSaveInfoButton\">Save Dashboard Info</butto" +
                        "n>"));
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first, then the tree is built, so every field is set before
            // later stages run.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
