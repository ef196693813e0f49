/*
 * Implements WEEK: a null argument yields null. Otherwise the week of the year comes from the
 * current culture's calendar, with weeks starting on Sunday and week 1 being the week that holds
 * January 1.
 */
using System;
using System.Data;
using System.Data.Common;

namespace SqlFunctions
{
    class WeekFunction : ArgumentCheckedFunctionBase
    {
        public WeekFunction()
            : base("WEEK", 11, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            FlexibleDateTime date = ArgumentCheckedFunctionBase.SharedMarker.ToDateValue(args[0], new FlexibleDateTime());
            return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.GetDateTime(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday);
        }
    }
}
