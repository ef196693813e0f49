/*
 * Builds the server side of the Chart Wizard's Appearance tab. The PageInfo setter stores the
 * session info and passes it on to the color theme chooser. Page_Load then registers the tab's
 * client scripts, fills its controls through LoadData and attaches a help key. PageInfo must be
 * set before Page_Load runs, because LoadData reads every dropdown label through
 * pageInfo.LanguageDict and would otherwise dereference null.
 */
using System;
using System.Web.UI;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Charts;
using WebReports.Api.Theme;
using WebReports.UI.Client;

namespace WebReports.UI.Controls {

  /// <summary>
  ///  Control for displaying the chart Appearance options in the Chart Wizard 
  /// </summary>
  public partial class ChartAppearanceCtrl : UserControl {
    /// <summary>
    /// Set only through the PageInfo setter; LoadData reads it to look up localized option text.
    /// </summary>
    private PageInfo pageInfo;

    /// <summary>
    ///  PageInfo passed in from ChartWizardCtrl
    /// </summary>
    public PageInfo PageInfo { set { pageInfo = value; ChartWizardColorThemeChooser.PageInfo = pageInfo; } }


    /// <summary>
    ///  Load function for ChartAppearanceCtrl
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e) {
      // Script resources are named by string; besides this control's own script, they cover the
      // list editor, the conditional format dialogs and the font dropdown.
      UIUtilities.RegisterJavascriptResource(this, new string[] { "EditableListCtrl", "ChartAppearanceCtrl", "ConditionalWidgetFormatDialog", "ConditionalMapDropPinFormatDialog", "ConditionalChartFormatDialog", "FontDropDownCtrl" });
      LoadData();
      UIExtentions.AddHelpKey(this, "tabChartAppearance");
    }


    /// <summary>
    ///  Loads data for the control
    /// </summary>
    private void LoadData() {
      // Limits the chooser to chart themes and also lets it offer custom colors.
      ChartWizardColorThemeChooser.ThemeType = ReportTheme.ReportThemeType.Chart;
      ChartWizardColorThemeChooser.IncludeCustomColors = true;
      ChartWizardColorThemeChooser.Value = "-2";

      // Add items to the dropdowns
      ChartWizardPointLabelsSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardPointLabelsNone").Html,
                                                                                       ChartPointLabelsDisplayType.None.ToString()));
      // Each option's value is the enum member's name from ToString, for example
      // "ValuesWithoutPercent", so a posted selection can be matched back to a
      // ChartPointLabelsDisplayType by name. Each display text is the HTML form of a language
      // dictionary entry.
      ChartWizardPointLabelsSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardPointLabelsDataValues").Html,
                                                                                       ChartPointLabelsDisplayType.ValuesWithoutPercent.ToString()));
      ChartWizardPointLabelsSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardPointLabelsPercent").Html,
                                                                                       ChartPointLabelsDisplayType.PercentWithoutValues.ToString()));
      ChartWizardPointLabelsSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardPointLabelsDataLabels").Html,
                                                                                       ChartPointLabelsDisplayType.DataLabels.ToString()));
      // Five point-label options are added in all, in this order, starting with None.
      ChartWizardPointLabelsSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardPointLabelsDataLabelsAndValues").Html,
                                                                                       ChartPointLabelsDisplayType.DataLabelsAndValues.ToString()));

      // Unlike the point-label options, the legend values are the fixed literals "No", "Right" and
      // "Bottom", so any code that reads the selection must match these exact strings.
      ChartWizardLegendTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardLegendNoLbl").Html, "No"));
      ChartWizardLegendTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardLegendRightLbl").Html, "Right"));
      ChartWizardLegendTypeSelect.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ChartWizardLegendBottomLbl").Html, "Bottom"));

      // Set labels for input elements
      ChartWizardIs3DLbl.Attributes["for"] = ChartWizardIs3DCB.ClientID;
      // The "for" attributes use ClientID rather than the server ID, because ClientID is the id
      // the checkbox actually has in the rendered HTML, so clicking the label toggles the right
      // checkbox.
      ChartUseScroll.Attributes["for"] = ChartWizardUseScrollCB.ClientID;
    }
  }
}
