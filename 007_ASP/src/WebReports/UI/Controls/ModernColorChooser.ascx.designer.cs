namespace WebReports.UI.Controls
{
    public partial class ModernColorChooser
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserContainer;

        protected global::System.Web.UI.HtmlControls.HtmlInputText ModernColorChooserColorInput;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserColorDisplay;
    }
}
