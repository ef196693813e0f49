/*
 * Converts column text for the data type codes 5, 6 and 17. Create picks the converter class,
 * adjusts the formatter or accessor according to the column's type, and decides what empty text
 * converts to. ConvertValue parses text through Accessor and, for target type 16, renders the
 * result through Formatter. It also has dedicated paths between types 6 and 17.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class DateTimeConverter : ValueConverter2
	{
		/// <summary>
		/// Types 5 and 17 get their fixed patterns on a Clone() of the formatter, and type 17 is
		/// given a TimeConverter. Type 6 works on a Clone() of the accessor with GMT conversion
		/// off, but only when StringUtil.su on the column's useIndependentTime extra info gives
		/// true.
		/// </summary>
		public static DateTimeConverter Create(IDataSession session, ColumnInfo column)
		{
			DataValueConverter formatter = ValueConverter2.ResolveFormatter(session);
			DataValueConverter accessor = ValueConverter2.ResolveAccessor(session);
			bool useMinimumDateTime = session != null && session.GetBoolProperty("MinimumDateTime", false);
			DateTimeConverter result = null;
			switch (column.GetDataType())
			{
			case 5:
				result = new DateTimeConverter();
				formatter = formatter.Clone();
				formatter.SetDateTimeFormat("yyyy-MM-dd");
				formatter.SetDateFormat("yyyy-MM-dd");
				break;
			case 6:
				result = new DateTimeConverter();
				if (StringUtil.su(column.GetExtraInfo("useIndependentTime"), false))
				{
					accessor = accessor.Clone();
					accessor.SetConvertToGmt(false);
				}
				break;
			case 17:
				result = new TimeConverter();
				formatter = formatter.Clone();
				formatter.SetDateTimeFormat("HH:mm:ss.fff");
				formatter.SetTimeFormat("HH:mm:ss.fff");
				break;
			}
			result.Initialize(column, formatter, accessor);
			// The session's MinimumDateTime flag overrides nullability, so empty text always
			// converts to MinimumDate. Without the flag, a nullable column gives null and a
			// non-nullable one gives MinimumDate.
			if (useMinimumDateTime)
			{
				result.emptyValue = DateTimeConverter.MinimumDate;
			}
			else if (column != null)
			{
				result.emptyValue = column.GetIsNullable() ? null : DateTimeConverter.MinimumDate;
			}
			return result;
		}

		/// <summary>
		/// The order of the tests matters. Target 16 and the 6-to-17 path run before the empty-text
		/// check, so they pass empty text to Accessor.ConvertString instead of returning
		/// emptyValue.
		/// </summary>
		public override object ConvertValue(string text, int targetType, int scale)
		{
			int dataType = this.Column.GetDataType();
			object result;
			if (targetType == 16)
			{
				object value = this.Accessor.ConvertString(text, dataType, scale);
				result = this.Formatter.FormatValue(value);
			}
			else if (dataType == 6 && targetType == 17)
			{
				FlexibleDateTime dateTime = (FlexibleDateTime)this.Accessor.ConvertString(text, 6, scale);
				int hours = dateTime.GetHour();
				// Whole days are split off the hours. For example, with 26 hours and 30 minutes,
				// hourOfDay is 2 and ticks = 2 x 36,000,000,000 + 30 x 600,000,000 =
				// 90,000,000,000 plus GetEmptyDateTicks. AddDays then adds 26 / 24 = 1 day.
				int hourOfDay = hours % 24;
				long ticks = (long)hourOfDay * 10000000L * 3600L + (long)dateTime.GetMinute() * 10000000L * 60L + (long)dateTime.GetSecond() * 10000000L + (long)dateTime.GetMillisecond() * 10000L + (long)this.Accessor.GetEmptyDateTicks();
				FlexibleDateTime time = new FlexibleDateTime(ticks, false);
				time.AddDays(hours / 24);
				time.SetTag(2);
				result = time;
			}
			else if (StringUtil.Xh(text))
			{
				result = this.emptyValue;
			}
			else if (dataType == 17 && targetType == 6)
			{
				FlexibleDateTime dateTime = (FlexibleDateTime)this.Accessor.ConvertString(text, 17, scale);
				// Places the parsed time on 1900-01-01, keeping its hour, minute, second and
				// millisecond.
				result = new FlexibleDateTime(1900, 1, 1, dateTime.GetHour(), dateTime.GetMinute(), dateTime.GetSecond(), dateTime.GetMillisecond());
			}
			else if (dataType == 17 && targetType == 5)
			{
				throw ErrorFactory.o("ParseException", "The conversion from time to DATE is unsupported.", new object[0]);
			}
			else
			{
				result = this.Accessor.ConvertString(text, targetType, scale);
			}
			return result;
		}

		public DateTimeConverter()
		{
		}

		private FlexibleDateTime emptyValue;

		/// <summary>
		/// Year 1, January 1, midnight. emptyValue takes this value for non-nullable columns, or
		/// whenever MinimumDateTime is on.
		/// </summary>
		private static FlexibleDateTime MinimumDate = new FlexibleDateTime(1, 1, 1, 0, 0, 0, 0);
	}
}
