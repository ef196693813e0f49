/*
 * Builds the advanced simple-layout designer user control: a horizontal splitter whose top pane
 * holds the field picker and layout grid, and whose bottom pane holds a preview control.
 * FrameworkInitialize calls __BuildControlTree, which disables view state and wraps the result of
 * __BuildControlDesignSplitter in a padding div. The design splitter gets its panes from
 * __BuildControl__control2 and __BuildControl__control5. __BuildControl__control2 calls
 * __BuildControlReportLayoutSplitter, whose two panes come from __BuildControl__control3 (data
 * fields plus add buttons) and __BuildControl__control4 (grid and summarize-by group). Every named
 * child is also stored in the inherited member of the same name as it is built.
 */
namespace ASP {
    using WebReports.UI.Controls;


    
    public class simplelayoutadvancedctrl_ascx : WebReports.UI.Controls.SimpleLayoutAdvancedCtrl {
        
        private static bool @__initialized;
        
        public simplelayoutadvancedctrl_ascx() {
            this.AppRelativeVirtualPath = "~/SimpleLayoutAdvancedCtrl.ascx";
            if ((simplelayoutadvancedctrl_ascx.@__initialized == false)) {
                simplelayoutadvancedctrl_ascx.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// ReportLayoutLbl is a server-side div holding fixed caption text, and its ID lets the
        /// base class reach it through ReportLayoutLbl.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportLayoutLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.ReportLayoutLbl = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1 wrFullWidth");
            @__ctrl.ID = "ReportLayoutLbl";
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            // The caption is static text inside a literal child, so changing it at runtime means
            // replacing or editing that child of ReportLayoutLbl.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Select fields to include on report"));
            
            return @__ctrl;
        }
        
        private datafieldsctrl_ascx __BuildControlDataFieldsCtrl() {
            datafieldsctrl_ascx @__ctrl;
            @__ctrl = new datafieldsctrl_ascx();

            this.DataFieldsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsCtrl";
            
            return @__ctrl;
        }
        
        /// <summary>
        /// AddBtn and SimpleLayoutAddBlankColumnBtn use the same image and differ only in ID and
        /// CSS class. Any difference in behavior between them comes from code that reads the two
        /// members.
        /// </summary>
        private imagebtn_ascx __BuildControlAddBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.AddBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            
            @__ctrl.CssClass = "wrDialogAddButton";
            
            @__ctrl.ImageName = "Add2.png";
            
            return @__ctrl;
        }
        
        private imagebtn_ascx __BuildControlSimpleLayoutAddBlankColumnBtn() {
            imagebtn_ascx @__ctrl;
            @__ctrl = new imagebtn_ascx();

            this.SimpleLayoutAddBlankColumnBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SimpleLayoutAddBlankColumnBtn";
            
            @__ctrl.CssClass = "wrSimpleLayoutAddBlankColumnBtn";
            
            @__ctrl.ImageName = "Add2.png";
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Left pane of the report layout splitter. The data fields control sits inside a tree
        /// container div that the surrounding literals open and close, and the two add buttons
        /// follow it outside that div.
        /// </summary>
        private WebReports.UI.Controls.SplitterPane __BuildControl__control3() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            @__ctrl.CssClass = "wrSplitterDataFieldsLeftPane";
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
						<div class=""wrFullWidth wrDialogTreeContainer"">
							"));
            
            datafieldsctrl_ascx @__ctrl1 = __BuildControlDataFieldsCtrl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
						</div>
						"));
            
            // AddBtn is appended before SimpleLayoutAddBlankColumnBtn, so it renders first.
            imagebtn_ascx @__ctrl2 = __BuildControlAddBtn();

            @__parser.AddParsedSubObject(@__ctrl2);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
						"));
            
            imagebtn_ascx @__ctrl3 = __BuildControlSimpleLayoutAddBlankColumnBtn();

            @__parser.AddParsedSubObject(@__ctrl3);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
					"));
            
            return @__ctrl;
        }
        
        /// <summary>
        /// The grid's row height is set before the grid is attached to its container.
        /// </summary>
        private gridctrl_ascx __BuildControlLayoutGrid() {
            gridctrl_ascx @__ctrl;
            @__ctrl = new gridctrl_ascx();

            this.LayoutGrid = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "LayoutGrid";
            
            @__ctrl.DefaultRowHeight = 17;
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Server-side container div around the layout grid; its ID lets its classes and contents
        /// be changed through LayoutGridContainer.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutGridContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.LayoutGridContainer = @__ctrl;
            @__ctrl.ID = "LayoutGridContainer";
            
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFillContainer");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
							"));
            
            gridctrl_ascx @__ctrl1 = __BuildControlLayoutGrid();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
						"));
            
            return @__ctrl;
        }
        
