namespace WebReports.UI.Controls
{
  public partial class DateTimePopupCtrl
  {
    protected global::System.Web.UI.HtmlControls.HtmlImage CalPrev;
    protected global::System.Web.UI.HtmlControls.HtmlSelect CalMonthSelect;
    protected global::System.Web.UI.HtmlControls.HtmlSelect CalYearSelect;
    protected global::System.Web.UI.HtmlControls.HtmlImage CalNext;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow CalHeaderRow;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl CalTodayButton;
    protected DropDownCtrl ClockDD;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl CalNowButton;
  }
}
