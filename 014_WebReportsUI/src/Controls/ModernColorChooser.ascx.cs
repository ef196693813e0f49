/*
 * Renders a color chooser in one of three forms, picked in Page_Load from properties a caller sets
 * beforehand: a text-color button, a button showing a custom icon, or a plain swatch, each painted
 * with Value. Size and caller CSS classes are appended to the container afterwards.
 */
using System;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
  public partial class ModernColorChooser : System.Web.UI.UserControl
  {
    public PageInfo PageInfo { private get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new string[] { "ModernColorChooser", "colourpicker" }, false);

      // The container takes this control's own ID, so the caller's ID lands on the rendered
      // container element.
      this.ModernColorChooserContainer.ID = this.ID;

      // IsTextColorPicker takes precedence over ButtonIcon; when neither is set, only the swatch's
      // background color is set from Value.
      if (this.IsTextColorPicker)
      {
        this.ModernColorChooserContainer.Attributes["class"] += " wrModernColorChooserContainerIconBtn";

        this.ModernColorChooserColorDisplay.Visible = false;

        this.ModernColorChooserFontColorButton.Visible = true;

        this.ModernColorChooserCustomIconDiv.Visible = false;

        this.ModernColorChooserFontColorButtonText.Style.Add("color", this.Value);

        this.ModernColorChooserFontColorButtonColorBlock.Style.Add("background-color", this.Value);

      } else if (!string.IsNullOrEmpty(this.ButtonIcon))
      {
        this.ModernColorChooserContainer.Attributes["class"] += " wrModernColorChooserContainerIconBtn";

        this.ModernColorChooserColorDisplay.Visible = false;

        this.ModernColorChooserFontColorButton.Visible = true;

        this.ModernColorChooserFontColorButtonText.Visible = false;

        this.ModernColorChooserCustomIconDiv.Visible = true;
        // The icon path is resolved through GetImageSource with PageInfo, so PageInfo should be
        // set whenever ButtonIcon is used.
        this.ModernColorChooserCustomIconDiv.Style.Add("background-image", UIUtilities.GetImageSource(this.ButtonIcon, PageInfo));

        this.ModernColorChooserFontColorButtonColorBlock.Style.Add("background-color", this.Value);
        
      } else {

        this.ModernColorChooserColorDisplay.Style.Add("background-color", this.Value);

      }

      // Classes are appended with a leading space, so they add to whatever class the container
      // already has.
      if (this.SizeSmall)
      {
        this.ModernColorChooserContainer.Attributes["class"] += " wrModernColorChooserContainerSmall";
      }

      if (!string.IsNullOrEmpty(this.CssClass))
      {
        this.ModernColorChooserContainer.Attributes["class"] += (" " + this.CssClass);
      }
    }

    public string Value { get; set; }

    public string CssClass { get; set; }

    public bool IsTextColorPicker { get; set; }

    public string ButtonIcon { get; set; }

    public bool SizeSmall { get; set; }
  }
}
