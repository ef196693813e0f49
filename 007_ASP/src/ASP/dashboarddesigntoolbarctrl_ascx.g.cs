namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    public class dashboarddesigntoolbarctrl_ascx : global::WebReports.UI.Controls.DashboardDesignToolbarCtrl {
        
        private static bool @__initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public dashboarddesigntoolbarctrl_ascx() {
            this.AppRelativeVirtualPath = "~/DashboardDesignToolbarCtrl.ascx";
            if ((global::ASP.dashboarddesigntoolbarctrl_ascx.@__initialized == false)) {
                global::ASP.dashboarddesigntoolbarctrl_ascx.@__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlReportOptionsBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ReportOptionsBtn = @__ctrl;
            @__ctrl.ID = "ReportOptionsBtn";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("tabindex", "0");
            @__ctrl.Src = "Images/ReportOptions.png";
            @__ctrl.Alt = "";
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbOptionsImg");
            @__attrAccessor.SetAttribute("data-tbtype", "toggle");
            @__attrAccessor.SetAttribute("data-key", "options");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlDashboardSaveReportBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.DashboardSaveReportBtn = @__ctrl;
            @__ctrl.ID = "DashboardSaveReportBtn";
            @__ctrl.Src = "Images/Save.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "save");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlUndoBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.UndoBtn = @__ctrl;
            @__ctrl.ID = "UndoBtn";
            @__ctrl.Src = "Images/Undo.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "undo");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlRedoBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.RedoBtn = @__ctrl;
            @__ctrl.ID = "RedoBtn";
            @__ctrl.Src = "Images/Redo.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "redo");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlFormatCellsBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.FormatCellsBtn = @__ctrl;
            @__ctrl.ID = "FormatCellsBtn";
            @__ctrl.Src = "Images/FormatCells.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "borders");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.dropdownctrl_ascx @__BuildControlFontNameList() {
            global::ASP.dropdownctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.dropdownctrl_ascx();
            this.FontNameList = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FontNameList";
            @__ctrl.DropDownID = "wrFontNameListDD";
            @__ctrl.NoTabIndex = true;
            @__ctrl.CssClass = "wrDashboardDsgnFontName";
            @__ctrl.DropDownWidth = new global::System.Web.UI.WebControls.Unit(280, global::System.Web.UI.WebControls.UnitType.Pixel);
            @__ctrl.DropDownHeight = new global::System.Web.UI.WebControls.Unit(300, global::System.Web.UI.WebControls.UnitType.Pixel);
            @__ctrl.Format = global::WebReports.UI.Controls.DropDownCtrlFormat.FontName;
            @__ctrl.DropDownFontSize = new global::System.Web.UI.WebControls.Unit(10, global::System.Web.UI.WebControls.UnitType.Point);
            @__ctrl.Value = "Arial";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlBoldBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.BoldBtn = @__ctrl;
            @__ctrl.ID = "BoldBtn";
            @__ctrl.Src = "Images/StyleBold.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "toggle");
            @__attrAccessor.SetAttribute("data-key", "bold");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlItalicBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ItalicBtn = @__ctrl;
            @__ctrl.ID = "ItalicBtn";
            @__ctrl.Src = "Images/StyleItalic.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "toggle");
            @__attrAccessor.SetAttribute("data-key", "italic");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlUnderlineBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.UnderlineBtn = @__ctrl;
            @__ctrl.ID = "UnderlineBtn";
            @__ctrl.Src = "Images/StyleUnderline.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "toggle");
            @__attrAccessor.SetAttribute("data-key", "underline");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.colorchooserctrl_ascx @__BuildControlForegroundColorCtrl() {
            global::ASP.colorchooserctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.colorchooserctrl_ascx();
            this.ForegroundColorCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ForegroundColorCtrl";
            @__ctrl.ImgSrc = "Images/ForegroundColor.png";
            @__ctrl.CssClass = "wrDashboardDsgnForegroundColor";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlForegroundColorBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.ForegroundColorBtn = @__ctrl;
            @__ctrl.ID = "ForegroundColorBtn";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnForegroundColorContainer");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.colorchooserctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControlForegroundColorCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.colorchooserctrl_ascx @__BuildControlBackgroundColorCtrl() {
            global::ASP.colorchooserctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.colorchooserctrl_ascx();
            this.BackgroundColorCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "BackgroundColorCtrl";
            @__ctrl.ImgSrc = "Images/BackgroundColor.png";
            @__ctrl.CssClass = "wrDashboardDsgnBackgroundColor";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlBackgroundColorBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.BackgroundColorBtn = @__ctrl;
            @__ctrl.ID = "BackgroundColorBtn";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnBackgroundColorContainer");
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::ASP.colorchooserctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControlBackgroundColorCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.numericeditctrl_ascx @__BuildControlFontSize() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.FontSize = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FontSize";
            @__ctrl.NoTabIndex = true;
            @__ctrl.CssClass = "wrDashboardDsgnFontSize";
            @__ctrl.MinValue = new decimal(new int[] {
                    2,
                    0,
                    0,
                    0});
            @__ctrl.MaxValue = new decimal(new int[] {
                    999,
                    0,
                    0,
                    0});
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlDashboardRoundedEdgesBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.DashboardRoundedEdgesBtn = @__ctrl;
            @__ctrl.ID = "DashboardRoundedEdgesBtn";
            @__ctrl.Src = "Images/RoundedEdges.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("style", "display:none");
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "toggle");
            @__attrAccessor.SetAttribute("data-key", "roundededges");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlAlignTopBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignTopBtn = @__ctrl;
            @__ctrl.ID = "AlignTopBtn";
            @__ctrl.Src = "Images/AlignTop.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "top");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlAlignMiddleBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignMiddleBtn = @__ctrl;
            @__ctrl.ID = "AlignMiddleBtn";
            @__ctrl.Src = "Images/AlignMiddle.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "middle");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlAlignBottomBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignBottomBtn = @__ctrl;
            @__ctrl.ID = "AlignBottomBtn";
            @__ctrl.Src = "Images/AlignBottom.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "bottom");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlAlignLeftBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignLeftBtn = @__ctrl;
            @__ctrl.ID = "AlignLeftBtn";
            @__ctrl.Src = "Images/AlignLeft.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "left");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlAlignCenterBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignCenterBtn = @__ctrl;
            @__ctrl.ID = "AlignCenterBtn";
            @__ctrl.Src = "Images/AlignCenter.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "center");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlAlignRightBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignRightBtn = @__ctrl;
            @__ctrl.ID = "AlignRightBtn";
            @__ctrl.Src = "Images/AlignRight.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "right");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlAlignJustifyBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.AlignJustifyBtn = @__ctrl;
            @__ctrl.ID = "AlignJustifyBtn";
            @__ctrl.Src = "Images/AlignJustify.png";
            @__ctrl.Alt = "";
            global::System.Web.UI.IAttributeAccessor @__attrAccessor;
            @__attrAccessor = ((global::System.Web.UI.IAttributeAccessor)(@__ctrl));
            @__attrAccessor.SetAttribute("class", "wrTbImg wrDashboardDsgnTbImg");
            @__attrAccessor.SetAttribute("data-tbtype", "");
            @__attrAccessor.SetAttribute("data-key", "justify");
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.exportselectctrl_ascx @__BuildControlExportSelectCtrl() {
            global::ASP.exportselectctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.exportselectctrl_ascx();
            this.ExportSelectCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ExportSelectCtrl";
            @__ctrl.PopupMenuId = "wrExportTypeMenu";
            @__ctrl.BoxParent = true;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(global::ASP.dashboarddesigntoolbarctrl_ascx @__ctrl) {
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div id=\"DashboardDesignToolbarContainer\" class=\"wrTbContainer " +
                        "wrDashboardDsgnTbContainer\">\r\n\t<div class=\"wrTbSection wrDashboardDsgnTbSection" +
                        "\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.@__BuildControlReportOptionsBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrTbSection wrDashboardDsgnTbSection\">\r\n\t\t<div c" +
                        "lass=\"wrTbSectionLine wrDashboardDsgnTbSectionLine\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.@__BuildControlDashboardSaveReportBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t\t<div class=\"wrTbSectionLine wrDashboardDsgnTbSectionLine\"" +
                        ">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.@__BuildControlUndoBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl4;
            @__ctrl4 = this.@__BuildControlRedoBtn();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n\t<div class=\"wrTbSection wrDashboardDsgnTbSection\">\r" +
                        "\n\t\t<div class=\"wrTbSectionLine wrDashboardDsgnTbSectionLine\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl5;
            @__ctrl5 = this.@__BuildControlFormatCellsBtn();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrDashboardDsgnFontContainer\">\r\n\t\t\t\t"));
            global::ASP.dropdownctrl_ascx @__ctrl6;
            @__ctrl6 = this.@__BuildControlFontNameList();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t\t<div class=\"wrTbSectionLine wrDashboardDsgnTbSectio" +
                        "nLine\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl7;
            @__ctrl7 = this.@__BuildControlBoldBtn();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl8;
            @__ctrl8 = this.@__BuildControlItalicBtn();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl9;
            @__ctrl9 = this.@__BuildControlUnderlineBtn();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.@__BuildControlForegroundColorBtn();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.@__BuildControlBackgroundColorBtn();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.numericeditctrl_ascx @__ctrl12;
            @__ctrl12 = this.@__BuildControlFontSize();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n\t<div class=\"wrTbSection wrDashboardDsgnTbSection" +
                        "\">\r\n\t\t<div class=\"wrTbSectionLine wrDashboardDsgnTbSectionLine\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl13;
            @__ctrl13 = this.@__BuildControlDashboardRoundedEdgesBtn();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<span data-group=\"1\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl14;
            @__ctrl14 = this.@__BuildControlAlignTopBtn();
            @__parser.AddParsedSubObject(@__ctrl14);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl15;
            @__ctrl15 = this.@__BuildControlAlignMiddleBtn();
            @__parser.AddParsedSubObject(@__ctrl15);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl16;
            @__ctrl16 = this.@__BuildControlAlignBottomBtn();
            @__parser.AddParsedSubObject(@__ctrl16);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</span>\r\n\t\t</div>\r\n\t\t<div class=\"wrTbSectionLine wrDashboardDsgnT" +
                        "bSectionLine\">\r\n\t\t\t<span data-group=\"1\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl17;
            @__ctrl17 = this.@__BuildControlAlignLeftBtn();
            @__parser.AddParsedSubObject(@__ctrl17);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl18;
            @__ctrl18 = this.@__BuildControlAlignCenterBtn();
            @__parser.AddParsedSubObject(@__ctrl18);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl19;
            @__ctrl19 = this.@__BuildControlAlignRightBtn();
            @__parser.AddParsedSubObject(@__ctrl19);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl20;
            @__ctrl20 = this.@__BuildControlAlignJustifyBtn();
            @__parser.AddParsedSubObject(@__ctrl20);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</span>\r\n\t\t</div>\r\n\t</div>\r\n\t<div class=\"wrTbSectio" +
                        "n wrDashboardDsgnTbSection\">\r\n\t\t<div class=\"wrDashboardDsgnTbExecuteCont" +
                        "ainer\">\r\n\t\t\t"));
            global::ASP.exportselectctrl_ascx @__ctrl21;
            @__ctrl21 = this.@__BuildControlExportSelectCtrl();
            @__parser.AddParsedSubObject(@__ctrl21);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n</div>\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
