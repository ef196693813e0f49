/*
 * Builds the child controls of a dialog on the WebReports ChartBenchmarkLineDialog base class: a
 * grid with an image button beneath it. FrameworkInitialize hands off to the tree builder. The
 * tree builder turns off view state, builds a main div, and adds that div plus a trailing newline
 * to this control. Inside the div, literal markup wraps the grid and the button in two absolutely
 * positioned boxes within a shading container. Each child builder stores its control in an
 * inherited field before returning it, so the base class can reach the grid and the button.
 */
#pragma warning disable 1591

namespace ASP
{
    
    
    /// <summary>
    ///ChartBenchmarkLineDialog 
    /// </summary>
    public class chartbenchmarklinedialog_ascx : global::WebReports.UI.Controls.ChartBenchmarkLineDialog
    {
        
        #region Web Form Designer generated code
        
        /// <summary>
        /// Static, so one flag is shared by every instance. The first constructor call sets it to
        /// true, and later calls skip that branch.
        /// </summary>
        private static bool __initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public chartbenchmarklinedialog_ascx()
        {
            this.AppRelativeVirtualPath = "~/ChartBenchmarkLineDialog.ascx";
            if ((global::ASP.chartbenchmarklinedialog_ascx.__initialized == false))
            {
                global::ASP.chartbenchmarklinedialog_ascx.__initialized = true;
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
        private global::ASP.gridctrl_ascx __BuildControlBenchmarkLineGrid()
        {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.BenchmarkLineGrid = @__ctrl;
            // Ties the nested grid to the current page before its ID and row height are set. The
            // add-row button is set up in the same order.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "BenchmarkLineGrid";
            @__ctrl.DefaultRowHeight = 18;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlGridAddRowBtn()
        {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.GridAddRowBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GridAddRowBtn";
            @__ctrl.ImageName = "Add2.png";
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
            // The grid box spans from top:0 to bottom:22px, and the button box is pinned at
            // bottom:0. This leaves a 22-pixel strip under the grid for the button. Under CSS,
            // both boxes are placed against the nearest positioned ancestor.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
	<div class=""wrShadingContainer"">
		<div style=""position:absolute; top:0; bottom:22px; left:0; right:0;"">
			"));
            global::ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlBenchmarkLineGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		</div>
		<div style=""position:absolute; bottom:0; left:0; right:0;"">
			"));
            global::ASP.imagebtn_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlGridAddRowBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            // Closes the button box and the shading container opened by earlier literals. Literals
            // and controls must be added in this order to keep the HTML balanced.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.chartbenchmarklinedialog_ascx __ctrl)
        {
            // Turning view state off here also turns it off for the grid and the button. Child
            // controls cannot save view state while their parent has it disabled.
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
            // Base setup runs before the main div is attached.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
        #endregion
    }
}

#pragma warning restore 1591
