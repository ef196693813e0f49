/*
 * Base class for column value converters. It stores the column, a Formatter that renders values
 * through FormatValue, and an Accessor that parses text through ConvertString. Each subclass's
 * Create method resolves both from the session and calls Initialize before ConvertValue is used.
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
	internal abstract class ValueConverter2
	{
		protected internal void Initialize(ColumnInfo column, DataValueConverter formatter, DataValueConverter accessor)
		{
			this.Column = column;
			this.Formatter = formatter;
			this.Accessor = accessor;
		}

		/// <summary>
		/// Subclasses use targetType to pick between parsing only and parsing then formatting.
		/// </summary>
		public abstract object ConvertValue(string text, int targetType, int scale);

		/// <summary>
		/// The session's parameter type map serves as Accessor. With no session,
		/// DataValueConverter.Instance is used instead.
		/// </summary>
		protected internal static DataValueConverter ResolveAccessor(IDataSession session)
		{
			DataValueConverter result;
			if (session != null)
			{
				result = session.GetParameterTypeMap();
			}
			else
			{
				result = DataValueConverter.Instance;
			}
			return result;
		}

		/// <summary>
		/// The session's result type map serves as Formatter. With no session, the same
		/// DataValueConverter.Instance is used.
		/// </summary>
		protected internal static DataValueConverter ResolveFormatter(IDataSession session)
		{
			DataValueConverter result;
			if (session != null)
			{
				result = session.GetResultTypeMap();
			}
			else
			{
				result = DataValueConverter.Instance;
			}
			return result;
		}

		protected ValueConverter2()
		{
		}

		protected internal DataValueConverter Accessor;

		protected internal DataValueConverter Formatter;

		protected internal ColumnInfo Column;
	}
}
