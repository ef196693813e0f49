/*
 * Builds the server control tree for the user control at ~/AdminFunctionArgumentInfoCtrl.ascx on
 * top of the AdminFunctionArgumentInfoCtrl base class. The tree holds a header row of three
 * labelled cells plus an empty fourth, an empty argument list container, a no-arguments
 * placeholder, and a footer with a custom checkbox and an Add Argument button. FrameworkInitialize
 * runs base initialization and then __BuildControlTree. That method calls one small builder per
 * server element in markup order and puts literal HTML between them, so the rendered order is
 * exactly the order of the AddParsedSubObject calls. Of the builders, only the checkbox builder
 * stores its control in a base-class member.
 */
namespace ASP
{
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    /// <summary>
    /// Extends the code-behind class, so the VariableArgumentsCheckbox member filled here is the
    /// base class's own member, and the constructor plus FrameworkInitialize attach the markup to
    /// the same instance.
    /// </summary>
    public class adminfunctionargumentinfoctrl_ascx : WebReports.UI.Controls.AdminFunctionArgumentInfoCtrl {
        
        private static bool @__initialized;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public adminfunctionargumentinfoctrl_ascx() {
            // The app-relative path sets the control's template source directory, here the
            // application root ~/, and relative URLs in child controls are resolved against that
            // directory when they render.
            this.AppRelativeVirtualPath = "~/AdminFunctionArgumentInfoCtrl.ascx";
            if ((global::ASP.adminfunctionargumentinfoctrl_ascx.@__initialized == false)) {
                global::ASP.adminfunctionargumentinfoctrl_ascx.@__initialized = true;
            }
        }

        /// <summary>
        /// Typed access to the request's profile; the explicit cast is checked only when the
        /// property is read and throws InvalidCastException if Context.Profile holds another
        /// profile class.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Returns the HttpApplication serving this request as ASP.global_asax; the cast throws if
        /// the application object is of any other type.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Builds the first header cell: a div whose class and data-languageid values are written
        /// verbatim into the rendered tag, with the literal Name as its only child, so it renders
        /// as a div whose text is Name. It gets no ID and no member, so it is reachable only by its
        /// position in Controls.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control2() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrAdminFunctionArgumentListHeaderColumn1");
            
            #line default
            #line hidden
            
            #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "AdminFunctionArgumentListNameHeader");
            
            #line default
            #line hidden
            // IParserAccessor.AddParsedSubObject appends the literal to the div's Controls, so the
            // text renders between the opening and closing tags.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Second header cell, same shape as the first, with the text Description and its own
        /// column class and language key.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrAdminFunctionArgumentListHeaderColumn2");
            
            #line default
            #line hidden
            
            #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "AdminFunctionArgumentListDescriptionHeader");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Description"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Third header cell, for the Optional column; the fourth column header is plain HTML
        /// written by the tree builder, not a server control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control4() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrAdminFunctionArgumentListHeaderColumn3");
            
            #line default
            #line hidden
            
            #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "AdminFunctionArgumentOptionalNameHeader");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Optional"));
            return @__ctrl;
        }
        
        /// <summary>
        /// No-arguments placeholder; unlike the header cells it gets no child, so it renders as an
        /// empty div that carries only its class and data-languageid.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControl__control5() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrAdminFunctionNoArgumentsPlaceholder");
            
            #line default
            #line hidden
            
            #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "AdminFunctionNoArgumentsPlaceholder");
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the custom checkbox user control and stores it in VariableArgumentsCheckbox
        /// before initializing it, so the base class holds the same instance that is later added to
        /// the tree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.customcheckboxctrl_ascx @__BuildControlVariableArgumentsCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            
            #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
            this.VariableArgumentsCheckbox = @__ctrl;
            
            #line default
            #line hidden
            // A user control created with new rather than LoadControl gets its Page and runs its
            // own initialization only through InitializeAsUserControl; ID and LabelLanguageId are
            // assigned after this call, so they apply on top of whatever the child set up for
            // itself.
            @__ctrl.InitializeAsUserControl(this.Page);
            // The ID becomes part of the checkbox's UniqueID and ClientID, which name its posted
            // values and rendered element; code that finds it by ID or reads its posted value
            // depends on this exact string.
            @__ctrl.ID = "VariableArgumentsCheckbox";
            