        /// <summary>
        /// In HTML a legend captions a fieldset only as its first child, so it is appended ahead of
        /// LayoutGroupContainer.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportStandardLayoutGroupByLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            this.ReportStandardLayoutGroupByLbl = @__ctrl;
            @__ctrl.ID = "ReportStandardLayoutGroupByLbl";
            
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLegend2");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Summarize By"));
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Gets only a whitespace literal here, so any group content it shows is added to it after
        /// construction through LayoutGroupContainer.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutGroupContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.LayoutGroupContainer = @__ctrl;
            @__ctrl.ID = "LayoutGroupContainer";
            
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrStandardLayoutGroupContainer");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
								"));
            
            return @__ctrl;
        }
        
        /// <summary>
        /// The nesting is LayoutGroupSectionContainer, then LayoutGroupSectionFieldSet, then the
        /// legend and LayoutGroupContainer, each built by the method named for it.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutGroupSectionFieldSet() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");

            this.LayoutGroupSectionFieldSet = @__ctrl;
            @__ctrl.ID = "LayoutGroupSectionFieldSet";
            
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFillContainer wrStandardLayoutOptionsFieldSet");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
								"));
            
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = __BuildControlReportStandardLayoutGroupByLbl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
								"));
            
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = __BuildControlLayoutGroupContainer();

            @__parser.AddParsedSubObject(@__ctrl2);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
							"));
            
            return @__ctrl;
        }
        
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutGroupSectionContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.LayoutGroupSectionContainer = @__ctrl;
            @__ctrl.ID = "LayoutGroupSectionContainer";
            
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFillContainer");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
							"));
            
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = __BuildControlLayoutGroupSectionFieldSet();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
						"));
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Right pane of the report layout splitter. The grid container comes first and the group
        /// section container second, so the grid precedes the summarize-by fieldset in document
        /// order.
        /// </summary>
        private WebReports.UI.Controls.SplitterPane __BuildControl__control4() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            @__ctrl.CssClass = "mainSplitterPane";
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
						"));
            
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = __BuildControlLayoutGridContainer();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
						"));
            
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = __BuildControlLayoutGroupSectionContainer();

            @__parser.AddParsedSubObject(@__ctrl2);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
					"));
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Unlike DesignSplitter, no Placement is set here, so this splitter keeps whatever
        /// Placement splitterctrl_ascx starts with.
        /// </summary>
        private splitterctrl_ascx __BuildControlReportLayoutSplitter() {
            splitterctrl_ascx @__ctrl;
            @__ctrl = new splitterctrl_ascx();

            this.ReportLayoutSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ReportLayoutSplitter";
            
            // Both panes go through the same SplitterPaneContent property:
            // __BuildControl__control3 (fields and add buttons) first and __BuildControl__control4
            // (grid and group section) second. Swapping them changes the order the setter
            // receives.
            WebReports.UI.Controls.SplitterPane @__ctrl1 = __BuildControl__control3();

            @__ctrl.SplitterPaneContent = @__ctrl1;
            
            WebReports.UI.Controls.SplitterPane @__ctrl2 = __BuildControl__control4();

            @__ctrl.SplitterPaneContent = @__ctrl2;
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Top pane of DesignSplitter, holding the caption label and then the report layout
        /// splitter. The splitter is wrapped in a wrDialogSplitter div whose opening and closing
        /// tags sit in the literals on either side.
        /// </summary>
        private WebReports.UI.Controls.SplitterPane __BuildControl__control2() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            @__ctrl.CssClass = "wrSimpleDesignTopContainer wrSimpleLayoutTopContainer";
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
			"));
            
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = __BuildControlReportLayoutLbl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
			<div class=""wrDialogSplitter"">
				"));
            
            splitterctrl_ascx @__ctrl2 = __BuildControlReportLayoutSplitter();

            @__parser.AddParsedSubObject(@__ctrl2);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
			</div>
		"));
            
            return @__ctrl;
        }
        
        /// <summary>
        /// Preview control for the bottom pane, stored in SimpleLayoutAdvancedPreviewCtrl before it
        /// is tied to the Page.
        /// </summary>
        private simplelayoutadvancedpreviewctrl_ascx __BuildControlSimpleLayoutAdvancedPreviewCtrl() {
            simplelayoutadvancedpreviewctrl_ascx @__ctrl;
            @__ctrl = new simplelayoutadvancedpreviewctrl_ascx();

            this.SimpleLayoutAdvancedPreviewCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SimpleLayoutAdvancedPreviewCtrl";
            
            return @__ctrl;
        }
        
        private WebReports.UI.Controls.SplitterPane __BuildControl__control5() {
            WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            
            @__ctrl.CssClass = "wrSimpleDesignBottomContainer";
            
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
			"));
            
            simplelayoutadvancedpreviewctrl_ascx @__ctrl1 = __BuildControlSimpleLayoutAdvancedPreviewCtrl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
		"));
            
            return @__ctrl;
        }
        
        private splitterctrl_ascx __BuildControlDesignSplitter() {
            splitterctrl_ascx @__ctrl;
            @__ctrl = new splitterctrl_ascx();

            this.DesignSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DesignSplitter";
            
            // Horizontal placement is set before either pane is attached. The top pane comes from
            // __BuildControl__control2 and the bottom pane from __BuildControl__control5, in that
            // order.
            @__ctrl.Placement = WebReports.UI.Controls.SplitterPlacement.Horizontal;
            
            WebReports.UI.Controls.SplitterPane @__ctrl1 = __BuildControl__control2();

            @__ctrl.SplitterPaneContent = @__ctrl1;
            
            WebReports.UI.Controls.SplitterPane @__ctrl2 = __BuildControl__control5();

            @__ctrl.SplitterPaneContent = @__ctrl2;
            
            return @__ctrl;
        }
        
        private void __BuildControlTree(simplelayoutadvancedctrl_ascx @__ctrl) {
            // Disabling view state on the root also disables it for every child, including the
            // grid, buttons and preview, so their server-side values must be set again on each
            // request.
            @__ctrl.EnableViewState = false;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            // Opens the padding div that the final literal closes; the design splitter is the only
            // child between them.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

<div class=""wrSimpleDesignerPaddingDiv"">
	"));
            
            splitterctrl_ascx @__ctrl1 = __BuildControlDesignSplitter();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
</div>"));
            
        }
        
        /// <summary>
        /// Base setup runs before the tree is built. Every builder hangs off this one call, so
        /// members such as LayoutGrid and DataFieldsCtrl are set only after FrameworkInitialize has
        /// run.
        /// </summary>
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
