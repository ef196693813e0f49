/*
 * Builds the form of the express view report info control: a Name label and text input with a
 * hidden error line, a Folder label above a container holding the reports sub-control, followed by
 * a folder text line and a hidden folder error line, then a Description label and a text area.
 * FrameworkInitialize calls __BuildControlTree, which adds these children to the control in that
 * order, calling one builder for each label, the reports control and the text area. Each builder,
 * and the tree method for the name input, stores its control in an inherited field, so the base
 * ExpressViewReportInfoCtrl class holds them by field.
 */
using System.Collections.Concurrent;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ASP {
public class expressviewreportinfoctrl_ascx : global::WebReports.UI.Controls.ExpressViewReportInfoCtrl {

    /// <summary>
    /// Casts the request's profile to DefaultProfile; the cast throws if Context.Profile is another
    /// type and passes null through.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected global_asax ApplicationInstance {
        get {
            return ((global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    /// <summary>
    /// Creates the Name label; its text is the fixed literal "Name", and its data-languageid
    /// attribute carries the separate key ExpressViewReportInfoName, rendered with the label.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewReportInfoNameTitle() {
        System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

        @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

        this.ExpressViewReportInfoNameTitle = @__ctrl;
        @__ctrl.ID = "ExpressViewReportInfoNameTitle";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewReportInfoName");
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewReportInfoLabel");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));

        return @__ctrl;
    }

    /// <summary>
    /// Folder label, built like the Name label with its own key and text.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewReportInfoFolderTitle() {
        System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

        @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

        this.ExpressViewReportInfoFolderTitle = @__ctrl;
        @__ctrl.ID = "ExpressViewReportInfoFolderTitle";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewReportInfoLabel");
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewReportInfoFolder");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Folder"));

        return @__ctrl;
    }

    /// <summary>
    /// Creates the reports sub-control, stores it in ReportsCtrl and binds it to the current Page
    /// before setting its ID.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    private reportsctrl_ascx __BuildControlReportsCtrl() {
        reportsctrl_ascx @__ctrl;

        @__ctrl = new reportsctrl_ascx();

        this.ReportsCtrl = @__ctrl;
        ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
        @__ctrl.ID = "ReportsCtrl";

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewReportInfoDescriptionTitle() {
        System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

        @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

        this.ExpressViewReportInfoDescriptionTitle = @__ctrl;
        @__ctrl.ID = "ExpressViewReportInfoDescriptionTitle";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewReportInfoLabel");
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewReportInfoDescription");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Description"));

        return @__ctrl;
    }

    /// <summary>
    /// The description text area gets an ID and class but no initial text, so it renders empty
    /// unless its Value is set later.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlTextArea __BuildControlExpressViewReportInfoDescriptionTextArea() {
        System.Web.UI.HtmlControls.HtmlTextArea @__ctrl;

        @__ctrl = new System.Web.UI.HtmlControls.HtmlTextArea();

        this.ExpressViewReportInfoDescriptionTextArea = @__ctrl;
        @__ctrl.ID = "ExpressViewReportInfoDescriptionTextArea";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewReportInfoDescriptionInput");

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private void __BuildControlTree(expressviewreportinfoctrl_ascx __ctrl) {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
        System.Web.UI.IParserAccessor __parser = __ctrl;
        // Children are appended in the order they render; a new field has to be added at the
        // matching point in this sequence.
        __ctrl1 = @__BuildControlExpressViewReportInfoNameTitle();
        __parser.AddParsedSubObject(__ctrl1);
        // The name input's error line is found through its data-nameerror attribute, and stays hidden until
        // display:none is changed.
        // The code-behind sets the name input's placeholder, so the input is a server control (no id: the script
        // finds it by its class).
        this.ExpressViewReportInfoNameInput = new System.Web.UI.HtmlControls.HtmlInputText();
        this.ExpressViewReportInfoNameInput.Attributes["class"] = "wrExpressViewReportInfoNameInput";
        // The input is added right after the Name label and before the name error line, keeping
        // label, input and error together.
        __parser.AddParsedSubObject(this.ExpressViewReportInfoNameInput);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<p class=\"wrExpressViewReportInfoErrorText\" data-nameerror=\"\" style=\"display:none;\"></p>\r\n\r\n"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5;
        __ctrl5 = @__BuildControlExpressViewReportInfoFolderTitle();
        __parser.AddParsedSubObject(__ctrl5);
        // This literal opens the folder container div, the reports control goes inside it, and the
        // next literal closes it; the container's id is plain HTML, not a server control ID.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<div id=\"ExpressViewReportInfoFolderContainer\" class=\"wrExpressViewReportInfoFolderContainer\">\r\n\t"));
        reportsctrl_ascx __ctrl6;
        __ctrl6 = @__BuildControlReportsCtrl();
        __parser.AddParsedSubObject(__ctrl6);
        // After the container closes come an empty folder paragraph and the folder error line,
        // found through data-foldererror and hidden by display:none in the same way as the name
        // error line.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n<p class=\"wrExpressViewReportInfoFolder\"></p>\r\n<p class=\"wrExpressViewReportInfoErrorText\" data-foldererror=\"\" style=\"display:none;\"></p>\r\n\t\r\n"));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
        __ctrl7 = @__BuildControlExpressViewReportInfoDescriptionTitle();
        __parser.AddParsedSubObject(__ctrl7);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        System.Web.UI.HtmlControls.HtmlTextArea __ctrl8;
        // The text area is the last child, with no literal after it.
        __ctrl8 = @__BuildControlExpressViewReportInfoDescriptionTextArea();
        __parser.AddParsedSubObject(__ctrl8);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void FrameworkInitialize() {
        // The base initialization runs first, then the tree is built, so all fields are filled
        // before later page events run.
        base.FrameworkInitialize();
        __BuildControlTree(this);
    }

    /// <summary>
    /// Static flag shared by all instances; the constructor sets it on the first construction only.
    /// </summary>
    private static bool __initialized = false;

    [System.Diagnostics.DebuggerNonUserCode()]
    public expressviewreportinfoctrl_ascx() {
        // Ties each instance to the ~/ExpressViewReportInfoCtrl.ascx path, used when resolving
        // app-relative paths inside the control.
        this.AppRelativeVirtualPath = "~/ExpressViewReportInfoCtrl.ascx";
        if ((global::ASP.expressviewreportinfoctrl_ascx.__initialized == false)) {
            global::ASP.expressviewreportinfoctrl_ascx.__initialized = true;
        }
    }
}
}
