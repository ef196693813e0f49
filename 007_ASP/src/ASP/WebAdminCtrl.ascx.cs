	/*
	 * Builds the administration console's control tree when the framework initializes the control.
	 * __BuildControlTree turns off view state and adds an outer div holding a content div, two
	 * hidden inputs, the AdminMsgs div and some static markup. The content div holds a splitter.
	 * Its first pane carries a logo, a caption, the ConfigFnDD dropdown, four toolbar buttons and
	 * the admin tree, and its second pane carries a tab control with one Getting Started tab. Each
	 * __BuildControl method creates one control, stores it in its field where it has one, sets its
	 * ID and attributes, and returns it to its parent's builder, which adds it between literal
	 * whitespace.
	 */
	using WebReports.UI.Controls;
	using System.Web;
	using System.Web.Profile;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	namespace ASP
	{
		public class webadminctrl_ascx:WebReports.UI.Controls.WebAdminCtrl
		{
			#region Web Form Designer generated code
			private static bool __initialized;
			/// <summary>
			/// Fields for the three item buttons; their builders set them so later code in the
			/// class can reach the buttons through these fields.
			/// </summary>
			protected HtmlButton AddItemBtn;
			protected HtmlButton EditItemBtn;
			protected HtmlButton DeleteItemBtn;
			public webadminctrl_ascx()
			{
				AppRelativeVirtualPath = "~/WebAdminCtrl.ascx";
				if (!__initialized)
				{
					__initialized = true;
				}
			}
			protected global_asax ApplicationInstance
			{
				get
				{
					return (global_asax) this.Context.ApplicationInstance;
				}
			}
			/// <summary>
			/// Casts the request's profile to DefaultProfile; a null profile stays null, while a
			/// profile of another type makes the cast throw InvalidCastException.
			/// </summary>
			protected DefaultProfile Profile
			{
				get
				{
					return (DefaultProfile) this.Context.Profile;
				}
			}
			/// <summary>
			/// Caption div under the logo; it has no ID, and its data-languageid attribute carries
			/// the key AdminLogoCaption next to the literal caption text.
			/// </summary>
			private HtmlGenericControl __BuildControl__control3()
			{
				HtmlGenericControl __ctrl;
				__ctrl = new HtmlGenericControl("div");
				__ctrl.Attributes["data-languageid"] = "AdminLogoCaption";
				__ctrl.Attributes["class"] = "wrAdminMainCompanyLogoCaption";
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(new LiteralControl("ADMINISTRATION CONSOLE"));
				return __ctrl;
			}
			/// <summary>
			/// The select is created empty; no options are added here.
			/// </summary>
			private HtmlSelect __BuildControlConfigFnDD()
			{
				HtmlSelect __ctrl;
				__ctrl = new HtmlSelect();
				ConfigFnDD = __ctrl;
				__ctrl.ID = "ConfigFnDD";
				__ctrl.Attributes["class"] = "wrAdminConfigFnDD wrBorderBox";
				return __ctrl;
			}
			/// <summary>
			/// Each toolbar button uses type="button", so under HTML rules a click does not submit
			/// an enclosing form; the four buttons differ only in ID, field, last CSS class and
			/// data-key (add, edit, delete, discovery).
			/// </summary>
			private HtmlButton __BuildControlAddItemBtn()
			{
				HtmlButton __ctrl;
				__ctrl = new HtmlButton();
				AddItemBtn = __ctrl;
				__ctrl.ID = "AddItemBtn";
				__ctrl.Attributes["type"] = "button";
				__ctrl.Attributes["alt"] = "";
				__ctrl.Attributes["class"] = "wrImageOnlyButton wrMainAdminTbButton wrMainAdminTbButtonAdd";
				__ctrl.Attributes["data-tbtype"] = "";
				__ctrl.Attributes["data-key"] = "add";
				return __ctrl;
			}
			private HtmlButton __BuildControlEditItemBtn()
			{
				HtmlButton __ctrl;
				__ctrl = new HtmlButton();
				EditItemBtn = __ctrl;
				__ctrl.ID = "EditItemBtn";
				__ctrl.Attributes["type"] = "button";
				__ctrl.Attributes["alt"] = "";
				__ctrl.Attributes["class"] = "wrImageOnlyButton wrMainAdminTbButton wrMainAdminTbButtonOpen";
				__ctrl.Attributes["data-tbtype"] = "";
				__ctrl.Attributes["data-key"] = "edit";
				return __ctrl;
			}
			private HtmlButton __BuildControlDeleteItemBtn()
			{
				HtmlButton __ctrl;
				__ctrl = new HtmlButton();
				DeleteItemBtn = __ctrl;
				__ctrl.ID = "DeleteItemBtn";
				__ctrl.Attributes["type"] = "button";
				__ctrl.Attributes["alt"] = "";
				__ctrl.Attributes["class"] = "wrImageOnlyButton wrMainAdminTbButton wrMainAdminTbButtonDelete";
				__ctrl.Attributes["data-tbtype"] = "";
				__ctrl.Attributes["data-key"] = "delete";
				return __ctrl;
			}
			private HtmlButton __BuildControlAdminDiscoveryBtn()
			{
				HtmlButton __ctrl;
				__ctrl = new HtmlButton();
				AdminDiscoveryBtn = __ctrl;
				__ctrl.ID = "AdminDiscoveryBtn";
				__ctrl.Attributes["type"] = "button";
				__ctrl.Attributes["alt"] = "";
				__ctrl.Attributes["class"] = "wrImageOnlyButton wrMainAdminTbButton wrMainAdminTbButtonDiscovery";
				__ctrl.Attributes["data-tbtype"] = "";
				__ctrl.Attributes["data-key"] = "discovery";
				return __ctrl;
			}
			/// <summary>
			/// InitializeAsUserControl binds the nested admin tree control to the current Page
			/// before its ID is set and before the pane adds it.
			/// </summary>
			private adminmaintreectrl_ascx __BuildControlAdminMainTree()
			{
				adminmaintreectrl_ascx __ctrl;
				__ctrl = new adminmaintreectrl_ascx();
				AdminMainTree = __ctrl;
				__ctrl.InitializeAsUserControl(Page);
				__ctrl.ID = "AdminMainTree";
				return __ctrl;
			}
			private SplitterPane __BuildControl__control2()
			{
				SplitterPane __ctrl;
				__ctrl = new SplitterPane("SplitterPaneContent");
				__ctrl.CssClass = "wrAdminMainLeftPane";
				IParserAccessor __parser = __ctrl;
				// The logo div is written as plain markup, not as a server control, so no field
				// can reach it.
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t<div id=\"WebReportsLogo\" class=\"wrAdminMainCompanyLogo\"></div>\r\n\t\t\t\t"));
				HtmlGenericControl __ctrl2;
				__ctrl2 = __BuildControl__control3();
				__parser.AddParsedSubObject(__ctrl2);
				// This literal and the next one open the wrAdminMainLeftPaneTop and
				// ItemToolbarContainer divs, and the literal after the discovery button closes
				// both. That puts the dropdown inside the first div and all four buttons inside
				// the second, so moving a control across these literals changes the nesting.
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t<div class=\"wrAdminMainLeftPaneTop\">\r\n\t\t\t\t\t"));
				HtmlSelect __ctrl3;
				__ctrl3 = __BuildControlConfigFnDD();
				__parser.AddParsedSubObject(__ctrl3);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t<div id=\"ItemToolbarContainer\" class=\"wrTbContainer wrMainAdminTbContainer\">\r\n\t\t\t\t\t\t"));
				HtmlButton __ctrl4;
				__ctrl4 = __BuildControlAddItemBtn();
				__parser.AddParsedSubObject(__ctrl4);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t"));
				HtmlButton __ctrl5;
				__ctrl5 = __BuildControlEditItemBtn();
				__parser.AddParsedSubObject(__ctrl5);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t"));
				HtmlButton __ctrl6;
				__ctrl6 = __BuildControlDeleteItemBtn();
				__parser.AddParsedSubObject(__ctrl6);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t"));
				HtmlButton __ctrl7;
				__ctrl7 = __BuildControlAdminDiscoveryBtn();
				__parser.AddParsedSubObject(__ctrl7);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t\t"));
				adminmaintreectrl_ascx __ctrl8;
				__ctrl8 = __BuildControlAdminMainTree();
				__parser.AddParsedSubObject(__ctrl8);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
				return __ctrl;
			}
			private admingettingstartedctrl_ascx __BuildControlAdminGettingStartedCtrl()
			{
				admingettingstartedctrl_ascx __ctrl;
				__ctrl = new admingettingstartedctrl_ascx();
				AdminGettingStartedCtrl = __ctrl;
				__ctrl.InitializeAsUserControl(Page);
				__ctrl.ID = "AdminGettingStartedCtrl";
				return __ctrl;
			}
			private TabItem __BuildControl__control5()
			{
				TabItem __ctrl;
				// The only tab the control starts with has key start and Selected set to true;
				// data-tabtitle goes on through IAttributeAccessor as a raw attribute rather than
				// as a property.
				__ctrl = new TabItem("TabItem");
				__ctrl.ID = "AdminGettingStartedTab";
				__ctrl.Name = @"Getting Started";
				__ctrl.Key = "start";
				__ctrl.Selected = true;
				__ctrl.ContentCssClass = "wrGettingStarted";
				__ctrl.ImageName = "TabHomeSelected.png";
				((IAttributeAccessor) __ctrl).SetAttribute("data-tabtitle", "AdminGettingStartedTab");
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t"));
				admingettingstartedctrl_ascx __ctrl2;
				__ctrl2 = __BuildControlAdminGettingStartedCtrl();
				__parser.AddParsedSubObject(__ctrl2);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t"));
				return __ctrl;
			}
			private tabctrl_ascx __BuildControlMainTabCtrl()
			{
				tabctrl_ascx __ctrl;
				__ctrl = new tabctrl_ascx();
				MainTabCtrl = __ctrl;
				__ctrl.InitializeAsUserControl(Page);
				__ctrl.ID = "MainTabCtrl";
				// AllowDynamicTabs is on, while only the Getting Started tab is assigned, through
				// TabItem below.
				__ctrl.AllowDynamicTabs = true;
				__ctrl.ContentContainerCssClass = "wrTabContent wrMainTabContentContainer";
				__ctrl.TabStripOuterContainerCssClass = "wrMainTabStripOuterContainer";
				WebReports.UI.Controls.TabItem __ctrl2;
				__ctrl2 = __BuildControl__control5();
				// TabItem takes the built tab, whose own builder has already placed
				// AdminGettingStartedCtrl inside it.
				__ctrl.TabItem = __ctrl2;
				return __ctrl;
			}
			private SplitterPane __BuildControl__control4()
			{
				SplitterPane __ctrl;
				__ctrl = new SplitterPane("SplitterPaneContent");
				__ctrl.CssClass = "wrMainRightPane";
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t"));
				tabctrl_ascx __ctrl2;
				__ctrl2 = __BuildControlMainTabCtrl();
				__parser.AddParsedSubObject(__ctrl2);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
				return __ctrl;
			}
			private splitterctrl_ascx __BuildControlMainSplitter()
			{
				splitterctrl_ascx __ctrl;
				__ctrl = new splitterctrl_ascx();
				MainSplitter = __ctrl;
				__ctrl.InitializeAsUserControl(Page);
				__ctrl.ID = "MainSplitter";
				__ctrl.IsMaterialSplitter = true;
				__ctrl.KeepFirstPaneWidth = true;
				__ctrl.ShowExpandCollapseButton = true;
				// OnClientLoad names a client-side function as a plain string, so renaming that
				// script function breaks the link without any build error.
				__ctrl.OnClientLoad = "wrWebAdminCtrl.OnMainSplitterLoad";
				// SplitterPaneContent is set twice: first with the pane of class
				// wrAdminMainLeftPane, then with the pane of class wrMainRightPane, and the
				// splitter receives the panes in that order.
				SplitterPane __ctrl2;
				__ctrl2 = __BuildControl__control2();
				__ctrl.SplitterPaneContent = __ctrl2;
				__ctrl2 = __BuildControl__control4();
				__ctrl.SplitterPaneContent = __ctrl2;
				return __ctrl;
			}
			private HtmlGenericControl __BuildControlwrWebAdminContentContainer()
			{
				HtmlGenericControl __ctrl;
				__ctrl = new HtmlGenericControl("div");
				this.wrWebAdminContentContainer = __ctrl;
				__ctrl.ID = "wrWebAdminContentContainer";
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
				splitterctrl_ascx __ctrl2;
				__ctrl2 = __BuildControlMainSplitter();
				__parser.AddParsedSubObject(__ctrl2);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t"));
				return __ctrl;
			}
			/// <summary>
			/// Both hidden inputs get an ID and a field but no starting value here.
			/// </summary>
			private HtmlInputHidden __BuildControlufInput()
			{
				HtmlInputHidden __ctrl;
				__ctrl = new HtmlInputHidden();
				ufInput = __ctrl;
				__ctrl.Attributes["type"] = "hidden";
				__ctrl.ID = "ufInput";
				return __ctrl;
			}
			private HtmlInputHidden __BuildControlpfInput()
			{
				HtmlInputHidden __ctrl;
				__ctrl = new HtmlInputHidden();
				pfInput = __ctrl;
				__ctrl.Attributes["type"] = "hidden";
				__ctrl.ID = "pfInput";
				return __ctrl;
			}
			private HtmlGenericControl __BuildControlwrWebReportsContainer()
			{
				HtmlGenericControl __ctrl;
				__ctrl = new HtmlGenericControl("div");
				this.wrWebReportsContainer = __ctrl;
				__ctrl.ID = "wrWebReportsContainer";
				__ctrl.Attributes["class"] = "wrFillContainer wrMain";
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t"));
				HtmlGenericControl __ctrl2;
				// Children are added, and so rendered, in this order: content container, ufInput,
				// pfInput, AdminMsgs, then the static markup.
				__ctrl2 = __BuildControlwrWebAdminContentContainer();
				__parser.AddParsedSubObject(__ctrl2);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t"));
				HtmlInputHidden __ctrl3;
				__ctrl3 = __BuildControlufInput();
				__parser.AddParsedSubObject(__ctrl3);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t"));
				HtmlInputHidden __ctrl4;
				__ctrl4 = __BuildControlpfInput();
				__parser.AddParsedSubObject(__ctrl4);
				// the page's warnings (WebAdminCtrl.Page_LoadComplete writes them)
				this.AdminMsgs = new HtmlGenericControl("div");
				this.AdminMsgs.ID = "AdminMsgs";
				this.AdminMsgs.Attributes["class"] = "wrAdminMsgs";
				__parser.AddParsedSubObject(this.AdminMsgs);
				// Trailing static markup: a hidden, fixed-position div with data-simulate and a
				// named iframe with class wrUploadiframe; neither one is a server control.
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t<div id=\"wrEventSimulate\" style=\"display:none;position:fixed;top:0;left:0;height:0;width:0;\" data-simulate=\"1\"></div>\r\n\t<iframe id=\"wrFileUploadiframe\" name=\"wrFileUploadiframe\" class=\"wrUploadiframe\"></iframe>\r\n"));
				return __ctrl;
			}
			private void __BuildControlTree(webadminctrl_ascx __ctrl)
			{
				// With view state off on this control, its children save no view state either, so
				// state set on them in one request is not restored from view state on postback.
				__ctrl.EnableViewState = false;
				HtmlGenericControl __ctrl1;
				__ctrl1 = __BuildControlwrWebReportsContainer();
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(__ctrl1);
				__parser.AddParsedSubObject(new LiteralControl("\r\n\r\n"));
			}
			override protected void FrameworkInitialize()
			{
				base.FrameworkInitialize();
				// The tree is built here, after the base step, so every child exists before the
				// Init events that follow.
				__BuildControlTree(this);
			}
			#endregion
		}
	}
