/*
 * Builds the child controls of a dialog on the WebReports ReportOptionsCustomDialog base class,
 * which hosts a single nested options control. FrameworkInitialize calls the tree builder. The
 * tree builder disables view state, creates a main div holding the nested control between
 * whitespace literals, and adds the div plus a newline to this control. The nested control is
 * stored in the inherited OptionsCustomCtrl field before it is returned, so base-class code can
 * reach it.
 */
#pragma warning disable 1591

namespace ASP
{
    
    
    /// <summary>
    ///ReportOptionsCustomDialog 
    /// </summary>
    public class reportoptionscustomdialog_ascx : global::WebReports.UI.Controls.ReportOptionsCustomDialog
    {
        
        #region Web Form Designer generated code
        
        /// <summary>
        /// Static, so one flag is shared by every instance. The first constructor call sets it to
        /// true, and later calls skip that branch.
        /// </summary>
        private static bool __initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public reportoptionscustomdialog_ascx()
        {
            this.AppRelativeVirtualPath = "~/ReportOptionsCustomDialog.ascx";
            if ((global::ASP.reportoptionscustomdialog_ascx.__initialized == false))
            {
                global::ASP.reportoptionscustomdialog_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        ///Profile property.
        ///</summary>
        protected new global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///ApplicationInstance property.
        ///</summary>
        protected new global::ASP.global_asax ApplicationInstance
        {
            get
            {
                // Gives a typed view of the application object. The cast throws
                // InvalidCastException when the application instance is not a global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.reportoptionscustomctrl_ascx __BuildControlOptionsCustomCtrl()
        {
            global::ASP.reportoptionscustomctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportoptionscustomctrl_ascx();
            this.OptionsCustomCtrl = @__ctrl;
            // Binds the nested options control to the current page. Only its ID is set afterwards,
            // so every other property keeps whatever value that control gives it.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OptionsCustomCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The nested options control is the main div's only server child; the literals around
            // it are just whitespace.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            global::ASP.reportoptionscustomctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlOptionsCustomCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.reportoptionscustomdialog_ascx __ctrl)
        {
            // Disabling view state here disables it for the main div and the nested options
            // control as well. Children cannot save view state when their parent has it off.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
        #endregion
    }
}

#pragma warning restore 1591
