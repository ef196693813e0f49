/*
 * Normalizes a text literal for a data type and scale: one converter parses it, and the other
 * formats the parsed value. The constructor turns on scale overflow on both converters it is
 * given.
 */
using System;

namespace SqlFunctions
{
	internal sealed class StringValueConverter
	{
		private DataValueConverter formatter;
		private DataValueConverter valueParser;
		private int dataType;
		private int scale;

		public StringValueConverter(DataValueConverter formatter, DataValueConverter valueParser, int dataType, int scale)
		{
			this.formatter = formatter;
			this.formatter.SetAllowScaleOverflow(true);
			this.valueParser = valueParser;
			this.valueParser.SetAllowScaleOverflow(true);
			this.dataType = dataType;
			this.scale = scale;
		}

		public string Convert(string text)
		{
			object value = valueParser.ConvertString(text, dataType, this.scale);
			string result = formatter.FormatValue(value);
			return result;
		}
	}
}
