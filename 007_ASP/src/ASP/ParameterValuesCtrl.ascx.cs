/*
 * Builds the server control tree for a parameter values view. FrameworkInitialize calls
 * __BuildControlTree, which turns off view state and adds a single div. That div's builder adds
 * one grid user control between two whitespace literals. Each builder stores its new control in an
 * inherited field (MainDiv, ParameterValuesGrid) before configuring it, so the base class can
 * reach both once FrameworkInitialize returns.
 */
using System.Web.UI;
using WebReports.UI.Controls;

namespace ASP {
    public class parametervaluesctrl_ascx : WebReports.UI.Controls.ParameterValuesCtrl {
        
        #line hidden
        
        /// <summary>
        /// Static, so one value is shared by every instance; the first constructor call sets it,
        /// and later calls find it already true.
        /// </summary>
        private static bool @__initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public parametervaluesctrl_ascx() {
            this.AppRelativeVirtualPath = "~/ParameterValuesCtrl.ascx";
            if ((global::ASP.parametervaluesctrl_ascx.@__initialized == false)) {
                global::ASP.parametervaluesctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Typed shortcut over Context.Profile; the cast throws InvalidCastException if the profile
        /// object is not a DefaultProfile.
        /// </summary>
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
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx @__BuildControlParameterValuesGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            
            #line 3 "ParameterValuesCtrl.ascx"
            this.ParameterValuesGrid = @__ctrl;
            
            #line default
            #line hidden
            // The new child user control is attached to the hosting page before its properties are
            // set. The grid is not selectable per cell and gets three CSS class names, for its
            // container, table and header.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ParameterValuesGrid";
            @__ctrl.CellSelectable = false;
            @__ctrl.CssClass = "wrParameterValueGridContainer";
            @__ctrl.TableCss = "wrParameterValueGridTable";
            @__ctrl.HeaderCss = "wrParameterValueGridHeader";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 2 "ParameterValuesCtrl.ascx"
            this.MainDiv = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "MainDiv";
            // Children are added through IParserAccessor in document order, so the grid sits
            // between a newline-tab literal and a closing newline inside the div.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            
            #line 3 "ParameterValuesCtrl.ascx"
            
            global::ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlParameterValuesGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.parametervaluesctrl_ascx @__ctrl) {
            // With view state off on this control, its children, including the grid, do not keep
            // view state across postbacks either.
            @__ctrl.EnableViewState = false;
            
            #line 2 "ParameterValuesCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first and the tree is built next, so the child fields are
            // assigned before later lifecycle events such as OnLoad.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
