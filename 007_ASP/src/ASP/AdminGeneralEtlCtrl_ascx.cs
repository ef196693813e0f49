/*
 * Builds the content of a user control derived from AdminGeneralEtlCtrl. It holds a close image, a
 * two-row settings table, and a container with a button and an iframe. The table has an ETL
 * Settings header and a labelled folder input. __BuildControlTree, run from FrameworkInitialize,
 * calls each builder in turn and appends its result between literal markup fragments, so the order
 * of calls fixes both the child order and the HTML produced. Every builder except the one for the
 * button stores its control in an inherited field named like its ID. This gives the base class
 * direct handles to the image, the labels, the input wrapper, the button caption and the iframe.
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
    
    public class admingeneraletlctrl_ascx : AdminGeneralEtlCtrl {

        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public admingeneraletlctrl_ascx() {
            // Relative URLs in this control, such as the close image source, resolve against the
            // directory of this path.
            this.AppRelativeVirtualPath = "~/AdminGeneralEtlCtrl.ascx";
            if ((global::ASP.admingeneraletlctrl_ascx.__initialized == false)) {
                global::ASP.admingeneraletlctrl_ascx.__initialized = true;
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
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.CloseBtn = @__ctrl;
            @__ctrl.Alt = "";
            // A relative path, resolved against this control's directory when it renders. Moving
            // the markup file means moving or re-pointing the image.
            @__ctrl.Src = "Images/CloseButtonSmall.png";
            @__ctrl.ID = "CloseBtn";
            @__ctrl.Attributes["class"] = "wrAdminItemCloseBtn";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralEtlSettings() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // A span holding the fixed caption ETL Settings. It is placed in the header cell,
            // which spans both columns of the table.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralEtlSettings = @__ctrl;
            @__ctrl.ID = "AdminGeneralEtlSettings";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("ETL Settings"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminGeneralEtlReportsFolder() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralEtlReportsFolder = @__ctrl;
            @__ctrl.ID = "AdminGeneralEtlReportsFolder";
            // Only this label carries data-issettingskey="1"; the ETL Settings header span does
            // not. Anything selecting on that attribute therefore finds the folder row label
            // alone.
            @__ctrl.Attributes["data-issettingskey"] = "1";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("ETL Transforms Folder"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlEtlReportFolder() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.EtlReportFolder = @__ctrl;
            // Initializing against this page builds the wrapped input's own tree. The ID is set
            // afterwards, but still before the control joins this control's children.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "EtlReportFolder";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlShowScheduleManager() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.EtlShowScheduleManager = @__ctrl;
            @__ctrl.ID = "EtlShowScheduleManager";
            // This span sits inside the button built next and carries its caption, so any change
            // to its text shows on the button.
            @__ctrl.Attributes["class"] = "xgButton__Label";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Show ETL Schedule Manager"));
            return @__ctrl;
        }

        /// <summary>
        /// The button has no ID and no field, so it can be reached only through its class
        /// wrEtlShowScheduleManager or through its child span. Its type=button attribute stops it
        /// from submitting an enclosing form.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            @__ctrl.Attributes["type"] = "button";
            @__ctrl.Attributes["class"] = "xgButton wrEtlShowScheduleManager";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlEtlShowScheduleManager();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlScheduleManager() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The iframe is built with no src attribute, so it starts out blank.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("iframe");
            this.EtlScheduleManager = @__ctrl;
            @__ctrl.ID = "EtlScheduleManager";
            @__ctrl.Attributes["class"] = "wrEtlScheduleManager";
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.admingeneraletlctrl_ascx __ctrl) {
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl1 = this.__BuildControlCloseBtn();
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            // These literal fragments open the table, the header row and the header cell. The
            // matching closing tags come in later literals, so any edit must keep each opening and
            // closing pair in step.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n    <tr class=\"wrAdminHeaderRow\">\r\n            <td class=" +
                    "\"wrAdminHeaderCell\" colspan=\"2\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlAdminGeneralEtlSettings();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrTableRow\">\r\n        <td class=\"wrAdminTableCell wrTable" +
                    "LabelCell\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlAdminGeneralEtlReportsFolder();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
            // The folder input goes in the second cell of the row whose first cell holds the
            // folder label.
            global::ASP.adminwrappedinputctrl_ascx __ctrl4 = this.__BuildControlEtlReportFolder();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n</table>\r\n\r\n<div class=\"wrEtlScheduleManagerContainer\">\r\n\t"));
            // The button and the iframe both land inside the wrEtlScheduleManagerContainer div,
            // which the previous literal opens and the last literal closes.
            global::System.Web.UI.HtmlControls.HtmlButton __ctrl5 = this.__BuildControl__control2();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControlEtlScheduleManager();
            __parser.AddParsedSubObject(__ctrl6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n"));
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base initialization runs before any child is added. Because the tree is built here,
            // every field above is set by the time later lifecycle stages run.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
