/*
 * Converts text for one column. For target type 16, it returns the text as is when the column's
 * own type is 1 or 16; otherwise it parses the text with the column's type and formats the result.
 * Any other target is parsed straight to that type by Accessor.
 */
using EvdeFen.Sql;
using System.CodeDom.Compiler;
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
	internal sealed class TextConverter : ValueConverter2
	{
		public static TextConverter Create(IDataSession session, ColumnInfo column)
		{
			DataValueConverter formatter = ValueConverter2.ResolveFormatter(session);
			DataValueConverter accessor = ValueConverter2.ResolveAccessor(session);
			TextConverter converter = new TextConverter();
			converter.Initialize(column, formatter, accessor);
			return converter;
		}

		public override object ConvertValue(string text, int targetType, int scale)
		{
			object result;
			if (targetType == 16)
			{
				int dataType = this.Column.GetDataType();
				if (dataType == 1)
				{
					result = text;
				}
				else if (dataType == 16)
				{
					result = text;
				}
				else
				{
					// A scale of -1 defers to the column. For example, with scale -1 and a column
					// scale of 2, the text is parsed with scale 2.
					int effectiveScale = scale;
					if (scale == -1)
					{
						effectiveScale = this.Column.GetScale();
					}
					object value = this.Accessor.ConvertString(text, dataType, effectiveScale);
					result = this.Formatter.FormatValue(value);
				}
			}
			else
			{
				result = this.Accessor.ConvertString(text, targetType, scale);
			}
			return result;
		}

		public TextConverter()
		{
		}
	}
}
