/*
 * Implements several SQL scalar functions on top of ScalarFunctionBase, along with the value
 * coercion, aggregation and option helpers around them. Most functions run in the same order:
 * ValidateArgumentCount, then an IsNullValue check on the first argument that returns early, then
 * the inherited Converter to coerce arguments before computing. ValueConverter is the coercion
 * layer: most of its typed getters check null, then strings, then date and time types, and leave
 * string parsing and formatting to a DataValueConverter. AggregateAccumulator keeps a running
 * maximum chosen by Kind, and ImportOptions is a copyable bag of settings with bit-flag tests.
 */
using System;

namespace SqlFunctions {
	using System;
	using System.Xml;
	using EvdeFen.Sql;

	/// <summary>
	/// TRUNC(value [, places]) cuts a number toward zero at the given decimal place instead of
	/// rounding it; a negative place count clears digits to the left of the point.
	/// </summary>
	internal class TruncateFunction : ScalarFunctionBase {
		//this is a constructor for this TRUNC funcition
		public TruncateFunction() : base("TRUNC", 7, 1, 2) {
		}
		//this is the method to call TRUNC function
		public override object Evaluate(FunctionEvaluationContext context, object[] args) {
			//call checkargs method to check arguments number
			ValidateArgumentCount(args);
			//check if the given dat is null or not
			if (IsNullValue(args[0]))
				return null;
			
			//if arguments at least contains 2 arguments
			int valueAsInt = 0;
			// With only one argument, places stays 0, which means truncation to a whole number.
			if (args.Length > 1) {
				//parsing 2nd argument for an int
				valueAsInt = Converter.GetValueAsInt(args[1], 0);
			}
			// Every accepted numeric input is widened to decimal so the truncation runs in decimal
			// arithmetic; a string that decimal.TryParse rejects leaves valueAsDecimal at 0, so
			// the function returns 0 instead of failing.
			decimal valueAsDecimal;
			if (args[0] is decimal) { // type is already decimal
				valueAsDecimal = (decimal) args[0];
			} else if (args[0] is string) {
				//try to parse 1st argument to decimal
				decimal.TryParse((string) args[0], out valueAsDecimal);
			} else if (args[0] is double) {
				valueAsDecimal = new decimal((double) args[0]);
			} else if (args[0] is float) {
				valueAsDecimal = new decimal((float) args[0]);
			} else if (args[0] is long) {
				valueAsDecimal = new decimal((long) args[0]);
			} else if (args[0] is int) {
				valueAsDecimal = new decimal((int) args[0]);
			} else if (args[0] is short) {
				valueAsDecimal = new decimal((short) args[0]);
			} else {
				//else it will be throw an exception
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
			}
			//if the given value is 0
			if (valueAsDecimal == 0) {
				//return 0
				return valueAsDecimal;
			}
			//if no decimal places are given
			if (valueAsInt == 0) {
				//truncate to a whole number
				return decimal.Truncate(valueAsDecimal);
			}

			//if 2nd arg>0
			decimal num1 = decimal.Truncate(valueAsDecimal);
			// The whole part num1 and the fraction num2 are cut separately; the fraction keeps the
			// input's sign, so negative values also truncate toward zero.
			decimal num2 = valueAsDecimal - num1;
			if (valueAsInt > 0) {
				// Example, 123.456 with 2 places: num1 = 123, num2 = 0.456, num3 = 100,
				// Truncate(45.6) = 45, 45 / 100 = 0.45, result 123.45; for -123.456 the fraction
				// is -0.456, Truncate(-45.6) = -45 and the result is -123.45.
				int num3 = (int) Math.Pow(10.0, valueAsInt);
				num2 = decimal.Truncate(num2*num3)/num3;
			}
			//if 2nd arg<0
			else if (valueAsInt < 0) {
				// Negative places drop the fraction and cut the whole part at tens, hundreds and
				// so on: 123.456 with -1 gives num3 = 10, Truncate(123 / 10) = 12, 12 * 10 = 120.
				num2 = new decimal(0);
				int num3 = (int) Math.Pow(10.0, -valueAsInt);
				num1 = decimal.Truncate(num1/num3)*num3;
			}

			decimal num4 = num1 + num2;
			return num4;
		}
	}


