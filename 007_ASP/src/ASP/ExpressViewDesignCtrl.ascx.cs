/*
 * Assembles the server control tree behind an ExpressView designer, made of a splitter pane
 * holding a nested data-fields control, a top toolbar, and a design pane container for a chart and
 * a tabular canvas. Each builder method creates one control, stores it in an inherited field where
 * one is named, sets its ID and attributes, and appends its children in rendering order through
 * IParserAccessor.AddParsedSubObject. LiteralControl strings carry the static markup and
 * whitespace between server controls. Container builders call the leaf builders themselves, so a
 * tree is put together from the bottom up: the top bar builder calls each button builder in turn.
 */
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
	public partial class expressviewdesignctrl_ascx : WebReports.UI.Controls.ExpressViewDesignCtrl
	{
		/// <summary>
		/// Static, so one value is shared by every instance in the application domain; the
		/// constructor flips it to true on the first construction and it stays true afterwards.
		/// </summary>
		private static bool __initialized;

		public expressviewdesignctrl_ascx()
		{
			// Ties each instance to its markup path relative to the application root, whether or
			// not it is the first instance.
			AppRelativeVirtualPath = "~/ExpressViewDesignCtrl.ascx";
			if (!__initialized)
				__initialized = true;
		}

		/// <summary>
		/// Casts the request's profile to DefaultProfile; a profile of another type throws
		/// InvalidCastException here, while a null profile comes back as null.
		/// </summary>
		protected DefaultProfile Profile
		{
			get { return (DefaultProfile)Context.Profile; }
		}

		/// <summary>
		/// Same casting pattern for the HTTP application object, giving typed access to global_asax
		/// members.
		/// </summary>
		protected global_asax ApplicationInstance
		{
			get { return (global_asax)Context.ApplicationInstance; }
		}

		/// <summary>
		/// The new control is assigned to DataFieldsCtrl before initialization, so the inherited
		/// field already refers to it by the time InitializeAsUserControl ties it to the current
		/// Page; its ID and container CSS class are set afterwards.
		/// </summary>
		private nesteddatafieldsctrl_ascx __BuildControlDataFieldsCtrl()
		{
			nesteddatafieldsctrl_ascx fieldsControl = new nesteddatafieldsctrl_ascx();
			DataFieldsCtrl = fieldsControl;
			fieldsControl.InitializeAsUserControl(Page);
			fieldsControl.ID = "DataFieldsCtrl";
			fieldsControl.DataFieldsContainerCssClass = "wrExpressViewDataFieldsContainer";
			return fieldsControl;
		}

		/// <summary>
		/// The pane is built with the name "SplitterPaneContent" and holds the data-fields control
		/// between two whitespace literals, so rendered output keeps the markup's indentation.
		/// </summary>
		private WebReports.UI.Controls.SplitterPane __BuildControl__control2()
		{
			WebReports.UI.Controls.SplitterPane pane = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
			pane.CssClass = "wrExpressViewSplitterFirstPane";
			IParserAccessor children = pane;
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
			children.AddParsedSubObject(__BuildControlDataFieldsCtrl());
			children.AddParsedSubObject(new LiteralControl("\r\n\t"));
			return pane;
		}

		/// <summary>
		/// Stored in ExpressViewLiveDataBtnText so the base class can reach the label span; its
		/// only child is the literal text "Live Data".
		/// </summary>
		private HtmlGenericControl __BuildControlExpressViewLiveDataBtnText()
		{
			HtmlGenericControl span = new HtmlGenericControl("span");
			ExpressViewLiveDataBtnText = span;
			span.ID = "ExpressViewLiveDataBtnText";
			IParserAccessor children = span;
			children.AddParsedSubObject(new LiteralControl("Live Data"));
			return span;
		}

		/// <summary>
		/// type="button" matters because an HTML button defaults to submit inside a form, which
		/// would post the page on click. The empty data-notooltipdelay attribute is set with an
		/// empty value, so only its presence is rendered. Children render as an empty div followed
		/// by the label span.
		/// </summary>
		private HtmlButton __BuildControlExpressViewLiveDataButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewLiveDataButton = button;
			button.ID = "ExpressViewLiveDataButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewLiveDataButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			IParserAccessor children = button;
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t<div></div>"));
			children.AddParsedSubObject(__BuildControlExpressViewLiveDataBtnText());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			return button;
		}

		/// <summary>
		/// A server-side div, unlike the plain separator divs written as literals in the top bar,
		/// so it has an ID and an inherited field the base class can use.
		/// </summary>
		private HtmlGenericControl __BuildControlTopToolbarFirstSeparator()
		{
			HtmlGenericControl separator = new HtmlGenericControl("div");
			TopToolbarFirstSeparator = separator;
			separator.ID = "TopToolbarFirstSeparator";
			IAttributeAccessor attributes = separator;
			attributes.SetAttribute("class", "wrExpressViewToolbarSeparator");
			return separator;
		}

		/// <summary>
		/// Save and Export share the wrExpressViewLeftToolbarButton class and differ only in their
		/// last class name.
		/// </summary>
		private HtmlButton __BuildControlExpressViewSaveButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewSaveButton = button;
			button.ID = "ExpressViewSaveButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewLeftToolbarButton wrExpressViewSaveButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		private HtmlButton __BuildControlExpressViewExportButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewExportButton = button;
			button.ID = "ExpressViewExportButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewLeftToolbarButton wrExpressViewExportButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// The menu is initialized against the Page before its properties are set, and PopupMenuId
		/// reuses the same string as its ID. With RenderButtons false and ShowSettingsOption true,
		/// it is placed directly after the export button in the top bar.
		/// </summary>
		private exportselectctrl_ascx __BuildControlwrExpressViewExportTypeMenu()
		{
			exportselectctrl_ascx exportMenu = new exportselectctrl_ascx();
			wrExpressViewExportTypeMenu = exportMenu;
			exportMenu.InitializeAsUserControl(Page);
			exportMenu.ID = "wrExpressViewExportTypeMenu";
			exportMenu.UsesClientCode = true;
			exportMenu.PopupMenuId = "wrExpressViewExportTypeMenu";
			exportMenu.RenderButtons = false;
			exportMenu.ShowSettingsOption = true;
			return exportMenu;
		}

		/// <summary>
		/// Both the class list and data-languageid start on their Disabled variants, so the
		/// button's appearance and its language key begin in the same disabled state.
		/// </summary>
		private HtmlButton __BuildControlExpressViewRefreshButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewRefreshButton = button;
			button.ID = "ExpressViewRefreshButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewLeftToolbarButton wrExpressViewRefreshButton wrExpressViewRefreshButtonDisabled");
			attributes.SetAttribute("data-languageid", "ExpressViewRefreshButtonDisabled");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Starts disabled in the same way as the refresh button: a Disabled class plus a matching
		/// Disabled language key.
		/// </summary>
		private HtmlButton __BuildControlExpressViewGroupStateButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewGroupStateButton = button;
			button.ID = "ExpressViewGroupStateButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewLeftToolbarButton wrExpressViewGroupStateButton wrExpressViewGroupStateButtonDisabled");
			attributes.SetAttribute("data-languageid", "ExpressViewGroupStateButtonDisabled");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Follows the left-toolbar button pattern but is placed after the second literal separator
		/// in the top bar.
		/// </summary>
		private HtmlButton __BuildControlExpressViewChartToggleButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewChartToggleButton = button;
			button.ID = "ExpressViewChartToggleButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewLeftToolbarButton wrExpressViewChartToggleButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// First of the four buttons that carry wrExpressViewTopToolbarRightButton; none of them
		/// has a data-languageid.
		/// </summary>
		private HtmlButton __BuildControlExpressViewSettingsButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewSettingsButton = button;
			button.ID = "ExpressViewSettingsButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewTopToolbarRightButton wrExpressViewSettingsButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Unlike the other right-hand buttons, this one starts with a disabled class and the
		/// language key ExpressViewChartButtonDisabledNoChart.
		/// </summary>
		private HtmlButton __BuildControlExpressViewChartButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewChartButton = button;
			button.ID = "ExpressViewChartButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewTopToolbarRightButton wrExpressViewChartButton wrExpressViewChartButtonDisabled");
			attributes.SetAttribute("data-languageid", "ExpressViewChartButtonDisabledNoChart");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Right-hand toolbar button, reachable through ExpressViewFilterButton.
		/// </summary>
		private HtmlButton __BuildControlExpressViewFilterButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewFilterButton = button;
			button.ID = "ExpressViewFilterButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewTopToolbarRightButton wrExpressViewFilterButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Right-hand toolbar button, reachable through ExpressViewSortsButton.
		/// </summary>
		private HtmlButton __BuildControlExpressViewSortsButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewSortsButton = button;
			button.ID = "ExpressViewSortsButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewTopToolbarRightButton wrExpressViewSortsButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Last right-hand toolbar button; the paging container markup follows it in the top bar.
		/// </summary>
		private HtmlButton __BuildControlExpressViewFormatButton()
		{
			HtmlButton button = new HtmlButton();
			ExpressViewFormatButton = button;
			button.ID = "ExpressViewFormatButton";
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewTopToolbarRightButton wrExpressViewFormatButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// The four paging buttons get no ID and no inherited field, so the only hooks into them
		/// are their class names and data-languageid values; this one is the home button.
		/// </summary>
		private HtmlButton __BuildControl__control4()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewPagingButton wrExpressViewPageHomeButton");
			attributes.SetAttribute("data-languageid", "ExpressViewPageHomeButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Paging button for one page up, same shape as the home button.
		/// </summary>
		private HtmlButton __BuildControl__control5()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewPagingButton wrExpressViewPageUpButton");
			attributes.SetAttribute("data-languageid", "ExpressViewPageUpButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Paging button for one page down.
		/// </summary>
		private HtmlButton __BuildControl__control6()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewPagingButton wrExpressViewPageDownButton");
			attributes.SetAttribute("data-languageid", "ExpressViewPageDownButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Paging button for the last page; the number input that follows it is plain markup.
		/// </summary>
		private HtmlButton __BuildControl__control7()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewPagingButton wrExpressViewPageEndButton");
			attributes.SetAttribute("data-languageid", "ExpressViewPageEndButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// The only text input built as a server control; stored in ExpressViewSearchInput, with
		/// type set through the attribute accessor before the ID is assigned.
		/// </summary>
		private HtmlInputText __BuildControlExpressViewSearchInput()
		{
			HtmlInputText input = new HtmlInputText();
			ExpressViewSearchInput = input;
			IAttributeAccessor attributes = input;
			attributes.SetAttribute("type", "text");
			input.ID = "ExpressViewSearchInput";
			attributes.SetAttribute("class", "wrExpressViewSearchInput");
			return input;
		}

		/// <summary>
		/// Search button with no ID; its up and down neighbours are plain markup rather than server
		/// controls.
		/// </summary>
		private HtmlButton __BuildControl__control8()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewSearchButton");
			attributes.SetAttribute("data-languageid", "ExpressViewSearchButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Rendered with inline opacity:0, so the image is present but invisible at first; its Src
		/// is a relative path under Images.
		/// </summary>
		private HtmlImage __BuildControl__control9()
		{
			HtmlImage image = new HtmlImage();
			IAttributeAccessor attributes = image;
			attributes.SetAttribute("class", "wrExpressViewBackgroundHourglass");
			image.Src = "Images/ExpressViewBackgroundHourglass.gif";
			attributes.SetAttribute("style", "opacity:0");
			return image;
		}

		/// <summary>
		/// Child order here is rendering order. Several literals open HTML elements that later
		/// literals close, such as the paging and search containers, so moving or removing one
		/// literal or builder call can leave unbalanced markup.
		/// </summary>
		private HtmlGenericControl __BuildControlExpressViewTopBar()
		{
			HtmlGenericControl topBar = new HtmlGenericControl("div");
			ExpressViewTopBar = topBar;
			topBar.ID = "ExpressViewTopBar";
			IAttributeAccessor attributes = topBar;
			attributes.SetAttribute("class", "wrExpressViewTopBar");
			IParserAccessor children = topBar;
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewLiveDataButton());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlTopToolbarFirstSeparator());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewSaveButton());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewExportButton());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlwrExpressViewExportTypeMenu());
			// This literal carries a plain separator div with no ID, unlike
			// TopToolbarFirstSeparator.
			children.AddParsedSubObject(new LiteralControl("\t\r\n\t\t\t<div class=\"wrExpressViewToolbarSeparator\"></div>\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewRefreshButton());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewGroupStateButton());
			// Second plain separator; it splits the refresh and group-state pair from the chart
			// toggle.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\r\n\t\t\t<div class=\"wrExpressViewToolbarSeparator\"></div>\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewChartToggleButton());
			children.AddParsedSubObject(new LiteralControl("\t\r\n\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewSettingsButton());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewChartButton());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewFilterButton());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewSortsButton());
			children.AddParsedSubObject(new LiteralControl("\t\t\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewFormatButton());
			// Opens the paging container and its left container. Both stay open across the four
			// paging builder calls and are closed only inside the literal after the end button.
			children.AddParsedSubObject(new LiteralControl("\t\t\r\n\t\t\t<div id=\"ExpressViewPagingContainer\" class=\"wrExpressViewPagingContainer\">\r\n\t\t\t\t<div class=\"wrExpressViewPagingLeftContainer\">\r\n\t\t\t\t\t<div class=\"wrExpressViewPagingLeftBorder\"></div>\r\n\t\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control4());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control5());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control6());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control7());
			// Adds a numeric page input and a max-page span that starts at 0, closes both paging
			// containers, then opens a search container hidden with display:none, which stays open
			// until the literal after the search button.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t<input class=\"wrExpressViewPagingPageNumberInput\" type=\"number\">\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrExpressViewPagingRightContainer\">\r\n\t\t\t\t\t<div class=\"wrExpressViewPagingOutOfContainer\">/ <span id=\"ExpressViewMaxPageNumber\">0</span></div>\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t\t<div id=\"ExpressViewSearchContainer\" class=\"wrExpressViewSearchContainer\" style=\"display:none;\">\r\n\t\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewSearchInput());
			// The search up and down buttons are static markup, so no server-side field refers to
			// them.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewSearchUpButton\"></button>\r\n\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewSearchDownButton\"></button>\r\n\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control8());
			// Closes the search container opened two literals earlier; the hourglass image sits
			// outside it.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control9());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
			return topBar;
		}

		/// <summary>
		/// Chart layout buttons have no ID and differ only in their last class and language key:
		/// top here, then bottom and full.
		/// </summary>
		private HtmlButton __BuildControl__control10()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewChartLayoutButton wrExpressViewChartLayoutTopButton");
			attributes.SetAttribute("data-languageid", "ExpressViewChartLayoutTopButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Bottom layout option of the chart pane.
		/// </summary>
		private HtmlButton __BuildControl__control11()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewChartLayoutButton wrExpressViewChartLayoutBottomButton");
			attributes.SetAttribute("data-languageid", "ExpressViewChartLayoutBottomButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// Full layout option of the chart pane.
		/// </summary>
		private HtmlButton __BuildControl__control12()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewChartLayoutButton wrExpressViewChartLayoutFullButton");
			attributes.SetAttribute("data-languageid", "ExpressViewChartLayoutFullButton");
			attributes.SetAttribute("data-notooltipdelay", "");
			return button;
		}

		/// <summary>
		/// The only button here without data-notooltipdelay; it starts with the Initial variant of
		/// its notice class.
		/// </summary>
		private HtmlButton __BuildControl__control13()
		{
			HtmlButton button = new HtmlButton();
			IAttributeAccessor attributes = button;
			attributes.SetAttribute("type", "button");
			attributes.SetAttribute("class", "wrImageOnlyButton wrExpressViewConditionalChartPointsNotice wrExpressViewConditionalChartPointsNoticeInitial");
			attributes.SetAttribute("data-languageid", "ExpressViewChartSelectedPointsNotice");
			return button;
		}

		/// <summary>
		/// The tabular canvas div, stored in ExpressViewCanvas and set apart from the chart pane by
		/// its own class.
		/// </summary>
		private HtmlGenericControl __BuildControlExpressViewCanvas()
		{
			HtmlGenericControl canvas = new HtmlGenericControl("div");
			ExpressViewCanvas = canvas;
			canvas.ID = "ExpressViewCanvas";
			IAttributeAccessor attributes = canvas;
			attributes.SetAttribute("class", "wrExpressViewDesignCanvas");
			return canvas;
		}

		/// <summary>
		/// Builds two sibling panes, with the chart pane first and hidden by inline style, followed
		/// by four shadow divs. Only the container and the canvas have IDs and inherited fields.
		/// </summary>
		private HtmlGenericControl __BuildControlDesignPaneContainer()
		{
			HtmlGenericControl container = new HtmlGenericControl("div");
			DesignPaneContainer = container;
			container.ID = "DesignPaneContainer";
			IAttributeAccessor attributes = container;
			attributes.SetAttribute("class", "wrExpressViewDesignPaneContainer");
			IParserAccessor children = container;
			// Opens the hidden chart pane and writes an empty render container div ahead of the
			// three layout buttons.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t<div class=\"wrExpressViewDesignPane wrExpressViewChartDesignPane\" style=\"display:none\">\r\n\t\t\t\t<div id=\"ExpressViewChartRenderContainer\" class=\"wrExpressViewChartRenderContainer\"></div>\r\n\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control10());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control11());
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control12());
			// Places a resize bar div between the full-layout button and the points notice.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t<div id=\"ChartDesignPaneResize\" class=\"wrChartDesignPaneResizeBar\"></div>\r\n\t\t\t\t"));
			children.AddParsedSubObject(__BuildControl__control13());
			// Closes the chart pane and opens the tabular pane that wraps the canvas.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrExpressViewDesignPane wrExpressViewTabularReportDesignPane\">\r\n\t\t\t\t"));
			children.AddParsedSubObject(__BuildControlExpressViewCanvas());
			// Closes the tabular pane and adds top, bottom, left and right shadow divs as static
			// siblings inside the container.
			children.AddParsedSubObject(new LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrExpressViewDesignCanvasShadow wrExpressViewDesignCanvasTopShadow\"></div>\r\n\t\t\t<div class=\"wrExpressViewDesignCanvasShadow wrExpressViewDesignCanvasBottomShadow\"></div>\r\n\t\t\t<div class=\"wrExpressViewDesignCanvasShadow wrExpressViewDesignCanvasLeftShadow\"></div>\r\n\t\t\t<div class=\"wrExpressViewDesignCanvasShadow wrExpressViewDesignCanvasRightShadow\"></div>\r\n\t\t"));
			return container;
		}
	}
}
