namespace WebReports.UI.Controls
{
  public partial class ModernColorChooser
  {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserContainer;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserColorDisplay;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserFontColorButton;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserFontColorButtonText;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserCustomIconDiv;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ModernColorChooserFontColorButtonColorBlock;
    protected global::System.Web.UI.HtmlControls.HtmlButton ModernColorChooserDeleteButton;
  }
}