	/// <summary>
	/// UNICODE returns the numeric UTF-16 code of the first character of its argument's string
	/// form.
	/// </summary>
	internal class UnicodeFunction : ScalarFunctionBase {
		public UnicodeFunction() : base("UNICODE", 11, 1, 1) {
		}

		/// <summary>
		/// A null argument or an empty string gives 0, not null.
		/// </summary>
		public override object Evaluate(FunctionEvaluationContext context, object[] args) {

			//checks argument length
			ValidateArgumentCount(args);
			// check if 1st element is null or not
			if (IsNullValue(args[0]))
				return 0;

			// returns unicode value
			string text = Converter.GetValueAsString(args[0], null);
			if (string.IsNullOrEmpty(text))
				return 0;
			// Only the first char is read, so for a character outside the Basic Multilingual Plane
			// this gives the high surrogate rather than the full code point.
			return (int) text[0];
		}

	}

	internal class UpperFunction : ScalarFunctionBase {
		public UpperFunction() : base("UPPER", 16, 1, 1) {
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args) {
			//checks argument length
			ValidateArgumentCount(args);
			// check if 1st element is null or not
			if (IsNullValue(args[0]))
				return null;

			// returns upper case 
			String valueString = Converter.GetValueAsString(args[0], "");

			// ToUpper() applies the current culture's casing rules, so the result can depend on
			// the thread culture.
			return valueString.ToUpper();
		}
	}

	/// <summary>
	/// Turns arbitrary runtime values into the typed results that functions need, using a
	/// DataValueConverter for parsing strings and formatting values.
	/// </summary>
	internal class ValueConverter : IValueConverter {
		/// <summary>
		/// May be null; GetConverter then substitutes DataValueConverter.Instance, which is what
		/// the parameterless constructor relies on.
		/// </summary>
		private DataValueConverter converter;

		public ValueConverter()
			: this(null) {
		}

		public ValueConverter(DataValueConverter dataConverter) {
			converter = dataConverter;
		}

