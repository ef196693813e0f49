/*
 * Each sealed class turns one named relative date literal into a pair of DATETIME SQL values:
 * LiteralName returns the literal's text, RangeStart the lower bound and RangeEnd the upper bound.
 * Every bound method follows the same pattern. It takes a FlexibleDateTime for the current moment
 * and may shift it by whole years, months or days. It then rebuilds the value from its year, month
 * and day with the lower fields set to 1 or 0, so the bound falls at midnight on the first day of
 * a year, a month or a single day. The rebuilt value goes through GetTimeExpression on the cache
 * of dataConnection, cast to ConnectionBase, and is wrapped in a SqlValueExpression; the N
 * variants scale their shift by offset. Each method reads the clock separately, so a range's start
 * and end come from two separate readings.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    // "LAST_YEAR": from the start of last year to the start of this year
    internal sealed class LastYearRange : DateLiteral {
        /// <summary>
        /// Only passes the connection to DateLiteral. These classes declare no fields and keep
        /// nothing between calls, so every bound is recomputed from the clock each time it is asked
        /// for.
        /// </summary>
        public LastYearRange(ConnectionBase connection) : base(connection) {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_YEAR";
            return retVal;
        }

        /// <summary>
        /// Moves back one year before rebuilding, and the rebuild keeps only the year, so any
        /// moment in year Y gives January 1 of Y-1 at midnight.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            // AddYears is called for its effect on now and its return value is not used; the
            // rebuild on the next line reads Year() from the shifted value, not from the clock.
            now.AddYears(-1);
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0); // reset it to the beginning of the year

            // GetTimeExpression on the connection's cache converts the rebuilt midnight value into
            // what the expression carries, and SqlValueType.DATETIME marks its type; every bound
            // method in this file ends with this same conversion and wrapping.
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// No shift, so any moment in year Y gives January 1 of Y at midnight, the same value
        /// ThisYearRange.RangeStart produces, so the two ranges meet at that bound.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0); // reset it to the beginning of the year

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "THIS_YEAR": from the start of this year to the start of next year
    internal sealed class ThisYearRange : DateLiteral
    {
        public ThisYearRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "THIS_YEAR";
            return retVal;
        }

        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0); // reset it to the beginning of the year

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Adds one year before rebuilding, so any moment in year Y gives January 1 of Y+1, which
        /// is also where NextYearRange starts.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddYears(1);
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_YEAR": from the start of next year to the start of the year after
    internal sealed class NextYearRange : DateLiteral
    {
        public NextYearRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_YEAR";
            return retVal;
        }

        /// <summary>
        /// One year ahead, then reset to January 1: for year Y this is January 1 of Y+1, equal to
        /// ThisYearRange.RangeEnd.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddYears(1);
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0); // reset it to the beginning of the year

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Two years ahead, then reset to January 1, so a moment in year Y gives January 1 of Y+2,
        /// one whole year after RangeStart.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddYears(2);
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "LAST_QUARTER": from the start of last quarter to the start of this quarter
    internal sealed class LastQuarterRange : DateLiteral
    {
        public LastQuarterRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_QUARTER";
            return retVal;
        }

        /// <summary>
        /// (Month() - 1) % 3 is how many months now lies past the first month of its quarter, 0, 1
        /// or 2, and adding 3 reaches the first month of the previous quarter. For May: (5 - 1) % 3
        /// = 1, 1 + 3 = 4, and four months back is January, so the result is January 1. For
        /// February: 1 + 3 = 4 months back reaches October, and because Year() is read after the
        /// shift, that October's year is the one kept.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(-1 * ((now.Month() - 1) % 3 + 3));

            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);    // resets out to the beginning of the month

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// For May, (5 - 1) % 3 = 1, so one month back gives April 1, the first day of the current
        /// quarter; in January, April, July or October the shift is 0 and the month stays.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(-1 * ((now.Month() - 1) % 3));                     // back to the first month of the current quarter

            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);    // resets out to the beginning of the month

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "THIS_QUARTER": from the start of this quarter to the start of next quarter
    internal sealed class ThisQuarterRange : DateLiteral
    {
        public ThisQuarterRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "THIS_QUARTER";
            return retVal;
        }

        /// <summary>
        /// Same shift as LastQuarterRange.RangeEnd, so last quarter's end and this quarter's start
        /// are the same value.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(-1 * ((now.Month() - 1) % 3));
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// 3 minus the months already past the quarter's first month reaches the first month of the
        /// next quarter. May gives 3 - 1 = 2, so July 1. December gives 3 - 2 = 1, so January 1,
        /// with the year read after the shift.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(3 - (now.Month() - 1) % 3);
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_QUARTER": from the start of next quarter to the start of the quarter after
    internal sealed class NextQuarterRange : DateLiteral
    {
        public NextQuarterRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_QUARTER";
            return retVal;
        }

        /// <summary>
        /// Same shift as ThisQuarterRange.RangeEnd, so the two ranges share this bound.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(3 - (now.Month() - 1) % 3);
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Three months beyond the start of next quarter: May gives 6 - 1 = 5 months ahead, October
        /// 1; December gives 6 - 2 = 4, April 1 of the following year.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(6 - (now.Month() - 1) % 3);
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }
    
    // "LAST_90_DAYS": from 90 days ago to today
    internal sealed class Last90DaysRange : DateLiteral
    {
        public Last90DaysRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_90_DAYS";
            return retVal;
        }

        /// <summary>
        /// Moves 90 days back and then drops the time of day, so the start is midnight of that day,
        /// not the exact moment 90 days before now.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(-90);
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);
            
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Ends at today's midnight, not at the current time, so the two bounds are exactly 90
        /// calendar days apart and the hours of today lie beyond the end.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);
                       
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_90_DAYS": from today to 90 days from today
    internal sealed class Next90DaysRange : DateLiteral
    {
        public Next90DaysRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_90_DAYS";
            return retVal;
        }

        /// <summary>
        /// Today's midnight, the same value Last90DaysRange ends at.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);
            
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// 90 days ahead, truncated to midnight, so the range spans 90 whole days starting today.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(90);
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_N_DAYS": from today to N days from today
    internal sealed class NextNDaysRange : DateLiteral
    {
        public NextNDaysRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_N_DAYS";
            return retVal;
        }

        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// offset is used as given: with 7 the end is midnight seven days from today, and with 0 it
        /// equals RangeStart.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(offset);
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));

            return expression;
        }
    }

    // "LAST_N_DAYS": from N days ago to today
    internal sealed class LastNDaysRange : DateLiteral
    {
        public LastNDaysRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_N_DAYS";
            return retVal;
        }

        /// <summary>
        /// Moves back offset days before truncating: with 30 the start is midnight thirty days ago,
        /// and with 0 it equals RangeEnd.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(-1 * offset);
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_N_WEEKS": from the start of next week to N weeks after it
    internal sealed class NextNWeeksRange : DateLiteral
    {
        public NextNWeeksRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_N_WEEKS";
            return retVal;
        }

        /// <summary>
        /// Moves ahead 7 - DayOfWeekNumber() days before dropping the time: if DayOfWeekNumber()
        /// returns 3, the shift is 4 days. The result lands on the day whose week number restarts
        /// the count.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(7 - now.DayOfWeekNumber());
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Adds 7 * offset days to the shift RangeStart uses, so both bounds fall on the same
        /// weekday. Day number 3 with offset 2 gives 4 + 14 = 18 days ahead, 14 days after the
        /// start.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(7 - now.DayOfWeekNumber() + 7 * offset);
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));

            return expression;
        }
    }

    // "LAST_N_WEEKS": from N weeks before the start of this week to the start of this week
    internal sealed class LastNWeeksRange : DateLiteral
    {
        public LastNWeeksRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_N_WEEKS";
            return retVal;
        }

        /// <summary>
        /// Moves back DayOfWeekNumber() days to the current week's start, then 7 * offset days
        /// more: day number 3 with offset 2 gives 3 + 14 = 17 days back.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(-1 * (now.DayOfWeekNumber() + 7 * offset));
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Same week start without the extra weeks: day number 3 gives 3 days back, so the range
        /// covers 7 * offset days and leaves out the current week.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddDays(-1 * now.DayOfWeekNumber());
            now = new FlexibleDateTime(now.Year(), now.Month(), now.Day(), 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_N_MONTHS": from the start of next month to N months after it
    internal sealed class NextNMonthsRange : DateLiteral
    {
        public NextNMonthsRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_N_MONTHS";
            return retVal;
        }

        /// <summary>
        /// One month ahead with the day reset to 1: in March this is April 1, so the current month
        /// is not in the range.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(1);
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Moves 1 + offset months ahead: in March with offset 3 this is July 1, so the range April
        /// 1 to July 1 holds exactly three whole months.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(1 + offset);
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);
            
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "LAST_N_MONTHS": from the start of the month N months ago to the start of this month
    internal sealed class LastNMonthsRange : DateLiteral
    {
        public LastNMonthsRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_N_MONTHS";
            return retVal;
        }

        /// <summary>
        /// Moves back offset months, then resets to day 1. In March with offset 2 this is January
        /// 1, and RangeEnd gives March 1, so the range covers two whole months and leaves out the
        /// current one.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(-1 * offset);
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);


            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);
            
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_N_QUARTERS": from the start of next quarter to N quarters after it
    internal sealed class NextNQuartersRange : DateLiteral
    {
        public NextNQuartersRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_N_QUARTERS";
            return retVal;
        }

        /// <summary>
        /// Same shift as NextQuarterRange.RangeStart: the first day of the quarter after the
        /// current one.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(3 - (now.Month() - 1) % 3);
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Adds 3 * offset months to the shift that reaches next quarter. May with offset 2 gives 3
        /// - 1 + 6 = 8 months ahead, January 1 of the following year, so the range runs from July 1
        /// over two whole quarters.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(3 - ((now.Month() - 1) % 3) + (3 * offset));
            
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "LAST_N_QUARTERS": from the start of the quarter N quarters ago to the start of this quarter
    internal sealed class LastNQuartersRange : DateLiteral
    {
        public LastNQuartersRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_N_QUARTERS";
            return retVal;
        }

        /// <summary>
        /// Goes back to the first month of this quarter, then 3 * offset months more. May with
        /// offset 2 gives 1 + 6 = 7 months back, October 1 of the previous year, which is two
        /// quarters before April 1.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(-1 * (((now.Month() - 1) % 3) + (3 * offset)));
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Start of the current quarter, the same value LastQuarterRange.RangeEnd produces.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddMonths(-1 * ((now.Month() - 1) % 3));
            now = new FlexibleDateTime(now.Year(), now.Month(), 1, 0, 0, 0);  // resets out to the beginning of the month

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "NEXT_N_YEARS": from the start of next year to N years after it
    internal sealed class NextNYearsRange : DateLiteral
    {
        public NextNYearsRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "NEXT_N_YEARS";
            return retVal;
        }

        /// <summary>
        /// January 1 of the year after the current one, equal to NextYearRange.RangeStart.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddYears(1);
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        /// <summary>
        /// Moves 1 + offset years ahead: in year Y with offset 2 this is January 1 of Y+3, two
        /// whole years after RangeStart.
        /// </summary>
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddYears(1 + offset);
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }
    }

    // "LAST_N_YEARS": from the start of the year N years ago to the start of this year
    internal sealed class LastNYearsRange : DateLiteral
    {
        public LastNYearsRange(ConnectionBase connection) : base(connection)
        {
        }

        public override string LiteralName()
        {
            string retVal = "LAST_N_YEARS";
            return retVal;
        }

        /// <summary>
        /// Moves back offset years, then resets to January 1: in year Y with offset 3 this is
        /// January 1 of Y-3, and RangeEnd is January 1 of Y, so the current year lies outside the
        /// range.
        /// </summary>
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now.AddYears(-1 * offset);
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0);

            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));
            return expression;
        }

        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime now = new FlexibleDateTime();
            now = new FlexibleDateTime(now.Year(), 1, 1, 0, 0, 0);
            SqlValueExpression expression = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().GetTimeExpression(now));

            return expression;
        }
    }
}
