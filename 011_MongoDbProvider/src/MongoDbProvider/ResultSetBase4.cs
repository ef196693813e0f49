/*
 * Shared base for result sets that turns a raw cursor field into the type a caller asks for. It
 * uses the column's data type and a requested view type together with the value converter and
 * connection settings.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal abstract class ResultSetBase4
	{
		private const int BinaryType = 1;
		private const int ByteType = 2;
		private const int BooleanType = 3;
		private const int DateTimeType = 6;
		private const int DecimalType = 7;
		private const int DoubleType = 8;
		private const int GuidType = 9;
		private const int ShortType = 10;
		private const int IntType = 11;
		private const int LongType = 12;
		private const int FloatType = 15;
		private const int StringType = 16;

		private static readonly decimal ZeroDecimal = new decimal(0);

		protected internal readonly ValueConverter2 Client;

		protected internal readonly MongoConnectionSettings Options;

		protected internal ResultSetBase4(ValueConverter2 vend, MongoConnectionSettings md)
		{
			Client = vend;
			Options = md;
		}

		/// <summary>
		/// Null stays null. Date, binary and GUID columns are handled by their data type first;
		/// everything else is converted by view type, with 0 or false as the fallback, and unknown
		/// view types return the raw value.
		/// </summary>
		protected internal object ConvertValue(ColumnInfo columnInfo, int viewDataType, object v)
		{
		  if (null == v){
			return v;
		  }
		  int dataType = columnInfo.GetDataType();	
		  
		  if (DateTimeType == dataType && DateTimeType == viewDataType)
		  {
				// Date fields are read as a long Unix time; anything below
				// SqlHelpers.MinDateMillis becomes null rather than a date.
				long unixTime = (long) v;

				if (unixTime < SqlHelpers.MinDateMillis)
				{
					return null;
				}
				return BsonTimeConverter.ToLocalDateTime(unixTime);
		  }
		  else if (DateTimeType == dataType && StringType == viewDataType)
		  {
				return BsonTimeConverter.FormatIso((long) v);
		  }
		  else if (BinaryType == dataType)
		  {
			  if (StringType == viewDataType)
			  {
				  return v;
			  }

			  // Binary values are held as strings; a string view gets that string, and any other
			  // view gets the bytes from StringUtil.ok.
			  return StringUtil.ok((string) v);
		  }
		  else if (GuidType == dataType)
		  {
				byte[] bytes = StringUtil.ok((string)v);

			  	string binaryType = MetadataProviderBase.GetTypeName(131);

			  	// Byte order is swapped, per the legacy GUID mode setting, only when the source
			  	// type name recorded in the column's extra info matches the type name for code
			  	// 131.
			  	if(StringUtil.eq(binaryType, columnInfo.GetExtraInfo("__SOURCE_BSON_TYPE_NAME")) || StringUtil.eq(binaryType, columnInfo.GetExtraInfo("other:datasourcedatatype"))){
				  	bytes = SqlHelpers.SwapGuidBytes(bytes, Options.LegacyGuidMode);
				}
				
				System.Guid guid = this.Client.GetValueAsGuid(bytes);
			  
			  	if (StringType == viewDataType)
			  	{
					return this.Client.GetValueAsString(guid, null);
			  	}
			  	return guid;
		  }

		  switch(viewDataType)
		  {			  
			  case BooleanType:
				  return this.Client.GetValueAsBoolean(v, false);
			  case ByteType:
				  return this.Client.GetValueAsByte(v, 0);
			  case ShortType:
				  return this.Client.GetValueAsShort(v, 0);
			  case IntType:
				  return this.Client.GetValueAsInt(v, 0);
			  case LongType:
				  return this.Client.GetValueAsLong(v, 0L);
			  case FloatType:
				  return this.Client.GetValueAsFloat(v, 0f);
			  case DoubleType:
				  return this.Client.GetValueAsDouble(v, 0d);
			  case DecimalType:
				  return this.Client.GetValueAsDecimal(v, ResultSetBase4.ZeroDecimal);
		  }
		  return v;
	    }
	}
}
