/*
 * Defines relative date-range literals, a name-to-type lookup for SQL functions, a base for
 * provider options, and a wrapper that forwards session calls. Each range class returns its
 * keyword from LiteralName and computes RangeStart and RangeEnd the same way. It takes a fresh
 * FlexibleDateTime, shifts it by days, months or years, and rebuilds it at midnight on a day,
 * month or year boundary. It then formats that value through options.GetParameterTypeMap() into a
 * DATETIME SqlValueExpression, and the N-variants read the inherited offset as their count.
 * FunctionTypeRegistry fills its table once under a lock and hands unknown names to TypeResolver,
 * while ProviderOptionsBase picks an option builder by key and falls back to
 * ProviderSetup.OptionBuilder.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Bounds the quarter before the one that holds the base value. The start is the first month of
    /// that earlier quarter and the end is the first month of the current quarter, both on day 1 at
    /// midnight, so the bounds are three months apart.
    /// </summary>
    internal sealed class LastQuarterRange : DateLiteral
    {
        public LastQuarterRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "LAST_QUARTER";
        }

        /// <summary>
        /// (m - 1) % 3 is the month's position inside its quarter, 0 to 2 for months 1 to 12.
        /// Stepping back by that position plus three more reaches the previous quarter's first
        /// month. For GetMonth() = 8: (7 % 3) + 3 = 4, so AddMonths(-4) gives month 4, and the
        /// rebuild yields day 1 of month 4.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // AddMonths is called for its effect on utilTime, and the year is read only
            // afterwards. A shift from month 2 back by (1 + 3) = 4 therefore lands in month 10 of
            // the previous year, not in a month of the base year.
            utilTime.AddMonths((-1) * (((utilTime.GetMonth() - 1) % 3) + 3));
            // The day, hour, minute and second of the shifted value are dropped here, so only its
            // year and month carry into the bound.
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            // The parameter type map formats the rebuilt date, and the result is wrapped with the
            // DATETIME value type so the bound carries both the formatted value and its SQL type.
            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        /// <summary>
        /// Steps back only by the position inside the quarter, which lands on the first month of
        /// the current quarter. For GetMonth() = 8, AddMonths(-1) gives month 7, so the end is day
        /// 1 of month 7, the same value ThisQuarterRange uses as its start.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths((-1) * ((utilTime.GetMonth() - 1) % 3));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds the quarter that holds the base value, from day 1 of its first month to day 1 of the
    /// first month of the next quarter.
    /// </summary>
    internal sealed class ThisQuarterRange : DateLiteral
    {
        public ThisQuarterRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "THIS_QUARTER";
        }

        /// <summary>
        /// For a month that already opens a quarter (1, 4, 7 or 10) the position is 0, so
        /// AddMonths(0) leaves the month unchanged and only the day and time are reset.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths((-1) * ((utilTime.GetMonth() - 1) % 3));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        /// <summary>
        /// Moves forward 3 minus the position, which reaches the first month of the next quarter
        /// for any month 1 to 12. For GetMonth() = 12: (11 % 3) = 2, so AddMonths(1) rolls into
        /// month 1. Because the year is read after the shift, the end falls in the following year.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths(3 - ((utilTime.GetMonth() - 1) % 3));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds the quarter after the current one. Its start equals ThisQuarterRange's end, and its
    /// end is three months later.
    /// </summary>
    internal sealed class NextQuarterRange : DateLiteral
    {
        internal static int[] QuarterStartMonths;

        public NextQuarterRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "NEXT_QUARTER";
        }

        /// <summary>
        /// Uses the same shift as ThisQuarterRange.RangeEnd. For GetMonth() = 5: (4 % 3) = 1, so
        /// AddMonths(2) gives month 7.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths(3 - ((utilTime.GetMonth() - 1) % 3));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        /// <summary>
        /// Adds three more months than RangeStart. For GetMonth() = 8, 6 - 1 = 5 months forward
        /// reaches month 1 of the next year.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths(6 - ((utilTime.GetMonth() - 1) % 3));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds the 90 days that end at the start of the base value's day. Unlike the quarter ranges,
    /// the rebuild keeps the day and clears only the time, so both bounds fall on a midnight.
    /// </summary>
    internal sealed class Last90DaysRange : DateLiteral
    {
        public Last90DaysRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "LAST_90_DAYS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            // AddDays(-90) runs before the time is cleared, so the start is midnight of the
            // calendar day 90 days back, whatever the base time of day was.
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddDays(-90);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        /// <summary>
        /// No shift is applied, so the end is midnight of the base value's own day, and any later
        /// time on that day lies at or past this bound.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Mirrors Last90DaysRange: it starts at midnight of the base value's day and ends at midnight
    /// 90 days later.
    /// </summary>
    internal sealed class Next90DaysRange : DateLiteral
    {
        public Next90DaysRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "NEXT_90_DAYS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        /// <summary>
        /// Shifting before the rebuild lets AddDays carry across month and year ends. The rebuild
        /// then reads the year, month and day of the shifted date.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddDays(90);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Works like Next90DaysRange but uses the inherited offset in place of 90. An offset of 0 puts
    /// the start and end on the same midnight.
    /// </summary>
    internal sealed class NextNDaysRange : DateLiteral
    {
        public NextNDaysRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "NEXT_N_DAYS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // The offset is added as a day count, so for offset = 7 the end is midnight seven days
            // after the base day.
            utilTime.AddDays(offset);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Works like Last90DaysRange but uses offset days in place of 90, and the end is midnight of
    /// the base day.
    /// </summary>
    internal sealed class LastNDaysRange : DateLiteral
    {
        public LastNDaysRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "LAST_N_DAYS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // The offset is negated here, so a positive count moves back. For example, offset = 30
            // starts at midnight 30 days before the base day.
            utilTime.AddDays((-1) * offset);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds offset whole weeks after the current week. The start is 7 - GetDayOfWeek() days ahead
    /// of the base day, and the end is exactly 7 * offset days after the start.
    /// </summary>
    internal sealed class NextNWeeksRange : DateLiteral
    {
        public NextNWeeksRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "NEXT_N_WEEKS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // With GetDayOfWeek() = d, the start moves 7 - d days ahead, so d = 3 gives 4 days
            // forward. When d = 0 the shift is a full 7 days, so the base day itself is never the
            // start.
            utilTime.AddDays(7 - utilTime.GetDayOfWeek());
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // Adds the same 7 - d plus 7 * offset. For d = 3 and offset = 2 that is 4 + 14 = 18
            // days, two weeks past the start.
            utilTime.AddDays(7 - utilTime.GetDayOfWeek() + (7 * offset));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds offset whole weeks ending d days before the base day, where d is GetDayOfWeek() of
    /// the base value. The start lies exactly 7 * offset days before the end.
    /// </summary>
    internal sealed class LastNWeeksRange : DateLiteral
    {
        public LastNWeeksRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "LAST_N_WEEKS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // Steps back d plus 7 * offset days. For d = 3 and offset = 2 that is 17 days back,
            // which leaves a 14-day span to the end 3 days back.
            utilTime.AddDays((-1) * (utilTime.GetDayOfWeek() + (7 * offset)));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // Steps back d days only, so with d = 0 the end is the base day's own midnight.
            utilTime.AddDays((-1) * utilTime.GetDayOfWeek());
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), utilTime.GetDay(), 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds offset whole months after the current one, from day 1 of next month to day 1 of the
    /// month offset months after that.
    /// </summary>
    internal sealed class NextNMonthsRange : DateLiteral
    {
        public NextNMonthsRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "NEXT_N_MONTHS";
        }

        /// <summary>
        /// AddMonths(1) followed by the reset to day 1 gives the start. For GetMonth() = 12 the
        /// start is month 1 of the following year, because the year is read after the shift.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths(1);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        /// <summary>
        /// Moves 1 + offset months forward. GetMonth() = 11 and offset = 3 give 4 months forward,
        /// which is month 3 of the next year.
        /// </summary>
        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths(1 + offset);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds offset whole months before the current one, and the span stops at day 1 of the
    /// current month.
    /// </summary>
    internal sealed class LastNMonthsRange : DateLiteral
    {
        public LastNMonthsRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "LAST_N_MONTHS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // For GetMonth() = 2 and offset = 3, AddMonths(-3) lands in month 11 of the previous
            // year, and the start is day 1 of that month.
            utilTime.AddMonths((-1) * offset);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Extends NextQuarterRange to offset quarters. The start is the first month of the next
    /// quarter, and the end lies 3 * offset months after it.
    /// </summary>
    internal sealed class NextNQuartersRange : DateLiteral
    {
        public NextNQuartersRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "NEXT_N_QUARTERS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths(3 - ((utilTime.GetMonth() - 1) % 3));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // For GetMonth() = 8 and offset = 2: 3 - 1 + 6 = 8 months forward, which is month 4 of
            // the next year. That is six months after the start in month 10.
            utilTime.AddMonths(3 - ((utilTime.GetMonth() - 1) % 3) + (3 * offset));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds offset whole quarters before the current quarter, and the span ends at day 1 of the
    /// current quarter's first month.
    /// </summary>
    internal sealed class LastNQuartersRange : DateLiteral
    {
        public LastNQuartersRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "LAST_N_QUARTERS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // Steps back by the position inside the quarter plus 3 * offset. GetMonth() = 8 and
            // offset = 2 give -(1 + 6) = -7, so the start is month 1 while the end is month 7.
            utilTime.AddMonths((-1) * (((utilTime.GetMonth() - 1) % 3) + (3 * offset)));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddMonths((-1) * ((utilTime.GetMonth() - 1) % 3));
            utilTime = new FlexibleDateTime(utilTime.GetYear(), utilTime.GetMonth(), 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds offset whole years after the current one, from month 1, day 1 of next year to month
    /// 1, day 1 offset years after that. Only the year of the shifted value survives the rebuild.
    /// </summary>
    internal sealed class NextNYearsRange : DateLiteral
    {
        public NextNYearsRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "NEXT_N_YEARS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime.AddYears(1);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), 1, 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // For offset = 0 the end equals the start, both at month 1, day 1 of the next year.
            utilTime.AddYears(1 + offset);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), 1, 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Bounds offset whole years before the current one. The start is month 1, day 1 of the year
    /// offset years back, and the end is month 1, day 1 of the base year.
    /// </summary>
    internal sealed class LastNYearsRange : DateLiteral
    {
        public LastNYearsRange(IDataSession connection) : base(connection) { }

        public override string LiteralName()
        {
            return "LAST_N_YEARS";
        }

        public override EvdeFen.Sql.SqlValueExpression RangeStart()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            // For a base in year Y and offset = 2, the start is month 1, day 1 of Y - 2, which
            // gives a two-year span up to the end.
            utilTime.AddYears((-1) * offset);
            utilTime = new FlexibleDateTime(utilTime.GetYear(), 1, 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }

        public override EvdeFen.Sql.SqlValueExpression RangeEnd()
        {
            FlexibleDateTime utilTime = new FlexibleDateTime();
            utilTime = new FlexibleDateTime(utilTime.GetYear(), 1, 1, 0, 0, 0);

            EvdeFen.Sql.SqlValueExpression expr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.DATETIME,
                options.GetParameterTypeMap().FormatValue(utilTime));

            return expr;
        }
    }

    /// <summary>
    /// Maps function names to the classes that implement them. Names in the fixed table are
    /// answered from it, and any other name is handed to TypeResolver.ResolveType as given.
    /// </summary>
    internal class FunctionTypeRegistry
    {
        /// <summary>
        /// This table is built lazily on first use, not in a static constructor. The null check and
        /// fill run under a lock, so a caller on another thread never sees a partly filled table.
        /// </summary>
        private static TypedHashtable<string, Type> functionTypes = null;

        /// <summary>
        /// Guards the one-time fill. Because the field is private, only this class can take this
        /// lock.
        /// </summary>
        private static readonly object functionTypesLock = new object();

        /// <summary>
        /// Every call takes the lock for the null check. The lookup after the closing brace runs
        /// once the lock has been released.
        /// </summary>
        public static Type GetFunctionType(string s)
        {
            lock (functionTypesLock)
            {
            if (functionTypes == null)
            {
                // Keys are stored in this prefixed, upper-case form. The caller's string is passed
                // to ContainsKey without any normalising, so callers must use this form to reach
                // these entries.
                functionTypes = new TypedHashtable<string, Type>();
                functionTypes.Put("MELMETRO.FORMATTERS.ABS2", typeof(AbsFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ATN2", typeof(Atan2Function2));
                functionTypes.Put("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.CHAR2", typeof(CharFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.CONTAINS2", typeof(ContainsFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.COS", typeof(CosFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.COT", typeof(CotFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAddFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiffFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromPartsFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromPartsFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DAY2", typeof(DayFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.EOMONTH", typeof(EoMonthFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ENDSWITH2", typeof(EndsWithFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.EXP", typeof(ExpFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.EXPR2", typeof(ExprFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.FLOOR2", typeof(FloorFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.FORMAT", typeof(FormatFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.INDEXOF", typeof(IndexOfFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.LEFT", typeof(LeftFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.LEN", typeof(LenFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.LOG", typeof(LogFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.LOG10", typeof(Log10Function2));
                functionTypes.Put("MELMETRO.FORMATTERS.LOWER", typeof(LowerFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.LTRIM", typeof(LTrimFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.MONTH2", typeof(MonthFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.NCHAR", typeof(NCharFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.PI", typeof(PiFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.POWER", typeof(PowerFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.RAND2", typeof(RandFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.REPLACE2", typeof(ReplaceFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.RIGHT", typeof(RightFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.ROUND2", typeof(RoundFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.RTRIM", typeof(RTrimFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SIGN", typeof(SignFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SIN", typeof(SinFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromPartsFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SOUNDEX", typeof(SoundexFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SPACE", typeof(SpaceFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SQRT2", typeof(SqrtFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.STARTSWITH2", typeof(StartsWithFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.STR", typeof(StrFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.STUFF", typeof(StuffFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SUBSTRING2", typeof(SubstringFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTimeFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.TAN", typeof(TanFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromPartsFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.TRIM2", typeof(TrimFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.UNICODE", typeof(UnicodeFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.UPPER", typeof(UpperFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFunction2));
                functionTypes.Put("MELMETRO.FORMATTERS.YEAR2", typeof(YearFunction2));
            }
            }
            // A name found in the table takes precedence, so TypeResolver is not consulted for any
            // name listed above.
            if (functionTypes.ContainsKey(s))
            {
                return functionTypes.GetItem(s);
            }
            else
            {
                // Names not in the table are resolved by TypeResolver using the same string.
                return TypeResolver.ResolveType(s);
            }
        }
    }

    /// <summary>
    /// Base for provider option extensions. It holds the data connection given by SetConnection and
    /// answers GetConfig through an option builder chosen by the subclass's GetOptionKey, while
    /// subclasses supply Initialize and the key.
    /// </summary>
    internal abstract class ProviderOptionsBase : EvdeFen.Sql.IProviderOptionsExtension, EvdeFen.Sql.ISupportConnection
    {
        private EvdeFen.Sql.IDataConnection connection;
        /// <summary>
        /// Builders keyed by option key. This field stays null until the first SetConnection, and
        /// each SetConnection call replaces it with a new empty table.
        /// </summary>
        private TypedHashtable<string, EvdeFen.Sql.DbOptionBuilder> dbOptionBuilderDictionary;

        public abstract void Initialize();

        /// <summary>
        /// Returning null from the subclass key always selects ProviderSetup.OptionBuilder in
        /// GetOptionBuilder.
        /// </summary>
        protected internal abstract string GetOptionKey();

        /// <summary>
        /// Must run before GetConfig or GetOptionBuilder whenever GetOptionKey returns a non-null
        /// key, because the lookup reads the dictionary this call creates. Calling it again drops
        /// any builders held for the previous connection.
        /// </summary>
        public void SetConnection(EvdeFen.Sql.IDataConnection connection)
        {
            this.connection = connection;
            this.dbOptionBuilderDictionary = new TypedHashtable<string, EvdeFen.Sql.DbOptionBuilder>();
        }

        public EvdeFen.Sql.IDataConnection GetConnection()
        {
            return this.connection;
        }

        public EvdeFen.Sql.IDataConnection GetDataConnection()
        {
            return this.connection;
        }

        /// <summary>
        /// Delegates to whichever builder GetOptionBuilder picks, so the answer follows the key
        /// GetOptionKey returns at call time.
        /// </summary>
        public object GetConfig(EvdeFen.Sql.DbOptions option)
        {
            return GetOptionBuilder().GetConfigAsObject(option);
        }

        /// <summary>
        /// The null test comes first, so a null key never reaches ContainsKey. A key with no entry
        /// also falls back to the shared default builder.
        /// </summary>
        protected internal EvdeFen.Sql.DbOptionBuilder GetOptionBuilder()
        {
            string s = this.GetOptionKey();
            if (s != null && this.dbOptionBuilderDictionary.ContainsKey(s))
            {
                return dbOptionBuilderDictionary.GetItem(s);
            }
            else
            {
                return ProviderSetup.OptionBuilder;
            }
        }
    }

    /// <summary>
    /// Each member shown here passes its call straight to Inner with the same arguments and returns
    /// Inner's result unchanged. Most members are virtual, so a subclass can override single calls
    /// and leave the rest forwarding.
    /// </summary>
    internal class DataConnectionWrapper : IDataSession, EvdeFen.Sql.IDataConnection, IErrorSink
    {
        /// <summary>
        /// Must be assigned before any member is called. Every member dereferences it without a
        /// null check, so a null Inner throws NullReferenceException.
        /// </summary>
        protected internal IDataSession Inner;

        public virtual EvdeFen.Sql.IDataAccess GetDataAccess()
        {
            return Inner.GetDataAccess();
        }

        public virtual EvdeFen.Sql.IDataAccess GetMetadataAccess()
        {
            return Inner.GetMetadataAccess();
        }

        public virtual QueryCacheManager GetSchemaProvider()
        {
            return Inner.GetSchemaProvider();
        }

        public virtual ISqlDataSession GetQueryBuilder(bool value)
        {
            return Inner.GetQueryBuilder(value);
        }

        public virtual IRecordFinder GetStatementCache()
        {
            return Inner.GetStatementCache();
        }

        public virtual string GetCatalogName()
        {
            return Inner.GetCatalogName();
        }

        public virtual string GetSchemaName()
        {
            return Inner.GetSchemaName();
        }

        /// <summary>
        /// Not virtual, unlike most members here, so a subclass cannot change this forwarding by
        /// override.
        /// </summary>
        public RecordList<string> ListConnectionPropertyNames()
        {
            return Inner.ListConnectionPropertyNames();
        }

        public virtual string GetConnectionProperty(string key)
        {
            return Inner.GetConnectionProperty(key);
        }

        public virtual void SetConnectionProperty(string key, string value)
        {
            Inner.SetConnectionProperty(key, value);
        }

        public virtual EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            return Inner.GetCatalogs();
        }

        public virtual EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            return Inner.GetSchemas(catalog);
        }

        public virtual EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string tableKindFilter)
        {
            return Inner.GetTables(catalog, schema, tableKindFilter);
        }

        public virtual EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string viewKindFilter)
        {
            return Inner.GetViews(catalog, schema, viewKindFilter);
        }

        public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
        {
            return Inner.GetColumns(catalog, schema, tableName);
        }

        public virtual EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string spName)
        {
            return Inner.GetProcedures(catalog, schema, spName);
        }

        public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string spName)
        {
            return Inner.GetProcedureParameters(catalog, schema, spName);
        }

        public virtual object GetDbOption(EvdeFen.Sql.DbOptions option)
        {
            return Inner.GetDbOption(option);
        }

        public virtual void RegisterFunction(EvdeFen.Sql.IFunction func)
        {
            Inner.RegisterFunction(func);
        }

        public virtual bool GetBoolProperty(string capability, bool defaultValue)
        {
            return Inner.GetBoolProperty(capability, defaultValue);
        }

        public virtual int GetIntProperty(string capability, int defaultValue)
        {
            return Inner.GetIntProperty(capability, defaultValue);
        }

        public virtual object GetDbOptionValue(EvdeFen.Sql.DbOptions capability)
        {
            return Inner.GetDbOptionValue(capability);
        }

        public virtual string GetStringOption(EvdeFen.Sql.DbOptions capability, string defaultValue)
        {
            return Inner.GetStringOption(capability, defaultValue);
        }

        public virtual string[] GetStringArrayOption(EvdeFen.Sql.DbOptions capability, string[] defaultValue)
        {
            return Inner.GetStringArrayOption(capability, defaultValue);
        }

        public virtual bool GetBoolOption(EvdeFen.Sql.DbOptions capability, bool defaultValue)
        {
            return Inner.GetBoolOption(capability, defaultValue);
        }

        public virtual int GetIntOption(EvdeFen.Sql.DbOptions capability, int defaultValue)
        {
            return Inner.GetIntOption(capability, defaultValue);
        }

        public virtual bool IsConnectionPropertySupported(string name)
        {
            return Inner.IsConnectionPropertySupported(name);
        }

        public virtual string GetSourceName()
        {
            return Inner.GetSourceName();
        }

        public virtual EvdeFen.Sql.SourceDataTimeFormats GetSourceDateTimeFormats()
        {
            return Inner.GetSourceDateTimeFormats();
        }

        public virtual DataValueConverter GetResultTypeMap()
        {
            return Inner.GetResultTypeMap();
        }

        public virtual DataValueConverter GetParameterTypeMap()
        {
            return Inner.GetParameterTypeMap();
        }

        public virtual EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement s)
        {
            return Inner.GetFunctionResolver(s);
        }

        public virtual EvdeFen.Sql.ILogger GetLogger()
        {
            return Inner.GetLogger();
        }

        public virtual EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation()
        {
            return Inner.GetQueryEvaluation();
        }

        public virtual QueryResultState GetSqlDialect()
        {
            return Inner.GetSqlDialect();
        }

        public virtual EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext()
        {
            return Inner.GetFormulaContext();
        }

        public virtual EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder()
        {
            return Inner.GetFormulaBuilder();
        }

        public virtual object GetServiceObject(System.Type connectionType)
        {
            return Inner.GetServiceObject(connectionType);
        }

        public virtual void WriteLog(string category, int eventId, string source, string message)
        {
            Inner.WriteLog(category, eventId, source, message);
        }

        public virtual void ResetState()
        {
            Inner.ResetState();
        }

        public virtual void SetSessionValue(string channelName, string traceType, string name)
        {
            Inner.SetSessionValue(channelName, traceType, name);
        }

        /// <summary>
        /// Also not virtual, so statement sources always come from Inner, even in a subclass.
        /// </summary>
        public TypedHashtable<string, ColumnInfoCollection> GetStatementSources(EvdeFen.Sql.SqlStatement statement)
        {
            return Inner.GetStatementSources(statement);
        }

        public virtual ConnectionOptionsCache GetSqlOptions()
        {
            return Inner.GetSqlOptions();
        }

        public virtual uint GetTimeoutSeconds()
        {
            return Inner.GetTimeoutSeconds();
        }

        public virtual DataConnection GetEvaluationEngine()
        {
            return Inner.GetEvaluationEngine();
        }

        public virtual void Reconnect()
        {
            Inner.Reconnect();
        }

        public virtual BulkRowsManager GetQueryCache()
        {
            return Inner.GetQueryCache();
        }

        public virtual RecordList<string> GetSchemaNames(string filter)
        {
            return Inner.GetSchemaNames(filter);
        }

        public virtual void SetIntProperty(string name, int value)
        {
            Inner.SetIntProperty(name, value);
        }

        /// <summary>
        /// The exception and log level reach Inner unchanged, and the wrapper does not handle the
        /// error itself.
        /// </summary>
        public virtual void HandleError(System.Exception e, int logLevel)
        {
            Inner.HandleError(e, logLevel);
        }
    }
}
