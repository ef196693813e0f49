/*
 * Builds a style toolbar: an extra area with a scope drop-down and a filter button, then a main
 * area of bold, italic, underline and double-underline toggles, foreground and background colour
 * choosers, a font-size editor, a font-name list, and vertical, wrap and horizontal alignment
 * buttons. FrameworkInitialize runs base initialisation and then __BuildControlTree, which
 * alternates raw HTML literals with controls returned by the per-control builders in render order.
 * Each builder stores its control in the inherited member of the same name, so the base class can
 * read and wire them once the tree exists. Buttons are plain images whose data-tbtype and data-key
 * attributes are rendered into the HTML.
 */
namespace ASP {
    using System.Drawing;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using WebReports.UI;
    using WebReports.UI.Controls;
    
    
    public class stylectrl_ascx : WebReports.UI.Controls.StyleCtrl {
        
        /// <summary>
        /// Static flag shared by all instances; only the first construction sets it.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public stylectrl_ascx() {
            this.AppRelativeVirtualPath = "~/StyleCtrl.ascx";
            if ((global::ASP.stylectrl_ascx.__initialized == false)) {
                global::ASP.stylectrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the request's profile to DefaultProfile, so any other profile type makes this
        /// getter throw InvalidCastException.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed access to the running application object as the site's global_asax class, by the
        /// same cast pattern as Profile.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Builds the scope drop-down with no options of its own and stores it in StyleScope; its
        /// two classes give it both the generic select style and the toolbar scope style.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlStyleScope() {
            System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.StyleScope = __ctrl;
            __ctrl.ID = "StyleScope";
            __ctrl.SetAttribute("class", "wrSelect1 wrStyleTbScopeDD");
            return __ctrl;
        }
        
        /// <summary>
        /// The filter image carries data-key filter but an empty data-tbtype and an empty class, so
        /// it gets none of the wrTbImg classes the style buttons have and is not marked as a
        /// toggle.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlHtmlViewerStyleFilterBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerStyleFilterBtn = __ctrl;
            __ctrl.ID = "HtmlViewerStyleFilterBtn";
            __ctrl.Src = "Images/EditFilter.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "filter");
            return __ctrl;
        }
        
