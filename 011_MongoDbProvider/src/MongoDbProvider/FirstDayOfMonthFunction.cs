/*
 * Groups nine SQL functions, each of which takes converted arguments and returns one value.
 * FDMONTH, FDQUARTER and FDWEEK move a date to the first day of its month, quarter or week, with
 * an optional period offset. FILEMODIFIEDTIME and FILESIZE read a file's metadata from a path,
 * while FLOOR, FORMAT, FROM_DAYS and FROM_UNIXTIME convert numbers, dates and text, returning null
 * for a null first argument. Every Evaluate first calls CheckArguments, then reads its arguments
 * through the shared SqlFunctionBase.Converter and raises failures as ResolverException through
 * ErrorMessages.
 */
using System;
using System.Globalization;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal class FirstDayOfMonthFunction : SqlFunctionBase
    {
        public FirstDayOfMonthFunction() : base("FDMONTH", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            // The converter is given the current UTC date as its default value for this
            // conversion.
            DateTimeValue date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], DateTimeValue.GetUTCDate());
            bool check = args.Length < 2;
            if (!check)
            {
                int offset = SqlFunctionBase.Converter.GetValueAsInt(args[1], 0);
                // The month offset is applied before the day is reset. For example, month 5 with
                // offset -1 moves to month 4, and the result is day 1 of month 4.
                date.AddMonths(offset);
            }

            // A new value is built from the year and month only, so the day and the time of day
            // are dropped.
            object result = new DateTimeValue(date.GetYear(), date.GetMonth(), 1);
            return result;
        }
    }

    internal class FirstDayOfQuarterFunction : SqlFunctionBase
    {
        public FirstDayOfQuarterFunction() : base("FDQUARTER", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            DateTimeValue date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], DateTimeValue.GetUTCDate());
            bool check = args.Length < 2;
            if (!check)
            {
                int offset = SqlFunctionBase.Converter.GetValueAsInt(args[1], 0);
                // The offset counts whole quarters, applied as three months each, before the start
                // of the quarter is found.
                date.AddMonths(offset * 3);
            }

            // Precedence makes this (-1 * (month - 1)) % 3, and C# keeps the sign of the dividend,
            // so the step back is 0, 1 or 2 months. Month 5 gives -4 % 3 = -1 and lands on month
            // 4; month 3 gives -2 and lands on month 1.
            date.AddMonths(-1 * (date.GetMonth() - 1) % 3);
            object result = new DateTimeValue(date.GetYear(), date.GetMonth(), 1);
            return result;
        }
    }

    internal class FirstDayOfWeekFunction : SqlFunctionBase
    {
        public FirstDayOfWeekFunction() : base("FDWEEK", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            DateTimeValue date = SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], DateTimeValue.GetUTCDate());
            // Steps back by the day-of-week number, so the date lands on the day numbered 0; a day
            // numbered 3 moves back three days. The week offset, in steps of seven days, is added
            // after this.
            date.AddDays(-date.GetDayOfWeek());
            bool check = args.Length < 2;
            if (!check)
            {
                int offset = SqlFunctionBase.Converter.GetValueAsInt(args[1], 0);
                date.AddDays(7 * offset);
            }

            // Rebuilt from the year, month and day, so the time part is dropped.
            object result = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDayOfMonth());
            return result;
        }
    }

    internal class FileModifiedTimeFunction : SqlFunctionBase
    {
        public FileModifiedTimeFunction() : base("FILEMODIFIEDTIME", 6, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            // An empty path is rejected, and the error message shows an empty string.
            string path = SqlFunctionBase.Converter.GetValueAsString(args[0], null);
            bool check = !StringUtil.IsEmpty(path);
            if (!check)
            {
                string category = "Function";
                string message = "The URI is invalid '{0}'.";
                object[] parameters = new object[1];
                parameters[0] = "";
                // The unformatted key and its arguments go straight to CreateException, which does
                // the formatting; other functions call FormatMessage first.
                throw ErrorMessages.CreateException(category, message, parameters);
            }

            // The path is mapped to URI form before the file is opened, and the later error
            // messages report this mapped form.
            path = StringUtil.MapPathToUri(path);
            FileSession file;
            try
            {
                file = new FileSession(path);
            }
            catch (Exception)
            {
                // Any failure while constructing the session, whatever its type, is reported as
                // the same invalid-URI error.
                string category = "Function";
                string message = "The URI is invalid '{0}'.";
                object[] parameters = new object[1];
                parameters[0] = path;
                throw ErrorMessages.CreateException(category, message, parameters);
            }

            // A path that does not exist, or that does not name a file, is rejected with the same
            // error.
            check = file != null && file.FileExists() && file.IsFile();
            if (!check)
            {
                string category = "Function";
                string message = "The URI is invalid '{0}'.";
                object[] parameters = new object[1];
                parameters[0] = path;
                throw ErrorMessages.CreateException(category, message, parameters);
            }

            long modified = file.LastModified();
            // FromMilliseconds reads the value from LastModified as milliseconds.
            object result = DateTimeValue.FromMilliseconds(modified, false).ToDateTime();
            return result;
        }
    }

    internal class FileSizeFunction : SqlFunctionBase
    {
        public FileSizeFunction() : base("FILESIZE", 12, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            string path = SqlFunctionBase.Converter.GetValueAsString(args[0], null);
            bool check = !StringUtil.IsEmpty(path);
            if (!check)
            {
                string category = "Function";
                string message = "The URI is invalid '{0}'.";
                object[] parameters = new object[1];
                parameters[0] = "";
                throw ErrorMessages.CreateException(category, message, parameters);
            }

            path = StringUtil.MapPathToUri(path);
            FileSession file;
            try
            {
                file = new FileSession(path);
            }
            catch (Exception)
            {
                string category = "Function";
                string message = "The URI is invalid '{0}'.";
                object[] parameters = new object[1];
                parameters[0] = path;
                throw ErrorMessages.CreateException(category, message, parameters);
            }

            check = file.FileExists() && file.IsFile();
            if (!check)
            {
                string category = "Function";
                string message = "The URI is invalid '{0}'.";
                object[] parameters = new object[1];
                parameters[0] = path;
                throw ErrorMessages.CreateException(category, message, parameters);
            }

            // Returns the value of FileSession.Length without conversion.
            object result = file.Length();
            return result;
        }
    }

    internal class FloorFunction : SqlFunctionBase
    {
        public FloorFunction() : base("FLOOR", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            bool check = !this.IsNull(args[0]);
            object result;
            if (!check)
            {
                result = null;
            }
            else
            {
                // The converter is given 0 as its default. The floor is taken on the double and
                // the result is converted to an int, so 2.7 gives 2 and -2.3 gives -3.
                double value = SqlFunctionBase.Converter.GetValueAsDouble(args[0], 0d);
                result = SqlFunctionBase.Converter.GetValueAsInt(Math.Floor(value), 0);
            }

            return result;
        }
    }

    internal class FormatFunction : SqlFunctionBase
    {
        public FormatFunction() : base("FORMAT", 16, 2, 3)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            object value = args[0];
            bool check = !this.IsNull(value);
            object result;
            if (!check)
            {
                result = null;
            }
            else
            {
                string format = null;
                string pattern = null;
                // With three arguments, the second is the pattern for parsing the input date and
                // the third is the output format. With two, the second is the output format.
                check = args.Length <= 2;
                if (!check)
                {
                    pattern = SqlFunctionBase.Converter.GetValueAsString(args[1], null);
                    format = SqlFunctionBase.Converter.GetValueAsString(args[2], null);
                }
                else
                {
                    format = SqlFunctionBase.Converter.GetValueAsString(args[1], null);
                }

                check = !(value is string);
                if (!check)
                {
                    // String input is tried as a date first, using the exact pattern when one is
                    // given and general parsing otherwise.
                    try
                    {
                        check = pattern == null;
                        DateTimeValue date;
                        if (!check)
                        {
                            date = DateTimeValue.ParseExact((string)value, pattern);
                        }
                        else
                        {
                            date = DateTimeValue.ParseDateTimeString((string)value);
                        }

                        return date.Format(format);
                    }
                    catch (Exception)
                    {
                        // not a date; formatted as a number below
                    }
                }
                else
                {
                    check = !(value is DateTimeValue);
                    if (!check)
                    {
                        return ((DateTimeValue)value).Format(format);
                    }
                }

                // Anything not returned as a date is tried as a decimal from its ToString text,
                // parsed with the invariant culture and any number style. For example, a double
                // 1234.5 with format "0.00" gives "1234.50" under a culture that uses '.' as the
                // decimal separator. Text that is not a number is returned unchanged.
                string text = value.ToString();
                decimal number;
                check = !decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                if (!check)
                {
                    result = number.ToString(format);
                }
                else
                {
                    result = value;
                }
            }

            return result;
        }
    }

    internal class FromDaysFunction : SqlFunctionBase
    {
        /// <summary>
        /// The day number that the code pairs with its base date below. FROM_DAYS(578101) returns
        /// that base date, and each number above it adds one day.
        /// </summary>
        private static int GregorianStartDays = 578101;

        public FromDaysFunction() : base("FROM_DAYS", 5, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            bool check = !this.IsNull(args[0]);
            object result;
            if (!check)
            {
                result = null;
            }
            else
            {
                int days = SqlFunctionBase.Converter.GetValueAsInt(args[0], 0);
                DateTimeValue date = new DateTimeValue(1582, 10, 15, 0, 0, 0);
                // Numbers below GregorianStartDays throw instead of returning an earlier date. For
                // example, 578111 gives the base date plus ten days.
                check = days < GregorianStartDays;
                if (!check)
                {
                    date.AddDays(days - GregorianStartDays);
                    date.SetPrecision(1);
                    result = date;
                }
                else
                {
                    // The text is passed directly as the message, with no arguments to format.
                    throw ErrorMessages.CreateException("Function", "The date should not be earlier than 1582-10-15, since the FROM_DAYS function is not reliable for date earlier than 1582-10-15.");
                }
            }

            return result;
        }
    }

    internal class FromUnixTimeFunction : SqlFunctionBase
    {
        public FromUnixTimeFunction() : base("FROM_UNIXTIME", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            if (this.IsNull(args[0]))
            {
                return null;
            }
            // The converter is given -1 as its default.
            long time = SqlFunctionBase.Converter.GetValueAsLong(args[0], -1L);
            bool inSeconds = true;
            bool check = args.Length <= 1;
            if (!check)
            {
                // The optional second argument chooses the unit. True, which is also the default,
                // means seconds; false means the value is already in milliseconds.
                inSeconds = SqlFunctionBase.Converter.GetValueAsBoolean(args[1], true);
            }

            check = !inSeconds;
            if (!check)
            {
                // Seconds become milliseconds; for example, 86400 becomes 86,400,000, which is one
                // day after the epoch.
                time *= 1000L;
            }

            DateTimeValue date = this.ToDateTimeValue(time);
            object result = date;
            return result;
        }

        private DateTimeValue ToDateTimeValue(long milliseconds)
        {
            try
            {
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The milliseconds are added to the Unix epoch in UTC. A result outside the range
                // that DateTime supports makes AddMilliseconds throw, and that exception is
                // rewrapped as a Function error carrying the original message.
                return new DateTimeValue(epoch.AddMilliseconds(milliseconds));
            }
            catch (Exception ex)
            {
                throw ErrorMessages.CreateException("Function", ex.Message);
            }
        }
    }
}
