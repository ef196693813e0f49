/*
 * Pairs grid markup with an error message for a reload reply; the constructor just stores both.
 */
#region Use directives


#endregion

namespace WebReports.UI.Controls
{
    public class ScheduleReportManagerReloadCallbackData
    {
        public string gridHtml;
        public string errorMsg;

        public ScheduleReportManagerReloadCallbackData(string gridHtml, string errorMsg)
        {
            this.gridHtml = gridHtml;
            this.errorMsg = errorMsg;
        }
    }
}
