using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>The filter dialog's answer beside its html: a custom window's size and the report's filters as a run's filter string.</summary>
    public class ReportFiltersCallbackData
    {
        public bool IsCustomWindow;
        public int Height;
        public int Width;
        public string FilterString;
        public bool AllowExecuteNewFilters;

        public ReportFiltersCallbackData(PageInfo pageInfo, bool isCustomWindow, int height, int width, string filterString)
        {
            IsCustomWindow = isCustomWindow;
            Height = height;
            Width = width;
            FilterString = filterString;
            AllowExecuteNewFilters = pageInfo.SetupData.General.AllowExecuteNewFilters;
        }
    }

    /// <summary>The filter grids' column places (as the standard tab numbers them).</summary>
    public enum ReportFiltersTableLocation { Title = 1, FilterBy = 2 }
}
