namespace ASP {
    
    
    /// <summary>
    ///Classe schedulefiltersctrl_ascx.
    ///</summary>
    /// <remarks>
    ///As informações neste modelo gerado automaticamente são derivadas de um ou mais markup ou arquivos de
    ///rotina subjacentes disponíveis no momento em que a classe foi gerada.	Mudanças para a classe que possam
    ///resultar um comportamento incorreto e serão perdidas se o
    ///código é regerado.
    ///</remarks>
    public class schedulefiltersctrl_ascx : WebReports.UI.Controls.ScheduleFiltersCtrl {
        
        private static bool @__initialized;
        
        /// <summary>
        ///Construtor por padrão.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public schedulefiltersctrl_ascx() {
            this.AppRelativeVirtualPath = "~/ScheduleFiltersCtrl.ascx";
            // The flag only changes from false to true, and no other work depends on it here.
            if ((global::ASP.schedulefiltersctrl_ascx.@__initialized == false)) {
                global::ASP.schedulefiltersctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///Propriedade Profile.
        ///</summary>
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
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
        private global::ASP.reportfiltersstandardtabctrl_ascx __BuildControlReportFiltersStandardTabCtrl() {
            global::ASP.reportfiltersstandardtabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.reportfiltersstandardtabctrl_ascx();
            this.ReportFiltersStandardTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportFiltersStandardTabCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The field is set before children are added, so MainDiv refers to this div even while
            // its content is still being built.
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The padding div is plain markup, not a server control, so code can reach it only
            // through MainDiv.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrSimpleDesignerPaddingDiv\">\r\n\t\t"));
            // Building the filters tab here also fills the ReportFiltersStandardTabCtrl field.
            global::ASP.reportfiltersstandardtabctrl_ascx __ctrl1 = this.__BuildControlReportFiltersStandardTabCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            // The composite reports' filter prompts and the hidden edit control the value cells copy, which the
            // code-behind sets up beside the standard tab (this compiled version lacked them).
            __parser.AddParsedSubObject(this.CompositeReportFiltersPromptCtrl = AdminMarkup.Ctrl<global::ASP.filtervaluesctrl_ascx>(this, "CompositeReportFiltersPromptCtrl"));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("<div style=\"display:none\">"));
            __parser.AddParsedSubObject(this.DummyEditCtrl = AdminMarkup.Ctrl<global::ASP.editctrl_ascx>(this, "DummyEditCtrl"));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</div>\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.schedulefiltersctrl_ascx __ctrl) {
            // View state is turned off for this control. Under ASP.NET rules its children then
            // save no view state either, so filter values must be restored some other way on
            // postback.
            @__ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The tree is built after the base initialisation, once per instance.
            this.__BuildControlTree(this);
        }
    }
}
