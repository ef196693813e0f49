/*
 * Subclass of DateTimeConverter that DateTimeConverter.Create makes for data type 17. It changes
 * only conversions to target type 16 and hands every other target to the base class.
 */
using EvdeFen.Sql;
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

namespace SqlFunctions
{
	internal sealed class TimeConverter : DateTimeConverter
	{
		public override object ConvertValue(string text, int targetType, int scale)
		{
			object result;
			if (targetType == 16)
			{
				FlexibleDateTime time = (FlexibleDateTime)this.Accessor.ConvertString(text, this.Column.GetDataType(), scale);
				string format;
				// Milliseconds appear only when they are non-zero: 10:15:30.250 formats as
				// "10:15:30.250", and 10:15:30.000 as "10:15:30". A null parse result also takes
				// the shorter pattern.
				if (time != null && time.GetMillisecond() > 0)
				{
					format = "HH:mm:ss.fff";
				}
				else
				{
					format = "HH:mm:ss";
				}
				result = this.Formatter.FormatWithPattern(time, format);
			}
			else
			{
				result = base.ConvertValue(text, targetType, scale);
			}
			return result;
		}

		public TimeConverter()
		{
		}
	}
}
