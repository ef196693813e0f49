/*
 * Filter tree node whose Group list nests further elements, alongside an optional single Filter
 * item.
 */
using System.Collections.Generic;

namespace WebReports.Rest.Schedules
{
    public class ScheduleFilterElement
    {
        public List<ScheduleFilterElement> Group { get; set; }
        public ScheduleFilterItem Filter { get; set; }
    }
}
