/*
 * Maps a formatter function name to the Type that implements it. ResolveFunctionType fills a fixed
 * table of prefixed names and their types on its first call, then answers from that table. The
 * check and the filling run under a lock, so callers that arrive at the same moment build the
 * table only once. Any name not in the table is passed on to FormatterRegistry.GetFormatterType,
 * so for a name present in both places the table wins. The table lives in a static field, so every
 * caller shares it, and it is never rebuilt after the first fill.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Resolves formatter function names to their implementing types
    /// </summary>
    internal class FunctionTypeResolver
    {
        /// <summary>
        /// The result is either the Type stored in the table for name or whatever FormatterRegistry
        /// returns for it. This method does not check the registry's answer, so a caller must
        /// handle a name neither source knows.
        /// </summary>
        public static Type ResolveFunctionType(string name)
        {
            // The lock is taken on every call, not only the first one. A thread that arrives while
            // another is still adding entries waits here until the whole table is in place.
            lock (functionDictionaryLock)
            {
            if (functionDictionary == null)
            {
                // The field is set before any entry is added, so it is the lock, not the null
                // check alone, that keeps other callers from reading a table that is still being
                // filled.
                functionDictionary = new TypedHashtable<string, Type>();

                // Every key carries the full MELMETRO.FORMATTERS prefix, and some, like this one,
                // end in 2. A caller must pass the name exactly in that form for the table to
                // match; any other spelling goes to the registry instead.
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ABS2", typeof(AbsFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ATN2", typeof(Atan2Function));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.CHAR2", typeof(CharFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.CONTAINS2", typeof(ContainsFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.COS", typeof(CosFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.COT", typeof(CotFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFunction));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAdd2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiff2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromPartsFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromPartsFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DAY2", typeof(Day2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.EOMONTH", typeof(EomonthFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ENDSWITH2", typeof(EndsWith2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.EXP", typeof(ExpFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.EXPR2", typeof(Expr2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.FLOOR2", typeof(Floor2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.FORMAT", typeof(FormatFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.INDEXOF", typeof(IndexOfFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.LEFT", typeof(LeftFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.LEN", typeof(LenFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.LOG", typeof(LogFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.LOG10", typeof(Log10Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.LOWER", typeof(LowerFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.LTRIM", typeof(LtrimFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.MONTH2", typeof(Month2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.NCHAR", typeof(NcharFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.PI", typeof(PiFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.POWER", typeof(PowerFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.RAND2", typeof(Rand2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.REPLACE2", typeof(Replace2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.RIGHT", typeof(RightFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.ROUND2", typeof(Round2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.RTRIM", typeof(RtrimFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SIGN", typeof(SignFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SIN", typeof(SinFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromPartsFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SOUNDEX", typeof(SoundexFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SPACE", typeof(SpaceFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SQRT2", typeof(Sqrt2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.STARTSWITH2", typeof(StartsWith2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.STR", typeof(StrFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.STUFF", typeof(StuffFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SUBSTRING2", typeof(Substring2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTimeFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.TAN", typeof(TanFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromPartsFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.TRIM2", typeof(Trim2Formatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.UNICODE", typeof(UnicodeFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.UPPER", typeof(UpperFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFormatter));
                functionDictionary.SetItem("MELMETRO.FORMATTERS.YEAR2", typeof(Year2Formatter));
            }
            }

            // Read after the lock is released; by this point this call or an earlier one has
            // finished filling the table, and nothing in this class changes it afterwards.
            bool containsFunction = functionDictionary.ContainsKey(name);

            if (containsFunction)
            {
                return functionDictionary.GetItem(name);
            }
            else
            {
                // Names missing from the table fall through here, so new formatters can be found
                // through FormatterRegistry without an entry above.
                return FormatterRegistry.GetFormatterType(name);
            }
        }

        /// <summary>
        /// Filled lazily by ResolveFunctionType and never set back to null in this class, so all
        /// callers share one table once the first call has run.
        /// </summary>
        static TypedHashtable<string, Type> functionDictionary = null;

        /// <summary>
        /// Guards the first fill of functionDictionary, and the lock is taken on every
        /// ResolveFunctionType call.
        /// </summary>
        private static readonly object functionDictionaryLock = new object();
    }
}
