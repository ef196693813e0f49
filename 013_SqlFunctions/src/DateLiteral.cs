/*
 * Defines named relative-date literals such as TODAY, LAST_WEEK and NEXT_MONTH, each of which
 * becomes a datetime range with a start and an end expression. Every subclass starts from a
 * default-constructed FlexibleDateTime and shifts it by days or months. It then rebuilds that date
 * at midnight (for month ranges, on day 1) and wraps the value returned by the connection cache's
 * AB call in a DATETIME SqlValueExpression. DateLiteralRegistry keeps one instance of each and
 * matches them by LiteralName, and DateLiteralModifier uses RangeStart and RangeEnd to rewrite
 * comparisons as start-inclusive, end-exclusive tests. Neighbouring ranges meet exactly: TODAY
 * ends at the same instant TOMORROW begins.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    /// <summary>
    /// Base for one relative-date literal. LiteralName is the identifier it is matched by,
    /// case-insensitively, in DateLiteralRegistry.FindHandler; RangeStart is the first instant
    /// inside the range and RangeEnd the first instant after it.
    /// </summary>
    internal abstract class DateLiteral
    {
        /// <summary>
        /// Stored as IDataConnection, but each subclass here casts it back to ConnectionBase; their
        /// constructors accept only ConnectionBase, so the cast holds for them.
        /// </summary>
        protected internal IDataConnection dataConnection;
        /// <summary>
        /// Set by FindHandler on a fresh copy of the handler when the literal in the query carries
        /// a single parameter that passes its checks.
        /// </summary>
        protected internal int offset;
        public abstract string LiteralName();
        public abstract SqlValueExpression RangeStart();
        public abstract SqlValueExpression RangeEnd();
        protected internal DateLiteral(IDataConnection connection)
        {
            dataConnection = connection;
        }
        /// <summary>
        /// FindHandler calls this on a newly created instance, leaving the shared handler in the
        /// registry list untouched.
        /// </summary>
        protected internal void SetOffset(int value)
        {
            offset = value;
        }
    }
    /// <summary>
    /// Range runs from midnight of the base day to midnight of the next day; for a base of the 10th
    /// at 14:30 it is [10th 00:00, 11th 00:00).
    /// </summary>
    internal sealed class TodayLiteral : DateLiteral
    {
        public TodayLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "TODAY";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // Rebuilding from year, month and day with zero hours, minutes and seconds drops the
            // time of day, so the start lands on midnight.
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // The date is shifted one day forward before truncating, so the end is the next
            // midnight; AddDays is called for its effect on date and its return value is not kept.
            date.AddDays(1);
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// One-day range that ends where TODAY begins; for a base of the 10th it is [9th 00:00, 10th
    /// 00:00).
    /// </summary>
    internal sealed class YesterdayLiteral : DateLiteral
    {
        public YesterdayLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "YESTERDAY";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddDays(-1);
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // The end is the base day's midnight, the same instant as TodayLiteral.RangeStart, so
            // the two ranges do not overlap.
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// For a base of the 10th the range is [11th 00:00, 12th 00:00).
    /// </summary>
    internal sealed class TomorrowLiteral : DateLiteral
    {
        public TomorrowLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "TOMORROW";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddDays(1);
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // Two days ahead, so the end is the midnight after tomorrow.
            date.AddDays(2);
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// Covers the seven days before the start of THIS_WEEK; where a week starts depends on what
    /// DayOfWeekNumber returns for the base day.
    /// </summary>
    internal sealed class LastWeekLiteral : DateLiteral
    {
        public LastWeekLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "LAST_WEEK";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // Going back the weekday number plus 7 reaches the start of the previous week: if
            // DayOfWeekNumber gives 3 on the 17th, the start is 17 - 10 = the 7th.
            date.AddDays(-1 * (date.DayOfWeekNumber() + 7));
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // Going back only the weekday number gives the same instant as
            // ThisWeekLiteral.RangeStart; with 3 on the 17th this is the 14th.
            date.AddDays(-1 * date.DayOfWeekNumber());
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// Week that contains the base day: with DayOfWeekNumber 3 on the 17th the start is 17 - 3 =
    /// the 14th and the end is 17 + (7 - 3) = the 21st, exactly seven days.
    /// </summary>
    internal sealed class ThisWeekLiteral : DateLiteral
    {
        public ThisWeekLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "THIS_WEEK";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddDays(-1 * date.DayOfWeekNumber());
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddDays(7 - date.DayOfWeekNumber());
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// Starts where THIS_WEEK ends; with 3 on the 17th the range is [21st, 28th).
    /// </summary>
    internal sealed class NextWeekLiteral : DateLiteral
    {
        public NextWeekLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "NEXT_WEEK";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddDays(7 - date.DayOfWeekNumber());
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // 7 minus the weekday number reaches next week's start, and the extra 7 reaches its
            // end.
            date.AddDays(7 - date.DayOfWeekNumber() + 7);
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// Calendar month before the base month, from day 1 of that month to day 1 of the base month.
    /// </summary>
    internal sealed class LastMonthLiteral : DateLiteral
    {
        public LastMonthLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "LAST_MONTH";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddMonths(-1);
            // AddMonths runs before the rebuild, so Year() and Month() are read after the shift
            // and the day is forced to 1; for a base in March the start is 1 February.
            date = new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            // The end is the first of the base month, the same instant as
            // ThisMonthLiteral.RangeStart.
            date = new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// For a base of 17 March the range is [1 March, 1 April).
    /// </summary>
    internal sealed class ThisMonthLiteral : DateLiteral
    {
        public ThisMonthLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "THIS_MONTH";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date = new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddMonths(1);
            date = new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
    /// <summary>
    /// For a base in March the range is [1 April, 1 May); both ends shift by whole months before
    /// the day is set to 1.
    /// </summary>
    internal sealed class NextMonthLiteral : DateLiteral
    {
        public NextMonthLiteral(ConnectionBase connection) : base(connection)
        {
        }
        public override string LiteralName()
        {
            string result = "NEXT_MONTH";
            return result;
        }
        public override SqlValueExpression RangeStart()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddMonths(1);
            date = new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
        public override SqlValueExpression RangeEnd()
        {
            FlexibleDateTime date = new FlexibleDateTime();
            date.AddMonths(2);
            date = new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
            SqlValueExpression result = new SqlValueExpression(SqlValueType.DATETIME, ((ConnectionBase)dataConnection).GetCache().AB(date));
            return result;
        }
    }
}
