/*
 * Builds a cache-options dialog: a MainDiv holding a fieldset with a caching checkbox, its label,
 * and a div that wraps a schedule-recurrence control. FrameworkInitialize runs the base setup and
 * then __BuildControlTree, which turns off view state for the dialog and adds MainDiv. MainDiv's
 * builder calls the checkbox, label and wrapper builders in that order, and the wrapper's builder
 * creates the recurrence control. Each builder assigns its new control to the field of the same
 * name, so UseCachingCB, UseCachingLbl, ScheduleRecurrenceCtrl, ScheduleRecurrenceCtrlContent and
 * MainDiv are all set after initialization.
 */
namespace ASP {
    
    
    /// <summary>
    ///Classe reportoptionscachedialog_ascx.
    ///</summary>
    /// <remarks>
    ///As informações neste modelo gerado automaticamente são derivadas de um ou mais markup ou arquivos de
    ///rotina subjacentes disponíveis no momento em que a classe foi gerada.	Mudanças para a classe que possam
    ///resultar um comportamento incorreto e serão perdidas se o
    ///código é regerado.
    ///</remarks>
    public class reportoptionscachedialog_ascx : WebReports.UI.Controls.ReportOptionsCacheDialog {
        
        /// <summary>
        /// Shared by every instance; set to true by the first construction.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        ///Construtor por padrão.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public reportoptionscachedialog_ascx() {
            // Records the markup path relative to the application root for each instance.
            this.AppRelativeVirtualPath = "~/ReportOptionsCacheDialog.ascx";
            if ((global::ASP.reportoptionscachedialog_ascx.@__initialized == false)) {
                global::ASP.reportoptionscachedialog_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///Propriedade Profile.
        ///</summary>
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                // The cast throws InvalidCastException if the context's profile is not a
                // DefaultProfile.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///Propriedade ApplicationInstance.
        ///</summary>
        protected new global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlUseCachingCB() {
            System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.UseCachingCB = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "checkbox");
            @__ctrl.ID = "UseCachingCB";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrInlineCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlUseCachingLbl() {
            System.Web.UI.WebControls.Label @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.Label();
            this.UseCachingLbl = @__ctrl;
            // The page's stylesheet-theme skin for Label is applied first, so the CssClass
            // assigned below replaces any class the skin supplied.
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ID = "UseCachingLbl";
            @__ctrl.CssClass = "wrLabel2";
            // With AssociatedControlID set, the Label renders as an HTML label whose for attribute
            // points to the checkbox's client ID, so clicking the text toggles the checkbox; the
            // string must match the checkbox ID exactly or rendering fails.
            @__ctrl.AssociatedControlID = "UseCachingCB";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.schedulerecurrencectrl_ascx __BuildControlScheduleRecurrenceCtrl() {
            global::ASP.schedulerecurrencectrl_ascx @__ctrl;
            @__ctrl = new global::ASP.schedulerecurrencectrl_ascx();
            this.ScheduleRecurrenceCtrl = @__ctrl;
            // The recurrence control is tied to the hosting page before its ID is set, as with the
            // other user controls here.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ScheduleRecurrenceCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecurrenceCtrlContent() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The wrapper div has its own ID, so the recurrence control can be handled as a unit
            // through ScheduleRecurrenceCtrlContent.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleRecurrenceCtrlContent = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrMainCacheOptionsCtrl");
            @__ctrl.ID = "ScheduleRecurrenceCtrlContent";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                    "));
            global::ASP.schedulerecurrencectrl_ascx __ctrl1 = this.__BuildControlScheduleRecurrenceCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            <fieldset>\r\n\t\t\t\t"));
            // Children are added in markup order: checkbox, label, then the recurrence wrapper,
            // all inside the fieldset that the preceding literal opens and the final literal
            // closes.
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl1 = this.__BuildControlUseCachingCB();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            global::System.Web.UI.WebControls.Label __ctrl2 = this.__BuildControlUseCachingLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                <!-- Need the div to hold the control in place -->\r\n                "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlScheduleRecurrenceCtrlContent();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</fieldset>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.reportoptionscachedialog_ascx __ctrl) {
            // View state is disabled on the dialog before any child is added; with the parent
            // disabled, none of its children save view state either.
            @__ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization completes before the dialog's children are built and added.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
