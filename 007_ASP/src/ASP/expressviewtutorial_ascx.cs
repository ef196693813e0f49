/*
 * Builds a fixed tutorial screen as a tree of server controls and raw HTML. The framework calls
 * FrameworkInitialize, which runs __BuildControlTree on this control. That method appends literal
 * markup fragments and four span controls in page order, so whatever is added first renders first.
 * Each of the four __BuildControl… helpers makes one span, stores it in the inherited member of
 * the same name, gives it an ID, a CSS class and fixed text, and returns it to be appended.
 * Nothing here reads request data, so every request renders the same markup, and its appearance
 * rests on the wr… class names it carries.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    
    
    /// <summary>
    /// Derives from the ExpressViewTutorial control and fills in its children. The four span
    /// members assigned below are not declared in this class, so they come from the base type. They
    /// hold the spans only after FrameworkInitialize has run; reading them earlier finds whatever
    /// the base type left there.
    /// </summary>
    public class expressviewtutorial_ascx : WebReports.UI.Controls.ExpressViewTutorial {
        
        /// <summary>
        /// Being static, one value is shared by every instance in the application domain. It starts
        /// false and the constructor sets it to true. Because it only ever moves from false to
        /// true, two threads constructing at once can at worst both write true.
        /// </summary>
        private static bool @__initialized;
        
        #line 2 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
        /// <summary>
        /// Sets the virtual path the control reports for itself and marks the shared flag. It
        /// builds no children; that waits until FrameworkInitialize. With DebuggerNonUserCode, a
        /// debugger using Just My Code steps over this body and over the other marked members.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public expressviewtutorial_ascx() {
            // The tilde form is relative to the application root. The control therefore reports
            // itself as a file directly in the site's root folder, and relative URLs resolved
            // through it are taken from that folder.
            this.AppRelativeVirtualPath = "~/ExpressViewTutorial.ascx";
            // The first instance finds false and sets the flag; later instances in the same
            // application domain skip the block. The block does no other work, so the flag affects
            // nothing else in this class.
            if ((global::ASP.expressviewtutorial_ascx.@__initialized == false)) {
                global::ASP.expressviewtutorial_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Typed view of the current request's profile. It uses a direct cast, so if
        /// Context.Profile holds some other profile type the getter throws InvalidCastException
        /// instead of returning null. A null profile passes through as null.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // Control.Context supplies the request context. When none is available it is null,
                // and reading Profile then throws NullReferenceException before the cast is
                // reached.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed access to the running application object as global_asax. The direct cast throws
        /// InvalidCastException if the application instance is of another type, while a null
        /// instance is returned as null.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                // Like Profile, this depends on Context being non-null, so it is only usable while
                // a request is being processed.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        #line hidden
        /// <summary>
        /// Makes the small heading span that opens the template block. The steps run in this order:
        /// create the span, publish it to EVTutorialSupertitle, set its ID, add its class, add its
        /// text child, and return it. The method never attaches the span to a parent itself;
        /// __BuildControlTree appends the result, which decides where it renders.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEVTutorialSupertitle() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // HtmlGenericControl renders the tag name it was given, so this becomes a span element
            // carrying the attributes and children set below.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            
            #line default
            #line hidden
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // The member is assigned first, so the member and the control tree point at one
            // object. Text or visibility changed through EVTutorialSupertitle later shows up in
            // the rendered output.
            this.EVTutorialSupertitle = @__ctrl;
            
            #line default
            #line hidden
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // The server ID lets FindControl("EVTutorialSupertitle") on this control return this
            // span once it is appended. A user control is a naming container, so the id written to
            // HTML is prefixed unless ClientIDMode is Static. For example, a host control with
            // ClientID Tutorial yields Tutorial_EVTutorialSupertitle.
            @__ctrl.ID = "EVTutorialSupertitle";
            
            #line default
            #line hidden
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // HtmlGenericControl has no CssClass property, so the class comes only from this
            // attribute, rendered as class="wrEVTutorialSupertitle" on the tag. Adding a second
            // class later needs a space-separated value, not a second Add.
            @__ctrl.Attributes.Add("class", "wrEVTutorialSupertitle");
            
            #line default
            #line hidden
            // The cast reaches AddParsedSubObject, the entry point used to fill controls from
            // markup. For this control it adds the object to Controls, and children render in the
            // order they are added.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // LiteralControl writes its text as is, without HTML encoding. Here the text is plain
            // words, so the span renders with "welcome to the" as its only child.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("welcome to the"));
            
            #line default
            #line hidden
            // The span is returned unattached, with ID, class and text already set.
            return @__ctrl;
        }
        
        #line hidden
        /// <summary>
        /// Builds the main heading span in the same steps and order as the supertitle builder. The
        /// caller places it right after the supertitle, inside the template block.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEVTutorialTitle() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Renders as a span element.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            
            #line default
            #line hidden
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Publishes the heading to EVTutorialTitle, so code holding the control can change the
            // span after the tree is built.
            this.EVTutorialTitle = @__ctrl;
            
            #line default
            #line hidden
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // With this ID, FindControl("EVTutorialTitle") and the member return the same object.
            @__ctrl.ID = "EVTutorialTitle";
            
            #line default
            #line hidden
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Supplies the only class on the outer title span; the inner span added below carries
            // its own class.
            @__ctrl.Attributes.Add("class", "wrEVTutorialTitle");
            
            #line default
            #line hidden
            // Gives access to the span's own child list for the text below.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // LiteralControl does not encode its text, so the inner span reaches the browser as a
            // real element nested in the title, around the word ExpressView. Encoding this text
            // would instead show the tags as visible characters. The escaped quotes become plain
            // double quotes in the output.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("<span class=\"wrStrong\">ExpressView</span> Designer"));
            
            #line default
            #line hidden
            // The heading, including its nested span, is returned ready to append.
            return @__ctrl;
        }
        
        #line hidden
        /// <summary>
        /// Builds the caption span that sits beneath the animation mock-up. It stays inside the
        /// template block because the literal that closes that block is appended after it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEVTutorialCaption() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            
            #line default
            #line hidden
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Stores the caption in EVTutorialCaption so its text can be replaced after the tree
            // exists.
            this.EVTutorialCaption = @__ctrl;
            
            #line default
            #line hidden
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // With this ID, FindControl("EVTutorialCaption") finds the span once it is appended.
            @__ctrl.ID = "EVTutorialCaption";
            
            #line default
            #line hidden
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Supplies the class the caption renders with; no inline style is set.
            @__ctrl.Attributes.Add("class", "wrEVTutorialCaption");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // The text is a plain sentence with no markup, so encoding it or not would give the
            // same visible result.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Quickly and easily interact with your data, in real-time."));
            
            #line default
            #line hidden
            // The caption is returned unattached.
            return @__ctrl;
        }
        
        #line hidden
        /// <summary>
        /// Builds the skip span. Unlike the other three, it is appended after the closing tag of
        /// the template block, so it renders as a sibling of that block rather than inside it. This
        /// class attaches no event handler to it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEVTutorialSkip() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            
            #line default
            #line hidden
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Stores the span in EVTutorialSkip, giving code a direct handle on it.
            this.EVTutorialSkip = @__ctrl;
            
            #line default
            #line hidden
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // With this ID, FindControl("EVTutorialSkip") finds the span once it is appended.
            @__ctrl.ID = "EVTutorialSkip";
            
            #line default
            #line hidden
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Supplies the span's class.
            @__ctrl.Attributes.Add("class", "wrEVTutorialSkip");
            
            #line default
            #line hidden
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // The visible label; like the others it is plain text, so it renders unchanged.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("skip tutorial"));
            
            #line default
            #line hidden
            // The skip span is returned to the caller for appending.
            return @__ctrl;
        }
        
        #line hidden
        /// <summary>
        /// Appends, in this order: the opening of the template div, the supertitle, whitespace, the
        /// title, the animation mock-up, the caption, the closing of the template div, the skip
        /// span, and a hidden block of animation frames. The literal fragments are not balanced on
        /// their own. The div opened in the first fragment closes only in the fragment after the
        /// caption. Inserting, removing or reordering calls can therefore leave tags unclosed or
        /// move spans in or out of the block.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(expressviewtutorial_ascx __ctrl) {
            // Parser access to the target control, so each child joins its Controls collection in
            // call order, which is also render order.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line 3 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // In this verbatim string, doubled quotes stand for one quote and line breaks are kept
            // as written. The output begins with blank lines, then <div
            // class="wrEVTutorialTemplate"> and a tab. That div stays open until the
            // "\r\n</div>\r\n" literal.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"

<div class=""wrEVTutorialTemplate"">
	"));
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Building the span also assigns EVTutorialSupertitle as a side effect, before the
            // span is appended; the local only carries it to the next call.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlEVTutorialSupertitle();
            
            #line default
            #line hidden
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // This is the first child element inside the template div.
            @__parser.AddParsedSubObject(__ctrl1);
            
            #line default
            #line hidden
            
            #line 5 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // A carriage return, line feed and tab between the two spans. Under default
            // white-space rules, browsers collapse this run between inline elements into a single
            // space, so the supertitle and title read as one line with a space between them unless
            // their classes change display.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Building the title also assigns EVTutorialTitle before the span joins the tree.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlEVTutorialTitle();
            
            #line default
            #line hidden
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Appended after the whitespace literal, so the title follows the supertitle inside
            // the template div.
            @__parser.AddParsedSubObject(__ctrl2);
            
            #line default
            #line hidden
            
            #line 6 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // A static mock-up of the designer made of elements without text: a left pane with
            // three category bars and six field rows, a right canvas with one header cell and a
            // seven-row, one-column table, and a cursor group. The SVG path draws a circle of
            // radius 5 centred at (5,5) and another of radius 2 at the same centre. With fill-rule
            // evenodd the inner circle is cut out, leaving a ring. The 10-unit viewBox is scaled
            // to 8 px, so the ring is 8 px across with a 3.2 px hole.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
	<div class=""wrEVTutorialAnimation"">
		<div class=""wrEVTutAnimDataPane wrMainLeftPane"">
			<div class=""wrEVTutAnimDataCategory""></div>
			<div class=""wrEVTutAnimDataCategory""></div>
			<div class=""wrEVTutAnimDataFields"">
				<div class=""wrEVTutAnimDataFieldContainer"">
					<div class=""wrEVTutAnimDataFieldCircle""></div>
					<div class=""wrEVTutAnimDataField""></div>
				</div>
				<div class=""wrEVTutAnimDataFieldContainer"">
					<div class=""wrEVTutAnimDataFieldCircle""></div>
					<div class=""wrEVTutAnimDataField""></div>
				</div>
				<div class=""wrEVTutAnimDataFieldContainer"">
					<div class=""wrEVTutAnimDataFieldCircle""></div>
					<div class=""wrEVTutAnimDataField""></div>
				</div>
				<div class=""wrEVTutAnimDataFieldContainer"">
					<div class=""wrEVTutAnimDataFieldCircle""></div>
					<div class=""wrEVTutAnimDataField""></div>
				</div>
				<div class=""wrEVTutAnimDataFieldContainer"">
					<div class=""wrEVTutAnimDataFieldCircle""></div>
					<div class=""wrEVTutAnimDataField""></div>
				</div>
				<div class=""wrEVTutAnimDataFieldContainer"">
					<div class=""wrEVTutAnimDataFieldCircle""></div>
					<div class=""wrEVTutAnimDataField""></div>
				</div>
			</div>
			<div class=""wrEVTutAnimDataCategory""></div>
		</div>
		<div class=""wrEVTutAnimCanvas wrMainRightPane wrExpressViewDesignPaneContainer"">
			<div class=""wrExpressViewScrollingContainer"">
				<div class=""wrExpressViewDetailHeaderRow"">
					<div class=""wrExpressViewDetailHeaderCell"">
						<button type=""button"" class=""wrImageOnlyButton wrExpressViewDetailHeaderCellRadialMenuButton"">
							<svg height=""8"" width=""8"" viewBox=""0 0 10 10"">
								<path fill=""#4E80F4"" fill-rule=""evenodd"" d=""M5 10A5 5 0 1 1 5 0a5 5 0 0 1 0 10zm0-3a2 2 0 1 0 0-4 2 2 0 0 0 0 4z""></path>
							</svg>
						</button>
						<div class=""wrEVTutAnimAbstractText""></div>
					</div>
				</div>
				<table class=""wrExpressViewTable wrExpressViewTableNoGroupFooter"">
					<tr><td class=""wrExpressViewCellContent""><div class=""wrEVTutAnimAbstractText""></div></td></tr>
					<tr><td class=""wrExpressViewCellContent""><div class=""wrEVTutAnimAbstractText""></div></td></tr>
					<tr><td class=""wrExpressViewCellContent""><div class=""wrEVTutAnimAbstractText""></div></td></tr>
					<tr><td class=""wrExpressViewCellContent""><div class=""wrEVTutAnimAbstractText""></div></td></tr>
					<tr><td class=""wrExpressViewCellContent""><div class=""wrEVTutAnimAbstractText""></div></td></tr>
					<tr><td class=""wrExpressViewCellContent""><div class=""wrEVTutAnimAbstractText""></div></td></tr>
					<tr><td class=""wrExpressViewCellContent""><div class=""wrEVTutAnimAbstractText""></div></td></tr>
				</table>
			</div>
		</div>
		<div class=""wrEVTutAnimCursorContainer"">
			<div class=""wrEVTutAnimCursor""></div>
			<div class=""wrEVTutAnimCursorClick""></div>
			<div class=""wrTreeNodeContainerSelected"">
				<div class=""wrTrHighlightContainer"">
					<div class=""wrEVTutAnimCursorField wrTrNodeTextHighlightContainer""></div>
				</div>
			</div>
		</div>
	</div>
	"));
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Building the caption also assigns EVTutorialCaption; the span still has to be
            // appended before it renders.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlEVTutorialCaption();
            
            #line default
            #line hidden
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Appended after the mock-up markup, so the caption renders below it and is the last
            // element inside the template div.
            @__parser.AddParsedSubObject(__ctrl3);
            
            #line default
            #line hidden
            
            #line 52 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Closes the div opened in the first literal. Everything appended after this point,
            // starting with the skip span, renders outside the template block.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n"));
            
            #line default
            #line hidden
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Building the skip span also assigns EVTutorialSkip as it is created.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4 = this.__BuildControlEVTutorialSkip();
            
            #line default
            #line hidden
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // Appended right after the template div closes, so the skip span sits between the
            // visible block and the hidden frames that follow.
            @__parser.AddParsedSubObject(__ctrl4);
            
            #line default
            #line hidden
            
            #line 364 "C:\dev\WebReports_cp\UI\ExpressViewTutorial.ascx"
            // A hidden store of eleven animation frames inside a div with class wrDisplayNone.
            // Their classes run wrEVTutAnim1 to wrEVTutAnim10, with two identical wrEVTutAnim3
            // blocks. The frames reuse the mock-up's pieces and add others: chart bars, tab boxes,
            // accordion items, sort buttons, filter boxes and chart previews. These tables write
            // <tbody> explicitly, while the mock-up's table omits it. HTML parsing inserts one
            // there, so both have the same DOM shape for selectors.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\r\n<div class=\"wrDisplayNone\">\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim1\">\r\n"
                        + "\t\t<div class=\"wrEVTutAnimDataPane wrMainLeftPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimDataCategory\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimDataCategory\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimDataFields\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimDataFieldContainer\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataFieldCircle\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataField\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimDataFieldContainer\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataFieldCircle\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataField\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimDataFieldContainer\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataFieldCircle\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataField\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimDataFieldContainer\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataFieldCircle\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataField\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimDataFieldContainer\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataFieldCircle\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataField\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimDataFieldContainer\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataFieldCircle\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimDataField\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimDataCategory\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCanvas wrMainRightPane wrExpressViewDesignPaneContainer\">\r\n"
                        + "\t\t\t<div class=\"wrExpressViewScrollingContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrExpressViewDetailHeaderRow\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrExpressViewDetailHeaderCell\">\r\n"
                        + "\t\t\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewDetailHeaderCellRadialMenuButton\">\r\n"
                        + "\t\t\t\t\t\t\t<svg height=\"8\" width=\"8\" viewBox=\"0 0 10 10\">\r\n"
                        + "\t\t\t\t\t\t\t\t<path fill=\"#4E80F4\" fill-rule=\"evenodd\" d=\"M5 10A5 5 0 1 1 5 0a5 5 0 0 1 0 10zm0-3a2 2 0 1 0 0-4 2 2 0 0 0 0 4z\"></path>\r\n"
                        + "\t\t\t\t\t\t\t</svg>\r\n"
                        + "\t\t\t\t\t\t</button>\r\n"
                        + "\t\t\t\t\t\t<div class=\"wrEVTutAnimAbstractText\"></div>\r\n"
                        + "\t\t\t\t\t</div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<table class=\"wrExpressViewTable wrExpressViewTableNoGroupFooter\">\r\n"
                        + "\t\t\t\t\t<tbody><tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t</tbody></table>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCursorContainer\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimCursor\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimCursorClick\"></div>\r\n"
                        + "\t\t\t<div class=\"wrTreeNodeContainerSelected\">\r\n"
                        + "\t\t\t\t<div class=\"wrTrHighlightContainer\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutAnimCursorField wrTrNodeTextHighlightContainer\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim2\">\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCanvas wrMainRightPane wrExpressViewDesignPaneContainer\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimLiveBtn\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimSampleBtn\"></div>\r\n"
                        + "\t\t\t<div class=\"wrExpressViewScrollingContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrExpressViewDetailHeaderRow\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrExpressViewDetailHeaderCell\">\r\n"
                        + "\t\t\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewDetailHeaderCellRadialMenuButton\">\r\n"
                        + "\t\t\t\t\t\t\t<svg height=\"8\" width=\"8\" viewBox=\"0 0 10 10\">\r\n"
                        + "\t\t\t\t\t\t\t\t<path fill=\"#4E80F4\" fill-rule=\"evenodd\" d=\"M5 10A5 5 0 1 1 5 0a5 5 0 0 1 0 10zm0-3a2 2 0 1 0 0-4 2 2 0 0 0 0 4z\"></path>\r\n"
                        + "\t\t\t\t\t\t\t</svg>\r\n"
                        + "\t\t\t\t\t\t</button>\r\n"
                        + "\t\t\t\t\t\t<div class=\"wrEVTutAnimAbstractText\"></div>\r\n"
                        + "\t\t\t\t\t</div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<table class=\"wrExpressViewTable wrExpressViewTableNoGroupFooter\">\r\n"
                        + "\t\t\t\t\t<tbody><tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t</tbody></table>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim3\">\r\n"
                        + "\t\t<div class=\"wrEVTutFlexContainer wrEVTutColumnContainer\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutColumn\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutFlexContainer wrEVTutFileContainer\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutFile\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutFlexContainer wrEVTutFolderContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutPulse\"></div>\t\t\t\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutPulseRing\"></div>\t\t\t\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFolder\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutBadge\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim3\">\r\n"
                        + "\t\t<div class=\"wrEVTutFlexContainer wrEVTutColumnContainer\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutColumn\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutFlexContainer wrEVTutFileContainer\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutFile\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutFlexContainer wrEVTutFolderContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutPulse\"></div>\t\t\t\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutPulseRing\"></div>\t\t\t\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFolder\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutBadge\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim4\">\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCanvas wrMainRightPane wrExpressViewDesignPaneContainer\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimRefresh\"></div>\r\n"
                        + "\t\t\t<div class=\"wrExpressViewScrollingContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrExpressViewDetailHeaderRow\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrExpressViewDetailHeaderCell\">\r\n"
                        + "\t\t\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewDetailHeaderCellRadialMenuButton\">\r\n"
                        + "\t\t\t\t\t\t\t<svg height=\"8\" width=\"8\" viewBox=\"0 0 10 10\">\r\n"
                        + "\t\t\t\t\t\t\t\t<path fill=\"#4E80F4\" fill-rule=\"evenodd\" d=\"M5 10A5 5 0 1 1 5 0a5 5 0 0 1 0 10zm0-3a2 2 0 1 0 0-4 2 2 0 0 0 0 4z\"></path>\r\n"
                        + "\t\t\t\t\t\t\t</svg>\r\n"
                        + "\t\t\t\t\t\t</button>\r\n"
                        + "\t\t\t\t\t\t<div class=\"wrEVTutAnimAbstractText\"></div>\r\n"
                        + "\t\t\t\t\t</div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<table class=\"wrExpressViewTable wrExpressViewTableNoGroupFooter\">\r\n"
                        + "\t\t\t\t\t<tbody><tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t</tbody></table>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim5\">\r\n"
                        + "\t\t<div class=\"wrExpressViewDesignPane wrExpressViewChartDesignPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimChart\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimChartBar\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimChartBar\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimChartBar\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimChartBar\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimChartBar\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimChartBar\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCanvas wrMainRightPane wrExpressViewDesignPaneContainer\">\r\n"
                        + "\t\t\t<div class=\"wrExpressViewScrollingContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrExpressViewDetailHeaderRow\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrExpressViewDetailHeaderCell\">\r\n"
                        + "\t\t\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewDetailHeaderCellRadialMenuButton\">\r\n"
                        + "\t\t\t\t\t\t\t<svg height=\"8\" width=\"8\" viewBox=\"0 0 10 10\">\r\n"
                        + "\t\t\t\t\t\t\t\t<path fill=\"#4E80F4\" fill-rule=\"evenodd\" d=\"M5 10A5 5 0 1 1 5 0a5 5 0 0 1 0 10zm0-3a2 2 0 1 0 0-4 2 2 0 0 0 0 4z\"></path>\r\n"
                        + "\t\t\t\t\t\t\t</svg>\r\n"
                        + "\t\t\t\t\t\t</button>\r\n"
                        + "\t\t\t\t\t\t<div class=\"wrEVTutAnimAbstractText\"></div>\r\n"
                        + "\t\t\t\t\t</div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<table class=\"wrExpressViewTable wrExpressViewTableNoGroupFooter\">\r\n"
                        + "\t\t\t\t\t<tbody><tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t</tbody></table>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim6\">\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCanvas wrMainRightPane wrExpressViewDesignPaneContainer\">\r\n"
                        + "\t\t\t<div class=\"wrExpressViewScrollingContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrExpressViewDetailHeaderRow\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrExpressViewDetailHeaderCell\">\r\n"
                        + "\t\t\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewDetailHeaderCellRadialMenuButton\">\r\n"
                        + "\t\t\t\t\t\t\t<svg height=\"8\" width=\"8\" viewBox=\"0 0 10 10\">\r\n"
                        + "\t\t\t\t\t\t\t\t<path fill=\"#4E80F4\" fill-rule=\"evenodd\" d=\"M5 10A5 5 0 1 1 5 0a5 5 0 0 1 0 10zm0-3a2 2 0 1 0 0-4 2 2 0 0 0 0 4z\"></path>\r\n"
                        + "\t\t\t\t\t\t\t</svg>\r\n"
                        + "\t\t\t\t\t\t</button>\r\n"
                        + "\t\t\t\t\t\t<div class=\"wrEVTutAnimAbstractText\"></div>\r\n"
                        + "\t\t\t\t\t</div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrExpressViewFormatSelectionHighlight\"></div>\r\n"
                        + "\t\t\t\t<table class=\"wrExpressViewTable wrExpressViewTableNoGroupFooter\">\r\n"
                        + "\t\t\t\t\t<tbody><tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t</tbody></table>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutRightPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutRightPaneTabBoxContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox wrEVTutRightPaneTabBoxSelected\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutRightPaneTabBoxContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox wrEVTutRightPaneTabBoxSelected\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimAccordionHeader\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimAccordionItemContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimAccordionHeader\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimAccordionHeader\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCursor\"></div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim7\">\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCursor\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutAnimCanvas wrMainRightPane wrExpressViewDesignPaneContainer\">\r\n"
                        + "\t\t\t<div class=\"wrExpressViewScrollingContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrExpressViewDetailHeaderRow\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrExpressViewDetailHeaderCell\">\r\n"
                        + "\t\t\t\t\t\t<button type=\"button\" class=\"wrImageOnlyButton wrExpressViewDetailHeaderCellRadialMenuButton\">\r\n"
                        + "\t\t\t\t\t\t\t<svg height=\"8\" width=\"8\" viewBox=\"0 0 10 10\">\r\n"
                        + "\t\t\t\t\t\t\t\t<path fill=\"#4E80F4\" fill-rule=\"evenodd\" d=\"M5 10A5 5 0 1 1 5 0a5 5 0 0 1 0 10zm0-3a2 2 0 1 0 0-4 2 2 0 0 0 0 4z\"></path>\r\n"
                        + "\t\t\t\t\t\t\t</svg>\r\n"
                        + "\t\t\t\t\t\t</button>\r\n"
                        + "\t\t\t\t\t\t<div class=\"wrEVTutAnimAbstractText\"></div>\r\n"
                        + "\t\t\t\t\t</div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<table class=\"wrExpressViewTable wrExpressViewTableNoGroupFooter\">\r\n"
                        + "\t\t\t\t\t<tbody><tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t\t<tr><td class=\"wrExpressViewCellContent\"><div class=\"wrEVTutAnimAbstractText\"></div></td></tr>\r\n"
                        + "\t\t\t\t</tbody></table>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutRightPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutRightPaneTabBoxContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox wrEVTutRightPaneTabBoxSelected\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimAccordionHeader\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutAnimAccordionItemContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutAnimAccordionItem\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim8\">\r\n"
                        + "\t\t<div class=\"wrEVTutFilterCursor\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutFilterColumns\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutRightPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutRightPaneTabBoxContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox wrEVTutRightPaneTabBoxSelected\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutSort wrEVTutSort1\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutSortButton\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutSortButton\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutSort wrEVTutSort2\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutSortButton\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutSortButton\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim9\">\r\n"
                        + "\t\t<div class=\"wrEVTutFilterCursor\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutFilterDragTitle\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutFilterColumns\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutRightPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutRightPaneTabBoxContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox wrEVTutRightPaneTabBoxSelected\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutFilterBox wrEVTutFilterBox1\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFilterTitle\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutFilterTitleWord\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutFilterTitleWord\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutFilterTitleWord\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFilterInput wrEVTutFilterInput1\"><div class=\"wrEVTutFilterInputText\"></div></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFilterInput wrEVTutFilterInput2\"><div class=\"wrEVTutFilterInputText\"></div></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutFilterBox wrEVTutFilterBox2\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFilterTitle\">\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutFilterTitleWord\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutFilterTitleWord\"></div>\r\n"
                        + "\t\t\t\t\t<div class=\"wrEVTutFilterTitleWord\"></div>\r\n"
                        + "\t\t\t\t</div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFilterInput wrEVTutFilterInput1\"><div class=\"wrEVTutFilterInputText\"></div></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutFilterInput wrEVTutFilterInput2\"><div class=\"wrEVTutFilterInputText\"></div></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "\r\n"
                        + "\t\r\n"
                        + "\t<div class=\"wrEVTutAnim10\">\r\n"
                        + "\t\t<div class=\"wrEVTutFilterCursor\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutFilterColumns\"></div>\r\n"
                        + "\t\t<div class=\"wrEVTutChartPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutChartPreview wrEVTutChartPreviewBar\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutChartPreview wrEVTutChartPreviewLine\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutChartPreview wrEVTutChartPreviewDonut\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t\t<div class=\"wrEVTutRightPane\">\r\n"
                        + "\t\t\t<div class=\"wrEVTutRightPaneTabBoxContainer\">\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox wrEVTutRightPaneTabBoxSelected\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t\t<div class=\"wrEVTutRightPaneTabBox\"></div>\r\n"
                        + "\t\t\t</div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutChartType wrEVTutChartType1\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutChartType wrEVTutChartType2\"></div>\r\n"
                        + "\t\t\t<div class=\"wrEVTutChartType wrEVTutChartType3\"></div>\r\n"
                        + "\t\t</div>\r\n"
                        + "\t</div>\r\n"
                        + "</div>"));
        }
        
        #line hidden
        /// <summary>
        /// The framework calls this while setting up the control, and it is the only place the tree
        /// is built, so the four span members are assigned here. Calling __BuildControlTree a
        /// second time would append a second copy of all the markup, repoint the members to the new
        /// spans, and leave two children with each ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Runs the inherited set-up before any child is added, so the children are built on a
            // control the base types have already prepared.
            base.FrameworkInitialize();
            // Builds into this instance itself; the argument is the same object on which the
            // helpers assign the span members.
            this.__BuildControlTree(this);
        }
    }
}
