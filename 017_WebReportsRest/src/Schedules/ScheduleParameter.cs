/*
 * Schedule parameter value, with its display text and the ids of the reports it applies to.
 */
using System.Collections.Generic;
using System.Linq;

namespace WebReports.Rest.Schedules
{
    public class ScheduleParameter
    {
        public string Id { get; set; }

        public string Value { get; set; }

        public string DisplayValue { get; set; }

        public List<int> Reports { get; set; }

        public ScheduleParameter()
        {
            Reports = new List<int>();
        }

        /// <summary>
        /// Builds a new Reports list with the same ids, so later edits to either list do not affect
        /// the other. This constructor does not chain to the default one, so Reports stays null
        /// when the source's Reports is null.
        /// </summary>
        public ScheduleParameter(ScheduleParameter other)
        {
            Id = other.Id;
            Value = other.Value;
            DisplayValue = other.DisplayValue;
            if (other.Reports != null)
            {
                Reports = other.Reports.Select(item => item).ToList();
            }
        }
    }
}
