/*
 * Builds the server-side control tree for a layout toolbar: an outer MainDiv holding one toolbar
 * div, which is split into eight section divs. The sections, in order, are undo/redo, options,
 * font and style, foreground and background colour, format cells, vertical alignment, horizontal
 * alignment, and theme. FrameworkInitialize calls __BuildControlTree, which calls
 * __BuildControlMainDiv, and from there each __BuildControl method builds one piece of the tree.
 * Each builder creates its element, stores it in a field of this class or its base, sets its ID,
 * image and attributes, and appends its children with whitespace literals in render order. Only
 * once the whole tree exists does FrameworkInitialize append two popup menus to MainDiv and take
 * LayoutTBColorSection from ForegroundColorBtn's parent. Those last steps depend on MainDiv and
 * ForegroundColorBtn already being built, so they must stay after the tree build.
 */
#pragma warning disable 1591

namespace ASP
{
    
    
    /// <summary>
    ///simplelayoutadvancedtoolbarctrl_ascx class.
    /// </summary>
    /// <remarks>
    ///Auto-generated class.
    /// </remarks>
    public class simplelayoutadvancedtoolbarctrl_ascx : global::WebReports.UI.Controls.SimpleLayoutAdvancedToolbarCtrl
    {
        /// <summary>
        /// Static, so one value is shared by every instance in the application domain. The
        /// constructor sets it to true the first time, and nothing else here reads it.
        /// </summary>
        private static bool @__initialized;

        /// <summary>
        /// Filled by __BuildControlForegroundColorCtrl. It stays null until FrameworkInitialize has
        /// run __BuildControlTree, so code that runs before that must not use it.
        /// </summary>
        protected global::ASP.colorchooserctrl_ascx ForegroundColorCtrl;
        /// <summary>
        /// Filled by __BuildControlBackgroundColorCtrl, with the same timing as
        /// ForegroundColorCtrl: null until the tree has been built.
        /// </summary>
        protected global::ASP.colorchooserctrl_ascx BackgroundColorCtrl;
        /// <summary>
        /// The seven alignment images. Top, middle and bottom end up in LayoutTBAlignSection. Left,
        /// center, right and justify end up in the section built by __BuildControl__control3, which
        /// has no ID.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlImage AlignTopBtn, AlignMiddleBtn, AlignBottomBtn, AlignLeftBtn, AlignCenterBtn, AlignRightBtn, AlignJustifyBtn;
        /// <summary>
        /// The toolbar div. It is the single control child of MainDiv and the parent of all eight
        /// section divs.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutToolBar;
        
