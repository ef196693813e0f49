/*
 * Builds the child controls of a page-footer option item for a simple layout, on the WebReports
 * SimpleLayoutAdvancedPageFooterItemCtrl base class. FrameworkInitialize calls the tree builder.
 * That builder disables view state and adds a main div holding a checkbox, its label and a hidden
 * detail popup. The popup builder calls the remaining builders in rendering order and interleaves
 * their controls with literal markup. That markup forms two fieldsets: one for page-number
 * options, and one for image options with an upload button, an upload control and a preview image.
 * Every builder stores its control in an inherited field named like its ID before returning it.
 */
#pragma warning disable 1591

namespace ASP
{
    
    
    /// <summary>
    ///SimpleLayoutAdvancedPageFooterItemCtrl 
    /// </summary>
    public class simplelayoutadvancedpagefooteritemctrl_ascx : global::WebReports.UI.Controls.SimpleLayoutAdvancedPageFooterItemCtrl
    {
        
        #region Web Form Designer generated code
        
        /// <summary>
        /// Static, so one flag is shared by every instance. The first constructor call sets it to
        /// true, and later calls skip that branch.
        /// </summary>
        private static bool __initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public simplelayoutadvancedpagefooteritemctrl_ascx()
        {
            // Root-level virtual path of the control's markup. TemplateSourceDirectory derives
            // from it, and relative URLs such as the preview image path are resolved against that
            // directory.
            this.AppRelativeVirtualPath = "~/SimpleLayoutAdvancedPageFooterItemCtrl.ascx";
            if ((global::ASP.simplelayoutadvancedpagefooteritemctrl_ascx.__initialized == false))
            {
                global::ASP.simplelayoutadvancedpagefooteritemctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        ///Profile property.
        ///</summary>
        protected new global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // Narrows the inherited Profile to DefaultProfile. The cast throws
                // InvalidCastException if the request's profile is of another type.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///ApplicationInstance property.
        ///</summary>
        protected new global::ASP.global_asax ApplicationInstance
        {
            get
            {
                // Gives a typed view of the application object. The cast throws
                // InvalidCastException when the application instance is not a global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlPageFooterCB()
        {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // The main checkbox, captioned Page Footer by the next builder. It is a server control
            // inside a user control, which is a naming container, so its rendered id and name
            // carry this control's prefix rather than the bare ID.
            this.PageFooterCB = @__ctrl;
            @__ctrl.ID = "PageFooterCB";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "checkbox");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrCheckbox2 wrStandardLayoutGroupCheckbox");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPageFooterCBLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // A label element whose text is a child literal. No for attribute is set on it, so the
            // browser does not link it to the checkbox by id.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.PageFooterCBLbl = @__ctrl;
            @__ctrl.ID = "PageFooterCBLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFlowLabel1 wrStandardLayoutGroupItemLabel");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Page Footer"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterNumberLegend()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Legend captioned Page Number. The popup builder adds it first inside the page-number
            // fieldset, which makes it that fieldset's caption.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.SimpleLayoutPageFooterNumberLegend = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterNumberLegend";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLegend1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Page Number"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlPageFooterNumberCB()
        {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Checkbox for page numbers. It uses the same two classes as the main footer checkbox
            // and is paired with the label built next.
            this.PageFooterNumberCB = @__ctrl;
            @__ctrl.ID = "PageFooterNumberCB";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "checkbox");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrCheckbox2 wrStandardLayoutGroupCheckbox");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterNumberLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            // Unlike the main footer label, this label carries only wrFlowLabel1, without the
            // group item label class.
            this.SimpleLayoutPageFooterNumberLbl = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterNumberLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFlowLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Include page number at the bottom of every page"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterNumberPositionLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The Position caption is a div rather than a label element, so clicking it does not
            // focus the select that follows.
            this.SimpleLayoutPageFooterNumberPositionLbl = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterNumberPositionLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Position:"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlPageFooterNumberPosition()
        {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            // This tree adds no option elements, so the select renders empty unless items are put
            // into PageFooterNumberPosition before rendering.
            this.PageFooterNumberPosition = @__ctrl;
            @__ctrl.ID = "PageFooterNumberPosition";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterNumberCellSpanLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SimpleLayoutPageFooterNumberCellSpanLbl = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterNumberCellSpanLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Number of Columns to span:"));
            // Same caption text as the image section's span label. Each caption sits in the same
            // box as its own numeric edit.
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx __BuildControlPageFooterNumberCellSpan()
        {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.PageFooterNumberCellSpan = @__ctrl;
            // Ties the numeric edit to the current page before its class and bounds are set, like
            // every nested user control in this tree.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "PageFooterNumberCellSpan";
            @__ctrl.CssClass = "wrSimpleLayoutOptionColSpan";
            // The bounds are decimal literals, giving a column span of at least 1 and at most 999.
            // The image span edit below receives the same pair.
            @__ctrl.MinValue = 1M;
            @__ctrl.MaxValue = 999M;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterImageLegend()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            // Legend captioned Image. It opens the second fieldset, just as the page-number legend
            // opens the first.
            this.SimpleLayoutPageFooterImageLegend = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterImageLegend";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLegend1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Image"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlPageFooterImageCB()
        {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Image checkbox with the same classes as the other two checkboxes. It sits in its own
            // row at the top of the outer option box.
            this.PageFooterImageCB = @__ctrl;
            @__ctrl.ID = "PageFooterImageCB";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "checkbox");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrCheckbox2 wrStandardLayoutGroupCheckbox");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterImageLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            // Carries only wrFlowLabel1, matching the page-number label rather than the main
            // footer label.
            this.SimpleLayoutPageFooterImageLbl = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterImageLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFlowLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Include image at the bottom of every page"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterImagePositionLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SimpleLayoutPageFooterImagePositionLbl = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterImagePositionLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Second Position caption. It is a div, so it is not linked to the image position
            // select.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Position:"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlPageFooterImagePosition()
        {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            // Image position select, also created here with no option elements.
            this.PageFooterImagePosition = @__ctrl;
            @__ctrl.ID = "PageFooterImagePosition";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutPageFooterImageCellSpanLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SimpleLayoutPageFooterImageCellSpanLbl = @__ctrl;
            @__ctrl.ID = "SimpleLayoutPageFooterImageCellSpanLbl";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Number of Columns to span:"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.numericeditctrl_ascx __BuildControlPageFooterImageCellSpan()
        {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.PageFooterImageCellSpan = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "PageFooterImageCellSpan";
            @__ctrl.CssClass = "wrSimpleLayoutOptionColSpan";
            // Same 1 and 999 bounds as the page-number span edit. Changing one pair does not
            // change the other.
            @__ctrl.MinValue = 1M;
            @__ctrl.MaxValue = 999M;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlUploadImageBtn()
        {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            // Image button showing InsertPicture.png. The popup builder places it before the file
            // upload control inside the upload container div.
            this.UploadImageBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UploadImageBtn";
            @__ctrl.CssClass = "wrStandardLayoutUploadBtn";
            @__ctrl.ImageName = "InsertPicture.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.fileuploadctrl_ascx __BuildControlUploadCtrl()
        {
            global::ASP.fileuploadctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.fileuploadctrl_ascx();
            // Stored in UploadCtrl and bound to the page before CssClass and UploadType are set.
            this.UploadCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UploadCtrl";
            @__ctrl.CssClass = "wrStandardLayoutUploadCtrl";
            // Sets the Image member of FileUploadCtrl.FileUploadType; no other upload settings are
            // given here.
            @__ctrl.UploadType = global::WebReports.UI.Controls.FileUploadCtrl.FileUploadType.Image;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlUploadPreview()
        {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.UploadPreview = @__ctrl;
            @__ctrl.ID = "UploadPreview";
            // Starts on the Images/NoPreview.png placeholder with empty alt text. HtmlImage
            // resolves this relative Src against the control's TemplateSourceDirectory when
            // rendering.
            @__ctrl.Src = "Images/NoPreview.png";
            @__ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrStandardLayoutUploadPreview");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPageFooterDetailPopup()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The popup renders hidden through inline display:none, so none of its fieldsets show
            // until that style changes on the page. The data-popup and data-noitem attributes are
            // emitted as plain markup attributes.
            this.PageFooterDetailPopup = @__ctrl;
            @__ctrl.ID = "PageFooterDetailPopup";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrPopupMenu wrSimpleLayoutPopup");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-popup", "1");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-noitem", "1");
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:none;");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the detail wrapper div and the page-number fieldset. The fieldset closes in
            // the literal after the number span edit, and the wrapper closes in the last literal
            // of this method.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		<div class=""wrStandardLayoutGroupItemDetail"">
			<fieldset>
				"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            // Each step follows one pattern: call a builder, add its control, then add the literal
            // that closes or opens the surrounding markup. Changing the order breaks the HTML
            // nesting.
            @__ctrl1 = this.__BuildControlSimpleLayoutPageFooterNumberLegend();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
				<div class=""wrStandardLayoutGroupItemContainer"">
					"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl2;
            @__ctrl2 = this.__BuildControlPageFooterNumberCB();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlSimpleLayoutPageFooterNumberLbl();
            @__parser.AddParsedSubObject(@__ctrl3);
            // Closes the page-number checkbox row, adds a line-break div, and opens the first
            // option box that holds the position caption and select.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
				</div>
				<div class=""wrLineBreak1""></div>
				<div class=""wrSimpleLayoutOptionFirstBox"">
					"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlSimpleLayoutPageFooterNumberPositionLbl();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl5;
            @__ctrl5 = this.__BuildControlPageFooterNumberPosition();
            @__parser.AddParsedSubObject(@__ctrl5);
            // Closes the position box and opens the box for the column span caption and edit.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
				</div>
				<div class=""wrSimpleLayoutOptionOtherBox"">
					"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlSimpleLayoutPageFooterNumberCellSpanLbl();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::ASP.numericeditctrl_ascx @__ctrl7;
            @__ctrl7 = this.__BuildControlPageFooterNumberCellSpan();
            @__parser.AddParsedSubObject(@__ctrl7);
            // Ends the page-number fieldset, adds a line-break div, and opens the image fieldset,
            // whose legend is added next.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
				</div>
			</fieldset>
			<div class=""wrLineBreak1""></div>
			<fieldset>
				"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControlSimpleLayoutPageFooterImageLegend();
            @__parser.AddParsedSubObject(@__ctrl8);
            // Opens an outer first box and, inside it, the image checkbox row. The outer box stays
            // open until after the upload controls, so position, column span and upload all sit
            // inside it while the preview sits beside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
				<div class=""wrSimpleLayoutOptionFirstBox"">
					<div class=""wrStandardLayoutGroupItemContainer"">
						"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl9;
            @__ctrl9 = this.__BuildControlPageFooterImageCB();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.__BuildControlSimpleLayoutPageFooterImageLbl();
            @__parser.AddParsedSubObject(@__ctrl10);
            // Closes the image checkbox row and opens a first box nested in the outer one for the
            // image position.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
					</div>
					<div class=""wrLineBreak1""></div>
					<div class=""wrSimpleLayoutOptionFirstBox"">
						"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.__BuildControlSimpleLayoutPageFooterImagePositionLbl();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl12;
            @__ctrl12 = this.__BuildControlPageFooterImagePosition();
            @__parser.AddParsedSubObject(@__ctrl12);
            // Closes the image position box and opens the box for the image column span, still
            // inside the outer box.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
					</div>
					<div class=""wrSimpleLayoutOptionOtherBox"">
						"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13;
            @__ctrl13 = this.__BuildControlSimpleLayoutPageFooterImageCellSpanLbl();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::ASP.numericeditctrl_ascx @__ctrl14;
            @__ctrl14 = this.__BuildControlPageFooterImageCellSpan();
            @__parser.AddParsedSubObject(@__ctrl14);
            // Closes the span box, adds a line-break div, and opens the upload container for the
            // button and upload control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
					</div>
					<div class=""wrLineBreak1""></div>
					<div class=""wrStandardLayoutUploadContainer"">
						"));
            global::ASP.imagebtn_ascx @__ctrl15;
            @__ctrl15 = this.__BuildControlUploadImageBtn();
            @__parser.AddParsedSubObject(@__ctrl15);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::ASP.fileuploadctrl_ascx @__ctrl16;
            @__ctrl16 = this.__BuildControlUploadCtrl();
            @__parser.AddParsedSubObject(@__ctrl16);
            // Closes the upload container and the outer first box, then opens a plain div with id
            // UploadPreviewContainer. Because it is literal markup, that id renders verbatim,
            // without the naming-container prefix that server control IDs get.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
					</div>
				</div>
				<div id=""UploadPreviewContainer"" class=""wrSimpleLayoutOptionOtherBox wrStandardLayoutUploadPreviewContainer"">
					"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl17;
            @__ctrl17 = this.__BuildControlUploadPreview();
            @__parser.AddParsedSubObject(@__ctrl17);
            // Closes the preview container, the image fieldset and the detail wrapper, leaving the
            // popup div itself to be closed when it renders.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t</fieldset>\r\n\t\t</div>\r\n\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            // Carries the same class as the checkbox rows inside the popup, so the top-level
            // checkbox and label share their row styling.
            @__ctrl.ID = "MainDiv";
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrStandardLayoutGroupItemContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl1;
            // The checkbox, label and popup are added in this order, which is also their rendered
            // HTML order inside the main div.
            @__ctrl1 = this.__BuildControlPageFooterCB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlPageFooterCBLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlPageFooterDetailPopup();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.simplelayoutadvancedpagefooteritemctrl_ascx __ctrl)
        {
            // Disabling view state here also disables it for every child. Checkbox and select
            // values the browser posts back still arrive through post data, but properties set
            // only on the server are not kept between requests.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            // Base setup runs before the main div and all its descendants are attached.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
        #endregion
    }
}

#pragma warning restore 1591
