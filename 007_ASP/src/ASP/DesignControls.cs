using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>The compiled ColorPickerCtrl: its base builds its markup in code.</summary>
    public class colorpickerctrl_ascx : global::WebReports.UI.Controls.ColorPickerCtrl
    {
        public colorpickerctrl_ascx() { this.AppRelativeVirtualPath = "~/ColorPickerCtrl.ascx"; }
    }

    /// <summary>The compiled SectionShadingCtrl, built from its markup (SectionShadingCtrl.ascx): the shading grid and its add button.</summary>
    public class sectionshadingctrl_ascx : global::WebReports.UI.Controls.SectionShadingCtrl
    {
        public sectionshadingctrl_ascx() { this.AppRelativeVirtualPath = "~/SectionShadingCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.EnableViewState = false;
            this.MainDiv = AdminMarkup.Tag("div", "MainDiv");
            this.ShadingGrid = AdminMarkup.Ctrl<gridctrl_ascx>(this, "ShadingGrid");
            this.ShadingGrid.DefaultRowHeight = 18;
            this.GridAddRowBtn = AdminMarkup.Ctrl<imagebtn_ascx>(this, "GridAddRowBtn");
            this.GridAddRowBtn.ImageName = "Add2.png";
            AdminMarkup.Add(this.MainDiv, "<div class=\"wrShadingContainer\"><div style=\"position:absolute; top:0; bottom:22px; left:0; right:0;\">", this.ShadingGrid,
                "</div><div style=\"position:absolute; bottom:0; left:0; right:0;\">", this.GridAddRowBtn, "</div></div>");
            AdminMarkup.Add(this, this.MainDiv);
        }
    }

    /// <summary>
    /// The compiled DesignToolbarCtrl. The compiled class shipped for it (designtoolbarctrl_ascx.cs) is of an older
    /// toolbar whose buttons differ in kind and name from the code-behind's; this one builds the code-behind's
    /// controls in their order, in the toolbar's div: buttons (named by their language id) and the child controls.
    /// </summary>
    public class designtoolbarctrl_ascx : global::WebReports.UI.Controls.DesignToolbarCtrl
    {
        public designtoolbarctrl_ascx() { this.AppRelativeVirtualPath = "~/DesignToolbarCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            HtmlGenericControl bar = AdminMarkup.Tag("div", "DesignToolbar", null, "wrDesignToolbar");
            foreach (FieldInfo field in typeof(global::WebReports.UI.Controls.DesignToolbarCtrl).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!typeof(Control).IsAssignableFrom(field.FieldType))
                    continue;
                System.Type compiled = typeof(AdminMarkup).Assembly.GetType("ASP." + field.FieldType.Name.ToLowerInvariant() + "_ascx");
                Control ctrl = (Control)System.Activator.CreateInstance(compiled ?? field.FieldType);
                if (ctrl is UserControl)
                    ((UserControl)ctrl).InitializeAsUserControl(this.Page);
                ctrl.ID = field.Name;
                HtmlGenericControl button = ctrl as HtmlGenericControl;
                if (button != null)
                {
                    button.TagName = "div";
                    button.Attributes["class"] = "wrToolbarButton";
                    button.Attributes["data-languageid"] = field.Name;
                }
                field.SetValue(this, ctrl);
                bar.Controls.Add(ctrl);
            }
            this.Controls.Add(bar);
        }
    }

    /// <summary>The compiled ModernColorChooser: its colour display, its font colour button (text and colour block), custom icon and delete button.</summary>
    public class moderncolorchooser_ascx : global::WebReports.UI.Controls.ModernColorChooser
    {
        public moderncolorchooser_ascx() { this.AppRelativeVirtualPath = "~/ModernColorChooser.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.ModernColorChooserContainer = AdminMarkup.Tag("div", "ModernColorChooserContainer", null, "wrModernColorChooserContainer");
            this.ModernColorChooserColorDisplay = AdminMarkup.Tag("div", "ModernColorChooserColorDisplay", null, "wrModernColorChooserColorDisplay");
            this.ModernColorChooserFontColorButton = AdminMarkup.Tag("div", "ModernColorChooserFontColorButton", null, "wrModernColorChooserFontColorButton");
            this.ModernColorChooserFontColorButton.Visible = false;
            this.ModernColorChooserFontColorButtonText = AdminMarkup.Tag("span", "ModernColorChooserFontColorButtonText", "A", "wrModernColorChooserFontColorButtonText");
            this.ModernColorChooserCustomIconDiv = AdminMarkup.Tag("div", "ModernColorChooserCustomIconDiv", null, "wrModernColorChooserCustomIconDiv");
            this.ModernColorChooserFontColorButtonColorBlock = AdminMarkup.Tag("div", "ModernColorChooserFontColorButtonColorBlock", null, "wrModernColorChooserFontColorButtonColorBlock");
            this.ModernColorChooserDeleteButton = new HtmlButton { ID = "ModernColorChooserDeleteButton" };
            this.ModernColorChooserDeleteButton.Attributes["class"] = "wrModernColorChooserDeleteButton";
            AdminMarkup.Add(this.ModernColorChooserFontColorButton, this.ModernColorChooserFontColorButtonText, this.ModernColorChooserCustomIconDiv, this.ModernColorChooserFontColorButtonColorBlock);
            AdminMarkup.Add(this.ModernColorChooserContainer, this.ModernColorChooserColorDisplay, this.ModernColorChooserFontColorButton, this.ModernColorChooserDeleteButton);
            AdminMarkup.Add(this, this.ModernColorChooserContainer);
        }
    }

    // The advanced designer's dialogs whose markup is lost: one server control per field their code-behind declares
    // (see AdminMarkup.Fields), which their code fills.
    public class cellformatctrl_ascx : global::WebReports.UI.Controls.CellFormatCtrl
    {
        public cellformatctrl_ascx() { this.AppRelativeVirtualPath = "~/CellFormatCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.CellFormatCtrl)); }
    }

    public class designgroupctrl_ascx : global::WebReports.UI.Controls.DesignGroupCtrl
    {
        public designgroupctrl_ascx() { this.AppRelativeVirtualPath = "~/DesignGroupCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.DesignGroupCtrl)); }
    }

    public class breakselectctrl_ascx : global::WebReports.UI.Controls.BreakSelectCtrl
    {
        public breakselectctrl_ascx() { this.AppRelativeVirtualPath = "~/BreakSelectCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.BreakSelectCtrl)); }
    }

    public class columnselectctrl_ascx : global::WebReports.UI.Controls.ColumnSelectCtrl
    {
        public columnselectctrl_ascx() { this.AppRelativeVirtualPath = "~/ColumnSelectCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ColumnSelectCtrl)); }
    }

    public class rowheightdialog_ascx : global::WebReports.UI.Controls.RowHeightDialog
    {
        public rowheightdialog_ascx() { this.AppRelativeVirtualPath = "~/RowHeightDialog.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.RowHeightDialog)); }
    }

    public class columnwidthdialog_ascx : global::WebReports.UI.Controls.ColumnWidthDialog
    {
        public columnwidthdialog_ascx() { this.AppRelativeVirtualPath = "~/ColumnWidthDialog.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ColumnWidthDialog)); }
    }

    public class dataformatdialog_ascx : global::WebReports.UI.Controls.DataFormatDialog
    {
        public dataformatdialog_ascx() { this.AppRelativeVirtualPath = "~/DataFormatDialog.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.DataFormatDialog)); }
    }

    public class columninfodialog_ascx : global::WebReports.UI.Controls.ColumnInfoDialog
    {
        public columninfodialog_ascx() { this.AppRelativeVirtualPath = "~/ColumnInfoDialog.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ColumnInfoDialog)); }
    }

    public class reporteventctrl_ascx : global::WebReports.UI.Controls.ReportEventCtrl
    {
        public reporteventctrl_ascx() { this.AppRelativeVirtualPath = "~/ReportEventCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ReportEventCtrl)); }
    }

    public class reportdebugpackagectrl_ascx : global::WebReports.UI.Controls.ReportDebugPackageCtrl
    {
        public reportdebugpackagectrl_ascx() { this.AppRelativeVirtualPath = "~/ReportDebugPackageCtrl.ascx"; }
        protected override void FrameworkInitialize() { base.FrameworkInitialize(); AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.ReportDebugPackageCtrl)); }
    }

}
