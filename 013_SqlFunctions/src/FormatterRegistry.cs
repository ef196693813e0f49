/*
 * Resolves a formatter key to the .NET Type that implements it, so a caller can find a formatter
 * by the name used in a template and then create or inspect it itself. One static table holds
 * every mapping. It is built lazily on the first call to GetFormatterType and is shared by all
 * callers for as long as the class is loaded. Building happens under a lock, while the lookup
 * itself runs after the lock is released. Several keys are aliases for thin subclasses that add
 * nothing to their base formatter, so two names can give identical behaviour.
 */
using System;

namespace SqlFunctions {

  /// <summary>
  /// Provides access to formatters.
  /// </summary>
  internal class FormatterRegistry {
    /// <summary>
    /// Shared key-to-Type table. It stays null until the first GetFormatterType call fills it and
    /// is only read after that. It holds Types rather than instances, so each caller decides how
    /// and when to instantiate, and no formatter object is shared between callers through this
    /// table.
    /// </summary>
    private static TypedHashtable<string, System.Type> lookupDct = null;

    /// <summary>
    /// Dedicated lock object used while the table is built. The code locks on this object rather
    /// than on lookupDct because that field starts out null, and locking on null throws.
    /// </summary>
    private static readonly object lookupLock = new object();

    /// <summary>
    /// Maps a key in the form "MELMETRO.FORMATTERS.NAME" to the class that implements it. An unknown
    /// key returns null.
    /// </summary>
    public static System.Type GetFormatterType(string formatter) {
      // Every call takes the lock, even after the table exists. A caller that arrives while
      // another thread is still filling the table therefore waits until the fill is finished and
      // never reads a partly built table.
      lock (lookupLock) {
      // Only the first call through the lock finds the field null and builds the table; every
      // later call skips the whole block and goes straight to the lookup.
      if (lookupDct == null) {
        // The field is assigned before any entry is added. No caller sees the half-filled table,
        // because each one must pass the null check inside the lock, which the building thread
        // holds until the last entry is in.
        lookupDct = new TypedHashtable<string, System.Type>();
        // Keys are stored upper case, each with the same prefix, and the stored value is the Type
        // itself, never an instance. Adding a formatter means adding one line here; typeof accepts
        // any type, so nothing in this method checks what the registered class implements.
        lookupDct.SetItem("MELMETRO.FORMATTERS.ABS",                typeof(AbsFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ADD",                typeof(AddFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ADDSTYLE",           typeof(AddStyleFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ALLOWNULL",          typeof(AllowNullFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.AND",                typeof(AndFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYAVERAGE",       typeof(ArrayAverageFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYFIND",          typeof(ArrayFindFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYMAX",           typeof(ArrayMaxFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYMEAN",          typeof(ArrayMeanFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYMEDIAN",        typeof(ArrayMedianFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYMIN",           typeof(ArrayMinFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYMODE",          typeof(ArrayModeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ARRAYSUM",           typeof(ArraySumFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.AZURELINK",          typeof(AzureLinkFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.BASE64DECODE",       typeof(Base64DecodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.BASE64ENCODE",       typeof(Base64EncodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CAPITALIZE",         typeof(CapitalizeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CAPITALIZEALL",      typeof(CapitalizeAllFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CAPTCHA",            typeof(CaptchaFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CEILING",            typeof(CeilingFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CENTER",             typeof(CenterFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CHECKSUM",           typeof(ChecksumFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.COMPARE",            typeof(CompareFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CONTAINS",           typeof(ContainsFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.COUNT",              typeof(CountFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CSVESCAPE",          typeof(CsvEscapeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.CURRENCY",           typeof(CurrencyFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DATE",               typeof(DateFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DATEADD",            typeof(DateAddFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DATEDIFF",           typeof(DateDiffFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DAY",                typeof(DayFormatter));
        // The global:: qualifier makes the compiler look up DayOfWeekFormatter in the global
        // namespace. The unqualified name on the WEEKDAY line is resolved from inside SqlFunctions
        // first, so keep both lines in mind when moving or renaming either class.
        lookupDct.SetItem("MELMETRO.FORMATTERS.DAYOFWEEK",          typeof(global::DayOfWeekFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DAYOFYEAR",          typeof(DayOfYearFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DECIMAL",            typeof(decimal));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DEF",                typeof(DefaultFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DIRECTORY",          typeof(DirectoryFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DIREXISTS",          typeof(DirectoryExistsFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DIV",                typeof(DivFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.DIVIDE",             typeof(DivideFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.EMPTY",              typeof(EmptyFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ENDSWITH",           typeof(EndsWithFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.EQUALS",             typeof(EqualsFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ESCAPECHARACTER",    typeof(EscapeCharacterFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.EXPANDTABS",         typeof(ExpandTabsFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.EXPR",               typeof(ExpressionFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FILECTIME",          typeof(FileCTimeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FILEEXISTS",         typeof(FileExistsFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FILEEXT",            typeof(FileExtFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FILEMTIME",          typeof(FileMTimeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FILENAME",           typeof(FileNameFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FILESIZE",           typeof(FileSizeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FILETIMENOW",        typeof(FileTimeNowFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FIND",               typeof(FindFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FLATTENXML",         typeof(FlattenXmlFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FLOOR",              typeof(FloorFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FROMFILETIME",       typeof(FromFileTimeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.FULLPATH",           typeof(FullPathFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETCWD",             typeof(GetCwdFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETDIRNAME",         typeof(GetDirNameFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETFILECTIME",       typeof(GetFileCTimeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETFILEEXT",         typeof(GetFileExtFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETFILEMTIME",       typeof(GetFileMTimeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETFILENAME",        typeof(GetFileNameFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETFILESIZE",        typeof(GetFileSizeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETFULLPATH",        typeof(GetFullPathFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETLENGTH",          typeof(GetLengthFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GETROOTPATH",        typeof(GetRootPathFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GOOGLEMETER",        typeof(GoogleMeterFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GOOGLEQRCODE",       typeof(GoogleQrCodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GREATERTHAN",        typeof(GreaterThanFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.GUID",               typeof(GuidFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.HIGHLIGHT",          typeof(HighlightFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.HIGHLIGHTWORD",      typeof(HighlightWordFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.HTMLDECODE",         typeof(HtmlDecodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.HTMLENCODE",         typeof(HtmlEncodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.IFEQUAL",            typeof(IfEqualFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.IFMATCHES",          typeof(IfMatchesFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.IFTRUE",             typeof(IfTrueFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.IMPLODE",            typeof(ImplodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.INSERT",             typeof(InsertFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISALPHA",            typeof(IsAlphaFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISALPHABETIC",       typeof(IsAlphabeticFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISALPHANUM",         typeof(IsAlphaNumFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISALPHANUMERIC",     typeof(IsAlphaNumericFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISBETWEEN",          typeof(IsBetweenFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISCHILD",            typeof(IsChildFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISDIGIT",            typeof(IsDigitFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISEQUAL",            typeof(IsEqualFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISGREATER",          typeof(IsGreaterFormatter));
        // ISLEAP maps to LeapYearFormatter, whose class name does not follow the key. It returns
        // one of two caller-chosen strings, depending on whether the parsed year is a leap year.
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISLEAP",             typeof(LeapYearFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISLESS",             typeof(IsLessFormatter));
        // ISLOWER, ISSPACE and ISUPPER test every character of the value, not only letters. A
        // digit or space anywhere in the value therefore gives the false result for ISLOWER and
        // ISUPPER.
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISLOWER",            typeof(IsLowerFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISNUMERIC",          typeof(IsNumericFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISSPACE",            typeof(IsSpaceFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ISUPPER",            typeof(IsUpperFormatter));
        // JOIN is an alias of IMPLODE: JoinFormatter derives from ImplodeFormatter and overrides
        // nothing.
        lookupDct.SetItem("MELMETRO.FORMATTERS.JOIN",               typeof(JoinFormatter));
        // JSESCAPE and JSONESCAPE call different Utilities escapers. Only JSESCAPE reads a
        // parameter, which it passes on as a padWithQuotes flag.
        lookupDct.SetItem("MELMETRO.FORMATTERS.JSESCAPE",           typeof(JsEscapeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.JSONESCAPE",         typeof(JsonEscapeFormatter));
        // JUST resolves to an empty subclass of LeftJustifyFormatter, which makes it an alias of
        // LJUST. Both pad to a width, on the right for a positive width and on the left for a
        // negative one.
        lookupDct.SetItem("MELMETRO.FORMATTERS.JUST",               typeof(JustFormatter));
        // LESSTHAN resolves to a subclass of IsLessFormatter that overrides nothing, so for the
        // same input and parameters it gives the same result as ISLESS.
        lookupDct.SetItem("MELMETRO.FORMATTERS.LESSTHAN",           typeof(LessThanFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.LFIND",              typeof(StringSearcher));
        lookupDct.SetItem("MELMETRO.FORMATTERS.LJUST",              typeof(LeftJustifyFormatter));
        // LSPLIT returns one token of the split value, counting from 1 on the left or from -1 on
        // the right. SPLIT, further down, maps to a different class.
        lookupDct.SetItem("MELMETRO.FORMATTERS.LSPLIT",             typeof(SplitTokenFormatter));
        // MATCH returns matched text through RegexMatchFormatter, while REGEXMATCH maps to the
        // separate RegexIsMatchFormatter, so the two keys are not aliases.
        lookupDct.SetItem("MELMETRO.FORMATTERS.MATCH",              typeof(RegexMatchFormatter));
        // MATHADD is an alias of ADD: MathAddFormatter derives from AddFormatter and adds no
        // members.
        lookupDct.SetItem("MELMETRO.FORMATTERS.MATHADD",            typeof(MathAddFormatter));
        // MATHMOD is an alias of MODULUS through the empty MathModFormatter subclass.
        lookupDct.SetItem("MELMETRO.FORMATTERS.MATHMOD",            typeof(MathModFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.MATHPOW",            typeof(MathPowFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.MATHROUND",          typeof(MathRoundFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.MATHSUB",            typeof(MathSubFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.MD5HASH",            typeof(Md5HashFormatter));
        // MODULUS uses the C# floating-point remainder, which keeps the sign of the dividend.
        lookupDct.SetItem("MELMETRO.FORMATTERS.MODULUS",            typeof(ModulusFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.MONTH",              typeof(MonthFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.MULTIPLY",           typeof(MultiplyFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.NOTEQUALS",          typeof(NotEqualsFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.NOW",                typeof(NowFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.NOWHITESPACE",       typeof(NoWhitespaceFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.OR",                 typeof(OrFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.PATHCOMBINE",        typeof(PathCombineFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.PERCENTAGE",         typeof(PercentageFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.PLATFORM",           typeof(PlatformFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.POW",                typeof(PowFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.PRINT",              typeof(PrintFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.PSVESCAPE",          typeof(PsvEscapeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.RAND",               typeof(RandFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.RANDOM",             typeof(RandomFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.RANDOMTEXT",         typeof(RandomTextFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.READABLESIZE",       typeof(ReadableSizeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.REGEX",              typeof(RegexFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.REGEXMATCH",         typeof(RegexIsMatchFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.REGEXREPLACE",       typeof(RegexReplaceFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.REMOVE",             typeof(RemoveFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.REPLACE",            typeof(ReplaceFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.RFIND",              typeof(RFindFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.RJUST",              typeof(RightJustifyFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ROOTPATH",           typeof(RootPathFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.ROUND",              typeof(RoundFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.RSPLIT",             typeof(RSplitFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.RSUBSTRING",         typeof(RSubstringFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.S3LINK",             typeof(S3LinkFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.SHA1HASH",           typeof(Sha1HashFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.SHA2HASH",           typeof(Sha2HashFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.SPLIT",              typeof(PlaceholderFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.SQLESCAPE",          typeof(SqlEscapeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.SQRT",               typeof(SquareRootFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.STARTSWITH",         typeof(StartsWithFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.STRIPHTML",          typeof(StripHtmlFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.SUBSTRING",          typeof(SubstringFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.SUBTRACT",           typeof(SubtractFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOALPHA",            typeof(LettersOnlyFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOALPHANUM",         typeof(AlphanumericFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOANCHOR",           typeof(AnchorFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOBOLD",             typeof(BoldFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TODATE",             typeof(ToDateFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOFILENAME",         typeof(ToFileNameFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOFILETIME",         typeof(ToFileTimeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOITALIC",           typeof(ItalicFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOLINK",             typeof(LinkFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOLOWER",            typeof(ToLowerFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOMAILTO",           typeof(MailToLinkFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOMONTH",            typeof(MonthNameFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TORADIX",            typeof(RadixConvertFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOUPPER",            typeof(ToUpperFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TOUTC",              typeof(ToUtcFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TRIM",               typeof(TrimFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TRIMEND",            typeof(TrimEndFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TRIMSTART",          typeof(TrimStartFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TRUNCATE",           typeof(TruncateFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.TSVESCAPE",          typeof(TsvEscapeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.URLDECODE",          typeof(UrlDecodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.URLENCODE",          typeof(UrlEncodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.UTCNOW",             typeof(UtcNowFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.WEEKDAY",            typeof(DayOfWeekFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.WORDWRAP",           typeof(WordWrapFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.XMLDECODE",          typeof(XmlDecodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.XMLENCODE",          typeof(XmlEncodeFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.YEAR",               typeof(YearFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.YUIBUTTON",          typeof(YuiButtonFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.YUIDATEPICKER",      typeof(YuiDatePickerFormatter));
        lookupDct.SetItem("MELMETRO.FORMATTERS.YUIRTE",             typeof(YuiRteFormatter));
	  }
	  }

	  // The lookup runs outside the lock and relies on the table never being written after it is
	  // built. A key must match as stored, prefix included; a bare name without the prefix finds
	  // nothing.
	  if (lookupDct.ContainsKey(formatter)) {
          return lookupDct.GetItem(formatter);
	  }
      // An unknown key returns null rather than throwing, so callers must check the result before
      // they instantiate anything.
      return null;
	}
  }
}