        /// <summary>
        ///Initializes a new instance of the simplelayoutadvancedtoolbarctrl_ascx class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public simplelayoutadvancedtoolbarctrl_ascx() {
            // Records the app-relative path of the .ascx markup this control corresponds to.
            // ASP.NET takes the control's TemplateSourceDirectory from this path.
            this.AppRelativeVirtualPath = "~/SimpleLayoutAdvancedToolbarCtrl.ascx";
            // Only the first instance created finds the flag false and sets it. Every later
            // construction sees true and skips the assignment.
            if ((global::ASP.simplelayoutadvancedtoolbarctrl_ascx.@__initialized == false)) {
                global::ASP.simplelayoutadvancedtoolbarctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///DefaultProfile profile.
        /// </summary>
        /// <remarks>
        ///Auto-generated property.
        /// </remarks>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // A direct cast: it throws InvalidCastException if Context.Profile is not a
                // DefaultProfile or a subclass. It also needs a non-null Context, so it only works
                // during a request.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///global_asax applicationInstance.
        /// </summary>
        /// <remarks>
        ///Auto-generated property.
        /// </remarks>
        protected global_asax ApplicationInstance {
            get {
                // Same pattern as Profile: the application instance in Context must be a
                // global_asax, or the cast throws.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlUndoBtn() {
            // Creates the undo image for LayoutTBControlSection. The object goes into the
            // inherited UndoBtn field before any property is set, so the field and the rendered
            // tree refer to the same instance.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            // The field is assigned first and the same object is later added to the section. Any
            // change made through UndoBtn before rendering therefore shows in the output.
            this.UndoBtn = @__ctrl;
            @__ctrl.ID = "UndoBtn";
            @__ctrl.Src = "Images/Undo.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDsgnTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "undo");
            // SetAttribute through IAttributeAccessor writes class, data-tbtype and data-key into
            // the image's attribute collection. They render as plain HTML attributes with exactly
            // these values.
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlRedoBtn() {
            // Same shape as the undo button, with data-key "redo" and Images/Redo.png. Its builder
            // is called second, so it renders after the undo image.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.RedoBtn = @__ctrl;
            @__ctrl.ID = "RedoBtn";
            @__ctrl.Src = "Images/Redo.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDsgnTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "redo");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutTBControlSection() {
            // Builds the first toolbar section. The tag name passed to the HtmlGenericControl
            // constructor, "div", is the element that renders.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.LayoutTBControlSection = @__ctrl;
            @__ctrl.ID = "LayoutTBControlSection";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            // AddParsedSubObject appends to the Controls collection in call order, so the order of
            // the calls below is the render order.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Whitespace literals are real child controls and count in Controls indexes. Here
            // Controls[0] is this literal, [1] is UndoBtn, [2] a literal, [3] RedoBtn and [4] the
            // closing literal.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            // The child builder runs before its result is attached. UndoBtn is therefore set and
            // fully configured when it joins the section.
            @__ctrl1 = this.__BuildControlUndoBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.__BuildControlRedoBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlSimpleLayoutTBOptionsBtn() {
            // The options image. Its class carries wrSimpleLayoutTbImg, where undo and redo carry
            // wrDsgnTbImg, and its data-key is "options".
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.SimpleLayoutTBOptionsBtn = @__ctrl;
            @__ctrl.ID = "SimpleLayoutTBOptionsBtn";
            @__ctrl.Src = "Images/LayoutOptions.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "options");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutTBOptionsSection() {
            // Second section: a div holding only the options image between two whitespace
            // literals, so its Controls has three entries.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.LayoutTBOptionsSection = @__ctrl;
            @__ctrl.ID = "LayoutTBOptionsSection";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.__BuildControlSimpleLayoutTBOptionsBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private dropdownctrl_ascx __BuildControlFontNameList() {
            // Builds the font-name dropdown user control. The concrete dropdownctrl_ascx instance
            // is stored in FontNameList.
            dropdownctrl_ascx @__ctrl;
            @__ctrl = new dropdownctrl_ascx();
            this.FontNameList = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FontNameList";
            @__ctrl.DropDownID = "wrFontNameListDD";
            @__ctrl.NoTabIndex = true;
            @__ctrl.CssClass = "wrSimpleLayoutFontName";
            // Unit.Parse is given InvariantCulture, so "280px" parses the same on any server
            // culture. It yields a pixel Unit of 280 for the dropdown width.
            @__ctrl.DropDownWidth = System.Web.UI.WebControls.Unit.Parse("280px", global::System.Globalization.CultureInfo.InvariantCulture);
            // Parsed the same way: a 100-pixel dropdown height.
            @__ctrl.DropDownHeight = System.Web.UI.WebControls.Unit.Parse("100px", global::System.Globalization.CultureInfo.InvariantCulture);
            @__ctrl.Format = global::WebReports.UI.Controls.DropDownCtrlFormat.TextOnly;
            // "10pt" parses to a point-based Unit of 10. InvariantCulture keeps the result
            // independent of the server culture.
            @__ctrl.DropDownFontSize = System.Web.UI.WebControls.Unit.Parse("10pt", global::System.Globalization.CultureInfo.InvariantCulture);
            // The initial value is "Arial". It is assigned last, after sizing and format are in
            // place.
            @__ctrl.Value = "Arial";
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private numericeditctrl_ascx __BuildControlFontSize() {
            // Builds the font-size numeric editor and stores it in FontSize. Only its limits are
            // set here, not an initial Value.
            numericeditctrl_ascx @__ctrl;
            @__ctrl = new numericeditctrl_ascx();
            this.FontSize = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FontSize";
            @__ctrl.NoTabIndex = true;
            @__ctrl.CssClass = "wrSimpleLayoutFontSize";
            // decimal(int[]) reads {lo, mid, hi, flags}. With mid, hi and flags all zero, the
            // value is lo with scale 0 and a positive sign, so MinValue is exactly 2.
            @__ctrl.MinValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // By the same layout, {999, 0, 0, 0} is 999, so the editor's bounds are 2 and 999.
            @__ctrl.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlBoldBtn() {
            // The bold image. Bold, italic and underline are the only images in this toolbar whose
            // data-tbtype is "toggle"; every other image gets an empty data-tbtype.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.BoldBtn = @__ctrl;
            @__ctrl.ID = "BoldBtn";
            @__ctrl.Src = "Images/StyleBold.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "toggle");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "bold");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlItalicBtn() {
            // The italic image, built the same way as BoldBtn, with data-key "italic" and
            // data-tbtype "toggle".
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ItalicBtn = @__ctrl;
            @__ctrl.ID = "ItalicBtn";
            @__ctrl.Src = "Images/StyleItalic.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "toggle");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "italic");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlUnderlineBtn() {
            // The underline image, built the same way as BoldBtn, with data-key "underline" and
            // data-tbtype "toggle".
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.UnderlineBtn = @__ctrl;
            @__ctrl.ID = "UnderlineBtn";
            @__ctrl.Src = "Images/StyleUnderline.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "toggle");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "underline");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutTBStyleSection() {
            // Third section. It holds the font-name list, the font-size editor and the three
            // toggle images, in that order, each preceded by a whitespace literal.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.LayoutTBStyleSection = @__ctrl;
            @__ctrl.ID = "LayoutTBStyleSection";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            // Held as the concrete dropdownctrl_ascx type returned by its builder and added
            // unchanged as a child.
            dropdownctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlFontNameList();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            // The font-size editor follows the font-name list, so it renders to the list's right
            // in source order.
            numericeditctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlFontSize();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.__BuildControlBoldBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl4;
            @__ctrl4 = this.__BuildControlItalicBtn();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl5;
            @__ctrl5 = this.__BuildControlUnderlineBtn();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private colorchooserctrl_ascx __BuildControlForegroundColorCtrl() {
            // Builds the foreground colour chooser user control. As with the other user controls,
            // InitializeAsUserControl runs before ID, ImgSrc and CssClass are set.
            colorchooserctrl_ascx @__ctrl;
            @__ctrl = new colorchooserctrl_ascx();
            this.ForegroundColorCtrl = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ForegroundColorCtrl";
            // ImgSrc is a property of the chooser control. This builder sets no src attribute
            // directly.
            @__ctrl.ImgSrc = "Images/ForegroundColor.png";
            @__ctrl.CssClass = "wrSimpleLayoutForegroundColor";
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlForegroundColorBtn() {
            // The wrapper div stored in ForegroundColorBtn. Its class pairs wrTbImg with a
            // colour-container class, and it holds the chooser between two literals.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // FrameworkInitialize later reads this div's Parent to set LayoutTBColorSection. It
            // must stay a direct child of the colour section for that reference to land on the
            // section.
            this.ForegroundColorBtn = @__ctrl;
            @__ctrl.ID = "ForegroundColorBtn";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutForegroundColorContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            colorchooserctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlForegroundColorCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private colorchooserctrl_ascx __BuildControlBackgroundColorCtrl() {
            // Builds the background colour chooser, with the same steps and order as the
            // foreground chooser but its own image and CSS class.
            colorchooserctrl_ascx @__ctrl;
            @__ctrl = new colorchooserctrl_ascx();
            this.BackgroundColorCtrl = @__ctrl;
            ((global::System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
            @__ctrl.ID = "BackgroundColorCtrl";
            @__ctrl.ImgSrc = "Images/BackgroundColor.png";
            @__ctrl.CssClass = "wrSimpleLayoutBackgroundColor";
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBackgroundColorBtn() {
            // The wrapper div for the background chooser, stored in BackgroundColorBtn. It sits
            // after ForegroundColorBtn in the same section.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.BackgroundColorBtn = @__ctrl;
            @__ctrl.ID = "BackgroundColorBtn";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutBackgroundColorContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            colorchooserctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlBackgroundColorCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control2() {
            // The colour section div. It gets neither an ID nor a field, so it renders without an
            // id attribute. Code reaches it only through the tree, as FrameworkInitialize does via
            // ForegroundColorBtn.Parent.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            // The foreground wrapper is added first and the background wrapper second, which fixes
            // their left-to-right order in the output.
            @__ctrl1 = this.__BuildControlForegroundColorBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlBackgroundColorBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlFormatCellsBtn() {
            // The format-cells image, with data-key "format" and an empty data-tbtype.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.FormatCellsBtn = @__ctrl;
            @__ctrl.ID = "FormatCellsBtn";
            @__ctrl.Src = "Images/FormatCells.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "format");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutTBFormatSection() {
            // Section holding only FormatCellsBtn between two whitespace literals.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.LayoutTBFormatSection = @__ctrl;
            @__ctrl.ID = "LayoutTBFormatSection";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.__BuildControlFormatCellsBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignTopBtn() {
            // The vertical alignment images are top, middle and bottom, keyed "top", "middle" and
            // "bottom"; this is the first of them.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignTopBtn = @__ctrl;
            @__ctrl.ID = "AlignTopBtn";
            @__ctrl.Src = "Images/AlignTop.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "top");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignMiddleBtn() {
            // The middle alignment image, data-key "middle", built the same way as AlignTopBtn.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignMiddleBtn = @__ctrl;
            @__ctrl.ID = "AlignMiddleBtn";
            @__ctrl.Src = "Images/AlignMiddle.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "middle");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignBottomBtn() {
            // The bottom alignment image, data-key "bottom", the last of the vertical group.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignBottomBtn = @__ctrl;
            @__ctrl.ID = "AlignBottomBtn";
            @__ctrl.Src = "Images/AlignBottom.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "bottom");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutTBAlignSection() {
            // The vertical alignment section, stored in LayoutTBAlignSection.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.LayoutTBAlignSection = @__ctrl;
            @__ctrl.ID = "LayoutTBAlignSection";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This literal opens a <span data-group="1"> that the last literal closes. The three
            // images are added between those two literals, so they render inside the span. Adding
            // or moving children must keep them between the opening and closing literals, or the
            // HTML nesting breaks.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<span data-group=\"1\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.__BuildControlAlignTopBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.__BuildControlAlignMiddleBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.__BuildControlAlignBottomBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            // The closing literal for the span opened above. It must remain the last child, after
            // the bottom image.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</span>\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignLeftBtn() {
            // The horizontal alignment images are left, center, right and justify, keyed by those
            // words; this is the first of them.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignLeftBtn = @__ctrl;
            @__ctrl.ID = "AlignLeftBtn";
            @__ctrl.Src = "Images/AlignLeft.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "left");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignCenterBtn() {
            // The center alignment image, data-key "center".
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignCenterBtn = @__ctrl;
            @__ctrl.ID = "AlignCenterBtn";
            @__ctrl.Src = "Images/AlignCenter.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "center");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignRightBtn() {
            // The right alignment image, data-key "right".
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignRightBtn = @__ctrl;
            @__ctrl.ID = "AlignRightBtn";
            @__ctrl.Src = "Images/AlignRight.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "right");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignJustifyBtn() {
            // The justify alignment image, data-key "justify", the last of the horizontal group.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignJustifyBtn = @__ctrl;
            @__ctrl.ID = "AlignJustifyBtn";
            @__ctrl.Src = "Images/AlignJustify.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrSimpleLayoutTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "justify");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control3() {
            // The horizontal alignment section. Like the colour section, it has no ID and no
            // field, so code reaches it only through a child's Parent, for example
            // AlignLeftBtn.Parent.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Wraps the four images in a span the same way the vertical section does. Both
            // sections use data-group="1", so that value is not unique across the toolbar.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<span data-group=\"1\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.__BuildControlAlignLeftBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.__BuildControlAlignCenterBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.__BuildControlAlignRightBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl4;
            @__ctrl4 = this.__BuildControlAlignJustifyBtn();
            @__parser.AddParsedSubObject(@__ctrl4);
            // Closes the span opened by the first literal. The justify image is the last control
            // inside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</span>\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutTBThemeLbl() {
            // A label element whose only child is the literal text "Theme:". No for attribute is
            // set on it here.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SimpleLayoutTBThemeLbl = @__ctrl;
            @__ctrl.ID = "SimpleLayoutTBThemeLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel2Float wrSimpleLayoutThemeLbl");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Theme:"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlThemeDD() {
            // The theme select. Nothing here adds options, so it renders empty unless other code
            // fills its Items before render.
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ThemeDD = @__ctrl;
            @__ctrl.ID = "ThemeDD";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSimpleLayoutThemeInput");
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutTBThemeSection() {
            // Last section: the theme label followed by the theme select, each preceded by a
            // whitespace literal.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.LayoutTBThemeSection = @__ctrl;
            @__ctrl.ID = "LayoutTBThemeSection";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbSection wrSimpleLayoutTbSection");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlSimpleLayoutTBThemeLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl2;
            @__ctrl2 = this.__BuildControlThemeDD();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLayoutToolBar() {
            // The toolbar div. It appends the eight section builders in fixed order, each preceded
            // by a whitespace literal, so its Controls alternate literal and section and end with
            // a literal.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Stored in LayoutToolBar, the field declared in this class, before its children are
            // built.
            this.LayoutToolBar = @__ctrl;
            @__ctrl.ID = "LayoutToolBar";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbContainer wrSimpleLayoutTbContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlLayoutTBControlSection();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlLayoutTBOptionsSection();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlLayoutTBStyleSection();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            // The colour section without an ID sits between the style and format sections.
            @__ctrl4 = this.__BuildControl__control2();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlLayoutTBFormatSection();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlLayoutTBAlignSection();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            // The horizontal alignment section comes right after the vertical one.
            @__ctrl7 = this.__BuildControl__control3();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControlLayoutTBThemeSection();
            @__parser.AddParsedSubObject(@__ctrl8);
            // Trailing whitespace literal. It is the last child of the toolbar div.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            // The outermost div. It holds the toolbar and a trailing literal whose inner
            // clear:both div sits after the toolbar.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // MainDiv must be assigned here. AddMenu, called later from FrameworkInitialize,
            // appends to it and would fail on null.
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrSimpleLayoutMultiTbContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlLayoutToolBar();
            @__parser.AddParsedSubObject(@__ctrl1);
            // This literal contains the clear:both div. Menus appended later by AddMenu land after
            // it, at the end of MainDiv's Controls.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div style=\"clear:both\"></div>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        ///Build the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(simplelayoutadvancedtoolbarctrl_ascx __ctrl) {
            // The root builder. The user control gets exactly two direct children, MainDiv and a
            // newline literal, so the whole toolbar hangs under MainDiv.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            // Children are added through the parameter. FrameworkInitialize passes this, so the
            // parameter and the current instance are the same object.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }

        /// <summary>
        ///FrameworkInitialize method.
        /// </summary>
        /// <remarks>
        ///Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first, then the tree is built. Every later step relies on
            // the fields the builders set.
            base.FrameworkInitialize();
            // After this call, all builder-assigned fields such as MainDiv, LayoutToolBar and
            // ForegroundColorBtn are set.
            this.__BuildControlTree(this);
            // the alignment menus the code-behind fills, which this compiled version lacks
            wrSimpleAlignHorizMenuId = AddMenu("wrSimpleAlignHorizMenuId");
            // Each AddMenu call appends a new popup after everything already in MainDiv. The
            // vertical menu therefore follows the horizontal one, and both follow the clear:both
            // literal.
            wrSimpleAlignVerticalMenuId = AddMenu("wrSimpleAlignVerticalMenuId");
            // the color section, unnamed here, is the one the code-behind hides with the style sections
            LayoutTBColorSection = (global::System.Web.UI.HtmlControls.HtmlGenericControl)ForegroundColorBtn.Parent;
        }

        /// <summary>
        /// Creates a popup menu user control, initializes it against this.Page, sets its ID, and
        /// appends it as the last child of MainDiv. It returns the menu typed as PopupMenuCtrl.
        /// MainDiv must already be built: if it is null, the cast yields null and the
        /// AddParsedSubObject call throws NullReferenceException.
        /// </summary>
        private global::WebReports.UI.Controls.PopupMenuCtrl AddMenu(string id) {
            var menu = new global::ASP.popupmenuctrl_ascx();
            // Initialized before its ID is set, in the same order the builders use for the other
            // user controls.
            menu.InitializeAsUserControl(this.Page);
            // The caller's string becomes the server ID. Both calls in FrameworkInitialize pass
            // distinct values, which keeps the two menus' IDs apart within this control.
            menu.ID = id;
            ((global::System.Web.UI.IParserAccessor)this.MainDiv).AddParsedSubObject(menu);
            // The same instance that was added to MainDiv is returned, so the field the caller
            // assigns and the rendered menu are one object.
            return menu;
        }
    }
    
    #pragma warning restore 1591
}
