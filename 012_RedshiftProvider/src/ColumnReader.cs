using System;


using EvdeFen.Sql;


namespace RedshiftProvider
{
	/// <summary>
	/// One reader per column turns the column's text into a value of the requested output type.
	/// </summary>
	internal abstract class ColumnReader
	{
		/// <summary>type to use for converting from the standard string format to an object representing the column's value </summary>
		protected internal ConnectionHelper reader;

		/// <summary>type to use for converting from an object representing the column's value to the column's value in standard string format </summary>
		protected internal ConnectionHelper converter;

		protected internal ColumnInfo info;

		/// <summary> Get the value of the column as an object.  </summary>
		/// <param name="val">string value of the column</param>
		/// <param name="outputType">A value corresponding to the requested output type.</param>
		/// <param name="flags"></param>
		/// <returns> the value as an object</returns>
		public abstract object ReadValue(string val, int outputType, int flags);

		protected internal void Initialize(ColumnInfo info, ConnectionHelper converter, ConnectionHelper reader)
		{
			this.info = info;
			this.converter = converter;
			this.reader = reader;
		}

		protected internal static ConnectionHelper CreateFormatter(BaseConnection loginProps)
		{
			return (loginProps != null) ? loginProps.GetSecondaryConnectionHelper() : ConnectionHelper.Default;
		}

		protected internal static ConnectionHelper CreateConverter(BaseConnection loginProps)
		{
			return (loginProps != null) ? loginProps.GetConnectionHelper() : ConnectionHelper.Default;
		}
	}

	internal class DateTimeReader : ColumnReader
	{
		private DateConverter emptyValue;

		private static DateConverter minDate = new DateConverter(1, 1, 1, 0, 0, 0, 0);

		public static DateTimeReader Create(BaseConnection loginProps, ColumnInfo column)
		{
			ConnectionHelper c2t = CreateConverter(loginProps);
			ConnectionHelper t2j = CreateFormatter(loginProps);

			// The MinimumDateTime option makes empty values the minimum date even for nullable
			// columns.
			bool isMinDateTime = loginProps != null && loginProps.GetConnectionBool("MinimumDateTime", false);

			DateTimeReader dcv = null;
			switch (column.GetDataType())
			{
				// With useIndependentTime the text formatter is cloned without time zone, so
				// shared helpers stay unchanged.
				case 6:
					dcv = new DateTimeReader();
					if (StringHelper.ToBool(column.GetExtraInfo("useIndependentTime"), false))
					{
						t2j = t2j.Clone();
						t2j.SetUseTimeZone(false);
					}
					break;
				// Helpers are cloned before formats are set, so connection-wide helpers keep their
				// formats.
				case 5:
					dcv = new DateTimeReader();
					c2t = c2t.Clone();
					c2t.SetFormat("yyyy-MM-dd");
					c2t.SetDateFormat("yyyy-MM-dd");
					break;
				case 17:
					dcv = new TimeReader();
					c2t = c2t.Clone();
					c2t.SetFormat("HH:mm:ss.fff");
					c2t.SetTimeFormat("HH:mm:ss.fff");
					break;
			}
			dcv.Initialize(column, c2t, t2j);
			if (isMinDateTime)
				dcv.emptyValue = minDate;
			else if (column != null)
				dcv.emptyValue = column.GetIsNullable() ? null : minDate;
			return dcv;
		}

		#region base overrides

		public override Object ReadValue(string val, int pOutputType, int pFlags)
		{
			int dataType = info.GetDataType();
			// Output type 16 gives text: the value is parsed and then formatted again.
			if (pOutputType == 16)
			{
				object ac = reader.Parse(val, dataType, pFlags);
				return converter.ToText(ac);
			}

			// Empty text gives null for nullable columns and the minimum date otherwise.
			if (StringHelper.IsNullOrEmpty(val))
				return emptyValue;

			return reader.Parse(val, dataType, pFlags);
		}

		#endregion

		public DateTimeReader()
			: base()
		{
		}
	}

	internal sealed class TimeReader : DateTimeReader
	{
		public override object ReadValue(string val, int outputType, int flag)
		{
			if (outputType == 16)
			{
				DateConverter ac = (DateConverter)reader.Parse(val, info.GetDataType(), flag);
				// Milliseconds are shown only when nonzero, for example "10:15:00" versus
				// "10:15:00.250".
				String p = (ac != null && ac.GetMilliseconds() > 0) ? "HH:mm:ss.fff" : "HH:mm:ss";
				return converter.Format(ac, p);
			}

			return base.ReadValue(val, outputType, flag);
		}
	}

	/// <summary>
	/// Default converter for all other column types 
	/// </summary>
	internal sealed class DefaultReader : ColumnReader
	{
		public static DefaultReader Create(BaseConnection loginProps, ColumnInfo column)
		{
			ConnectionHelper c2t = ColumnReader.CreateConverter(loginProps);
			ConnectionHelper t2j = ColumnReader.CreateFormatter(loginProps);
			DefaultReader toReturn = new DefaultReader();
			toReturn.Initialize(column, c2t, t2j);
			return toReturn;
		}

		public override object ReadValue(string val, int pOutputType, int pFlags)
		{
			if (pOutputType == 16)
			{
				//the actual column datatype
				int dataType = info.GetDataType();

				// For output type 16, column types 1 and 16 return the text unchanged, without
				// parsing.
				if (dataType == 1)
					return val;
				if (dataType == 16)
					return val;
				Object tmp = reader.Parse(val, dataType, pFlags);
				return converter.ToText(tmp);
			}
			return reader.Parse(val, pOutputType, pFlags);
		}
	}
}
