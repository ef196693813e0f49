/*
 * One schedule filter condition as exchanged over REST: filter text, an operator serialized by
 * enum name, the AndFlag joining flag and the compared values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Web.Script.Serialization;

using WebReports.Api;

namespace WebReports.Rest.Schedules
{
    public class ScheduleFilterItem
    {
        public string FilterText { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public wrFilterOperator Operator { get; set; }

        public bool AndFlag { get; set; }

        public string[] Values { get; set; }

        /// <summary>
        /// This and the two group counters are ignored by both Json.NET and JavaScriptSerializer,
        /// so clients never send or receive them.
        /// </summary>
        [JsonIgnore]
        [ScriptIgnore]
        public bool GroupWithNext { get; set; }

        [JsonIgnore]
        [ScriptIgnore]
        public int GroupStartCnt { get; set; }

        [JsonIgnore]
        [ScriptIgnore]
        public int GroupEndCnt { get; set; }

        public ScheduleFilterItem() { }
        /// <summary>
        /// Copies only the four serialized fields, so the grouping fields keep their defaults. The
        /// Values array reference is shared with the source rather than cloned.
        /// </summary>
        public ScheduleFilterItem(ScheduleFilterItem other)
        {
            FilterText = other.FilterText;
            Operator = other.Operator;
            AndFlag = other.AndFlag;
            Values = other.Values;
        }
    }
}
