/*
 * Holds the single lookup table from SQL function names to the objects that evaluate them. The
 * table is built lazily on the first GetFunctions call, with one new instance for each name, and
 * kept in a static field. Every later call returns that same table, so each registered object
 * serves every query that uses its name. Some names get separate instances of the same class, such
 * as CEILING and CEIL or EOMONTH and LAST_DAY, so those names behave alike.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class FunctionRegistry {
		/// <summary>
		/// Null until the first GetFunctions call; it then holds the shared table for the rest of
		/// the process.
		/// </summary>
		private static TypedHashtable<string, IFunction> functions;

		/// <summary>
		/// Returns the table object itself, so any change a caller makes to it is seen by all later
		/// callers.
		/// </summary>
		public static TypedHashtable<string, IFunction> GetFunctions() {
			// Registration runs only while the field is null, which keeps each name's instance
			// created once.
			if(functions == null) {
				functions = new TypedHashtable<string, IFunction>();

				// Keys are stored in upper case, as written here.
				functions.Put("ABS", new AbsFunction());
				functions.Put("EXPR", new ExpressionFunction());
				functions.Put("SUBSTRING", new SubstringFunction());

				functions.Put("JSON_EXTRACT", new JsonExtractFunction());
				functions.Put("JSON_AVG", new JsonAvgFunction());
				functions.Put("JSON_COUNT", new JsonCountFunction());
				functions.Put("JSON_MAX", new JsonMaxFunction());
				functions.Put("JSON_MIN", new JsonMinFunction());
				functions.Put("JSON_SUM", new JsonSum());

				functions.Put("CONCAT", new ConcatFunction());
				functions.Put("UPPER", new UpperFunction());
				functions.Put("ASCII", new AsciiFunction());
				functions.Put("CHAR", new CharFunction());
				functions.Put("CHARINDEX", new CharIndexFunction());
				functions.Put("INDEXOF", new IndexOfFunction());
				functions.Put("CONTAINS", new ContainsFunction());
				// LEN maps to Length2, a different class from CHAR_LENGTH and OCTET_LENGTH
				// registered further down.
				functions.Put("LEN", new Length2());
				functions.Put("LTRIM", new LeftTrim());
				functions.Put("NCHAR", new NChar());
				functions.Put("SOUNDEX", new SoundexFunction());
				functions.Put("SPACE", new SpaceFunction());
				functions.Put("TRIM", new TrimFunction());
				functions.Put("RTRIM", new RTrimFunction());
				functions.Put("UNICODE", new UnicodeFunction());
				functions.Put("PATINDEX", new PatIndex());
				functions.Put("STR", new StrFunction());
				functions.Put("QUOTENAME", new QuoteNameFunction());
				functions.Put("STUFF", new StuffFunction());
				functions.Put("REPLACE", new ReplaceFunction());
				functions.Put("FORMAT", new FormatFunction());
				functions.Put("REPLICATE", new ReplicateFunction());
				functions.Put("LEFT", new Left2());
				functions.Put("REVERSE", new ReverseFunction());
				functions.Put("RIGHT", new RightFunction());
				functions.Put("LOWER", new Lower());
				functions.Put("STARTSWITH", new StartsWithFunction());
				functions.Put("ENDSWITH", new EndsWithFunction());

				functions.Put("XML_EXTRACT", new XmlExtractFunction());

				functions.Put("TOSTRING", new ToStringFunction());

				functions.Put("CURRENT_TIMESTAMP", new CurrentTimestampFunction());
				functions.Put("DATEFROMPARTS", new DateFromPartsFunction());
				functions.Put("DATENAME", new DateNameFunction());
				functions.Put("DATEPART", new DatePartFunction());
				functions.Put("DATETIME2FROMPARTS", new DateTime2FromPartsFunction());
				// EOMONTH and LAST_DAY each get their own EomonthFunction, so both names give the
				// same result.
				functions.Put("EOMONTH", new EomonthFunction());
				functions.Put("LAST_DAY", new EomonthFunction());
				functions.Put("SMALLDATETIMEFROMPARTS", new SmallDateTimeFromPartsFunction());
				functions.Put("ISDATE", new IsDateFunction());
				functions.Put("SYSUTCDATETIME", new SysUtcDateTimeFunction());
				functions.Put("DATETIMEFROMPARTS", new DateTimeFromPartsFunction());
				functions.Put("SYSUTCDATETIME", new SysUtcDateTimeFunction());
				functions.Put("TIMEFROMPARTS", new TimeFromPartsFunction());
				functions.Put("YEAR", new YearFunction());
				functions.Put("MONTH", new Month());
				functions.Put("DAY", new DayFunction());
				functions.Put("DATEDIFF", new DateDiffFunction());
				functions.Put("DATEADD", new DateAddFunction());
				functions.Put("FROM_UNIXTIME", new FromUnixTimeFunction());

				functions.Put("ACOS", new AcosFunction());
				functions.Put("ASIN", new AsinFunction());
				functions.Put("ATAN", new AtanFunction());
				functions.Put("ATN2", new Atn2Function());
				// CEILING and CEIL are aliases, each backed by a separate CeilingFunction
				// instance.
				functions.Put("CEILING", new CeilingFunction());
				functions.Put("CEIL", new CeilingFunction());
				functions.Put("COS", new CosFunction());
				functions.Put("COT", new CotFunction());
				functions.Put("DEGREES", new DegreesFunction());
				functions.Put("EXP", new ExpFunction());
				functions.Put("FLOOR", new FloorFunction());
				functions.Put("LOG", new Log2());
				functions.Put("LOG10", new Log10());
				functions.Put("PI", new Pi2());
				functions.Put("POWER", new Power());
				functions.Put("RADIANS", new RadiansFunction());
				functions.Put("RAND", new RandFunction());
				functions.Put("ROUND", new RoundFunction());
				functions.Put("SIGN", new SignFunction());
				functions.Put("SIN", new SinFunction());
				functions.Put("SQRT", new SqrtFunction());
				functions.Put("SQUARE", new SquareFunction());
				functions.Put("TAN", new TanFunction());

				functions.Put("CURRENT_DATE", new CurrentDateFunction());
				functions.Put("GETDATE", new GetDateFunction());
				functions.Put("GETUTCDATE", new GetUtcDateFunction());
				functions.Put("SYSDATETIME", new SysDateTimeFunction());
				functions.Put("STRTODATE", new StrToDateFunction());

				functions.Put("HEX", new HexFunction());

				functions.Put("FDQUARTER", new FirstDayOfQuarterFunction());
				functions.Put("LDQUARTER", new LastDayOfQuarter());
				functions.Put("FDMONTH", new FirstDayOfMonthFunction());
				functions.Put("LDMONTH", new LastDayOfMonth());
				functions.Put("FDWEEK", new FirstDayOfWeekFunction());
				functions.Put("LDWEEK", new LastDayOfWeek());

				functions.Put("NEGATE", new Negate());
				functions.Put("QUARTER", new Quarter());
				functions.Put("MOD", new Mod());
				functions.Put("WEEK", new WeekFunction());
				functions.Put("HOUR", new HourFunction());
				functions.Put("MINUTE", new Minute());
				functions.Put("SECOND", new SecondFunction());

				functions.Put("DAYOFWEEK", new DayOfWeekFunction());
				// DAYOFMONTH's object creates its own DayFunction rather than using the DAY entry
				// above.
				functions.Put("DAYOFMONTH", new DayOfMonthFunction());
				functions.Put("DAYOFYEAR", new DayOfYearFunction());

				functions.Put("LOCATE", new Locate());
				// ATAN2 uses Atan2Function, a different class from the ATN2 entry's Atn2Function.
				functions.Put("ATAN2", new Atan2Function());
				functions.Put("CHAR_LENGTH", new CharLengthFunction());
				functions.Put("OCTET_LENGTH", new OctetLength());

				// DATE_FORMAT reads %-style specifiers, unlike FORMAT registered above, which uses
				// FormatFunction.
				functions.Put("DATE_FORMAT", new DateFormatFunction());

				// TRUNC uses TruncateFunction, separate from the two date truncation entries that
				// follow. DATE_TRUNC takes the date first and a unit code second, while
				// DATE_TRUNC2 takes a part name first.
				functions.Put("TRUNC", new TruncateFunction());
				functions.Put("DATE_TRUNC", new DateTruncFunction());
				functions.Put("DATE_TRUNC2", new DateTrunc2Function());

				functions.Put("DATE", new DateFunction());

				functions.Put("FILESIZE", new FileSizeFunction());
				functions.Put("FILEMODIFIEDTIME", new FileModifiedTimeFunction());

				// TO_DAYS and FROM_DAYS are registered as separate entries, each backed by its own
				// class.
				functions.Put("TO_DAYS", new ToDaysFunction());
				functions.Put("LAST_WEEK", new LastWeek());
				functions.Put("LAST_MONTH", new LastMonth());
				functions.Put("LAST_YEAR", new LastYear());

				functions.Put("GREATEST", new GreatestFunction());
				functions.Put("LEAST", new Least());

				functions.Put("FROM_DAYS", new FromDaysFunction());

				functions.Put("_ROW_NUMBER_", new RowNumberFunction());

				functions.Put("HASHBYTES", new HashBytesFunction());

				functions.Put("MASK", new Mask());

				// EXTRACT and POSITION are backed by their own classes, separate from DATEPART and
				// CHARINDEX or LOCATE.
				functions.Put("EXTRACT", new ExtractFunction());
				functions.Put("POSITION", new Position());

				functions.Put("CURRENT_TIME", new CurrentTimeFunction());
				// DAYNAME returns an English weekday name from the fixed table in DayNameFunction.
				functions.Put("DAYNAME", new DayNameFunction());
				functions.Put("MONTHNAME", new MonthName());
				functions.Put("MAKEDATE", new MakeDate());
				functions.Put("SPLIT", new SplitFunction());
			}

			return functions;
		}
	}
}
