/*
 * Builds, on first request, the table that maps each SQL function name to its function object, and
 * returns that same table on every later call. Each entry holds a single instance, so one object
 * serves every use of its name. For the classes shown in these files, each key matches the name
 * the class passes to its base constructor; keep that match when adding a function with a new
 * SetItem line.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FunctionRegistry
	{
		/// <summary>
		/// Stays null until GetFunctions first runs and is never reassigned afterwards.
		/// </summary>
		private static TypedHashtable<string, IFunction> functions;

		/// <summary>
		/// Returns the live table, not a copy, so entries a caller adds or replaces through SetItem
		/// are seen by every later caller.
		/// </summary>
		public static TypedHashtable<string, IFunction> GetFunctions()
		{
			// Only the first call builds and fills the table; later calls go straight to the
			// return.
			if (functions == null)
			{
				functions = new TypedHashtable<string, IFunction>();
				functions.SetItem("ABS", new AbsFunction2());
				// EXPR uses the parameterless ExpressionFunction, so its IsServerSideFunction
				// reports false.
				functions.SetItem("EXPR", new ExpressionFunction());
				functions.SetItem("SUBSTRING", new SubstringFunction());
				functions.SetItem("JSON_EXTRACT", new JsonExtractFunction());
				functions.SetItem("JSON_AVG", new JsonAvgFunction());
				functions.SetItem("JSON_COUNT", new JsonCountFunction());
				functions.SetItem("JSON_MAX", new JsonMaxFunction());
				functions.SetItem("JSON_MIN", new JsonMinFunction());
				functions.SetItem("JSON_SUM", new JsonSumFunction());
				functions.SetItem("CONCAT", new ConcatFunction2());
				functions.SetItem("UPPER", new UpperFunction());
				functions.SetItem("ASCII", new AsciiFunction2());
				functions.SetItem("CHAR", new CharFunction2());
				functions.SetItem("CHARINDEX", new CharIndexFunction2());
				functions.SetItem("INDEXOF", new IndexOfFunction());
				functions.SetItem("CONTAINS", new ContainsFunction2());
				functions.SetItem("LEN", new LengthFunction());
				functions.SetItem("LTRIM", new TrimLeftFunction());
				functions.SetItem("NCHAR", new NcharFunction());
				functions.SetItem("SOUNDEX", new SoundexFunction());
				functions.SetItem("SPACE", new SpaceFunction());
				functions.SetItem("TRIM", new TrimFunction());
				functions.SetItem("RTRIM", new RtrimFunction());
				functions.SetItem("UNICODE", new UnicodeFunction());
				functions.SetItem("PATINDEX", new PatIndexFunction());
				functions.SetItem("STR", new StrFunction());
				functions.SetItem("QUOTENAME", new QuoteNameFunction());
				functions.SetItem("STUFF", new StuffFunction());
				functions.SetItem("REPLACE", new ReplaceFunction());
				// FORMAT takes a date or number and a format string; see FormatFunction for the
				// two- and three-argument forms.
				functions.SetItem("FORMAT", new FormatFunction());
				functions.SetItem("REPLICATE", new ReplicateFunction());
				functions.SetItem("LEFT", new LeftFunction());
				functions.SetItem("REVERSE", new ReverseFunction());
				functions.SetItem("RIGHT", new RightFunction());
				functions.SetItem("LOWER", new LowerFunction());
				functions.SetItem("STARTSWITH", new StartsWithFunction());
				// ENDSWITH gives 1 or 0 and upper-cases both strings first.
				functions.SetItem("ENDSWITH", new EndsWithFunction());
				functions.SetItem("XML_EXTRACT", new XmlExtractFunction());
				functions.SetItem("TOSTRING", new ToStringFunction());
				// CURRENT_TIMESTAMP's class is also the one that GETDATE creates and delegates to
				// on each call.
				functions.SetItem("CURRENT_TIMESTAMP", new CurrentTimestampFunction2());
				functions.SetItem("DATEFROMPARTS", new DateFromPartsFunction());
				functions.SetItem("DATENAME", new DateNameFunction());
				functions.SetItem("DATEPART", new DatePartFunction());
				functions.SetItem("DATETIME2FROMPARTS", new DateTime2FromPartsFunction());
				// EOMONTH takes an optional month offset as its second argument.
				functions.SetItem("EOMONTH", new EomonthFunction());
				functions.SetItem("SMALLDATETIMEFROMPARTS", new SmallDateTimeFromPartsFunction());
				functions.SetItem("ISDATE", new IsDateFunction());
				functions.SetItem("SYSUTCDATETIME", new SysUtcDateTimeFunction());
				functions.SetItem("DATETIMEFROMPARTS", new DateTimeFromPartsFunction());
				functions.SetItem("SYSUTCDATETIME", new SysUtcDateTimeFunction());
				functions.SetItem("TIMEFROMPARTS", new TimeFromPartsFunction());
				functions.SetItem("YEAR", new YearFunction());
				functions.SetItem("MONTH", new MonthFunction());
				functions.SetItem("DAY", new DayFunction());
				functions.SetItem("DATEDIFF", new DateDiffFunction());
				functions.SetItem("DATEADD", new DateAddFunction());
				// FROM_UNIXTIME treats its input as seconds unless a second argument converts to
				// false.
				functions.SetItem("FROM_UNIXTIME", new FromUnixTimeFunction());
				functions.SetItem("ACOS", new AcosFunction2());
				functions.SetItem("ASIN", new AsinFunction2());
				functions.SetItem("ATAN", new AtanFunction2());
				functions.SetItem("ATN2", new Atn2Function());
				functions.SetItem("CEILING", new CeilingFunction2());
				functions.SetItem("COS", new CosFunction2());
				functions.SetItem("COT", new CotFunction2());
				// DEGREES and EXP return null for NULL input, and FLOOR returns an int.
				functions.SetItem("DEGREES", new DegreesFunction());
				functions.SetItem("EXP", new ExpFunction());
				functions.SetItem("FLOOR", new FloorFunction());
				functions.SetItem("LOG", new LogFunction());
				functions.SetItem("LOG10", new Log10Function());
				functions.SetItem("PI", new PiFunction());
				functions.SetItem("POWER", new PowerFunction());
				functions.SetItem("RADIANS", new RadiansFunction());
				functions.SetItem("RAND", new RandFunction());
				functions.SetItem("ROUND", new RoundFunction());
				functions.SetItem("SIGN", new SignFunction());
				functions.SetItem("SIN", new SinFunction());
				functions.SetItem("SQRT", new SqrtFunction());
				functions.SetItem("SQUARE", new SquareFunction());
				functions.SetItem("TAN", new TanFunction());
				functions.SetItem("CURRENT_DATE", new CurrentDateFunction2());
				functions.SetItem("GETDATE", new GetDateFunction());
				functions.SetItem("GETUTCDATE", new UtcNowFunction());
				functions.SetItem("SYSDATETIME", new SysDateTimeFunction());
				functions.SetItem("STRTODATE", new StrToDateFunction());
				functions.SetItem("HEX", new HexFunction());
				// The FD entries for quarter, month and week each accept an optional offset
				// counted in their own unit: quarters, months or weeks.
				functions.SetItem("FDQUARTER", new FirstDayOfQuarterFunction());
				functions.SetItem("LDQUARTER", new LdQuarterFunction());
				functions.SetItem("FDMONTH", new FirstDayOfMonthFunction());
				functions.SetItem("LDMONTH", new LdMonthFunction());
				functions.SetItem("FDWEEK", new FirstDayOfWeekFunction());
				functions.SetItem("LDWEEK", new LdWeekFunction());
				functions.SetItem("NEGATE", new NegateFunction());
				functions.SetItem("QUARTER", new QuarterFunction());
				functions.SetItem("MOD", new ModFunction());
				functions.SetItem("WEEK", new WeekFunction());
				functions.SetItem("HOUR", new HourFunction());
				functions.SetItem("MINUTE", new MinuteFunction());
				functions.SetItem("SECOND", new SecondFunction());
				functions.SetItem("DAYOFWEEK", new DayOfWeekFunction());
				functions.SetItem("DAYOFMONTH", new DayOfMonthFunction());
				functions.SetItem("DAYOFYEAR", new DayOfYearFunction());
				functions.SetItem("LOCATE", new LocateFunction());
				functions.SetItem("ATAN2", new Atan2Function2());
				functions.SetItem("CHAR_LENGTH", new CharLengthFunction());
				functions.SetItem("OCTET_LENGTH", new OctetLengthFunction());
				functions.SetItem("DATE_FORMAT", new DateFormatFunction());
				functions.SetItem("TRUNC", new TruncFunction());
				functions.SetItem("DATE_TRUNC", new DateTruncFunction());
				functions.SetItem("DATE", new DateFunction());
				// FILESIZE and FILEMODIFIEDTIME read the local file system and raise 'The URI is
				// invalid' for a path that is empty, absent or not a file.
				functions.SetItem("FILESIZE", new FileSizeFunction());
				functions.SetItem("FILEMODIFIEDTIME", new FileModifiedTimeFunction());
				functions.SetItem("TO_DAYS", new ToDaysFunction());
				functions.SetItem("LAST_WEEK", new LastWeekFunction());
				functions.SetItem("LAST_MONTH", new LastMonthFunction());
				functions.SetItem("LAST_YEAR", new LastYearFunction());
				functions.SetItem("GREATEST", new GreatestFunction());
				functions.SetItem("LEAST", new LeastFunction());
				// FROM_DAYS rejects day numbers below 578101, the number that maps to 1582-10-15.
				functions.SetItem("FROM_DAYS", new FromDaysFunction());
			}
			return functions;
		}
	}
}
