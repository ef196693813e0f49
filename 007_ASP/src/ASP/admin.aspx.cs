namespace ASP {
    
    
    /// <summary>
    ///Classe admin_aspx.
    ///</summary>
    /// <remarks>
    ///As informações neste modelo gerado automaticamente são derivadas de um ou mais markup ou arquivos de
    ///rotina subjacentes disponíveis no momento em que a classe foi gerada.	Mudanças para a classe que possam
    ///resultar um comportamento incorreto e serão perdidas se o
    ///código é regerado.
    ///</remarks>
    public class admin_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        /// <summary>
        ///Controle head1.
        ///</summary>
        /// <remarks>
        ///Campo gerado automaticamente.
        ///Para modificar, mova a definição de campo do arquivo de designer para o arquivo code-behind.
        ///</remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        ///Controle WebAdminCtrl.
        ///</summary>
        /// <remarks>
        ///Campo gerado automaticamente.
        ///Para modificar, mova a definição de campo do arquivo de designer para o arquivo code-behind.
        ///</remarks>
        protected global::ASP.webadminctrl_ascx WebAdminCtrl;
        
        /// <summary>
        ///Controle form1.
        ///</summary>
        /// <remarks>
        ///Campo gerado automaticamente.
        ///Para modificar, mova a definição de campo do arquivo de designer para o arquivo code-behind.
        ///</remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        private static bool @__initialized;
        
        private static object @__fileDependencies;
        
        /// <summary>
        ///Construtor por padrão.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public admin_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Admin.aspx";
            if ((global::ASP.admin_aspx.@__initialized == false)) {
                // The array length must equal the number of entries that follow (13). Adding a
                // file without raising the size throws IndexOutOfRangeException.
                dependencies = new string[13];
                dependencies[0] = "~/PopupMenuCtrl.ascx";
                dependencies[1] = "~/AdminCheckableTextInputCtrl.ascx";
                dependencies[2] = "~/SplitterCtrl.ascx";
                dependencies[3] = "~/ImageBtn.ascx";
                dependencies[4] = "~/AdminWrappedInputCtrl.ascx";
                dependencies[5] = "~/AdminMainTreeCtrl.ascx";
                dependencies[6] = "~/AdminGettingStartedCtrl.ascx";
                dependencies[7] = "~/TabCtrl.ascx";
                dependencies[8] = "~/TreeCtrl.ascx";
                dependencies[9] = "~/WebAdminCtrl.ascx";
                dependencies[10] = "~/Admin.aspx";
                dependencies[11] = "~/NumericEditCtrl.ascx";
                dependencies[12] = "~/AdminGeneralMainCtrl.ascx";
                // The dependency list is wrapped once and stored statically. Every later instance
                // reuses it because the flag blocks this branch.
                global::ASP.admin_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.admin_aspx.@__initialized = true;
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
        ///Evitar que o ASP.NET tente obter eventos por automação.
        ///</summary>
        protected override bool SupportAutoEvents {
            get {
                // With this false, ASP.NET does not bind handlers such as Page_Load by method
                // name, so handlers must be wired explicitly.
                return false;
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
        private global::System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control2() {
            System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlTitle();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Lanvalin Admin Console"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlHead __BuildControlHead1() {
            System.Web.UI.HtmlControls.HtmlHead @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlHead("head");
            this.Head1 = @__ctrl;
            @__ctrl.ID = "Head1";
            global::System.Web.UI.HtmlControls.HtmlTitle __ctrl1 = this.__BuildControl__control2();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            // The style rules make WebReportsContainer fill the viewport, while html's hidden
            // overflow stops the page itself from scrolling.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        <style type=\"text/css\">\r\n            html, body { height:100%; width:100%; margin:0; padding:0; overflow:auto; background-color: white; }\r\n\t\t\thtml { overflow: hidden; } /* Prevents \"bounce scroll\" on the body in MacOS and iOS */\r\n            #WebReportsContainer { position:absolute; top:0; bottom:0; left:0; right:0; overflow:hidden; }\r\n        </style>\r\n    "));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.webadminctrl_ascx __BuildControlWebAdminCtrl() {
            global::ASP.webadminctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.webadminctrl_ascx();
            this.WebAdminCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "WebAdminCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlForm __BuildControlform1() {
            System.Web.UI.HtmlControls.HtmlForm @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlForm();
            this.form1 = @__ctrl;
            @__ctrl.ID = "form1";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The admin control is nested in WebReportsContainer, so it takes the full-window size
            // given in the head styles.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            <div>\r\n                <div id=\"WebReportsContainer\">\r\n                    "));
            global::ASP.webadminctrl_ascx __ctrl1 = this.__BuildControlWebAdminCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                </div>\r\n            </div>\r\n        "));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.admin_aspx __ctrl) {
            // These three page settings are applied before any child control is added.
            @__ctrl.EnableViewState = false;
            @__ctrl.EnableEventValidation = false;
            @__ctrl.ViewStateEncryptionMode = System.Web.UI.ViewStateEncryptionMode.Never;
            // The culture is set while the tree is being built, before the head and form controls
            // are created.
            this.InitializeCulture();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The doctype and html tag are literal text emitted before the head control.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/transitional.dtd\">\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlHead __ctrl1 = this.__BuildControlHead1();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    <body>\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlForm __ctrl2 = this.__BuildControlform1();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    </body>\r\n</html>\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            // Each instance registers the shared dependency list. This must run after the static
            // field is filled in the constructor.
            this.AddWrappedFileDependencies(global::ASP.admin_aspx.@__fileDependencies);
        }
        
        /// <summary>
        ///Valor de hash específico de instância.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            // A fixed constant is returned for every instance of this page type.
            return 640518061;
        }
        
        /// <summary>
        ///Ponto de entrada de roteamento para a instância de página.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // The base Page handles the whole request, with no extra work here.
            base.ProcessRequest(context);
        }
    }
}
