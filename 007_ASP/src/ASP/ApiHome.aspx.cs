/*
 * Builds the eWebReports entry page entirely in code. FrameworkInitialize runs the base setup and
 * then BuildControlTree, which switches off view state and event validation, applies culture, and
 * appends literal markup and server controls in document order. Each Build method creates one
 * control, stores it in its matching field and returns it to its parent, so every field points at
 * the instance that actually renders. The body holds one form whose only server control is
 * WebReportsCtrl. An inline style makes html and body fill the browser window.
 */
namespace ASP
{
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    /// <summary>
    /// Implementing IRequiresSessionState gives the handler read and write access to session state
    /// while the request runs.
    /// </summary>
    public class apihome_aspx : Page, IRequiresSessionState, IHttpHandler
    {
        /// <summary>
        /// Head1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// WebReportsCtrl control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::ASP.webreportsctrl_ascx WebReportsCtrl;
        
        /// <summary>
        /// form1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        public apihome_aspx()
        {
            // Sets the application-relative path that the page reports as its own location.
            AppRelativeVirtualPath = "~/ApiHome.aspx";
        }

        /// <summary>
        /// Profile property.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // The explicit cast passes null through and throws InvalidCastException if the
                // context holds a profile of any other type.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Page events are not wired up automatically.
        /// </summary>
        protected override bool SupportAutoEvents
        {
            // Returning false means methods such as Page_Load are not bound to page events by
            // their names, so any handler must be attached explicitly.
            get { return false; }
        }

        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        private HtmlTitle BuildTitle()
        {
            HtmlTitle title = new HtmlTitle();
            // Adding the literal through IParserAccessor makes the text a child of the title, so
            // it renders as the content of the title element.
            IParserAccessor children = title;
            children.AddParsedSubObject(new LiteralControl("eWebReports"));
            return title;
        }

        private HtmlHead BuildHead1()
        {
            HtmlHead head = new HtmlHead("head");
            Head1 = head;
            head.ID = "Head1";
            IParserAccessor children = head;
            children.AddParsedSubObject(BuildTitle());
            // The style removes margins and padding and gives html and body full height and width,
            // so the report control can use the whole viewport; overflow:auto shows scrollbars
            // only when content is larger than the window.
            children.AddParsedSubObject(new LiteralControl("\r\n        <style type=\"text/css\">\r\n            html, body { height:100%; width:100%; margin:0; padding:0; overflow:auto; }\r\n        </style>\r\n    "));
            return head;
        }

        private webreportsctrl_ascx BuildWebReportsCtrl()
        {
            webreportsctrl_ascx reports = new webreportsctrl_ascx();
            WebReportsCtrl = reports;
            // Attaches the control, created with new rather than from markup, to this page so it
            // takes part in the page lifecycle; this happens before its ID is set.
            reports.InitializeAsUserControl(Page);
            reports.ID = "WebReportsCtrl";
            return reports;
        }

        private HtmlForm BuildForm1()
        {
            HtmlForm form = new HtmlForm();
            form1 = form;
            form.ID = "form1";
            IParserAccessor children = form;
            children.AddParsedSubObject(new LiteralControl("\r\n            <div>\r\n                "));
            // Placed between the two literals, so WebReportsCtrl renders inside the div within the
            // form.
            children.AddParsedSubObject(BuildWebReportsCtrl());
            children.AddParsedSubObject(new LiteralControl("\r\n            </div>\r\n        "));
            return form;
        }

        private void BuildControlTree()
        {
            // These settings are applied before any child exists, so they cover the whole page: no
            // view state is saved, posted event data is not validated, and view state is never
            // encrypted.
            EnableViewState = false;
            EnableEventValidation = false;
            ViewStateEncryptionMode = ViewStateEncryptionMode.Never;
            // Runs before any control is created, so culture settings made here are already in
            // effect while the tree is built.
            InitializeCulture();
            IParserAccessor children = this;
            children.AddParsedSubObject(new LiteralControl("\r\n\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/transitional.dtd\">\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n    "));
            children.AddParsedSubObject(BuildHead1());
            children.AddParsedSubObject(new LiteralControl("\r\n    <body>\r\n        "));
            children.AddParsedSubObject(BuildForm1());
            children.AddParsedSubObject(new LiteralControl("\r\n    </body>\r\n</html>\r\n"));
        }

        protected override void FrameworkInitialize()
        {
            // The base setup finishes first; only then is the control tree appended to the page.
            base.FrameworkInitialize();
            BuildControlTree();
        }
    }
}