		/// <summary>
		/// This getter and the numeric and boolean ones after it share one order: null returns the
		/// caller's default, a string is parsed by the converter with a type code,
		/// FlexibleDateTime, DateTime and TimeSpan become tick counts, and anything else goes
		/// through System.Convert, which throws for types it cannot convert.
		/// </summary>
		public decimal GetValueAsDecimal(object value, decimal defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (decimal)GetConverter().ConvertString(value.ToString(), 7, 0);
			
			if (value is FlexibleDateTime)
				return Convert.ToDecimal(((FlexibleDateTime) value).GetTicks());
			
			if (value is DateTime)
				return Convert.ToDecimal(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToDecimal(((TimeSpan)value).Ticks);
			
			return Convert.ToDecimal(value);
		}

		public double GetValueAsDouble(object value, double defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (double)GetConverter().ConvertString(value.ToString(), 8, 0);
			
			if (value is FlexibleDateTime)
				return ((FlexibleDateTime) value).GetTicks();

			if (value is DateTime)
				return Convert.ToDouble(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToDouble(((TimeSpan)value).Ticks);
			
			return Convert.ToDouble(value);
		}

		public float GetValueAsFloat(object value, float defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (float)GetConverter().ConvertString(value.ToString(), 15, 0);
			
			if (value is FlexibleDateTime)
				return ((FlexibleDateTime) value).GetTicks();
			
			if (value is DateTime)
				return Convert.ToSingle(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToSingle(((TimeSpan)value).Ticks);
			
			return Convert.ToSingle(value);
		}

		public int GetValueAsInt(object value, int defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (int)GetConverter().ConvertString(value.ToString(), 11, 0);
			
			if (value is FlexibleDateTime)
				return (int)((FlexibleDateTime) value).GetTicks();
			
			if (value is DateTime)
				return Convert.ToInt32(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToInt32(((TimeSpan)value).Ticks);
			
			return Convert.ToInt32(value);
		}

		public long GetValueAsLong(object value, long defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (long)GetConverter().ConvertString(value.ToString(), 12, 0);
			
			if (value is FlexibleDateTime)
				return ((FlexibleDateTime) value).GetTicks();
			
			if (value is DateTime)
				return Convert.ToInt64(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToInt64(((TimeSpan)value).Ticks);
			
			return Convert.ToInt64(value);
		}

		public short GetValueAsShort(object value, short defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (short)GetConverter().ConvertString((string) value, 10, 0);
			
			if (value is FlexibleDateTime)
				return (short) ((FlexibleDateTime) value).GetTicks();
			
			if (value is DateTime)
				return Convert.ToInt16(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToInt16(((TimeSpan)value).Ticks);
			
			return Convert.ToInt16(value);
		}

		public byte GetValueAsByte(object value, byte defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (byte)GetConverter().ConvertString(value.ToString(), 2, 0);
			
			if (value is FlexibleDateTime)
				return (byte) ((FlexibleDateTime) value).GetTicks();
			
			if (value is DateTime)
				return Convert.ToByte(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToByte(((TimeSpan)value).Ticks);
			
			return Convert.ToByte(value);
		}

		/// <summary>
		/// Accepts only byte arrays, strings and single bytes; any other type raises the conversion
		/// error naming the type and BINARY.
		/// </summary>
		public byte[] GetValueAsBinary(object value, byte[] defaultValue) {
			if (value == null)
				return defaultValue;
			
			// The incoming array is returned as the same reference, so caller and source share it.
			if (value is byte[])
				return (byte[]) value;
			
			if (value is string)
				return (byte[])GetConverter().ConvertString(value.ToString(), 1, 0);
			
			if (value is byte) return new byte[] {(byte) value};

			throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.",
			                       new object[] { value.GetType().ToString(), "BINARY" }), new object[0]);
		}

		public bool GetValueAsBoolean(object value, bool defaultValue) {
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (bool)GetConverter().ConvertString(value.ToString(), 3, 0);
			
			// A FlexibleDateTime counts as true when its tick count is nonzero, the same result
			// Convert.ToBoolean gives for the DateTime and TimeSpan ticks below.
			if (value is FlexibleDateTime) {
				var ticks = ((FlexibleDateTime) value).GetTicks();

				return ticks != 0;
			}
			
			if (value is DateTime)
				return Convert.ToBoolean(((DateTime)value).Ticks);
			
			if (value is TimeSpan)
				return Convert.ToBoolean(((TimeSpan)value).Ticks);
			
			return Convert.ToBoolean(value);
		}

		/// <summary>
		/// Strings are parsed with code 6, a FlexibleDateTime is returned as is, numbers are taken
		/// as ticks, and TimeSpan and DateTime are wrapped; other types, decimal included, raise
		/// the conversion error naming the type and Date.
		/// </summary>
		public FlexibleDateTime GetValueAsMIRORELDateTime(object value, FlexibleDateTime defaultValue) {
			long ticks;
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (FlexibleDateTime)GetConverter().ConvertString((string)value, 6, 0);
			
			if (value is FlexibleDateTime)
				return (FlexibleDateTime)value;
			
			// Floating values pass through GetValueAsLong, whose Convert.ToInt64 rounds to the
			// nearest whole tick with ties to even: 2.5 becomes 2 ticks and 3.5 becomes 4.
			if (value is float || value is double || value is int || value is short || value is byte || value is long) {
				ticks = GetValueAsLong(value, 0L);

				return new FlexibleDateTime(ticks);
			}
			if (value is TimeSpan)
				return new FlexibleDateTime(((TimeSpan)value).Ticks);
			
			if (value is DateTime)
				return new FlexibleDateTime((DateTime) value);
			
			throw ErrorMessages.CreateError("Function",
			    ErrorMessages.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", new object[] { value.GetType().ToString(), "Date" }), new object[0]);
		}

		/// <summary>
		/// Same rules as GetValueAsMIRORELDateTime, except that strings are parsed with code 17
		/// instead of 6.
		/// </summary>
		public FlexibleDateTime GetValueAsMIRORELDate(object value, FlexibleDateTime defaultValue) {
			long ticks;
			if (value == null)
				return defaultValue;
			
			if (value is string)
				return (FlexibleDateTime)GetConverter().ConvertString((string)value, 17, 0);
			
			if (value is FlexibleDateTime)
				return (FlexibleDateTime) value;
			
			if (value is float || value is double || value is int || value is short || value is byte || value is long) {
				ticks = GetValueAsLong(value, 0L);

				return new FlexibleDateTime(ticks);
			}
			if (value is TimeSpan)
				return new FlexibleDateTime(((TimeSpan)value).Ticks);
			
			if (value is DateTime)
				return new FlexibleDateTime((DateTime) value);
			
			throw ErrorMessages.CreateError("Function",
			    ErrorMessages.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", new object[] { value.GetType().ToString(), "Date" }), new object[0]);
		}

		public String GetValueAsString(object value, String defaultValue) {
			if (value == null)
				return defaultValue;

			return GetConverter().FormatValue(value);
		}

		/// <summary>
		/// Dispatches on a numeric type code to the matching typed getter; the defaults passed
		/// inside the switch never take effect, because a null value has already returned
		/// defaultValue.
		/// </summary>
		public object GetValueAsObject(object value, int dataType, int scale, object defaultValue) {
			if (value == null)
				return defaultValue;

			switch (dataType) {
				case 16:
					return GetValueAsString(value, null);
				case 12:
					return GetValueAsLong(value, 0L);
				case 11:
					return GetValueAsInt(value, 0);
				case 10:
					return GetValueAsShort(value, 0);
				case 2:
					return GetValueAsByte(value, 0);
				case 3:
					return GetValueAsBoolean(value, false);
				case 8:
					return GetValueAsDouble(value, 0d);
				case 15:
					return GetValueAsFloat(value, 0f);
				case 1:
					return GetValueAsBinary(value, null);
				case 6:
					return GetValueAsMIRORELDateTime(value, null);
				case 17:
					return GetValueAsMIRORELDate(value, null);
			}
			// Codes without a case are handled by formatting the value to text and parsing it back
			// with the requested code; this is the only path that passes scale on.
			string text = GetConverter().FormatValue(value);

			return GetConverter().ConvertString(text, dataType, scale);
		}

		private DataValueConverter GetConverter() {
			if (converter != null)
				return converter;
			return DataValueConverter.Instance;
		}
	}


	/// <summary>
	/// WEEK returns the week number within the year of its date argument.
	/// </summary>
	internal class WeekFunction : ScalarFunctionBase {
		public WeekFunction() : base("WEEK", 11, 1, 1) {
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			if (IsNullValue(args[0]))
				return null;
			FlexibleDateTime date = Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());

			// With CalendarWeekRule.FirstDay and Sunday as the first weekday, week 1 is the week
			// containing January 1 and each Sunday starts a new week: if January 1 is a Saturday,
			// January 2 is already in week 2.
			return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.ToDateTime(),
				System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
		}
	}


	/// <summary>
	/// XML_EXTRACT(xml, xpath [, separator]) selects nodes from an XML string and joins their inner
	/// texts into one string.
	/// </summary>
	internal class XmlExtractFunction : ScalarFunctionBase {
		public XmlExtractFunction() : base("XML_EXTRACT", 16, 2, 3) {
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			if (IsNullValue(args[0]))
				return null;
			string str1 = Converter.GetValueAsString(args[0], null);
			string str2 = Converter.GetValueAsString(args[1], null);
			// The comma stays the separator unless a third argument is present and StringUtil.Xh
			// returns false for it.
			var str3 = ",";
			if (args.Length >= GetMaxArgs()) {
				String s = Converter.GetValueAsString(args[2], null);

				if (!StringUtil.Xh(s))
					str3 = s;
			}
			var list1 = new ValueList();
			// When StringUtil.Xh is true for the xpath, nothing is parsed and the result is built
			// from an empty list.
			if (!StringUtil.Xh(str2)) {
				try {
					var xmlDocument = new XmlDocument();
					// A null XmlResolver stops XmlDocument from fetching external DTDs or entities
					// while loading.
					xmlDocument.XmlResolver = null;
					xmlDocument.LoadXml(str1);
					var documentElement = xmlDocument.DocumentElement;
					// SelectNodes runs from the root element, so a relative path such as item
					// matches the root's children, while a path starting with / still searches
					// from the document.
					var list2 = documentElement.SelectNodes(str2);
					foreach (XmlNode current in list2) {
						list1.Add(current.InnerText);
					}
				}
				catch (Exception ex) {
					// Any parse or XPath exception is rethrown as a Function error whose message,
					// built from StringUtil.qD(ex), also names the xpath.
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("{0}  For xpath = {1}.", new object[] { StringUtil.qD(ex), str2 }), new object[0]);
				}
			}
			// The collected texts go into an outer ValueList as its single element before
			// StringUtil.om joins them with the separator.
			var values = new ValueList();

			values.Add(list1);
			return StringUtil.om(values, str3, false);
		}
	}


	/// <summary>
	/// YEAR coerces its argument with GetValueAsMIRORELDateTime, so strings, numbers as ticks,
	/// TimeSpans and DateTimes are all accepted before GetYear is read.
	/// </summary>
	internal class YearFunction : ScalarFunctionBase {
		public YearFunction() : base("YEAR", 11, 1, 1) {
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);
			if (IsNullValue(args[0]))
				return null;
			FlexibleDateTime date = Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());

			return date.GetYear();
		}
	}


	/// <summary>
	/// Keeps a running maximum: Current holds the largest value passed to Accumulate so far,
	/// compared according to Kind.
	/// </summary>
	internal class AggregateAccumulator {
		public object Current;
		public int Count;
		public Exception Error;
		public int Kind = 6;

		public AggregateAccumulator() {
			Count = 0;
		}

		/// <summary>
		/// Adds the other accumulator's Count and takes its Error when one is set; Current is left
		/// as it is.
		/// </summary>
		public void Merge(AggregateAccumulator other) {
			Count += other.Count;
			if (other.Error != null)
				Error = other.Error;
		}

		/// <summary>
		/// Null values are skipped, and the first non-null value is stored without any comparison.
		/// </summary>
		public void Accumulate(object value) {
			if (value == null)
				return;
			if (Current == null) {
				Current = value;
				return;
			}
			// Kinds 6 and 5 compare as FlexibleDateTime, 12 as long and 11 as int; under any other
			// Kind the first stored value is never replaced, and the casts throw
			// InvalidCastException when a value is not of the type its Kind expects.
			if (Kind == 6 || Kind == 5) {
				if (((FlexibleDateTime) value).CompareValues((FlexibleDateTime) Current) > 0)
					Current = value;
			} else if (Kind == 12) {
				if ((long) value > (long) Current)
					Current = value;
			} else if (Kind == 11) {
				if ((int) value > (int) Current)
					Current = value;
			}
		}
	}


	/// <summary>
	/// _ROW_NUMBER_ takes zero or one argument and evaluates to -1 whatever they are, without
	/// validating them.
	/// </summary>
	internal class RowNumberFunction : ScalarFunctionBase {
		public RowNumberFunction() : base("_ROW_NUMBER_", 11, 0, 1) {
		}

		public override object Evaluate(FunctionEvaluationContext context, object[] args) {
			object obj = -1;
			return obj;
		}

		/// <summary>
		/// Returning false marks the function as not evaluable ahead of time.
		/// </summary>
		public override bool IsPreEvaluatable() {
			bool flag = false;
			return flag;
		}
	}


	/// <summary>
	/// Settings holder whose defaults are set in the constructor; four int fields are bit masks
	/// tested by the Has methods.
	/// </summary>
	internal class ImportOptions {
		public int ParseFlags;
		public int ScanFlags;
		public int MatchFlags;
		public bool IgnoreCase;
		public int RetryCount;
		public int PageSize;
		public int Timeout;
		public int PollInterval;
		public String Prefix;
		public String Suffix;
		public bool AllowNulls;
		public int Position;
		public bool Enabled;
		public int Level;
		public bool Compressed;
		public bool Visible;
		public int Handle;
		public int Version;
		public bool Active;
		public String Culture;
		public int ExtraFlags;
		public bool Locked;
		public String Owner;
		public String Name;
		public bool Dirty;
		public String Tag;
		public bool ReadOnly;
		public int Rank;
		public bool Strict;

		public ImportOptions() {
			ParseFlags = 3;
			ScanFlags = 0;
			MatchFlags = 58;
			IgnoreCase = false;
			RetryCount = 0;
			PageSize = 100;
			Timeout = -1;
			PollInterval = 300;
			Prefix = null;
			Suffix = null;
			AllowNulls = false;
			Position = -1;
			Enabled = true;
			Level = 1;
			Compressed = false;
			Visible = true;
			Handle = -1;
			Version = 1;
			Active = true;
			Culture = null;
			ExtraFlags = 0;
			Locked = false;
			Owner = null;
			Name = null;
			Dirty = false;
			Tag = null;
			ReadOnly = false;
			Rank = 0;
			Strict = true;
		}

		/// <summary>
		/// True when any bit of flag is set in the mask: with ParseFlags 3, HasParseFlag(1) and
		/// HasParseFlag(2) are true and HasParseFlag(4) is false; with MatchFlags 58,
		/// HasMatchFlag(2) is true and HasMatchFlag(1) is false.
		/// </summary>
		public bool HasParseFlag(int flag) {
			return ((ParseFlags & flag) > 0);
		}

		public bool HasMatchFlag(int flag) {
			return ((MatchFlags & flag) > 0);
		}

		public bool HasScanFlag(int flag) {
			return ((ScanFlags & flag) > 0);
		}

		public bool HasExtraFlag(int flag) {
			return ((ExtraFlags & flag) > 0);
		}

		/// <summary>
		/// Copies every field into a new instance; strings are shared but immutable, so changing
		/// the copy leaves the original unchanged. A field added to the class must also be listed
		/// here, or the clone keeps its constructor default.
		/// </summary>
		public ImportOptions Clone() {
			var copy = new ImportOptions {
				ParseFlags = ParseFlags,
				ScanFlags = ScanFlags,
				MatchFlags = MatchFlags,
				IgnoreCase = IgnoreCase,
				RetryCount = RetryCount,
				PageSize = PageSize,
				Timeout = Timeout,
				PollInterval = PollInterval,
				Prefix = Prefix,
				Suffix = Suffix,
				AllowNulls = AllowNulls,
				Position = Position,
				Enabled = Enabled,
				Level = Level,
				Compressed = Compressed,
				Visible = Visible,
				Handle = Handle,
				Version = Version,
				Active = Active,
				Culture = Culture,
				ExtraFlags = ExtraFlags,
				Locked = Locked,
				Owner = Owner,
				Name = Name,
				Dirty = Dirty,
				Tag = Tag,
				ReadOnly = ReadOnly,
				Rank = Rank,
				Strict = Strict
			};
			return copy;
		}
	}
}
