/*
 * Filter item extended with the ids of the reports it applies to. Reports starts as an empty list
 * rather than null.
 */
using System.Collections.Generic;


namespace WebReports.Rest.Schedules
{
    public class ScheduleFilterValue : ScheduleFilterItem
    {
        public List<int> Reports { get; set; }

        public ScheduleFilterValue()
        {
            Reports = new List<int>();
        }
    }
}