            #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.LabelLanguageId = "AdminFunctionVariableArgumentsCheckbox";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the Add Argument button. With type=button the browser does not submit the
        /// surrounding form on click, which a button element with no type would do because its
        /// default type is submit.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlButton @__BuildControl__control6() {
            System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlButton();
            
            #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("type", "button");
            
            #line default
            #line hidden
            
            #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrRippleButton wrAdminAddArgumentButton");
            
            #line default
            #line hidden
            
            #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
            @__ctrl.Attributes.Add("data-languageid", "AdminFunctionAddArgumentButton");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Add Argument"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Fills this control's Controls collection in markup order: static HTML arrives as
        /// LiteralControl instances and each server element comes from its builder. Rendering walks
        /// Controls in order, so moving an AddParsedSubObject call moves that element in the
        /// output. For example, the header div opens in the first literal and is closed only by the
        /// literal after the third cell.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.adminfunctionargumentinfoctrl_ascx @__ctrl) {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 55 "AdminFunctionArgumentInfoCtrl.ascx"
            // Opens the header row; it stays open across the next three cells and is closed in the
            // literal after the Optional cell.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrAdminFunctionArgumentListHeader\">\r\n\t"));
            
            #line default
            #line hidden
            
            #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
                @__ctrl1 = this.@__BuildControl__control2();
                
                #line default
                #line hidden
                
                #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 57 "AdminFunctionArgumentInfoCtrl.ascx"
            // Whitespace-only literal reproducing the markup's newline and tab between cells; it
            // affects only spacing in the HTML output.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
                @__ctrl1 = this.@__BuildControl__control3();
                
                #line default
                #line hidden
                
                #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 58 "AdminFunctionArgumentInfoCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
                @__ctrl1 = this.@__BuildControl__control4();
                
                #line default
                #line hidden
                
                #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 59 "AdminFunctionArgumentInfoCtrl.ascx"
            // The fourth header column and the argument list container are plain HTML, not server
            // controls, so server code has no handle on them; the list div is written empty.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminFunctionArgumentListHeaderColumn4\"></div>\r\n</div>\r\n" +
                        "\r\n<div class=\"wrAdminFunctionArgumentList\"></div>\r\n"));
            
            #line default
            #line hidden
            
            #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                
                #line default
                #line hidden
                
                #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
                // The placeholder follows the empty argument list, outside both the header and
                // list divs.
                @__ctrl1 = this.@__BuildControl__control5();
                
                #line default
                #line hidden
                
                #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 63 "AdminFunctionArgumentInfoCtrl.ascx"
            // Opens the footer div that wraps the checkbox and the button; the literal after the
            // button closes it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrAdminFunctionArgumentButtonFooter\">\r\n\t"));
            
            #line default
            #line hidden
            
            #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
                global::ASP.customcheckboxctrl_ascx @__ctrl1;
                
                #line default
                #line hidden
                
                #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
                // Building the checkbox also assigns VariableArgumentsCheckbox as a side effect,
                // before the control joins the tree.
                @__ctrl1 = this.@__BuildControlVariableArgumentsCheckbox();
                
                #line default
                #line hidden
                
                #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 69 "AdminFunctionArgumentInfoCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
             {
                
                #line default
                #line hidden
                
                #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
                System.Web.UI.HtmlControls.HtmlButton @__ctrl1;
                
                #line default
                #line hidden
                
                #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
                @__ctrl1 = this.@__BuildControl__control6();
                
                #line default
                #line hidden
                
                #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
                @__parser.AddParsedSubObject(@__ctrl1);
                
                #line default
                #line hidden
                
                #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
                
            }
            
            #line default
            #line hidden
            
            #line 70 "AdminFunctionArgumentInfoCtrl.ascx"
            // Closes the footer div; it is the last child added, so nothing renders after it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n"));
            
            #line default
            #line hidden
            
            #line 72 "AdminFunctionArgumentInfoCtrl.ascx"
            
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Runs during control creation, before the Init event: base setup first, then the tree, so
        /// the children and VariableArgumentsCheckbox exist before any lifecycle handler of the
        /// code-behind runs.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Passing this as the root makes every child land in this control's own Controls
            // collection.
            this.@__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminFunctionArgumentInfoCtrl));
        }
    }
}
