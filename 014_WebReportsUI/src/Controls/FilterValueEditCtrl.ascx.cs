/*
 * Builds the filter value editor entirely in code, with no markup, inside one container div. The
 * container holds three hidden sections: a single EditCtrl, a pair of EditCtrls, and a multi-value
 * area made of an EditCtrl, an add button and a list area with its own edit button. Every section
 * starts with display none, and nothing here chooses which section becomes visible. Each
 * RenderControl call clears and rebuilds the tree, so repeated calls replace the children instead
 * of piling them up. The property setters only affect output when they are called before Page_Load
 * or an explicit RenderControl call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
  /// <summary>
  /// Edit control that supports three types of entry: single value, two values, and a list of values. 
  /// </summary>
  public class FilterValueEditCtrl : CustomUserControl
  {
    #region Private Fields

    private PageInfo pageInfo;
    private string cssClass;
    /// <summary>
    /// These defaults apply when the host never calls the matching setter: the data dropdown button
    /// is shown and inner borders are hidden.
    /// </summary>
    private bool showDataDropdownBtn = true;
    private bool mangleEditIds;
    private bool hideBorder = true;
    private bool constrainInput = true;
    private ControlCollection parentControls;

    #endregion

    #region Protected Methods

    protected void Page_Load(object sender, EventArgs e)
    {
      RenderControl();
    }

    #endregion

    #region Public Properties

    public PageInfo PageInfo { set { pageInfo = value; } }
    public string CssClass { set { cssClass = value; } }
    public bool ShowDataDropdownBtn { set { showDataDropdownBtn = value; } }
    public bool MangleEditIds { set { mangleEditIds = value; } }
    public bool HideBorder { set { hideBorder = value; } }
    public bool ConstrainInput { set { constrainInput = value; } }

    #endregion

    #region Public Methods

    public void RenderControl()
    {
      RenderControl(true);
    }

    /// <summary>
    /// With renderChildren false, only the container tree is built. The script is not registered
    /// and the nested EditCtrls are not asked to render themselves.
    /// </summary>
    protected override void RenderControl(bool renderChildren)
    {
      if (renderChildren)
        UIUtilities.RegisterJavascriptResource(this, new string[] { "FilterValueEditCtrl" });

      // Clearing first keeps a second call from adding a second container beside the first.
      Controls.Clear();

      HtmlGenericControl MainDiv = new HtmlGenericControl("div");
      Controls.Add(MainDiv);
      MainDiv.ID = ID;
      // A supplied class is added in front of the default container class rather than replacing
      // it.
      MainDiv.Attributes["class"] = cssClass != null ? cssClass + " wrFilterValueCtrlContainer" : "wrFilterValueCtrlContainer";
      // Remembers the container's child collection from the most recent build.
      parentControls = MainDiv.Controls;

      HtmlGenericControl OneValueDiv = new HtmlGenericControl("div");
      MainDiv.Controls.Add(OneValueDiv);
      OneValueDiv.ID = "OneValueContainer";
      OneValueDiv.Style["display"] = "none";

      EditCtrl OneValueCtrl = new EditCtrl();
      OneValueDiv.Controls.Add(OneValueCtrl);
      OneValueCtrl.Id = "EditCtrl";
      OneValueCtrl.PageInfo = pageInfo;
      OneValueCtrl.HideBorder = hideBorder;
      OneValueCtrl.ShowDataDropdownBtn = showDataDropdownBtn;
      // Each nested editor gets MangleEditIds set to true on its own, whatever was passed through
      // the MangleEditIds property.
      OneValueCtrl.MangleEditIds = true;

      HtmlGenericControl TwoValuesDiv = new HtmlGenericControl("div");
      MainDiv.Controls.Add(TwoValuesDiv);
      TwoValuesDiv.ID = "TwoValuesContainer";
      TwoValuesDiv.Style["display"] = "none";

      EditCtrl TwoValuesCtrl1 = new EditCtrl();
      TwoValuesDiv.Controls.Add(TwoValuesCtrl1);
      TwoValuesCtrl1.Id = "EditCtrl1";
      TwoValuesCtrl1.PageInfo = pageInfo;
      TwoValuesCtrl1.HideBorder = hideBorder;
      // The top and bottom classes tell the two stacked editors of the range section apart.
      TwoValuesCtrl1.CssClass = "wrFilterValueTopContainer";
      TwoValuesCtrl1.ShowDataDropdownBtn = showDataDropdownBtn;
      TwoValuesCtrl1.MangleEditIds = true;

      EditCtrl TwoValuesCtrl2 = new EditCtrl();
      TwoValuesDiv.Controls.Add(TwoValuesCtrl2);
      TwoValuesCtrl2.Id = "EditCtrl2";
      TwoValuesCtrl2.PageInfo = pageInfo;
      TwoValuesCtrl2.HideBorder = hideBorder;
      TwoValuesCtrl2.CssClass = "wrFilterValueBottomContainer";
      TwoValuesCtrl2.ShowDataDropdownBtn = showDataDropdownBtn;
      TwoValuesCtrl2.MangleEditIds = true;

      HtmlGenericControl MultiValuesDiv = new HtmlGenericControl("div");
      MainDiv.Controls.Add(MultiValuesDiv);
      MultiValuesDiv.ID = "MultiValuesContainer";
      MultiValuesDiv.Style["display"] = "none";

      // With borders shown, the border is drawn by the multi-value section's class rather than by
      // its inner editor, which always hides its own border below.
      if (!hideBorder)
        MultiValuesDiv.Attributes["class"] = "wrFilterValueMultiContainer";

      EditCtrl MultiValuesCtrl = new EditCtrl();
      MultiValuesDiv.Controls.Add(MultiValuesCtrl);
      MultiValuesCtrl.Id = "EditCtrl";
      MultiValuesCtrl.PageInfo = pageInfo;
      MultiValuesCtrl.HideBorder = true;
      MultiValuesCtrl.CssClass = "wrFilterValueTopContainer";
      MultiValuesCtrl.ShowDataDropdownBtn = showDataDropdownBtn;
      MultiValuesCtrl.MangleEditIds = true;

      HtmlGenericControl MultiEditAddValueDiv = new HtmlGenericControl("div");
      MultiValuesDiv.Controls.Add(MultiEditAddValueDiv);
      MultiEditAddValueDiv.Attributes["class"] = "wrFilterValueMultiAddBtnContainer";
      MultiEditAddValueDiv.Attributes["runat"] = "server";

      HtmlImage MultiEditAddValueImg = new HtmlImage();
      MultiEditAddValueDiv.Controls.Add(MultiEditAddValueImg);
      MultiEditAddValueImg.ID = "MultiValueAddBtn";
      // Both button images resolve their paths through UIUtilities with pageInfo, so PageInfo is
      // needed before rendering.
      MultiEditAddValueImg.Src = UIUtilities.GetImageSource("Images/ArrowDown.png", pageInfo);
      MultiEditAddValueImg.Attributes["class"] = "wrFilterValueMultiAddBtn";
      MultiEditAddValueImg.Attributes["runat"] = "server";

      HtmlGenericControl MultiValueAreaDiv = new HtmlGenericControl("div");
      MultiValuesDiv.Controls.Add(MultiValueAreaDiv);
      MultiValueAreaDiv.ID = "MultiValueArea";
      MultiValueAreaDiv.Attributes["class"] = "wrFilterValueBottomContainer";
      MultiValueAreaDiv.Attributes["runat"] = "server";

      HtmlGenericControl MultiValueAreaInputDiv = new HtmlGenericControl("div");
      MultiValueAreaDiv.Controls.Add(MultiValueAreaInputDiv);
      MultiValueAreaInputDiv.ID = "MultiValueAreaInputDiv";
      MultiValueAreaInputDiv.Attributes["class"] = "wrFilterValueMultiArea";
      MultiValueAreaInputDiv.Attributes["runat"] = "server";

      HtmlImage MultiValueBtn = new HtmlImage();
      MultiValueAreaDiv.Controls.Add(MultiValueBtn);
      MultiValueBtn.ID = "MultiValueEditBtn";
      MultiValueBtn.Attributes["class"] = "wrFilterValueMultiEditImgBtn";
      MultiValueBtn.Src = UIUtilities.GetImageSource("Images/DropDownArrow2.png", pageInfo);
      MultiValueBtn.Attributes["runat"] = "server";

      // The nested editors render only after all containers are in place, so each one renders
      // already attached inside its section.
      if (renderChildren)
      {
        OneValueCtrl.RenderControl();
        TwoValuesCtrl1.RenderControl();
        TwoValuesCtrl2.RenderControl();
        MultiValuesCtrl.RenderControl();
      }
    }

    #endregion
  }
}
