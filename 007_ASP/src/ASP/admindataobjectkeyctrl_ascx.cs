#pragma warning disable 1591

namespace ASP
{
    
    
    /// <summary>
    ///AdminDataObjectKeyCtrl 
    /// </summary>
    public class admindataobjectkeyctrl_ascx : global::WebReports.UI.Controls.AdminDataObjectKeyCtrl
    {
        
        #region Web Form Designer generated code
        
        /// <summary>
        /// Static, so one flag is shared by every instance. The first constructor call sets it to
        /// true, and later calls skip that branch.
        /// </summary>
        private static bool __initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public admindataobjectkeyctrl_ascx()
        {
            this.AppRelativeVirtualPath = "~/AdminDataObjectKeyCtrl.ascx";
            if ((global::ASP.admindataobjectkeyctrl_ascx.__initialized == false))
            {
                global::ASP.admindataobjectkeyctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        ///Profile property.
        ///</summary>
        protected new global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // Narrows the inherited Profile to DefaultProfile. The cast throws
                // InvalidCastException if the request's profile is of another type.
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
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx __BuildControlKeyGrid()
        {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.KeyGrid = @__ctrl;
            // Binds the nested grid to the current page before its ID and row height are set. The
            // button builder follows the same order.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "KeyGrid";
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlAddBtn()
        {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.AddBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            @__ctrl.CssClass = "wrAdminMenuAddButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrAdminObjectKeysWrapper");
            @__ctrl.ID = "MainDiv";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This literal opens the grid container div and the literal after KeyGrid closes it,
            // so KeyGrid renders inside that div. Changing the order of these calls would break
            // the HTML nesting.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminMenuGridContainer\">\r\n\t\t"));
            global::ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlKeyGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
            global::ASP.imagebtn_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlAddBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.admindataobjectkeyctrl_ascx __ctrl)
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            // Base setup runs first; only then are the wrapper div and its children added to this
            // control.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
        #endregion
    }
}

#pragma warning restore 1591
