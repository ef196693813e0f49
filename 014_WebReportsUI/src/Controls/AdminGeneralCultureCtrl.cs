/*
 * Builds the culture part of the admin general settings: date and time formats, number symbols,
 * decimal places, server time zone offset and client time zone name. On page load the dropdowns
 * are filled first, and only then does LoadData select the stored values from SetupData.General,
 * because selection works by finding an existing item by value. The PageInfo setter must run
 * before load, since the setup methods and LoadData read language text and settings through it.
 * LoadCallback does this on the Ajax path: it loads the control, assigns PageInfo, and renders its
 * AdminGeneralCultureSettings element.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
  public class AdminGeneralCultureCtrl : System.Web.UI.UserControl
  {
    private PageInfo pageInfo;

    protected HtmlImage CloseBtn;
    protected HtmlGenericControl AdminGeneralCultureSettings;
    protected HtmlGenericControl AdminGeneralDateFormat;
    protected AdminWrappedInputCtrl DateFormat;
    protected HtmlGenericControl AdminGeneralTimeFormat;
    protected AdminWrappedInputCtrl TimeFormat;
    protected HtmlGenericControl AdminGeneralDateTimeFormat;
    protected AdminWrappedInputCtrl DateTimeFormat;
    protected HtmlGenericControl AdminGeneralDateTimeValues;
    protected HtmlTableCell Td1;
    protected HtmlSelect DateTimeTreatedAs;
    protected HtmlGenericControl AdminGeneralNumericSeparator;
    protected AdminWrappedInputCtrl SeparatorSymbol;
    protected HtmlGenericControl AdminGeneralNumericCurrency;
    protected AdminWrappedInputCtrl CurrencySymbol;
    protected HtmlGenericControl AdminGeneralNumericDecimal;
    protected AdminWrappedInputCtrl DecimalSymbol;
    protected HtmlGenericControl AdminGeneralNumericDecimalPlaces;
    protected NumericEditCtrl DecimalPlaces;
    protected HtmlGenericControl AdminGeneralCurrencyDecimalPlaces;
    protected NumericEditCtrl CurrencyDecimalPlaces;
    protected HtmlGenericControl AdminGeneralApplyGeneralFormatDecimalPlaces;
    protected HtmlSelect ApplyGeneralFormatDecimalPlaces;
    protected HtmlGenericControl AdminGeneralApplyGeneralCurrencyRightAlignment;
    protected HtmlSelect ApplyGeneralCurrencyRightAlignment;
    protected HtmlGenericControl AdminGeneralServerTimeZoneOffset;
    protected NumericEditCtrl ServerTimeZoneOffset;
    protected HtmlGenericControl AdminGeneralTimeZoneName;
    protected HtmlTableCell Td2;
    protected HtmlSelect ClientTimeZoneName;

    protected void Page_Load(object sender, EventArgs e)
    {
      HtmlSelect[] trueFalseSelects = {ApplyGeneralFormatDecimalPlaces, ApplyGeneralCurrencyRightAlignment};
      SetupTrueFalseDD(trueFalseSelects);
      SetupTreatDateTimesAs();
      SetupTimeZoneName();
      LoadData();

      UIUtilities.RegisterJavascriptResource(this, new string[] {"AdminGeneralCultureCtrl"}, false);
    }

    public void LoadData()
    {
      General general = pageInfo.SetupData.General;
      DateFormat.Value = general.DateFormat;
      TimeFormat.Value = general.TimeFormat;
      DateTimeFormat.Value = general.DateTimeFormat;
      SetDropdownValue(DateTimeTreatedAs, general.DateTimeTreatedAs.ToString());
      SeparatorSymbol.Value = general.SeparatorSymbol;
      CurrencySymbol.Value = general.CurrencySymbol;
      DecimalSymbol.Value = general.DecimalSymbol;
      DecimalPlaces.Value = general.DecimalPlaces;
      // A negative stored currency decimal count is shown as 0; for example, -1 becomes 0 while 2
      // stays 2.
      CurrencyDecimalPlaces.Value = (decimal) ((general.CurrencyDecimalPlaces >= 0) ? general.CurrencyDecimalPlaces : 0);
      // The booleans are lower-cased to match the "true" and "false" item values, because
      // bool.ToString gives "True" or "False".
      SetDropdownValue(ApplyGeneralFormatDecimalPlaces, general.ApplyGeneralFormatDecimalPlaces.ToString().ToLower());
      SetDropdownValue(ApplyGeneralCurrencyRightAlignment, general.ApplyGeneralCurrencyRightAlignment.ToString().ToLower());
      ServerTimeZoneOffset.Value = general.ServerTimeZoneOffset;
      SetTimeZoneDropDown(this.ClientTimeZoneName, general.ClientTimeZoneName);
    }

    // If the passed in time zone name is not a valid option, select the local time zone instead
    private void SetTimeZoneDropDown(HtmlSelect dd, string timeZoneName) {
      // The fallback Id is not checked itself, so if it is not listed either, SetDropdownValue
      // selects nothing.
      if(dd.Items.FindByValue(timeZoneName)==null) {
        timeZoneName = LanvalinTime.LocalDateTimeZone.Id;
      }
      SetDropdownValue(dd, timeZoneName);
    }

    #region Setup DropDowns and Lists

    /// <summary>
    /// When no item has the given value, this call selects nothing.
    /// </summary>
    private void SetDropdownValue(HtmlSelect dd, string value)
    {
      ListItem item = dd.Items.FindByValue(value);
      if(item!=null) {
        item.Selected = true;
      }
    }

    private string GetDropdownValue(HtmlSelect dd)
    {
      return dd.Items[dd.SelectedIndex].Value;
    }

    private ListItem GetListItem(string langId, string engId)
    {
      return GetListItem(langId, engId, false, true);
    }
    /// <summary>
    /// With getLang set, langId is a language key: its Html becomes the visible text and its
    /// Tooltip the title. Without it, langId is used as the text directly. engId is always the item
    /// value, which is what LoadData matches on.
    /// </summary>
    private ListItem GetListItem(string langId, string engId, bool setSelected, bool getLang = true)
    {
      ListItem li = null;
      if(getLang) {
        LanguageInfo langInfo = pageInfo.LanguageDict.GetInfo(langId);
        li = new ListItem(langInfo.Html, engId);
        li.Attributes["Title"] = langInfo.Tooltip;
      } else {
        li = new ListItem(langId, engId);
      }
      li.Selected = setSelected;
      return li;
    }

    private void SetupTrueFalseDD(HtmlSelect[] selects)
    {
      foreach(HtmlSelect select in selects) {
        // Items are cleared first, so running the setup again does not duplicate the True and
        // False options.
        select.Items.Clear();
        select.Items.Add(GetListItem("True", "true"));
        select.Items.Add(GetListItem("False", "false"));
      }
    }

    private void SetupTreatDateTimesAs()
    {
      DateTimeTreatedAs.Items.Add(GetListItem("AdminGeneralDate", "Date"));
      DateTimeTreatedAs.Items.Add(GetListItem("AdminGeneralDateTime", "DateTime"));
    }

    private void SetupTimeZoneName() {
      // A blank first entry is placed ahead of the sorted zone names.
      ClientTimeZoneName.Items.Add(new ListItem { Value = null, Text = ""});
      SortedDictionary<string, string> sorted = GetTranslatedTZNames(pageInfo);
      foreach(String name in sorted.Keys) {
        ClientTimeZoneName.Items.Add(this.GetListItem(name, sorted[name], false, false));
      }

    }

    /// <summary>
    /// Maps each zone's display text to its raw name. The display text is the translation when the
    /// language dictionary holds the zone name, and otherwise the raw name. Because the dictionary
    /// is sorted, the dropdown is ordered alphabetically by display text. Two zones with the same
    /// display text would make Add throw ArgumentException.
    /// </summary>
    public static SortedDictionary<string, string> GetTranslatedTZNames(PageInfo pageInfo) {
      SortedDictionary<string, string> result = new SortedDictionary<string, string>();

      foreach(string timeZoneName in LanvalinTime.TimeZoneNames) {
        result.Add(pageInfo.LanguageDict.ContainsKey(timeZoneName) ? pageInfo.LanguageDict.GetInfo(timeZoneName).Html : timeZoneName, timeZoneName);
      }
      return result;
    }

    #endregion Setup DropDowns and Lists

    ////////////////////////////////////////////////////////////
    // Public Properties

    public PageInfo PageInfo
    {
      // The same PageInfo is passed to the three numeric editors along with this control.
      set {
        this.pageInfo = value;
        DecimalPlaces.PageInfo = value;
        CurrencyDecimalPlaces.PageInfo = value;
        ServerTimeZoneOffset.PageInfo = value;
      }
    }

    /// <summary>
    /// A static Ajax entry point that takes PageInfo from the session. The cast relies on
    /// ControlLoader having loaded this control type under that name.
    /// </summary>
    [AjaxMethod()]
    public static ResponseContent LoadCallback()
    {
      PageInfo pageInfo = SessionVar.GetPageInfo();
      ControlLoader controlLoader = new ControlLoader(pageInfo);
      controlLoader.LoadControl("AdminGeneralCultureCtrl");
      ((AdminGeneralCultureCtrl) controlLoader.UserControl).PageInfo = pageInfo;
      return controlLoader.Render("AdminGeneralCultureSettings", "TreeCulture");
    }

  }

}
