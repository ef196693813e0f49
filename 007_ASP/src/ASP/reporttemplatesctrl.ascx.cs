/*
 * Builds the report-templates dialog body as a tree of child controls beneath this user control.
 * FrameworkInitialize turns off view state for the control, then builds a main div containing
 * three sections: a label with a template drop-down, a nested templates grid, and an upload area
 * holding a browse image and a nested file-upload control. Each __BuildControl method creates one
 * control, stores it in a field, sets its ID and attributes, and returns it; container builders
 * call their child builders in render order. After the tree exists, AdminMarkup.Fields is called
 * with this control and the base type.
 */
namespace ASP
{
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.Profile;
    
    /// <summary>
    ///reporttemplatesctrl_ascx 的类层次结构
    ///</summary>
    /// <seealso cref="T:WebReports.UI.Controls.ReportTemplatesCtrl" />
    public class reporttemplatesctrl_ascx : WebReports.UI.Controls.ReportTemplatesCtrl
    {
        /// <summary>
        /// Declared in this class rather than inherited; it stays null until
        /// __BuildControlBrowseImage runs during FrameworkInitialize.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlImage BrowseImage;
        
        /// <summary>
        /// Static, so it is shared by every instance; only the first constructor call changes it.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        ///初始化一个新的ASP.reporttemplatesctrl_ascx的实例。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public reporttemplatesctrl_ascx()
        {
            // Sets the app-relative path this control reports as its source, from which its
            // template directory is taken.
            this.AppRelativeVirtualPath = "~/ReportTemplatesCtrl.ascx";
            if ((global::ASP.reporttemplatesctrl_ascx.@__initialized == false))
            {
                global::ASP.reporttemplatesctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///获取当前Web请求的<see cref="T:System.Web.Profile.DefaultProfile"/>对象。
        ///</summary>
        /// <value>
        ///当前Web请求的<see cref="T:System.Web.Profile.DefaultProfile"/>对象。
        ///</value>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // A direct cast: a null profile yields null, but a profile object of another type
                // throws InvalidCastException.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///获取当前Web请求的<see cref="T:ASP.global_asax"/>对象。
        ///</summary>
        /// <value>
        ///当前Web请求的<see cref="T:ASP.global_asax"/>对象。
        ///</value>
        protected global_asax ApplicationInstance
        {
            get
            {
                // Same cast pattern, applied to the application instance of the current request.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///<see cref="T:System.Web.UI.HtmlControls.HtmlGenericControl" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportTemplatesLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            System.Web.UI.IParserAccessor __parser;
            // A plain div that carries a fixed text child, so it renders as a label while still
            // being reachable through its field.
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ReportTemplatesLbl = __ctrl;
            __ctrl.ID = "ReportTemplatesLbl";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // The prompt text is fixed in markup; changing it at runtime means replacing or
            // editing this child control.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Select a template from the list below"));
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:System.Web.UI.HtmlControls.HtmlSelect" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlTemplateFileDD()
        {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            // Only the ID and the CSS class are set here, so any options must be added elsewhere
            // before rendering.
            this.TemplateFileDD = __ctrl;
            __ctrl.ID = "TemplateFileDD";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSelect1 wrInputText wrDialogTemplatesDD");
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:WebReports.UI.Controls.ReportTemplatesGridCtrl" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.reporttemplatesgridctrl_ascx __BuildControlReportTemplatesGrid()
        {
            global::ASP.reporttemplatesgridctrl_ascx __ctrl;
            __ctrl = new global::ASP.reporttemplatesgridctrl_ascx();
            this.ReportTemplatesGrid = __ctrl;
            // Binds the nested grid control to the hosting page before its ID is set, so it can
            // build its own children.
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "ReportTemplatesGrid";
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:System.Web.UI.HtmlControls.HtmlImage" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlBrowseImage()
        {
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            // Assigned before the upload control is built, so the image already exists when the
            // anchor ID below refers to it.
            this.BrowseImage = __ctrl;
            __ctrl.ID = "BrowseImage";
            // A relative path, resolved against the control's location when rendered.
            __ctrl.Src = "Images/Browse.png";
            __ctrl.Alt = "Browse";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrTemplateUploadBtn");
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:WebReports.UI.Controls.FileUploadCtrl" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.fileuploadctrl_ascx __BuildControlUploadCtrl()
        {
            global::ASP.fileuploadctrl_ascx __ctrl;
            __ctrl = new global::ASP.fileuploadctrl_ascx();
            this.UploadCtrl = __ctrl;
            // Binds the nested upload control to the hosting page before its properties are set.
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "UploadCtrl";
            __ctrl.CssClass = "wrTemplateUploadCtrl";
            // Selects the Template member of the upload control's own upload-type enumeration.
            __ctrl.UploadType = WebReports.UI.Controls.FileUploadCtrl.FileUploadType.Template;
            __ctrl.TooltipId = "ReportTemplatesImportBtn";
            // Matches the ID given to the browse image built just before this control in the same
            // container, tying the two together by ID string; renaming either ID breaks the link.
            __ctrl.TooltipAnchorId = "BrowseImage";
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:System.Web.UI.HtmlControls.HtmlGenericControl" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUploadContainer()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            System.Web.UI.IParserAccessor __parser;
            // Groups the browse image and the upload control in one div, so they render side by
            // side as the dialog's upload area.
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.UploadContainer = __ctrl;
            __ctrl.ID = "UploadContainer";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrTemplatesUploadContainer");
            __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // Whitespace literals between the children only preserve the markup's line layout;
            // they do not affect control lookup.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = this.__BuildControlBrowseImage();
            __parser.AddParsedSubObject(@__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.fileuploadctrl_ascx @__ctrl2 = this.__BuildControlUploadCtrl();
            __parser.AddParsedSubObject(@__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:System.Web.UI.HtmlControls.HtmlGenericControl" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            System.Web.UI.IParserAccessor __parser;
            // The outermost element of the dialog body, and the only control added directly to
            // this user control apart from a trailing newline.
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = __ctrl;
            __ctrl.ID = "MainDiv";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // Opens the drop-down section here; the next literal closes it and opens the grid
            // section, so the literals and built controls must stay in this order.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrDialogTemplatesDDContainer\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlReportTemplatesLbl();
            __parser.AddParsedSubObject(@__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl2 = this.__BuildControlTemplateFileDD();
            __parser.AddParsedSubObject(@__ctrl2);
            // Ends the label-and-drop-down section and begins the grid section, whose only control
            // is the nested templates grid.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrDialogTemplatesGridContainer\">\r\n\t\t"));
            global::ASP.reporttemplatesgridctrl_ascx @__ctrl3 = this.__BuildControlReportTemplatesGrid();
            __parser.AddParsedSubObject(@__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
            // Placed last, so the upload area renders below the grid and inside the main div.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4 = this.__BuildControlUploadContainer();
            __parser.AddParsedSubObject(@__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return __ctrl;
        }
        
        /// <summary>
        ///生成控件树。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.reporttemplatesctrl_ascx __ctrl)
        {
            // Set before any child is added; with view state disabled on this control, none of its
            // children persist view state across postbacks either.
            __ctrl.EnableViewState = false;
            // The whole subtree is built before it is attached, so the main div and all its
            // descendants exist by the time it is added.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(@__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        ///类的FrameworkInitialize方法
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            // Runs the base initialization first, then builds the tree.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            // Called only after __BuildControlTree, so every field assigned by the builders
            // already holds its control when this call receives the control and the base type.
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ReportTemplatesCtrl));
        }
    }
}
