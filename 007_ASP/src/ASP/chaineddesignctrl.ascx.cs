/*
 * Builds a view made of a toolbar followed by a wizard-style tab control with three tabs, each
 * wrapping one child user control in a padded div. FrameworkInitialize runs the base setup and
 * then __BuildControlTree, which calls the toolbar builder and then the tab-control builder. The
 * tab-control builder calls one builder per tab, and each tab builder calls the builder of the
 * control that tab hosts. Every child builder stores its new instance in the field of the same
 * name before returning, so ChainedDesignToolbarCtrl, ChainedInfoCtrl, ChainedReportsCtrl,
 * ChainedOptionsCtrl and ChainedDesignTabCtrl are all set once FrameworkInitialize has finished.
 */
namespace ASP {
    
    
    /// <summary>
    ///Classe chaineddesignctrl_ascx.
    ///</summary>
    /// <remarks>
    ///As informações neste modelo gerado automaticamente são derivadas de um ou mais markup ou arquivos de
    ///rotina subjacentes disponíveis no momento em que a classe foi gerada.	Mudanças para a classe que possam
    ///resultar um comportamento incorreto e serão perdidas se o
    ///código é regerado.
    ///</remarks>
    public class chaineddesignctrl_ascx : WebReports.UI.Controls.ChainedDesignCtrl {
        
        /// <summary>
        /// Shared by every instance of this type; the constructor sets it to true the first time it
        /// runs, and later constructions skip that branch.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        ///Construtor por padrão.
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public chaineddesignctrl_ascx() {
            // Records the markup path, relative to the application root, that this control's tree
            // corresponds to; it is set on each instance before any child control is built.
            this.AppRelativeVirtualPath = "~/ChainedDesignCtrl.ascx";
            if ((global::ASP.chaineddesignctrl_ascx.@__initialized == false)) {
                global::ASP.chaineddesignctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///Propriedade Profile.
        ///</summary>
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                // The cast throws InvalidCastException if the current context's profile is not a
                // DefaultProfile.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///Propriedade ApplicationInstance.
        ///</summary>
        protected new global_asax ApplicationInstance {
            get {
                // The cast throws InvalidCastException if the running application instance is not
                // a global_asax.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.chaineddesigntoolbarctrl_ascx __BuildControlChainedDesignToolbarCtrl() {
            global::ASP.chaineddesigntoolbarctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.chaineddesigntoolbarctrl_ascx();
            this.ChainedDesignToolbarCtrl = @__ctrl;
            // The child is tied to the hosting page before its ID is set; every user control built
            // in this class follows the same order.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ChainedDesignToolbarCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.chainedinfoctrl_ascx __BuildControlChainedInfoCtrl() {
            global::ASP.chainedinfoctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.chainedinfoctrl_ascx();
            // The field is assigned before the control enters the tree, so the field and the tree
            // hold the same instance.
            this.ChainedInfoCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ChainedInfoCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control2() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            // Each tab sets ID, Key and Name; the data-tabtitle attribute repeats the ID
            // ("InfoTab"), not the display Name ("Info").
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "InfoTab";
            @__ctrl.Key = "info";
            @__ctrl.Name = "Info";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "InfoTab");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The hosted control sits between two literal fragments that open and close a
            // wrSimpleDesignerPaddingDiv, so it renders inside that div.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrSimpleDesignerPaddingDiv\">\r\n\t\t\t"));
            global::ASP.chainedinfoctrl_ascx __ctrl1 = this.__BuildControlChainedInfoCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.chainedreportsctrl_ascx __BuildControlChainedReportsCtrl() {
            global::ASP.chainedreportsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.chainedreportsctrl_ascx();
            this.ChainedReportsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ChainedReportsCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control3() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            // Same shape as the Info tab, with Key "reports" and the reports control as its
            // content.
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "ReportsTab";
            @__ctrl.Key = "reports";
            @__ctrl.Name = "Reports";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ReportsTab");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrSimpleDesignerPaddingDiv\">\r\n\t\t\t"));
            global::ASP.chainedreportsctrl_ascx __ctrl1 = this.__BuildControlChainedReportsCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.chainedoptionsctrl_ascx __BuildControlChainedOptionsCtrl() {
            global::ASP.chainedoptionsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.chainedoptionsctrl_ascx();
            this.ChainedOptionsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ChainedOptionsCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control4() {
            global::WebReports.UI.Controls.TabItem @__ctrl;
            // Same shape again, with Key "options" and the options control as its content.
            @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            @__ctrl.ID = "OptionsTab";
            @__ctrl.Key = "options";
            @__ctrl.Name = "Options";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "OptionsTab");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrSimpleDesignerPaddingDiv\">\r\n\t\t\t"));
            global::ASP.chainedoptionsctrl_ascx __ctrl1 = this.__BuildControlChainedOptionsCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.tabctrl_ascx __BuildControlChainedDesignTabCtrl() {
            global::ASP.tabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.tabctrl_ascx();
            this.ChainedDesignTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ChainedDesignTabCtrl";
            // The CSS class and the IsWizard flag are set before any tab is attached.
            @__ctrl.CssClass = "wrChainedDesignContentCorrect";
            @__ctrl.IsWizard = true;
            // Tabs are built and handed to TabItem in the order Info, Reports, Options; because
            // each tab builder also creates its hosted control, this sequence also fixes the order
            // in which those three controls are created.
            global::WebReports.UI.Controls.TabItem __ctrl1 = this.__BuildControl__control2();
            @__ctrl.TabItem = __ctrl1;
            global::WebReports.UI.Controls.TabItem __ctrl2 = this.__BuildControl__control3();
            @__ctrl.TabItem = __ctrl2;
            global::WebReports.UI.Controls.TabItem __ctrl3 = this.__BuildControl__control4();
            @__ctrl.TabItem = __ctrl3;
            return @__ctrl;
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.chaineddesignctrl_ascx __ctrl) {
            // The toolbar is built and added first, so it precedes the tab control in the rendered
            // output; each of the two controls is followed by a literal line break.
            global::ASP.chaineddesigntoolbarctrl_ascx __ctrl1 = this.__BuildControlChainedDesignToolbarCtrl();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            global::ASP.tabctrl_ascx __ctrl2 = this.__BuildControlChainedDesignTabCtrl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        ///Método de gerador automático. 
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs before __BuildControlTree, so the child controls are built
            // only after the base setup has completed.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
