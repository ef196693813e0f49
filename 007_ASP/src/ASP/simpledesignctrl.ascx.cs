/*
 * Builds the fixed child-control tree of a design user control: a toolbar control, then a tab
 * control holding six tab items (Info, Categories, Sorts, Filters, Layout, Options), each wrapping
 * one sub user control. FrameworkInitialize calls __BuildControlTree, which calls the toolbar
 * builder and the tab-control builder; the tab-control builder calls one tab-item builder per tab,
 * and each tab-item builder calls the builder of its inner control. Every inner-control builder
 * stores the new control in a field inherited from WebReports.UI.Controls.SimpleDesignCtrl,
 * attaches it to this control's Page and gives it a fixed ID. Whitespace LiteralControls are added
 * between children, so the added order is also the rendered order.
 */
namespace ASP
{
    
    
    /// <summary>
    /// simpledesignctrl_ascx
    /// </summary>
    public class simpledesignctrl_ascx : WebReports.UI.Controls.SimpleDesignCtrl
    {
        
        /// <summary>
        /// Static, so it is shared by every instance in the application domain; the constructor
        /// flips it to true on first construction, and nothing else shown reads it.
        /// </summary>
        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public simpledesignctrl_ascx()
        {
            // Records the app-relative path of the markup this control comes from; ASP.NET
            // template controls resolve relative URLs against this path.
            this.AppRelativeVirtualPath = "~/SimpleDesignCtrl.ascx";
            // The guarded block only sets the flag, so no one-time work depends on this check
            // here.
            if ((global::ASP.simpledesignctrl_ascx.__initialized == false)) 
            {
                global::ASP.simpledesignctrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// Casts Context.Profile to DefaultProfile; a configured profile of another type makes this
        /// getter throw InvalidCastException, and a null profile comes back as null.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Same cast pattern for the running HttpApplication, which must be the global_asax type or
        /// the getter throws.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// The field is assigned before InitializeAsUserControl so it is filled even while the
        /// child is being set up; the ID becomes this child's segment of its UniqueID, so changing
        /// it changes postback keys and any lookup by ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simpledesigntoolbarctrl_ascx __BuildControlSimpleDesignToolbarCtrl()
        {
			global::ASP.simpledesigntoolbarctrl_ascx __ctrl;
			__ctrl = new global::ASP.simpledesigntoolbarctrl_ascx();
			this.SimpleDesignToolbarCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleDesignToolbarCtrl";
            return __ctrl;
        }

        /// <summary>
        /// Called only from the Info tab builder, so SimpleInfoCtrl exists only once that tab item
        /// is built.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simpleinfoctrl_ascx __BuildControlSimpleInfoCtrl()
        {
			global::ASP.simpleinfoctrl_ascx __ctrl;
			__ctrl = new global::ASP.simpleinfoctrl_ascx();
			this.SimpleInfoCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleInfoCtrl";
            return __ctrl;
        }

        /// <summary>
        /// Builds the Info tab: Key "info" and Name "Info" identify and label it, and its children
        /// are a literal, the info control and a literal, in that order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control2()
        {
			global::WebReports.UI.Controls.TabItem __ctrl;
			__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            __ctrl.ID = "InfoTab";
            __ctrl.Name = "Info";
            __ctrl.Key = "info";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tabtitle", "InfoTab");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			
			#line 8 "..\..\Web\SimpleDesignCtrl.ascx"
			// Building the inner control here also fills the SimpleInfoCtrl field as a side
			// effect.
			global::ASP.simpleinfoctrl_ascx __ctrl1 = this.__BuildControlSimpleInfoCtrl();
			
			#line default
			#line hidden

			// Adding it through IParserAccessor places it between the two whitespace literals
			// inside the tab item.
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }

        /// <summary>
        /// Called only from the Categories tab builder; fills the SimpleCategoriesCtrl field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simplecategoriesctrl_ascx __BuildControlSimpleCategoriesCtrl()
        {
			global::ASP.simplecategoriesctrl_ascx __ctrl;
			__ctrl = new global::ASP.simplecategoriesctrl_ascx();
			this.SimpleCategoriesCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleCategoriesCtrl";
            return __ctrl;
        }

        /// <summary>
        /// Builds the Categories tab with Key "categories"; same child layout as the Info tab, with
        /// the categories control in the middle.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control3()
        {
			global::WebReports.UI.Controls.TabItem __ctrl;
			__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            __ctrl.ID = "CategoriesTab";
            __ctrl.Key = "categories";
            __ctrl.Name = "Categories";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tabtitle", "CategoriesTab");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			
			#line 11 "..\..\Web\SimpleDesignCtrl.ascx"
			global::ASP.simplecategoriesctrl_ascx __ctrl1 = this.__BuildControlSimpleCategoriesCtrl();
			
			#line default
			#line hidden

			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }

        /// <summary>
        /// Called only from the Sorts tab builder; fills the SimpleSortsCtrl field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simplesortsctrl_ascx __BuildControlSimpleSortsCtrl()
        {
			global::ASP.simplesortsctrl_ascx __ctrl;
			__ctrl = new global::ASP.simplesortsctrl_ascx();
			this.SimpleSortsCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleSortsCtrl";
            return __ctrl;
        }

        /// <summary>
        /// Builds the Sorts tab with Key "sorts", wrapping the sorts control between two literals.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control4()
        {
			global::WebReports.UI.Controls.TabItem __ctrl;
			__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            __ctrl.ID = "SortsTab";
            __ctrl.Key = "sorts";
            __ctrl.Name = "Sorts";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tabtitle", "SortsTab");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			
			#line 14 "..\..\Web\SimpleDesignCtrl.ascx"
			global::ASP.simplesortsctrl_ascx __ctrl1 = this.__BuildControlSimpleSortsCtrl();
			
			#line default
			#line hidden

			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }

        /// <summary>
        /// Called only from the Filters tab builder; fills the SimpleFiltersCtrl field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simplefiltersctrl_ascx __BuildControlSimpleFiltersCtrl()
        {
			global::ASP.simplefiltersctrl_ascx __ctrl;
			__ctrl = new global::ASP.simplefiltersctrl_ascx();
			this.SimpleFiltersCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleFiltersCtrl";
            return __ctrl;
        }

        /// <summary>
        /// Builds the Filters tab with Key "filters", wrapping the filters control between two
        /// literals.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control5()
        {
			global::WebReports.UI.Controls.TabItem __ctrl;
			__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            __ctrl.ID = "FiltersTab";
            __ctrl.Key = "filters";
            __ctrl.Name = "Filters";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tabtitle", "FiltersTab");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			
			#line 17 "..\..\Web\SimpleDesignCtrl.ascx"
			global::ASP.simplefiltersctrl_ascx __ctrl1 = this.__BuildControlSimpleFiltersCtrl();
			
			#line default
			#line hidden

			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }

        /// <summary>
        /// Called only from the Layout tab builder; fills the SimpleLayoutCtrl field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simplelayoutctrl_ascx __BuildControlSimpleLayoutCtrl()
        {
			global::ASP.simplelayoutctrl_ascx __ctrl;
			__ctrl = new global::ASP.simplelayoutctrl_ascx();
			this.SimpleLayoutCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleLayoutCtrl";
            return __ctrl;
        }

        /// <summary>
        /// Builds the Layout tab with Key "layout", wrapping the layout control between two
        /// literals.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control6()
        {
			global::WebReports.UI.Controls.TabItem __ctrl;
			__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            __ctrl.ID = "LayoutTab";
            __ctrl.Key = "layout";
            __ctrl.Name = "Layout";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tabtitle", "LayoutTab");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			
			#line 20 "..\..\Web\SimpleDesignCtrl.ascx"
			global::ASP.simplelayoutctrl_ascx __ctrl1 = this.__BuildControlSimpleLayoutCtrl();
			
			#line default
			#line hidden

			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }

        /// <summary>
        /// Called only from the Options tab builder; fills the SimpleOptionsCtrl field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simpleoptionsctrl_ascx __BuildControlSimpleOptionsCtrl()
        {
			global::ASP.simpleoptionsctrl_ascx __ctrl;
			__ctrl = new global::ASP.simpleoptionsctrl_ascx();
			this.SimpleOptionsCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleOptionsCtrl";
            return __ctrl;
        }

        /// <summary>
        /// Builds the Options tab with Key "options", the last of the six tabs.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.TabItem __BuildControl__control7()
        {
			global::WebReports.UI.Controls.TabItem __ctrl;
			__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");
            __ctrl.ID = "OptionsTab";
            __ctrl.Key = "options";
            __ctrl.Name = "Options";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tabtitle", "OptionsTab");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			
			#line 23 "..\..\Web\SimpleDesignCtrl.ascx"
			global::ASP.simpleoptionsctrl_ascx __ctrl1 = this.__BuildControlSimpleOptionsCtrl();
			
			#line default
			#line hidden

			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }

        /// <summary>
        /// Builds the tab control and, through the six tab-item builders, every inner design
        /// control, so all six inner fields are set once this returns.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.tabctrl_ascx __BuildControlSimpleDesignTabCtrl()
        {
			global::ASP.tabctrl_ascx __ctrl;
			__ctrl = new global::ASP.tabctrl_ascx();
			this.SimpleDesignTabCtrl = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "SimpleDesignTabCtrl";
            // The CSS class and IsWizard flag are passed to the tab control before any tab item is
            // handed over.
            __ctrl.CssClass = "wrSimpleDesignContentCorrect";
            __ctrl.IsWizard = true;
			
			#line 8 "..\..\Web\SimpleDesignCtrl.ascx"
			global::WebReports.UI.Controls.TabItem __ctrl1 = this.__BuildControl__control2();
			
			#line default
			#line hidden

			// Six successive assignments to TabItem hand over the tabs in the order Info,
			// Categories, Sorts, Filters, Layout, Options; how they are kept is up to the TabItem
			// setter of the tab control.
			__ctrl.TabItem = __ctrl1;
			
			#line 11 "..\..\Web\SimpleDesignCtrl.ascx"
			global::WebReports.UI.Controls.TabItem __ctrl2 = this.__BuildControl__control3();
			
			#line default
			#line hidden

			__ctrl.TabItem = __ctrl2;
			
			#line 14 "..\..\Web\SimpleDesignCtrl.ascx"
			global::WebReports.UI.Controls.TabItem __ctrl3 = this.__BuildControl__control4();
			
			#line default
			#line hidden

			__ctrl.TabItem = __ctrl3;
			
			#line 17 "..\..\Web\SimpleDesignCtrl.ascx"
			global::WebReports.UI.Controls.TabItem __ctrl4 = this.__BuildControl__control5();
			
			#line default
			#line hidden

			__ctrl.TabItem = __ctrl4;
			
			#line 20 "..\..\Web\SimpleDesignCtrl.ascx"
			global::WebReports.UI.Controls.TabItem __ctrl5 = this.__BuildControl__control6();
			
			#line default
			#line hidden

			__ctrl.TabItem = __ctrl5;
			
			#line 23 "..\..\Web\SimpleDesignCtrl.ascx"
			global::WebReports.UI.Controls.TabItem __ctrl6 = this.__BuildControl__control7();
			
			#line default
			#line hidden

			__ctrl.TabItem = __ctrl6;
            return __ctrl;
        }

        /// <summary>
        /// Adds the toolbar, a newline literal, the tab control and another newline literal to this
        /// control's Controls in that order; the toolbar is built first, so its field is set before
        /// any tab control or inner control exists.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.simpledesignctrl_ascx __ctrl)
        {
			
			#line 6 "..\..\Web\SimpleDesignCtrl.ascx"
			global::ASP.simpledesigntoolbarctrl_ascx __ctrl1 = this.__BuildControlSimpleDesignToolbarCtrl();
			
			#line default
			#line hidden

			// The parameter is this same instance, so children are added to this control's own
			// collection.
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
			
			#line 7 "..\..\Web\SimpleDesignCtrl.ascx"
			global::ASP.tabctrl_ascx __ctrl2 = this.__BuildControlSimpleDesignTabCtrl();
			
			#line default
			#line hidden

			__parser.AddParsedSubObject(__ctrl2);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }

        /// <summary>
        /// ASP.NET calls FrameworkInitialize before the control's Init, so building the tree here
        /// makes every child field non-null by then; the base call runs first and the tree is built
        /// after it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
