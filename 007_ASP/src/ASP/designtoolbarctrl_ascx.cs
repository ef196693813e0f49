#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// designtoolbarctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class designtoolbarctrl_ascx : global::WebReports.UI.Controls.DesignToolbarCtrl {
        /// <summary>
        /// Static flag shared by every instance of this type. The first constructor call sets it to
        /// true, and it stays true for the life of the application domain, so the guarded
        /// assignment in the constructor takes effect at most once per type.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// Constructor: records the control's app-relative virtual path and sets the one-time
        /// static flag. No child controls exist yet at this point; they are created later, when
        /// FrameworkInitialize runs.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public designtoolbarctrl_ascx() {
            // This path anchors relative URL resolution for the control. HtmlImage resolves
            // relative Src values such as "Images/Save.png" against the directory of this path
            // when rendering, so with "~/DesignToolbarCtrl.ascx" those images resolve under the
            // application root.
            this.AppRelativeVirtualPath = "~/DesignToolbarCtrl.ascx";
            // The guarded body only sets the flag, so later instances skip even that assignment
            // and construction does the same work after the first time.
            if ((global::ASP.designtoolbarctrl_ascx.@__initialized == false)) {
                global::ASP.designtoolbarctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Typed access to the request's profile: it casts HttpContext.Profile to DefaultProfile on
        /// each read. A profile object of an incompatible type raises InvalidCastException on first
        /// use, not at construction.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Typed access to the current HttpApplication as global_asax. The cast runs on each read
        /// and throws InvalidCastException if the running application object is of another type.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Builds the report options image, the only element in the first toolbar section. It is
        /// the one image in this toolbar that gets a tabindex, and its class wrDsgnTbOptionsImg
        /// replaces the wrDsgnTbImg that the other buttons carry.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlReportOptionsBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 9 "DesignToolbarCtrl.ascx"
            // Every builder assigns the member before setting any property. The member then
            // references the same object that is added to the tree, so changes made to it later in
            // the control's own code reach the rendered element.
            this.ReportOptionsBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "ReportOptionsBtn";
            // tabindex 0 puts this image into the keyboard tab order in document sequence. Images
            // are not focusable by default, and none of the other images here get a tabindex.
            @__ctrl.Attributes.Add("tabindex", "0");
            @__ctrl.Src = "Images/ReportOptions.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbOptionsImg");
            // data-tbtype "toggle" marks this as a toggle-type button; the plain action buttons
            // carry no type value in this attribute. data-key names the toolbar command the
            // element is bound to.
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "options");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the save image, the first of the pair on the opening line of the second section.
        /// It is a plain, non-toggle button keyed "save".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlSaveReportBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 17 "DesignToolbarCtrl.ascx"
            this.SaveReportBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "SaveReportBtn";
            @__ctrl.Src = "Images/Save.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "save");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the new-report image that sits next to the save button on the same line. It has
        /// the same CSS classes and attribute layout and is keyed "new".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDesignNewReportBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 23 "DesignToolbarCtrl.ascx"
            this.DesignNewReportBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "DesignNewReportBtn";
            @__ctrl.Src = "Images/NewReport.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "new");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the undo image, the first element on the second line of the second section. It is
        /// a plain button keyed "undo".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlUndoBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 30 "DesignToolbarCtrl.ascx"
            this.UndoBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "UndoBtn";
            @__ctrl.Src = "Images/Undo.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "undo");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the redo image placed after undo on the same line, keyed "redo". Children render
        /// in the order they are added, so swapping the two calls in __BuildControlTree swaps their
        /// order on screen.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlRedoBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 36 "DesignToolbarCtrl.ascx"
            this.RedoBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "RedoBtn";
            @__ctrl.Src = "Images/Redo.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "redo");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the format-cells image that opens the formatting section. It is a plain button
        /// keyed "format".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlFormatCellsBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 43 "DesignToolbarCtrl.ascx"
            this.FormatCellsBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "FormatCellsBtn";
            @__ctrl.Src = "Images/FormatCells.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "format");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the format paintbrush image. Unlike the format-cells button beside it, it is
        /// marked as a toggle, and it is keyed "formatpaintbrush".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlFormatPaintbrushBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 49 "DesignToolbarCtrl.ascx"
            this.FormatPaintbrushBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "FormatPaintbrushBtn";
            @__ctrl.Src = "Images/FormatPaintbrush.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "formatpaintbrush");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the font-name drop-down as a nested DropDownCtrl user control. It ends up alone
        /// inside the wrDsgnFontContainer div that the surrounding literals open and close.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.dropdownctrl_ascx __BuildControlFontNameList() {
            global::ASP.dropdownctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.dropdownctrl_ascx();
            
            #line 59 "DesignToolbarCtrl.ascx"
            this.FontNameList = @__ctrl;
            
            #line default
            #line hidden
            // A user control created with new has no page yet. InitializeAsUserControl ties it to
            // this page and runs its own framework initialization, so this happens before the
            // properties below are set.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FontNameList";
            @__ctrl.DropDownID = "wrFontNameListDD";
            @__ctrl.NoTabIndex = true;
            @__ctrl.CssClass = "wrDsgnFontName";
            // The drop-down box is given a width of 280 pixels, a height of 300 pixels and a font
            // size of 10 points. The Unit values carry explicit Pixel and Point types, so they
            // format as "280px", "300px" and "10pt" rather than as bare numbers.
            @__ctrl.DropDownWidth = new global::System.Web.UI.WebControls.Unit(280D, global::System.Web.UI.WebControls.UnitType.Pixel);
            @__ctrl.DropDownHeight = new global::System.Web.UI.WebControls.Unit(300D, global::System.Web.UI.WebControls.UnitType.Pixel);
            // FontName selects the font-name member of DropDownCtrlFormat for this instance of the
            // general drop-down control.
            @__ctrl.Format = global::WebReports.UI.Controls.DropDownCtrlFormat.FontName;
            @__ctrl.DropDownFontSize = new global::System.Web.UI.WebControls.Unit(10D, global::System.Web.UI.WebControls.UnitType.Point);
            
            #line 66 "DesignToolbarCtrl.ascx"
            // Value is set last, after Format and the size settings, so its setter sees the final
            // configuration. Arial is the starting font name.
            @__ctrl.Value = "Arial";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the bold image, the first of the toggle style buttons on the second line of the
        /// formatting section. It is keyed "bold".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlBoldBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 69 "DesignToolbarCtrl.ascx"
            this.BoldBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "BoldBtn";
            @__ctrl.Src = "Images/StyleBold.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "bold");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the italic toggle, which renders between bold and underline. It is keyed
        /// "italic".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlItalicBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 75 "DesignToolbarCtrl.ascx"
            this.ItalicBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "ItalicBtn";
            @__ctrl.Src = "Images/StyleItalic.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "italic");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the underline toggle, keyed "underline". The UnderlineSelect div built next sits
        /// directly after it on the same line.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlUnderlineBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 81 "DesignToolbarCtrl.ascx"
            this.UnderlineBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "UnderlineBtn";
            @__ctrl.Src = "Images/StyleUnderline.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "underline");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds an empty div rather than an image. With class wrTbUnderlineDD, a toggle type and
        /// data-key "underlineselect", it stands beside the underline image as a separate element.
        /// No children are added to it here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUnderlineSelect() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 86 "DesignToolbarCtrl.ascx"
            this.UnderlineSelect = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "UnderlineSelect";
            @__ctrl.Attributes.Add("class", "wrTbUnderlineDD wrTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "underlineselect");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the foreground color chooser as a nested ColorChooserCtrl. It is reached only
        /// through __BuildControlForegroundColorBtn, which calls it and places it inside its
        /// container div.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.colorchooserctrl_ascx __BuildControlForegroundColorCtrl() {
            global::ASP.colorchooserctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.colorchooserctrl_ascx();
            
            #line 94 "DesignToolbarCtrl.ascx"
            this.ForegroundColorCtrl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ForegroundColorCtrl";
            // The icon path and CSS class are set as user-control properties, not as HTML
            // attributes, because this object is a user control rather than an HTML element.
            @__ctrl.ImgSrc = "Images/ForegroundColor.png";
            @__ctrl.CssClass = "wrDsgnForegroundColor";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the div that wraps the foreground color chooser. The div carries the wrTbImg
        /// class used by the toolbar buttons, while the chooser inside carries its own
        /// wrDsgnForegroundColor class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlForegroundColorBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 95 "DesignToolbarCtrl.ascx"
            this.ForegroundColorBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "ForegroundColorBtn";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnForegroundColorContainer");
            // Children are added through IParserAccessor.AddParsedSubObject, the same route the
            // page parser uses. The whitespace literals and the chooser therefore land in the
            // div's Controls collection in exactly this order.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The newline-and-tab literals reproduce the whitespace around the chooser in the
            // markup. Browsers collapse such whitespace, so removing these literals changes
            // spacing only.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            
            #line 97 "DesignToolbarCtrl.ascx"
            // Calling the inner builder from here means ForegroundColorBtn is assigned before
            // ForegroundColorCtrl during tree construction.
            global::ASP.colorchooserctrl_ascx colorchooserctrl_ascx1 = this.__BuildControlForegroundColorCtrl();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(colorchooserctrl_ascx1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the background color chooser. It mirrors the foreground builder, differing only
        /// in ID, icon and CSS class, and it is reached only through
        /// __BuildControlBackgroundColorBtn.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.colorchooserctrl_ascx __BuildControlBackgroundColorCtrl() {
            global::ASP.colorchooserctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.colorchooserctrl_ascx();
            
            #line 101 "DesignToolbarCtrl.ascx"
            this.BackgroundColorCtrl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "BackgroundColorCtrl";
            @__ctrl.ImgSrc = "Images/BackgroundColor.png";
            @__ctrl.CssClass = "wrDsgnBackgroundColor";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the wrapper div for the background chooser with the same literal, chooser,
        /// literal child sequence as the foreground wrapper. Keep the two in step when either
        /// layout changes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBackgroundColorBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 102 "DesignToolbarCtrl.ascx"
            this.BackgroundColorBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "BackgroundColorBtn";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnBackgroundColorContainer");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            
            #line 104 "DesignToolbarCtrl.ascx"
            global::ASP.colorchooserctrl_ascx colorchooserctrl_ascx2 = this.__BuildControlBackgroundColorCtrl();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(colorchooserctrl_ascx2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the font size entry as a nested NumericEditCtrl user control. It is the last
        /// control on the style line, placed after the two color containers.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx __BuildControlFontSize() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            
            #line 111 "DesignToolbarCtrl.ascx"
            this.FontSize = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FontSize";
            @__ctrl.NoTabIndex = true;
            @__ctrl.CssClass = "wrDsgnFontSize";
            
            #line 117 "DesignToolbarCtrl.ascx"
            // MinValue 2 and MaxValue 999 are the bounds given to the font size entry. Any
            // clamping or rejection of values outside them happens inside NumericEditCtrl.
            @__ctrl.MinValue = 2;
            
            #line default
            #line hidden
            
            #line 118 "DesignToolbarCtrl.ascx"
            @__ctrl.MaxValue = 999;
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the align-top image, the first of the vertical alignment buttons inside a span
        /// marked data-group "1". It is keyed "top".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignTopBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 126 "DesignToolbarCtrl.ascx"
            this.AlignTopBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AlignTopBtn";
            @__ctrl.Src = "Images/AlignTop.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "top");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the align-middle image, the second in the vertical alignment group. It is keyed
        /// "middle".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignMiddleBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 132 "DesignToolbarCtrl.ascx"
            this.AlignMiddleBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AlignMiddleBtn";
            @__ctrl.Src = "Images/AlignMiddle.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "middle");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the align-bottom image, which closes the vertical alignment span. A
        /// wrTbGroupSpacer span follows it before the merge button.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignBottomBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 138 "DesignToolbarCtrl.ascx"
            this.AlignBottomBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AlignBottomBtn";
            @__ctrl.Src = "Images/AlignBottom.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "bottom");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the merge-cells image, placed after the vertical group's spacer. It is a plain
        /// button keyed "merge".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlMergeCellsBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 145 "DesignToolbarCtrl.ascx"
            this.MergeCellsBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "MergeCellsBtn";
            @__ctrl.Src = "Images/MergeCells.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "merge");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the split-cells image, the last element on the first alignment line. It is keyed
        /// "split".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlSplitCellsBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 151 "DesignToolbarCtrl.ascx"
            this.SplitCellsBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "SplitCellsBtn";
            @__ctrl.Src = "Images/SplitCells.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "split");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the align-left image, the first in the horizontal alignment span on the next
        /// line, which also carries data-group "1". It is keyed "left".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignLeftBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 160 "DesignToolbarCtrl.ascx"
            this.AlignLeftBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AlignLeftBtn";
            @__ctrl.Src = "Images/AlignLeft.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "left");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the align-center image, the second in the horizontal alignment group. It is keyed
        /// "center".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignCenterBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 166 "DesignToolbarCtrl.ascx"
            this.AlignCenterBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AlignCenterBtn";
            @__ctrl.Src = "Images/AlignCenter.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "center");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the align-right image, the third in the horizontal alignment group. It is keyed
        /// "right".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignRightBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 172 "DesignToolbarCtrl.ascx"
            this.AlignRightBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AlignRightBtn";
            @__ctrl.Src = "Images/AlignRight.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "right");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the align-justify image, which closes the horizontal alignment span. It is keyed
        /// "justify".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAlignJustifyBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 178 "DesignToolbarCtrl.ascx"
            this.AlignJustifyBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AlignJustifyBtn";
            @__ctrl.Src = "Images/AlignJustify.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "justify");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the wrap-text image, placed after the horizontal group's spacer. Unlike the
        /// alignment buttons around it, it is marked as a toggle, and it is keyed "wraptext".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlWrapTextBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 185 "DesignToolbarCtrl.ascx"
            this.WrapTextBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "WrapTextBtn";
            @__ctrl.Src = "Images/WrapText.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "wraptext");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the sum image, the first element in WidgetsEtcRow1. It is marked as a toggle and
        /// keyed "sum", while the formula button on the same row is a plain button.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlAutoSumBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 197 "DesignToolbarCtrl.ascx"
            this.AutoSumBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "AutoSumBtn";
            @__ctrl.Src = "Images/Sum.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "sum");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the insert-picture image, keyed "image". Its ID "InsertPictureBtn" is also used
        /// as the upload control's tooltip anchor, so renaming it here needs the same change in
        /// __BuildControlUploadCtrl.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlInsertPictureBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 203 "DesignToolbarCtrl.ascx"
            this.InsertPictureBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "InsertPictureBtn";
            @__ctrl.Src = "Images/InsertPicture.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "image");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the picture upload control as a nested FileUploadCtrl, with the Picture upload
        /// type and its own CSS class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.fileuploadctrl_ascx __BuildControlUploadCtrl() {
            global::ASP.fileuploadctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.fileuploadctrl_ascx();
            
            #line 210 "DesignToolbarCtrl.ascx"
            this.UploadCtrl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UploadCtrl";
            @__ctrl.CssClass = "wrPictureUploadCtrl";
            @__ctrl.UploadType = global::WebReports.UI.Controls.FileUploadCtrl.FileUploadType.Picture;
            // TooltipId and TooltipAnchorId are element IDs passed as plain strings, not as
            // control references. The anchor names the insert-picture image built just before this
            // control, so the two strings must stay matching.
            @__ctrl.TooltipId = "InsertPictureInput";
            @__ctrl.TooltipAnchorId = "InsertPictureBtn";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlEditFormulaBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 222 "DesignToolbarCtrl.ascx"
            this.EditFormulaBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "EditFormulaBtn";
            @__ctrl.Src = "Images/Formula.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "formula");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the first line of the widgets section as a server-side div holding sum, insert
        /// picture, the upload control and formula, separated by whitespace literals. As a server
        /// control, the row can be reached through the WidgetsEtcRow1 member, unlike the section
        /// lines that are written as literal markup.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWidgetsEtcRow1() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 227 "DesignToolbarCtrl.ascx"
            this.WidgetsEtcRow1 = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "WidgetsEtcRow1";
            @__ctrl.Attributes.Add("class", "wrTbSectionLine wrDsgnTbSectionLine");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 229 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage1 = this.__BuildControlAutoSumBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 230 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage2 = this.__BuildControlInsertPictureBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 231 "DesignToolbarCtrl.ascx"
            // The upload control is added right after the insert-picture image, so the two are
            // adjacent siblings inside this row.
            global::ASP.fileuploadctrl_ascx fileuploadctrl_ascx1 = this.__BuildControlUploadCtrl();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(fileuploadctrl_ascx1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 232 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage3 = this.__BuildControlEditFormulaBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the suppress-duplicates image, the first element in WidgetsEtcRow2. It is marked
        /// as a toggle and keyed "supdup".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlSuppressDuplicatesBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 237 "DesignToolbarCtrl.ascx"
            this.SuppressDuplicatesBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "SuppressDuplicatesBtn";
            @__ctrl.Src = "Images/SuppressDuplicates.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "toggle");
            @__ctrl.Attributes.Add("data-key", "supdup");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the cross-tab wizard image. It is a plain button keyed "crosstab".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCrossTabWizardBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 243 "DesignToolbarCtrl.ascx"
            this.CrossTabWizardBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "CrossTabWizardBtn";
            @__ctrl.Src = "Images/CrossTabWizard.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "crosstab");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the linked-report image. It is a plain button keyed "link".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlLinkedReportBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 249 "DesignToolbarCtrl.ascx"
            this.LinkedReportBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "LinkedReportBtn";
            @__ctrl.Src = "Images/LinkedReport.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "link");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the linked-action image, the last element in the second widgets row. It is a
        /// plain button keyed "action".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlLinkedActionBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            
            #line 255 "DesignToolbarCtrl.ascx"
            this.LinkedActionBtn = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "LinkedActionBtn";
            @__ctrl.Src = "Images/LinkedAction.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("class", "wrTbImg wrDsgnTbImg");
            @__ctrl.Attributes.Add("data-tbtype", "");
            @__ctrl.Attributes.Add("data-key", "action");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the second widgets row the same way as the first, holding suppress duplicates,
        /// cross tab, linked report and linked action in that order.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWidgetsEtcRow2() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            
            #line 262 "DesignToolbarCtrl.ascx"
            this.WidgetsEtcRow2 = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.ID = "WidgetsEtcRow2";
            @__ctrl.Attributes.Add("class", "wrTbSectionLine wrDsgnTbSectionLine");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 264 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage1 = this.__BuildControlSuppressDuplicatesBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 265 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage2 = this.__BuildControlCrossTabWizardBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage2);
            // The extra spaces in this literal and the next two reproduce spaces from the markup.
            // They only add whitespace that browsers collapse.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("            \r\n            "));
            
            #line 266 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage3 = this.__BuildControlLinkedReportBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" \r\n            "));
            
            #line 267 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage4 = this.__BuildControlLinkedActionBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" \r\n        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the export selector as a nested ExportSelectCtrl. It is the only control in the
        /// last section and sits inside the wrDsgnTbExecuteContainer div.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.exportselectctrl_ascx __BuildControlExportSelectCtrl() {
            global::ASP.exportselectctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.exportselectctrl_ascx();
            
            #line 271 "DesignToolbarCtrl.ascx"
            this.ExportSelectCtrl = @__ctrl;
            
            #line default
            #line hidden
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ExportSelectCtrl";
            // PopupMenuId supplies the element id wrExportTypeMenu as a plain string, and
            // BoxParent is passed as true.
            @__ctrl.PopupMenuId = "wrExportTypeMenu";
            @__ctrl.BoxParent = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// Assembles the whole toolbar under the control passed in. Static HTML is added as
        /// LiteralControl objects, and every server element comes from its builder, added in markup
        /// order, which is also render order. Tags are split across literals: a div opened in one
        /// literal is closed in a later one, so a structural edit must change the matching pair.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.designtoolbarctrl_ascx __ctrl) {
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // Opens the outer DesignToolbarContainer div and the first section. The section closes
            // in the next literal, but the container closes only in the very last literal.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div id=\"DesignToolbarContainer\" class=\"wrTbContainer wrDsgnTbContainer\">\r\n " +
                        "   <div class=\"wrTbSection wrDsgnTbSection\">\r\n        "));
            
            #line 7 "DesignToolbarCtrl.ascx"
            // The report options image sits directly in the first section, with no section line
            // div around it.
            System.Web.UI.HtmlControls.HtmlImage htmlimage1 = this.__BuildControlReportOptionsBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage1);
            // Closes the first section and opens the second, along with its first line div, which
            // holds save and new.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    </div>\r\n    <div class=\"wrTbSection wrDsgnTbSection\">\r\n        <div" +
                        " class=\"wrTbSectionLine wrDsgnTbSectionLine\">\r\n            "));
            
            #line 15 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage2 = this.__BuildControlSaveReportBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 16 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage3 = this.__BuildControlDesignNewReportBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n        <div class=\"wrTbSectionLine wrDsgnTbSectionLine" +
                        "\">\r\n            "));
            
            #line 19 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage4 = this.__BuildControlUndoBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 20 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage5 = this.__BuildControlRedoBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage5);
            // Closes the undo and redo line and the second section, then opens the formatting
            // section and its first line.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n    </div>\r\n    <div class=\"wrTbSection wrDsgnTbSecti" +
                        "on\">\r\n        <div class=\"wrTbSectionLine wrDsgnTbSectionLine\">\r\n\t\t\t"));
            
            #line 28 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage6 = this.__BuildControlFormatCellsBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 29 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage7 = this.__BuildControlFormatPaintbrushBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage7);
            // Opens wrDsgnFontContainer, which wraps only the font name drop-down and is closed by
            // the next literal along with the first formatting line.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrDsgnFontContainer\">\r\n\t\t\t\t"));
            
            #line 62 "DesignToolbarCtrl.ascx"
            global::ASP.dropdownctrl_ascx dropdownctrl_ascx1 = this.__BuildControlFontNameList();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(dropdownctrl_ascx1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n        </div>\r\n        <div class=\"wrTbSectionLine wrDs" +
                        "gnTbSectionLine\">\r\n            "));
            
            #line 67 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage8 = this.__BuildControlBoldBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage8);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 68 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage9 = this.__BuildControlItalicBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage9);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 69 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage10 = this.__BuildControlUnderlineBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage10);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 70 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl htmlgenericcontrol1 = this.__BuildControlUnderlineSelect();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlgenericcontrol1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 72 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl htmlgenericcontrol2 = this.__BuildControlForegroundColorBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlgenericcontrol2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 73 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl htmlgenericcontrol3 = this.__BuildControlBackgroundColorBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlgenericcontrol3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 106 "DesignToolbarCtrl.ascx"
            global::ASP.numericeditctrl_ascx numericeditctrl_ascx1 = this.__BuildControlFontSize();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(numericeditctrl_ascx1);
            // After the font size control, this literal writes a hidden, absolutely positioned div
            // that spans its nearest positioned ancestor. It then closes the formatting section
            // and opens the alignment section with its first data-group span.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            <div style=\"position:absolute; left:0; top:0; right:0; bo" +
                        "ttom:0; visibility:hidden;\"></div> <!-- this line prevents idiotic IE8 mouseov" +
                        "er issue with hovering over this position -->\r\n        </div>\r\n    </div>\r" +
                        "\n    <div class=\"wrTbSection wrDsgnTbSection\">\r\n        <div class=\"wrTbS" +
                        "ectionLine wrDsgnTbSectionLine\">\r\n            <span data-group=\"1\">\r\n      " +
                        "          "));
            
            #line 122 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage11 = this.__BuildControlAlignTopBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage11);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            
            #line 123 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage12 = this.__BuildControlAlignMiddleBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage12);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            
            #line 124 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage13 = this.__BuildControlAlignBottomBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage13);
            // Closes the vertical alignment span and adds an empty wrTbGroupSpacer span, which
            // separates that group from merge and split.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            </span>\r\n            <span class=\"wrTbGroupSpacer\"></sp" +
                        "an>\r\n            "));
            
            #line 142 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage14 = this.__BuildControlMergeCellsBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage14);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            "));
            
            #line 143 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage15 = this.__BuildControlSplitCellsBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage15);
            // Ends the first alignment line and starts the second, again with a span marked
            // data-group "1". Both alignment spans share that value.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n        <div class=\"wrTbSectionLine wrDsgnTbSe" +
                        "ctionLine\">\r\n            <span data-group=\"1\">\r\n                "));
            
            #line 157 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage16 = this.__BuildControlAlignLeftBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage16);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            
            #line 158 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage17 = this.__BuildControlAlignCenterBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage17);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            
            #line 159 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage18 = this.__BuildControlAlignRightBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage18);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                "));
            
            #line 160 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage19 = this.__BuildControlAlignJustifyBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage19);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            </span>\r\n            <span class=\"wrTbGroupSpacer\"></sp" +
                        "an>\r\n            "));
            
            #line 181 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlImage htmlimage20 = this.__BuildControlWrapTextBtn();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlimage20);
            // Closes the alignment section and opens the widgets section. Its two rows come from
            // builders as server-side divs rather than from literal markup.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n    </div>\r\n    <div class=\"wrTbSection wrDsgnTbSecti" +
                        "on\">\r\n        "));
            
            #line 226 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl htmlgenericcontrol4 = this.__BuildControlWidgetsEtcRow1();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlgenericcontrol4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        "));
            
            #line 261 "DesignToolbarCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl htmlgenericcontrol5 = this.__BuildControlWidgetsEtcRow2();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(htmlgenericcontrol5);
            // Closes the widgets section and opens the last section, with wrDsgnTbExecuteContainer
            // around the export selector.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    </div>\r\n    <div class=\"wrTbSection wrDsgnTbSection\">\r\n\t\t<di" +
                        "v class=\"wrDsgnTbExecuteContainer\">\r\n\t\t\t"));
            
            #line 270 "DesignToolbarCtrl.ascx"
            global::ASP.exportselectctrl_ascx exportselectctrl_ascx1 = this.__BuildControlExportSelectCtrl();
            
            #line default
            #line hidden
            __parser.AddParsedSubObject(exportselectctrl_ascx1);
            // Closes the execute container, the last section and the outer DesignToolbarContainer
            // opened in the first literal.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n    </div>\r\n</div>\r\n"));
        }
        
        /// <summary>
        /// ASP.NET calls FrameworkInitialize while initializing the control. The base
        /// implementation runs first, and then the tree is built, so each member assigned by the
        /// builders refers to a child already in the tree before later lifecycle stages run.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The control passes itself in, so every top-level literal and control becomes a
            // direct child of this toolbar, in the order __BuildControlTree adds them.
            this.__BuildControlTree(this);
        }
    }
}

#pragma warning restore 1591
