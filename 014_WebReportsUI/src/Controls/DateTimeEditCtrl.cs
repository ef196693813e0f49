/*
 * Builds a date, date-time or time editor as server-side HTML each time the page loads. It makes a
 * wrapper div holding either a half-hour time drop-down or a text box with a calendar image, then
 * an inline script that passes the culture's patterns and the initial value to the client-side
 * DateTimeEditCtrl functions. The write-only properties only take effect if set before Page_Load,
 * because RenderControl reads the fields then. PageInfo must be set, since its culture and
 * language dictionary are used throughout. DateTime.MinValue means no value, unless TimeValue has
 * raised isTimeValueSet.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
  public partial class DateTimeEditCtrl : System.Web.UI.UserControl
  {
    private PageInfo pageInfo = null;
    private bool showBorder = true;
    private bool isDisabled = false;
    /// <summary>
    /// DateTime.MinValue is the empty marker: with it the text box renders blank and no SetValue
    /// script is emitted.
    /// </summary>
    private DateTime value = DateTime.MinValue;
    /// <summary>
    /// Tells a midnight TimeValue, which equals DateTime.MinValue exactly, apart from no value at
    /// all.
    /// </summary>
    private bool isTimeValueSet = false;
    private Unit width = Unit.Empty;
    /// <summary>
    /// Expected to be "datetime", "date" or "time"; any other string matches no case, leaves the
    /// style name and format string empty, and takes the text-box layout.
    /// </summary>
    private string type = "date";
    private bool is10pt = false;
    private string cssClass = "";
    private bool mangleEditId = false;
    private bool constrainInput = false;

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new string[] { "DateTimeEditCtrl" }, false);
      // Rendering happens here, so the property setters must run before Page_Load to affect the
      // output.
      RenderControl();
    }

    /*
     * Public properties
     */
    public PageInfo PageInfo
    {
      set { pageInfo = value; }
    }

    public bool ShowBorder
    {
      set { showBorder = value; }
    }

    public bool IsDisabled
    {
      set { isDisabled = value; }
    }

    public string Type
    {
      set { type = value; }
    }

    public Unit Width
    {
      set { width = value; }
    }

    public DateTime Value
    {
      set { this.value = value; }
    }

    public TimeSpan TimeValue
    {
      set {
        // Keeps only hours, minutes and seconds on DateTime.MinValue's date, so 13:30 becomes
        // 13:30:00 on day one of year one, and 00:00 equals DateTime.MinValue.
        this.value = new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, value.Hours, value.Minutes, value.Seconds);
        this.isTimeValueSet = true;
      }
    }

    public bool Is10Pt
    {
      set { is10pt = value; }
    }

    // Allows user to set a particular style
    public string CssClass
    {
      set { cssClass = value; }
    }

    // Gives the control a unique edit id if it is used multiple times for a form.
    public bool MangleEditId
    {
      set { mangleEditId = value; }
    }

    public bool ConstrainInput
    {
      set { constrainInput = value; }
    }

    /*
     * Rendering functions
     */
    public void RenderControl()
    {
      //create div container
      HtmlGenericControl mainWrapperControl = new HtmlGenericControl("div");
      this.Controls.Add(mainWrapperControl);
      mainWrapperControl.ID = "DateTimeEditContainer";
      // ClientID equal to the plain ID means no naming container prefixed it, so a generated
      // prefix keeps several instances on one page from sharing a DOM id.
      if (mainWrapperControl.ID == mainWrapperControl.ClientID)
      {
        mainWrapperControl.ID = string.Format("{0}_DateTimeEditContainer", UIUtilities.GetUniqueIdPrefix());
      } // if
      mainWrapperControl.Attributes.Add("data-datetimeeditcontainer", "");
      string styleClassName = "";
      string formatString = "";
      switch (type)
      {
        case "datetime":
          styleClassName = "wrDateTimeEdit";
          formatString = pageInfo.CultureInfo.DateTimeFormat.FullDateTimePattern;
          break;
        case "date":
          styleClassName = "wrDateEdit";
          formatString = pageInfo.CultureInfo.DateTimeFormat.ShortDatePattern;
          break;
        case "time":
          styleClassName = "wrTimeEdit";
          formatString = pageInfo.CultureInfo.DateTimeFormat.ShortTimePattern;
          break;
      }
      // Suffix "2" picks the 10pt style and "1" the default; a 10pt date editor gets
      // "wrDateEdit2".
      styleClassName += (is10pt ? "2" : "1");
      // add css class to container
      mainWrapperControl.Attributes["class"] = (string.Format("{0} {1} wrInlineContainer", cssClass, styleClassName)).Trim();
      mainWrapperControl.Attributes["runat"] = "server";
      mainWrapperControl.Attributes["data-type"] = type;
      if (!showBorder)
      {
        mainWrapperControl.Style["border"] = "none";
      } // if
      if (width != Unit.Empty)
      {
        mainWrapperControl.Style["width"] = width.ToString();
      } // if
      // time control is handled separately
      if (type == "time")
      {
        ControlLoader loader = new ControlLoader(pageInfo);
        loader.LoadControl("DropDownCtrl");
        DropDownCtrl dropDownCtrl = (DropDownCtrl)loader.UserControl;
        mainWrapperControl.Controls.Add(dropDownCtrl);
        dropDownCtrl.ID = "TimeDropDown";
        dropDownCtrl.CssClass = "wrTimeDropDown";
        dropDownCtrl.Format = DropDownCtrlFormat.Time;
        dropDownCtrl.InputEnabled = true;
        dropDownCtrl.DropDownHeight = new Unit("300px");
        dropDownCtrl.DropDownWidth = new Unit("110px");
        // The tooltip template gets the pattern plus the current time formatted with it as a
        // sample.
        dropDownCtrl.ToolTip = (string.Format(pageInfo.LanguageDict.GetInfo("DateTimeEditCtrl", false).Tooltip, formatString, DateTime.Now.ToString(formatString, pageInfo.InvariantCulture)));
        DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
        // Forty-eight 30-minute steps cover 00:00 to 23:30; each item shows the culture's short
        // time but carries an invariant "HH:mm" value, for example 13:30.
        for (int i = 0; i < 48; i++)
        {
          dropDownCtrl.Items.Add(new DropDownItem(startTime.ToString("t", pageInfo.CultureInfo.DateTimeFormat).ToLower(), startTime.ToString("HH:mm", pageInfo.InvariantCulture).ToLower(), null, null, DropDownItemTemplate.Default));
          startTime = startTime.Add(new TimeSpan(0, 30, 0));
        } // for
        // The flag lets a midnight TimeValue still fill the drop-down and emit data-initialtime
        // "00:00".
        if (value != DateTime.MinValue || isTimeValueSet)
        {
          dropDownCtrl.Text = value.ToString(pageInfo.CultureInfo.DateTimeFormat.ShortTimePattern, System.Globalization.CultureInfo.InvariantCulture).ToLower();
          mainWrapperControl.Attributes.Add("data-initialtime", value.ToString("HH:mm", pageInfo.InvariantCulture).ToLower());
        } // if
      }
      else
      {
        // customize each date time editor
        // create editor wrapper div
        HtmlGenericControl textboxWrapperControl = new HtmlGenericControl("div");
        mainWrapperControl.Controls.Add(textboxWrapperControl);
        textboxWrapperControl.Attributes["class"] = "wrDateTimeTextBoxWrapper";
        // create editor textbox
        HtmlInputText dateTimeTextbox = new HtmlInputText("text");
        textboxWrapperControl.Controls.Add(dateTimeTextbox);
        dateTimeTextbox.ID = "DateTimeEditTB";
        // mangleEditId forces the generated id even when a naming container already made the
        // ClientID distinct.
        if (dateTimeTextbox.ID == dateTimeTextbox.ClientID || mangleEditId)
        {
          dateTimeTextbox.ID = string.Format("{0}_DateTimeEditTB", UIUtilities.GetUniqueIdPrefix());
        } // if
        dateTimeTextbox.Attributes["class"] = string.Format("{0} wrInputText", (is10pt ? "wrDateTimeTextBox2" : "wrDateTimeTextBox1"));
        dateTimeTextbox.Attributes["runat"] = "server";
        dateTimeTextbox.Attributes["title"] = (string.Format(pageInfo.LanguageDict.GetInfo("DateTimeEditCtrl", false).Tooltip, formatString, DateTime.Now.ToString(formatString, pageInfo.InvariantCulture)));
        dateTimeTextbox.Attributes["data-type"] = type;
        dateTimeTextbox.Attributes["onkeypress"] = "Utilities.DateTimeEditCtrl.OnKeypressFn(event);";
        dateTimeTextbox.Attributes["onblur"] = "Utilities.DateTimeEditCtrl.OnBlurFn(event);";
        dateTimeTextbox.Attributes["onfocus"] = "Utilities.DateTimeEditCtrl.OnFocusFn(event);";
        // Only the MinValue marker blanks the box here; isTimeValueSet is not consulted in this
        // branch.
        if (value == DateTime.MinValue)
        {
          dateTimeTextbox.Value = "";
        }
        else
        {
          switch (type)
          {
            case "datetime":
              // The datetime text shows the long date pattern, lowercased, while its tooltip uses
              // the full date-time pattern.
              dateTimeTextbox.Value = value.ToString(pageInfo.CultureInfo.DateTimeFormat.LongDatePattern, System.Globalization.CultureInfo.InvariantCulture).ToLower();
              break;
            case "date":
              dateTimeTextbox.Value = value.ToString(pageInfo.CultureInfo.DateTimeFormat.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture);
              break;
            case "time":
              dateTimeTextbox.Value = value.ToString(pageInfo.CultureInfo.DateTimeFormat.ShortTimePattern, System.Globalization.CultureInfo.InvariantCulture).ToLower();
              break;
          } // switch
        } // if
        // Records the rendered text as the input's starting last value.
        dateTimeTextbox.Attributes["data-lastvalue"] = dateTimeTextbox.Value;
        // create calendar image
        HtmlImage calendarImage = new HtmlImage();
        mainWrapperControl.Controls.Add(calendarImage);
        calendarImage.Src = UIUtilities.GetImageSource("Images/Calendar.png", pageInfo);
        calendarImage.Attributes["onclick"] = "Utilities.DateTimeEditCtrl.ShowPopup(event, this.parentNode);";
        calendarImage.Attributes["class"] = "wrDateTimeButton";
        calendarImage.Attributes["tabindex"] = "9999";
      } // if
      // initialize js control
      HtmlGenericControl scriptBlock = new HtmlGenericControl("script");
      scriptBlock.Attributes["type"] = "text/javascript";
      StringBuilder scriptText = new StringBuilder();
      if (isDisabled)
      {
        // Disabling is done client-side on the wrapper found by its ClientID, and this call is
        // placed first in the script.
        scriptText.AppendFormat("Utilities.DateTimeEditCtrl.SetEnabled(Utilities.FindControl2('{0}', 'div'), false);", mainWrapperControl.ClientID);
      } // if
      // date time format strings passed to the client side control
      var anon = new
      {
        ShortDatePattern = pageInfo.CultureInfo.DateTimeFormat.ShortDatePattern,
        ShortTimePattern = pageInfo.CultureInfo.DateTimeFormat.ShortTimePattern,
        FullDateTimePattern = pageInfo.CultureInfo.DateTimeFormat.FullDateTimePattern,
        ConstrainInput = constrainInput.ToString().ToLower()
      };

      // serialize that data structure to pass to onload
      string serializedObject = Json.Serialize(anon, false, Json.Encoding.None);
      // The script runs OnLoadDateTimeEditCtrl with the serialized patterns after the optional
      // disable call and before any SetValue.
      scriptText.AppendFormat("Utilities.OnLoadDateTimeEditCtrl('{0}', {1});", mainWrapperControl.ClientID, serializedObject);
      if (this.value != DateTime.MinValue || isTimeValueSet)
      {
        // JavaScript Date months run 0 to 11, so the month is lowered by one: March (3) is written
        // as 2.
        scriptText.AppendFormat("Utilities.DateTimeEditCtrl.SetValue(document.getElementById('{0}'), new Date({1}, {2}, {3}, {4}, {5}, {6}, {7}), false);",
          mainWrapperControl.ClientID, value.Year, value.Month - 1, value.Day, value.Hour, value.Minute, value.Second, value.Millisecond);
      } // if
      Literal scriptLiteral = new Literal();
      scriptLiteral.Text = scriptText.ToString();
      scriptBlock.Controls.Add(scriptLiteral);
      mainWrapperControl.Controls.Add(scriptBlock);
    }
    /// <summary>
    /// Looks up the HTML text for a language id in the page's dictionary, so PageInfo must already
    /// be set.
    /// </summary>
    public string LanguageText(string languageId)
    {
      return pageInfo.LanguageDict.GetInfo(languageId, false).Html;
    }
  }
}