        /// <summary>
        /// Holds two sections: the literals open the first section around the scope drop-down,
        /// close it, then open a second section with the fixed id FilterSection around the filter
        /// button. That id is plain HTML, not a server ID, so it reaches the page unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlStyleExtraArea() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.StyleExtraArea = __ctrl;
            __ctrl.ID = "StyleExtraArea";
            __ctrl.SetAttribute("class", "wrStyleTbExtraArea");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrTbSection wrStyleTbSection\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl1;
            // The drop-down is built and added between the literals that open and close its
            // section, so it renders inside that section.
            __ctrl1 = this.__BuildControlStyleScope();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t\t<div id=\"FilterSection\" class=\"wrTbSection wrStyleTbSection wrStyleTbFilterSection\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl2;
            __ctrl2 = this.__BuildControlHtmlViewerStyleFilterBtn();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// The bold, italic, underline and double-underline builders share one shape: an image with
        /// the shared toolbar classes, data-tbtype toggle, and a data-key naming the style. Only
        /// the member, ID, image path and key differ between them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlBoldBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.BoldBtn = __ctrl;
            __ctrl.ID = "BoldBtn";
            __ctrl.Src = "Images/StyleBold.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "toggle");
            __ctrl.SetAttribute("data-key", "bold");
            return __ctrl;
        }
        
        /// <summary>
        /// Same toggle shape as BoldBtn, with key italic.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlItalicBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.ItalicBtn = __ctrl;
            __ctrl.ID = "ItalicBtn";
            __ctrl.Src = "Images/StyleItalic.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "toggle");
            __ctrl.SetAttribute("data-key", "italic");
            return __ctrl;
        }
        
        /// <summary>
        /// Underline is its own toggle with key underline, separate from the doubleunderline toggle
        /// built next.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlUnderlineBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.UnderlineBtn = __ctrl;
            __ctrl.ID = "UnderlineBtn";
            __ctrl.Src = "Images/StyleUnderline.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "toggle");
            __ctrl.SetAttribute("data-key", "underline");
            return __ctrl;
        }
        
        /// <summary>
        /// Same toggle shape again, with key doubleunderline and its own image.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDblUnderlineBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.DblUnderlineBtn = __ctrl;
            __ctrl.ID = "DblUnderlineBtn";
            __ctrl.Src = "Images/StyleDoubleUnderline.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "toggle");
            __ctrl.SetAttribute("data-key", "doubleunderline");
            return __ctrl;
        }
        
        /// <summary>
        /// Creates the foreground colour chooser, stores it in ForegroundColorCtrl and initialises
        /// it on the host page before its ID, icon and CSS class are set.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlForegroundColorCtrl() {
            // The code-behind's colour choosers are ModernColorChoosers; the image is their button icon.
            global::ASP.moderncolorchooser_ascx colorchooserctrl_ascx;
            colorchooserctrl_ascx = new global::ASP.moderncolorchooser_ascx();
            this.ForegroundColorCtrl = colorchooserctrl_ascx;
            colorchooserctrl_ascx.InitializeAsUserControl(this.Page);
            colorchooserctrl_ascx.ID = "ForegroundColorCtrl";
            colorchooserctrl_ascx.ButtonIcon = "Images/ForegroundColor.png";
            colorchooserctrl_ascx.CssClass = "wrStyleForegroundColor";
            return colorchooserctrl_ascx;
        }
        
        /// <summary>
        /// Wraps the foreground chooser in a server div, ForegroundColorBtn, that shares the
        /// wrTbImg class with the image buttons; the two literals add only whitespace around the
        /// chooser.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlForegroundColorBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ForegroundColorBtn = __ctrl;
            __ctrl.ID = "ForegroundColorBtn";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleForegroundColorContainer");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.UserControl __ctrl1;
            __ctrl1 = this.__BuildControlForegroundColorCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Mirror of the foreground chooser builder, differing only in member, ID, icon and CSS
        /// class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlBackgroundColorCtrl() {
            // The code-behind's colour choosers are ModernColorChoosers; the image is their button icon.
            global::ASP.moderncolorchooser_ascx colorchooserctrl_ascx;
            colorchooserctrl_ascx = new global::ASP.moderncolorchooser_ascx();
            this.BackgroundColorCtrl = colorchooserctrl_ascx;
            colorchooserctrl_ascx.InitializeAsUserControl(this.Page);
            colorchooserctrl_ascx.ID = "BackgroundColorCtrl";
            colorchooserctrl_ascx.ButtonIcon = "Images/BackgroundColor.png";
            colorchooserctrl_ascx.CssClass = "wrStyleBackgroundColor";
            return colorchooserctrl_ascx;
        }
        
        /// <summary>
        /// Mirror of ForegroundColorBtn for the background chooser, with its own container class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBackgroundColorBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.BackgroundColorBtn = __ctrl;
            __ctrl.ID = "BackgroundColorBtn";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleBackgroundColorContainer");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.UserControl __ctrl1;
            __ctrl1 = this.__BuildControlBackgroundColorCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// The limits use decimal's int[] constructor, whose four ints are the low, middle and high
        /// 32 bits of a 96-bit value plus a flags word for scale and sign. With only element 0 set
        /// and flags zero, {2,0,0,0} is 2 and {999,0,0,0} is 999, so the editor's range is 2 to 999
        /// with no fractional scale.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlFontSize() {
            global::ASP.numericeditctrl_ascx numericeditctrl_ascx;
            numericeditctrl_ascx = new global::ASP.numericeditctrl_ascx();
            this.FontSize = numericeditctrl_ascx;
            numericeditctrl_ascx.InitializeAsUserControl(this.Page);
            numericeditctrl_ascx.ID = "FontSize";
            numericeditctrl_ascx.CssClass = "wrStyleFontSize";
            global::ASP.numericeditctrl_ascx __ctrl1 = numericeditctrl_ascx;
            // A fresh four-int array starts all zero, so setting only element 0 gives a whole,
            // positive number.
            int[] __ctrlInits1 = new int[4];
            __ctrlInits1[0] = 2;
            __ctrl1.MinValue = new decimal(__ctrlInits1);
            global::ASP.numericeditctrl_ascx __ctrl2 = numericeditctrl_ascx;
            int[] __ctrlInits2 = new int[4];
            __ctrlInits2[0] = 999;
            __ctrl2.MaxValue = new decimal(__ctrlInits2);
            return numericeditctrl_ascx;
        }
        
        /// <summary>
        /// Creates the font list and stores it in FontNameList. ID is the server control ID, while
        /// Id is a separate property of that control set to wrFontNameListDD, so changing one
        /// leaves the other as it is; Value starts as Arial.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlFontNameList() {
            // The code-behind's font list is a FontDropDownCtrl (the fonts and their drop-down are its own).
            global::ASP.fontdropdownctrl_ascx dropdownctrl_ascx;
            dropdownctrl_ascx = new global::ASP.fontdropdownctrl_ascx();
            this.FontNameList = dropdownctrl_ascx;
            dropdownctrl_ascx.InitializeAsUserControl(this.Page);
            dropdownctrl_ascx.ID = "FontNameList";
            dropdownctrl_ascx.Id = "wrFontNameListDD";
            dropdownctrl_ascx.CssClass = "wrStyleFontName";
            dropdownctrl_ascx.Value = "Arial";
            return dropdownctrl_ascx;
        }
        
        /// <summary>
        /// The vertical alignment buttons (top, middle, bottom) have an empty data-tbtype, so
        /// unlike the style toggles they are not marked toggle; in the tree they sit together in
        /// one span with data-group 1.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignTopBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.AlignTopBtn = __ctrl;
            __ctrl.ID = "AlignTopBtn";
            __ctrl.Src = "Images/AlignTop.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "top");
            return __ctrl;
        }
        
        /// <summary>
        /// Same non-toggle shape as AlignTopBtn, with key middle.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignMiddleBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.AlignMiddleBtn = __ctrl;
            __ctrl.ID = "AlignMiddleBtn";
            __ctrl.Src = "Images/AlignMiddle.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "middle");
            return __ctrl;
        }
        
        /// <summary>
        /// Same non-toggle shape, with key bottom; the last button inside the vertical alignment
        /// span.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignBottomBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.AlignBottomBtn = __ctrl;
            __ctrl.ID = "AlignBottomBtn";
            __ctrl.Src = "Images/AlignBottom.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "bottom");
            return __ctrl;
        }
        
        /// <summary>
        /// Wrap text is a toggle (data-tbtype toggle) and is placed after the vertical alignment
        /// span closes, so it is not part of that group.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlWrapTextBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.WrapTextBtn = __ctrl;
            __ctrl.ID = "WrapTextBtn";
            __ctrl.Src = "Images/WrapText.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "toggle");
            __ctrl.SetAttribute("data-key", "wraptext");
            return __ctrl;
        }
        
        /// <summary>
        /// The horizontal alignment buttons left, center, right and justify share the non-toggle
        /// shape of the vertical ones and sit in a second span that also carries data-group 1.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignLeftBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.AlignLeftBtn = __ctrl;
            __ctrl.ID = "AlignLeftBtn";
            __ctrl.Src = "Images/AlignLeft.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "left");
            return __ctrl;
        }
        
        /// <summary>
        /// Same non-toggle shape, with key center.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignCenterBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.AlignCenterBtn = __ctrl;
            __ctrl.ID = "AlignCenterBtn";
            __ctrl.Src = "Images/AlignCenter.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "center");
            return __ctrl;
        }
        
        /// <summary>
        /// Same non-toggle shape, with key right.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignRightBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.AlignRightBtn = __ctrl;
            __ctrl.ID = "AlignRightBtn";
            __ctrl.Src = "Images/AlignRight.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "right");
            return __ctrl;
        }
        
        /// <summary>
        /// Same non-toggle shape, with key justify; the last button in the horizontal span.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignJustifyBtn() {
            System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.AlignJustifyBtn = __ctrl;
            __ctrl.ID = "AlignJustifyBtn";
            __ctrl.Src = "Images/AlignJustify.png";
            __ctrl.Alt = "";
            __ctrl.SetAttribute("class", "wrTbImg wrStyleTbImg");
            __ctrl.SetAttribute("data-tbtype", "");
            __ctrl.SetAttribute("data-key", "justify");
            return __ctrl;
        }
        
        /// <summary>
        /// The outer MainDiv here is plain HTML inside a literal, not a server control, so it has
        /// no member and its id is rendered unchanged. Literals and controls alternate strictly in
        /// render order, and each literal opens or closes the divs around the next control, so
        /// moving a control means moving the literal text around it too.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.stylectrl_ascx __ctrl) {
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // Opens the outer MainDiv before the extra area, which therefore renders inside it.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div id=\"MainDiv\" class=\"wrTbContainer\">\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlStyleExtraArea();
            __parser.AddParsedSubObject(__ctrl1);
            // Main area begins: the first section's first line holds the four style toggles, the
            // two colour containers and the font-size editor.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrStyleTbMainArea\">\r\n\t\t<div class=\"wrTbSection wrStyleTbSection\">\r\n\t\t\t<div class=\"wrTbSectionLine wrStyleTbSectionLine\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl2;
            __ctrl2 = this.__BuildControlBoldBtn();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl3;
            __ctrl3 = this.__BuildControlItalicBtn();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl4;
            __ctrl4 = this.__BuildControlUnderlineBtn();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl5;
            __ctrl5 = this.__BuildControlDblUnderlineBtn();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6;
            __ctrl6 = this.__BuildControlForegroundColorBtn();
            __parser.AddParsedSubObject(__ctrl6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControlBackgroundColorBtn();
            __parser.AddParsedSubObject(__ctrl7);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.UserControl __ctrl8;
            __ctrl8 = this.__BuildControlFontSize();
            __parser.AddParsedSubObject(__ctrl8);
            // Closes the first line and opens a second line with a font container for the font
            // list.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrTbSectionLine wrStyleTbSectionLine\">\r\n\t\t\t\t<div class=\"wrStyleFontContainer\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.UserControl __ctrl9;
            __ctrl9 = this.__BuildControlFontNameList();
            __parser.AddParsedSubObject(__ctrl9);
            // Closes the font container, line and first section, then opens the alignment section;
            // the span with data-group 1 groups the vertical alignment buttons.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t\t<div class=\"wrTbSection wrStyleTbSection\">\r\n\t\t\t<div class=\"wrTbSectionLine wrStyleTbSectionLine\">\r\n\t\t\t\t<span data-group=\"1\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl10;
            __ctrl10 = this.__BuildControlAlignTopBtn();
            __parser.AddParsedSubObject(__ctrl10);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl11;
            __ctrl11 = this.__BuildControlAlignMiddleBtn();
            __parser.AddParsedSubObject(__ctrl11);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl12;
            __ctrl12 = this.__BuildControlAlignBottomBtn();
            __parser.AddParsedSubObject(__ctrl12);
            // Closes the vertical span; the wrap button follows outside it on the same line.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</span>\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl13;
            __ctrl13 = this.__BuildControlWrapTextBtn();
            __parser.AddParsedSubObject(__ctrl13);
            // Starts a new line with a second span, also data-group 1, for the horizontal
            // alignment buttons.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrTbSectionLine wrStyleTbSectionLine\">\r\n\t\t\t\t<span data-group=\"1\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl14;
            __ctrl14 = this.__BuildControlAlignLeftBtn();
            __parser.AddParsedSubObject(__ctrl14);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl15;
            __ctrl15 = this.__BuildControlAlignCenterBtn();
            __parser.AddParsedSubObject(__ctrl15);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl16;
            __ctrl16 = this.__BuildControlAlignRightBtn();
            __parser.AddParsedSubObject(__ctrl16);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl17;
            __ctrl17 = this.__BuildControlAlignJustifyBtn();
            __parser.AddParsedSubObject(__ctrl17);
            // Closes the span, line, section, main area and the outer MainDiv opened in the first
            // literal; the count of closing tags must match the tags opened above.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</span>\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t</div>\r\n</div>\r\n"));
        }
        
        /// <summary>
        /// Base initialisation runs first, then the tree is attached, so every toolbar member is
        /// set before Init and the later stages in the base class use them.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
