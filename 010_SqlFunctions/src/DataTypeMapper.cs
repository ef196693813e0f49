/*
 * Turns a provider's type code and its optional column size, precision and scale into a
 * ResultDataType, using -1 throughout to mark a part the provider left out. The constructor has
 * two modes. With a connection it reads per-connection settings such as default sizes, decimal
 * defaults, a timestamp scale and a precision cap. Without one it prebuilds one ResultDataType per
 * known code from the abstract default hooks. Requests that leave every part unspecified are
 * answered from the static Default mapper's prebuilt instances. ResolveDataType and BuildDataType
 * both convert raw schema values with ToInt; ResolveDataType then goes through CreateDataType,
 * which rejects missing required parts, while BuildDataType fills them from defaults instead. Both
 * reuse a per-instance cached ResultDataType when the requested values match it and allocate a new
 * one otherwise.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Subclasses supply per-code default precision and scale plus the type flags; this base class
	/// holds the connection settings and the per-code cache slots shared by both resolution paths.
	/// </summary>
	internal abstract class DataTypeMapper
	{
		/// <summary>
		/// A non-null connection loads the settings and leaves every cache slot null, so slots fill
		/// lazily on the first explicit request for that code. A null connection reads no settings,
		/// which leaves the int setting fields at zero, and instead fills every cache slot up
		/// front.
		/// </summary>
		protected internal DataTypeMapper(DataConnection connection)
		{
			bool check = connection != null;
			if (check)
			{
				this.DefaultColumnSize = GetIntProperty(connection, "defaultcolumnsize");
				this.DefaultDecimalPrecision = GetIntProperty(connection, "defaultdecimalprecision");
				this.DefaultDecimalScale = GetIntProperty(connection, "defaultdecimalscale");
				this.DefaultTimestampScale = GetIntProperty(connection, "defaulttimestampscale");
				this.BooleanColumnSize = GetIntProperty(connection, "booleancolumnsize");
				this.DateTimeColumnSize = GetIntProperty(connection, "datetimecolumnsize");
				this.DateColumnSize = GetIntProperty(connection, "datecolumnsize");
				this.TimeColumnSize = GetIntProperty(connection, "timecolumnsize");
				// Unlike the other settings, 28 is passed as the fallback to the conversion call,
				// but an exception still makes GetIntPropertyOrDefault return -1, which the
				// resolution code treats as no cap.
				this.MaxPrecision = this.GetIntPropertyOrDefault(connection, "maxprecision", 28);
				// The assignment inside the comparison stores the property value first; only when
				// it reads as -1 is it replaced by the connection's MaxKeyColumnSize option, with
				// 255 passed as that call's fallback.
				check = (this.MaxKeyColumnSize = GetIntProperty(connection, "MaxKeyColumnSize")) == -1;
				if (check)
				{
					this.MaxKeyColumnSize = connection.GetIntOption(DbOptions.MaxKeyColumnSize, 255);
				}
				this.DefaultDecimalDisplaySize = GetIntProperty(connection, "defaultdecimaldisplaysize");
			}
			else
			{
				// GetDefaultPrecision and GetDefaultScale are virtual calls made while the base
				// constructor runs, so a subclass override executes before that subclass's own
				// constructor body and can't rely on fields set there. The column sizes written
				// here equal what GetDefaultColumnSize returns for each code, so keep the two in
				// step.
				cachedBit = new ResultDataType(2, 1, GetDefaultPrecision(2), 0);
				cachedSmallInt = new ResultDataType(10, 2, GetDefaultPrecision(10), 0);
				cachedInt = new ResultDataType(11, 4, GetDefaultPrecision(11), 0);
				cachedBigInt = new ResultDataType(12, 8, GetDefaultPrecision(12), 0);
				cachedReal = new ResultDataType(15, 4, GetDefaultPrecision(15), 0);
				cachedDouble = new ResultDataType(8, 8, GetDefaultPrecision(8), 0);
				cachedDecimal = new ResultDataType(7, 17, GetDefaultPrecision(7), GetDefaultScale(7));
				cachedTinyInt = new ResultDataType(3, 1, GetDefaultPrecision(3), 0);
				cachedTime = new ResultDataType(17, 5, 0, GetDefaultScale(17));
				// Code 5 gets scale 0 here, not GetDefaultScale(5), which the explicit code 5
				// paths use to fill a missing scale.
				cachedDate = new ResultDataType(5, 3, 0, 0);
				cachedTimestamp = new ResultDataType(6, 8, 0, GetDefaultScale(6));
				cachedBinary = new ResultDataType(16, 2000, 0, 0);
				cachedString = new ResultDataType(1, 2000, 0, 0);
			}
		}

		public abstract int ComputeTypeFlags(int typeCode, int size, bool flag);

		/// <summary>
		/// Supplies the precision that fills a -1 precision, and the precision of the slots built
		/// by the no-connection constructor.
		/// </summary>
		protected internal abstract int GetDefaultPrecision(int typeCode);

		/// <summary>
		/// Supplies the scale that fills a -1 scale, and the scale of the slots built by the
		/// no-connection constructor.
		/// </summary>
		protected internal abstract int GetDefaultScale(int typeCode);

		/// <summary>
		/// ToInt runs first, so a null part becomes -1 and an unconvertible value throws before any
		/// resolution happens; the strict rules of CreateDataType then apply.
		/// </summary>
		public ResultDataType ResolveDataType(int typeCode, object columnSizeValue, object precisionValue, object scaleValue)
		{
			int columnSize = ToInt(columnSizeValue);
			int precision = ToInt(precisionValue);
			int scale = ToInt(scaleValue);
			ResultDataType result = this.CreateDataType(typeCode, columnSize, precision, scale);
			return result;
		}

		/// <summary>
		/// Each known code follows one pattern. When every relevant part is -1, the Default
		/// mapper's prebuilt instance is returned, possibly adjusted by settings. Otherwise the
		/// parts the type needs must be given, the rest are filled from defaults, and the result is
		/// this instance's cache slot if its values match, or else a new ResultDataType. Example
		/// for code 11: (-1,-1) returns Default.cachedInt, (4,-1) throws from RequirePrecision, and
		/// (-1,10) gets column size 4 from GetDefaultColumnSize.
		/// </summary>
		public ResultDataType CreateDataType(int typeCode, int columnSize, int precision, int scale)
		{
			ResultDataType defaultType;
			ResultDataType result;
			int code = typeCode;
			bool check;
			switch (code)
			{
			case 2:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					// Read through the static Default, not this instance, so Default must be
					// assigned and its slots filled before any all-unspecified request arrives.
					result = DataTypeMapper.Default.cachedBit;
				}
				else
				{
					// An explicit code 2 request must carry a precision; only the column size may
					// be left out.
					RequirePrecision(precision, typeCode);
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					// The first explicit request stores its values in the slot. Later requests
					// reuse that instance only when column size and precision both match; any
					// other request gets a new object, and the slot keeps the first values. For
					// example, (1,1) and then (1,2) yield the cached instance and then a fresh
					// one.
					check = (cachedBit == null);
					if (check)
					{
						cachedBit = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (cachedBit.ColumnSize == columnSize && cachedBit.Precision == precision);
					if (check)
					{
						result = cachedBit;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				return result;
			// Codes 10, 11 and 12 follow the same rules as code 2, each with its own cache slot.
			case 10:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedSmallInt;
				}
				else
				{
					RequirePrecision(precision, typeCode);
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedSmallInt == null);
					if (check)
					{
						this.cachedSmallInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedSmallInt.ColumnSize == columnSize && this.cachedSmallInt.Precision == precision);
					if (check)
					{
						result = this.cachedSmallInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				return result;
			case 11:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedInt;
				}
				else
				{
					RequirePrecision(precision, typeCode);
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedInt == null);
					if (check)
					{
						this.cachedInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedInt.ColumnSize == columnSize && this.cachedInt.Precision == precision);
					if (check)
					{
						result = this.cachedInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				return result;
			case 12:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedBigInt;
				}
				else
				{
					RequirePrecision(precision, typeCode);
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedBigInt == null);
					if (check)
					{
						this.cachedBigInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedBigInt.ColumnSize == columnSize && this.cachedBigInt.Precision == precision);
					if (check)
					{
						result = this.cachedBigInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				return result;
			// Codes 15 and 8 also cap precision at MaxPrecision whenever that setting isn't -1.
			// When all parts are unspecified and the Default precision exceeds the cap, the
			// default's column size is kept and the capped precision falls through to the cache
			// logic. For example, a default precision of 53 with MaxPrecision 28 gives the default
			// column size and precision 28.
			case 15:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedReal;
					check = (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision);
					if (check)
					{
						columnSize = defaultType.ColumnSize;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaultType;
						return result;
					}
				}
				// Reached both by explicit requests and by the capped-default case above, where
				// precision is already set, so this check can fail only for a request that gave a
				// column size but no precision.
				RequirePrecision(precision, typeCode);
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				// The cap is applied before the cache comparison, so a request above the cap
				// shares the instance of any request already at the cap.
				check = (this.MaxPrecision != -1 && precision > this.MaxPrecision);
				if (check)
				{
					precision = this.MaxPrecision;
				}
				check = (this.cachedReal == null);
				if (check)
				{
					this.cachedReal = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				check = (this.cachedReal.ColumnSize == columnSize && this.cachedReal.Precision == precision);
				if (check)
				{
					result = this.cachedReal;
				}
				else
				{
					result = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				return result;
			case 8:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedDouble;
					check = (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision);
					if (check)
					{
						columnSize = defaultType.ColumnSize;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaultType;
						return result;
					}
				}
				RequirePrecision(precision, typeCode);
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				check = (this.MaxPrecision != -1 && precision > this.MaxPrecision);
				if (check)
				{
					precision = this.MaxPrecision;
				}
				check = (this.cachedDouble == null);
				if (check)
				{
					this.cachedDouble = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				check = (this.cachedDouble.ColumnSize == columnSize && this.cachedDouble.Precision == precision);
				if (check)
				{
					result = this.cachedDouble;
				}
				else
				{
					result = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				return result;
			// Code 7 needs both precision and scale. When all three parts are -1,
			// DefaultDecimalPrecision and DefaultDecimalScale replace the default type's values
			// only where they differ from them. If nothing changed and no cap applied, the Default
			// instance is returned as is. Example: settings 18 and -1 against a default precision
			// of 28 give precision 18, scale from GetDefaultScale(7) and column size 17, and that
			// result then passes the checks below.
			case 7:
				check = (columnSize == -1 && precision == -1 && scale == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedDecimal;
					check = (this.DefaultDecimalPrecision > -1 && defaultType.Precision != this.DefaultDecimalPrecision);
					if (check)
					{
						precision = this.DefaultDecimalPrecision;
					}
					check = (this.DefaultDecimalScale > -1 && defaultType.Scale != this.DefaultDecimalScale);
					if (check)
					{
						scale = this.DefaultDecimalScale;
					}
					// This tests the default's precision only when no precision was taken from the
					// settings; that value is capped later at the general MaxPrecision check.
					check = (precision == -1 && this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision);
					if (check)
					{
						precision = this.MaxPrecision;
					}
					// Still all -1 here means neither setting applied and the precision cap didn't
					// trigger.
					check = (columnSize == -1 && precision == -1 && scale == -1);
					if (check)
					{
						result = defaultType;
						return result;
					}
					// Once any part came from the settings, the remaining -1 parts are filled
					// here, so RequirePrecisionAndScale below can't fail on this path.
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(7);
					}
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(7);
					}
					check = (scale == -1);
					if (check)
					{
						scale = this.GetDefaultScale(7);
					}
				}
				// For an explicit code 7 request both precision and scale must be given; only the
				// column size is filled.
				RequirePrecisionAndScale(precision, scale, typeCode);
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				check = (this.MaxPrecision != -1 && precision > this.MaxPrecision);
				if (check)
				{
					precision = this.MaxPrecision;
				}
				check = (this.cachedDecimal == null);
				if (check)
				{
					this.cachedDecimal = new ResultDataType(typeCode, columnSize, precision, scale);
				}
				// The code 7 slot matches only when column size, precision and scale all agree.
				check = (this.cachedDecimal.ColumnSize == columnSize && this.cachedDecimal.Precision == precision && this.cachedDecimal.Scale == scale);
				if (check)
				{
					result = this.cachedDecimal;
				}
				else
				{
					result = new ResultDataType(typeCode, columnSize, precision, scale);
				}
				return result;
			// Code 3 reverses the integer codes' rule: an explicit request must give the column
			// size and may omit precision.
			case 3:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedTinyInt;
				}
				else
				{
					RequireColumnSize(columnSize, typeCode);
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(typeCode);
					}
					check = (this.cachedTinyInt == null);
					if (check)
					{
						this.cachedTinyInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedTinyInt.ColumnSize == columnSize && this.cachedTinyInt.Precision == precision);
					if (check)
					{
						result = this.cachedTinyInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				return result;
			// Code 17 requires scale and fills the column size; code 5 below requires the column
			// size and fills scale.
			case 17:
				check = (columnSize == -1 && scale == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedTime;
				}
				else
				{
					RequireScale(scale, typeCode);
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedTime == null);
					if (check)
					{
						this.cachedTime = new ResultDataType(typeCode, columnSize, 0, scale);
					}
					check = (this.cachedTime.ColumnSize == columnSize && this.cachedTime.Scale == scale);
					if (check)
					{
						result = this.cachedTime;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, scale);
					}
				}
				return result;
			case 5:
				check = (columnSize == -1 && scale == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedDate;
				}
				else
				{
					RequireColumnSize(columnSize, typeCode);
					check = (scale == -1);
					if (check)
					{
						scale = this.GetDefaultScale(typeCode);
					}
					check = (this.cachedDate == null);
					if (check)
					{
						this.cachedDate = new ResultDataType(typeCode, columnSize, 0, scale);
					}
					check = (this.cachedDate.ColumnSize == columnSize && this.cachedDate.Scale == scale);
					if (check)
					{
						result = this.cachedDate;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, scale);
					}
				}
				return result;
			// With all parts unspecified and a DefaultTimestampScale set, the default's column
			// size is paired with that scale and goes through the cache, even when the scale
			// equals the default's. Without the setting, the Default instance is returned.
			case 6:
				check = (columnSize == -1 && scale == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedTimestamp;
					check = (this.DefaultTimestampScale > -1);
					if (check)
					{
						columnSize = defaultType.ColumnSize;
						scale = this.DefaultTimestampScale;
					}
					else
					{
						result = DataTypeMapper.Default.cachedTimestamp;
						return result;
					}
				}
				RequireScale(scale, typeCode);
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				check = (this.cachedTimestamp == null);
				if (check)
				{
					this.cachedTimestamp = new ResultDataType(typeCode, columnSize, 0, scale);
				}
				check = (this.cachedTimestamp.ColumnSize == columnSize && this.cachedTimestamp.Scale == scale);
				if (check)
				{
					result = this.cachedTimestamp;
				}
				else
				{
					result = new ResultDataType(typeCode, columnSize, 0, scale);
				}
				return result;
			// Code 16 consults DefaultColumnSize only when the size is unspecified, and that path
			// builds a new instance on every call without touching the cache. Code 1 below has no
			// such setting and returns the Default instance.
			case 16:
				check = (columnSize == -1);
				if (check)
				{
					check = (this.DefaultColumnSize != -1);
					if (check)
					{
						result = new ResultDataType(typeCode, this.DefaultColumnSize, 0, 0);
					}
					else
					{
						result = DataTypeMapper.Default.cachedBinary;
					}
				}
				else
				{
					RequireColumnSize(columnSize, typeCode);
					check = (this.cachedBinary == null);
					if (check)
					{
						this.cachedBinary = new ResultDataType(typeCode, columnSize, 0, 0);
					}
					check = (this.cachedBinary.ColumnSize == columnSize);
					if (check)
					{
						result = this.cachedBinary;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, 0);
					}
				}
				return result;
			case 1:
				check = (columnSize == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedString;
				}
				else
				{
					RequireColumnSize(columnSize, typeCode);
					check = (this.cachedString == null);
					if (check)
					{
						this.cachedString = new ResultDataType(typeCode, columnSize, 0, 0);
					}
					check = (this.cachedString.ColumnSize == columnSize);
					if (check)
					{
						result = this.cachedString;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, 0);
					}
				}
				return result;
			}
			// Codes outside the switch fill each -1 part from the default hooks and always get a
			// new instance: no cache, no required parts and no MaxPrecision cap.
			check = (columnSize == -1);
			if (check)
			{
				columnSize = this.GetDefaultColumnSize(typeCode);
			}
			check = (precision == -1);
			if (check)
			{
				precision = this.GetDefaultPrecision(typeCode);
			}
			check = (scale == -1);
			if (check)
			{
				scale = this.GetDefaultScale(typeCode);
			}
			result = new ResultDataType(typeCode, columnSize, precision, scale);
			return result;
		}

		/// <summary>
		/// Uses the same ToInt conversion as ResolveDataType but is lenient. Where CreateDataType
		/// throws for a missing required part, this method fills it from GetDefaultPrecision,
		/// GetDefaultScale or GetDefaultColumnSize. For example, code 11 with column size 4 and
		/// precision -1 yields precision GetDefaultPrecision(11) instead of an exception. The
		/// all-unspecified, settings, cap and cache steps otherwise follow the same branches as
		/// CreateDataType.
		/// </summary>
		public ResultDataType BuildDataType(int typeCode, object columnSizeValue, object precisionValue, object scaleValue)
		{
			int columnSize = ToInt(columnSizeValue);
			int precision = ToInt(precisionValue);
			int scale = ToInt(scaleValue);
			int code = typeCode;
			bool check;
			ResultDataType defaultType, result;
			switch (code)
			{
			case 2:
				check = (columnSize != -1 || precision != -1);
				if (check)
				{
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(typeCode);
					}
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (cachedBit == null);
					if (check)
					{
						cachedBit = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (cachedBit.ColumnSize == columnSize && cachedBit.Precision == precision);
					if (check)
					{
						result = cachedBit;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				else
				{
					result = DataTypeMapper.Default.cachedBit;
				}
				return result;
			case 3:
				check = (columnSize != -1 || precision != -1);
				if (check)
				{
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(typeCode);
					}
					check = (cachedTinyInt == null);
					if (check)
					{
						this.cachedTinyInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedTinyInt.ColumnSize == columnSize && this.cachedTinyInt.Precision == precision);
					if (check)
					{
						result = this.cachedTinyInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				else
				{
					result = DataTypeMapper.Default.cachedTinyInt;
				}
				return result;
			case 5:
				check = (columnSize != -1 || scale != -1);
				if (check)
				{
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (scale == -1);
					if (check)
					{
						scale = this.GetDefaultScale(typeCode);
					}
					check = (this.cachedDate == null);
					if (check)
					{
						this.cachedDate = new ResultDataType(typeCode, columnSize, 0, scale);
					}
					check = (this.cachedDate.ColumnSize == columnSize && this.cachedDate.Scale == scale);
					if (check)
					{
						result = this.cachedDate;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, scale);
					}
				}
				else
				{
					result = DataTypeMapper.Default.cachedDate;
				}
				return result;
			case 6:
				check = (columnSize == -1 && scale == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedTimestamp;
					check = (this.DefaultTimestampScale > -1);
					if (check)
					{
						columnSize = defaultType.ColumnSize;
						scale = this.DefaultTimestampScale;
					}
					else
					{
						result = DataTypeMapper.Default.cachedTimestamp;
						return result;
					}
				}
				// Filling scale here also covers a request that gave only a column size, which
				// CreateDataType would reject.
				check = (scale == -1);
				if (check)
				{
					scale = this.GetDefaultScale(typeCode);
				}
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				check = (this.cachedTimestamp == null);
				if (check)
				{
					this.cachedTimestamp = new ResultDataType(typeCode, columnSize, 0, scale);
				}
				check = (this.cachedTimestamp.ColumnSize == columnSize && this.cachedTimestamp.Scale == scale);
				if (check)
				{
					result = this.cachedTimestamp;
				}
				else
				{
					result = new ResultDataType(typeCode, columnSize, 0, scale);
				}
				return result;
			// Both branches fill the missing parts, apply the MaxPrecision cap and check the cache
			// in the same way; they differ only in the settings step taken when all three parts
			// are -1.
			case 7:
				check = (columnSize == -1 && precision == -1 && scale == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedDecimal;
					check = (this.DefaultDecimalPrecision > -1 && defaultType.Precision != this.DefaultDecimalPrecision);
					if (check)
					{
						precision = this.DefaultDecimalPrecision;
					}
					check = (this.DefaultDecimalScale > -1 && defaultType.Scale != this.DefaultDecimalScale);
					if (check)
					{
						scale = this.DefaultDecimalScale;
					}
					check = (precision == -1 && this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision);
					if (check)
					{
						precision = this.MaxPrecision;
					}
					check = (columnSize == -1 && precision == -1 && scale == -1);
					if (check)
					{
						result = defaultType;
					}
					else
					{
						check = (precision == -1);
						if (check)
						{
							precision = this.GetDefaultPrecision(typeCode);
						}
						check = (scale == -1);
						if (check)
						{
							scale = this.GetDefaultScale(typeCode);
						}
						check = (columnSize == -1);
						if (check)
						{
							columnSize = this.GetDefaultColumnSize(typeCode);
						}
						check = (this.MaxPrecision != -1 && precision > this.MaxPrecision);
						if (check)
						{
							precision = this.MaxPrecision;
						}
						check = (this.cachedDecimal == null);
						if (check)
						{
							this.cachedDecimal = new ResultDataType(typeCode, columnSize, precision, scale);
						}
						check = (this.cachedDecimal.ColumnSize == columnSize && this.cachedDecimal.Precision == precision && this.cachedDecimal.Scale == scale);
						if (check)
						{
							result = this.cachedDecimal;
						}
						else
						{
							result = new ResultDataType(typeCode, columnSize, precision, scale);
						}
					}
				}
				else
				{
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(typeCode);
					}
					check = (scale == -1);
					if (check)
					{
						scale = this.GetDefaultScale(typeCode);
					}
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.MaxPrecision != -1 && precision > this.MaxPrecision);
					if (check)
					{
						precision = this.MaxPrecision;
					}
					check = (this.cachedDecimal == null);
					if (check)
					{
						this.cachedDecimal = new ResultDataType(typeCode, columnSize, precision, scale);
					}
					check = (this.cachedDecimal.ColumnSize == columnSize && this.cachedDecimal.Precision == precision && this.cachedDecimal.Scale == scale);
					if (check)
					{
						result = this.cachedDecimal;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, scale);
					}
				}
				return result;
			case 8:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedDouble;
					check = (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision);
					if (check)
					{
						columnSize = defaultType.ColumnSize;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaultType;
						return result;
					}
				}
				check = (precision == -1);
				if (check)
				{
					precision = this.GetDefaultPrecision(typeCode);
				}
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				check = (this.MaxPrecision != -1 && precision > this.MaxPrecision);
				if (check)
				{
					precision = this.MaxPrecision;
				}
				check = (this.cachedDouble == null);
				if (check)
				{
					this.cachedDouble = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				check = (this.cachedDouble.ColumnSize == columnSize && this.cachedDouble.Precision == precision);
				if (check)
				{
					result = this.cachedDouble;
				}
				else
				{
					result = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				return result;
			case 10:
				check = (columnSize != -1 || precision != -1);
				if (check)
				{
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(typeCode);
					}
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedSmallInt == null);
					if (check)
					{
						this.cachedSmallInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedSmallInt.ColumnSize == columnSize && this.cachedSmallInt.Precision == precision);
					if (check)
					{
						result = this.cachedSmallInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				else
				{
					result = DataTypeMapper.Default.cachedSmallInt;
				}
				return result;
			case 11:
				check = (columnSize != -1 || precision != -1);
				if (check)
				{
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(typeCode);
					}
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedInt == null);
					if (check)
					{
						this.cachedInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedInt.ColumnSize == columnSize && this.cachedInt.Precision == precision);
					if (check)
					{
						result = this.cachedInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				else
				{
					result = DataTypeMapper.Default.cachedInt;
				}
				return result;
			case 12:
				check = (columnSize != -1 || precision != -1);
				if (check)
				{
					check = (precision == -1);
					if (check)
					{
						precision = this.GetDefaultPrecision(typeCode);
					}
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedBigInt == null);
					if (check)
					{
						this.cachedBigInt = new ResultDataType(typeCode, columnSize, precision, 0);
					}
					check = (this.cachedBigInt.ColumnSize == columnSize && this.cachedBigInt.Precision == precision);
					if (check)
					{
						result = this.cachedBigInt;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, precision, 0);
					}
				}
				else
				{
					result = DataTypeMapper.Default.cachedBigInt;
				}
				return result;
			case 15:
				check = (columnSize == -1 && precision == -1);
				if (check)
				{
					defaultType = DataTypeMapper.Default.cachedReal;
					check = (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision);
					if (check)
					{
						columnSize = defaultType.ColumnSize;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaultType;
						return result;
					}
				}
				check = (precision == -1);
				if (check)
				{
					precision = this.GetDefaultPrecision(typeCode);
				}
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				check = (this.MaxPrecision != -1 && precision > this.MaxPrecision);
				if (check)
				{
					precision = this.MaxPrecision;
				}
				check = (this.cachedReal == null);
				if (check)
				{
					this.cachedReal = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				check = (this.cachedReal.ColumnSize == columnSize && this.cachedReal.Precision == precision);
				if (check)
				{
					result = this.cachedReal;
				}
				else
				{
					result = new ResultDataType(typeCode, columnSize, precision, 0);
				}
				return result;
			case 16:
				check = (columnSize == -1);
				if (check)
				{
					check = (this.DefaultColumnSize != -1);
					if (check)
					{
						result = new ResultDataType(typeCode, this.DefaultColumnSize, 0, 0);
					}
					else
					{
						result = DataTypeMapper.Default.cachedBinary;
					}
				}
				else
				{
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedBinary == null);
					if (check)
					{
						this.cachedBinary = new ResultDataType(typeCode, columnSize, 0, 0);
					}
					check = (this.cachedBinary.ColumnSize == columnSize);
					if (check)
					{
						result = this.cachedBinary;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, 0);
					}
				}
				return result;
			case 17:
				check = (columnSize != -1 || scale != -1);
				if (check)
				{
					check = (scale == -1);
					if (check)
					{
						scale = this.GetDefaultScale(typeCode);
					}
					check = (columnSize == -1);
					if (check)
					{
						columnSize = this.GetDefaultColumnSize(typeCode);
					}
					check = (this.cachedTime == null);
					if (check)
					{
						this.cachedTime = new ResultDataType(typeCode, columnSize, 0, scale);
					}
					check = (this.cachedTime.ColumnSize == columnSize && this.cachedTime.Scale == scale);
					if (check)
					{
						result = this.cachedTime;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, scale);
					}
				}
				else
				{
					result = DataTypeMapper.Default.cachedTime;
				}
				return result;
			case 1:
				check = (columnSize == -1);
				if (check)
				{
					result = DataTypeMapper.Default.cachedString;
				}
				else
				{
					check = (this.cachedString == null);
					if (check)
					{
						this.cachedString = new ResultDataType(typeCode, columnSize, 0, 0);
					}
					// The size can't be -1 in this branch, so no requirement check is needed
					// before the cache comparison.
					check = (this.cachedString.ColumnSize == columnSize);
					if (check)
					{
						result = this.cachedString;
					}
					else
					{
						result = new ResultDataType(typeCode, columnSize, 0, 0);
					}
				}
				return result;
			default:
				check = (columnSize == -1);
				if (check)
				{
					columnSize = this.GetDefaultColumnSize(typeCode);
				}
				check = (precision == -1);
				if (check)
				{
					precision = this.GetDefaultPrecision(typeCode);
				}
				check = (scale == -1);
				if (check)
				{
					scale = this.GetDefaultScale(typeCode);
				}
				result = new ResultDataType(typeCode, columnSize, precision, scale);
				return result;
			}
		}

		/// <summary>
		/// Fallback column sizes by code. Codes 7 and 21 share 17, and any code not listed gets
		/// 2000, as codes 1 and 16 do. These values match the no-connection constructor's cache
		/// slots.
		/// </summary>
		protected internal int GetDefaultColumnSize(int typeCode)
		{
			int size;
			int code = typeCode;
			switch (code)
			{
			case 1:
			case 16:
				size = 2000;
				return size;
			case 2:
				size = 1;
				return size;
			case 3:
				size = 1;
				return size;
			case 5:
				size = 3;
				return size;
			case 6:
				size = 8;
				return size;
			case 7:
			case 21:
				size = 17;
				return size;
			case 8:
				size = 8;
				return size;
			case 10:
				size = 2;
				return size;
			case 11:
				size = 4;
				return size;
			case 12:
				size = 8;
				return size;
			case 15:
				size = 4;
				return size;
			case 17:
				size = 5;
				return size;
			default:
				size = 2000;
				return size;
			}
		}

		/// <summary>
		/// Maps a raw schema value to int, with -1 meaning unspecified: null gives -1, an int
		/// passes through, short and byte widen, and a string goes through StringUtil.sv with -1 as
		/// its fallback. Any other type, such as long or decimal, throws. An exception from the
		/// string conversion is passed along with the message to the error that is thrown.
		/// </summary>
		private static int ToInt(object value)
		{
			int parsed, result;
			bool check = value == null;
			if (check)
			{
				result = -1;
			}
			else
			{
				check = value is int;
				if (check)
				{
					result = (int)value;
				}
				else
				{
					check = value is string;
					if (check)
					{
						parsed = -1;
						try
						{
							parsed = StringUtil.sv((string)value, -1);
						}
						catch (Exception ex)
						{
							throw ErrorFactory.W("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex, new object[0]);
						}
						result = parsed;
					}
					else
					{
						check = value is short;
						if (check)
						{
							result = (int)((short)value);
						}
						else
						{
							check = value is byte;
							if (check)
							{
								result = (int)((byte)value);
							}
							else
							{
								throw ErrorFactory.o("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", new object[0]);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Used only by CreateDataType; -1 is the sole rejected value, so zero or other negative
		/// sizes pass.
		/// </summary>
		private static void RequireColumnSize(int columnSize, int typeCode)
		{
			bool check = columnSize == -1;
			if (check)
			{
				// The message names the type through SqlSchemaHelper.GetDataTypeName, and the
				// source argument is empty.
				string source = "";
				string message = "The provider doesn't specify the columnsize value for type '{0}'";
				object[] args = new object[1];
				args[0] = SqlSchemaHelper.GetDataTypeName(typeCode);
				throw ErrorFactory.o(source, message, args);
			}
		}

		private static void RequirePrecision(int precision, int typeCode)
		{
			bool check = precision == -1;
			if (check)
			{
				string source = "";
				string message = "The provider doesn't specify the precision value for type '{0}'";
				object[] args = new object[1];
				args[0] = SqlSchemaHelper.GetDataTypeName(typeCode);
				throw ErrorFactory.o(source, message, args);
			}
		}

		private static void RequireScale(int scale, int typeCode)
		{
			bool check = scale == -1;
			if (check)
			{
				string source = "";
				string message = "The provider doesn't specify the scale value for type '{0}'";
				object[] args = new object[1];
				args[0] = SqlSchemaHelper.GetDataTypeName(typeCode);
				throw ErrorFactory.o(source, message, args);
			}
		}

		/// <summary>
		/// Precision is checked first, so when both parts are -1 the error names precision.
		/// </summary>
		private static void RequirePrecisionAndScale(int precision, int scale, int typeCode)
		{
			bool check = precision == -1;
			object[] args;
			if (check)
			{
				string precisionSource = "";
				string precisionMessage = "The provider doesn't specify the precision value for type '{0}'";
				args = new object[1];
				args[0] = SqlSchemaHelper.GetDataTypeName(typeCode);
				throw ErrorFactory.o(precisionSource, precisionMessage, args);
			}
			check = (scale == -1);
			if (check)
			{
				string scaleSource = "";
				string scaleMessage = "The provider doesn't specify the scale value for type '{0}'";
				args = new object[1];
				args[0] = SqlSchemaHelper.GetDataTypeName(typeCode);
				throw ErrorFactory.o(scaleSource, scaleMessage, args);
			}
		}

		/// <summary>
		/// Reads one named connection property; any exception from the conversion is swallowed and
		/// yields -1, the unset marker the resolution code checks for.
		/// </summary>
		private int GetIntProperty(DataConnection connection, string name)
		{
			string text = connection.GetConnectionProperty(name);
			try
			{
				return StringUtil.sv(text, -1);
			}
			catch (Exception)
			{
			}
			return -1;
		}

		/// <summary>
		/// Here the fallback passed to the conversion is defaultValue, but an exception still
		/// returns -1 rather than defaultValue; for maxprecision, that -1 means no cap.
		/// </summary>
		private int GetIntPropertyOrDefault(DataConnection connection, string name, int defaultValue)
		{
			string text = connection.GetConnectionProperty(name);
			try
			{
				return StringUtil.sv(text, defaultValue);
			}
			catch (Exception)
			{
			}
			return -1;
		}

		/// <summary>
		/// The shared mapper whose cache slots answer every all-unspecified request; those slots
		/// must already be filled, as the no-connection constructor does.
		/// </summary>
		protected internal static DataTypeMapper Default;

		/// <summary>
		/// Per-instance cache slots, one per known code. On a connection-backed mapper they start
		/// null, take the values of the first explicit request for that code, and are never
		/// reassigned afterwards.
		/// </summary>
		private ResultDataType cachedBit;

		private ResultDataType cachedSmallInt;

		private ResultDataType cachedInt;

		private ResultDataType cachedBigInt;

		private ResultDataType cachedReal;

		private ResultDataType cachedDouble;

		private ResultDataType cachedDecimal;

		private ResultDataType cachedTinyInt;

		private ResultDataType cachedTime;

		private ResultDataType cachedDate;

		private ResultDataType cachedTimestamp;

		private ResultDataType cachedBinary;

		private ResultDataType cachedString;

		/// <summary>
		/// Connection settings read in the constructor; -1 means the property could not be read,
		/// and with a null connection these fields stay at zero. In this class DefaultColumnSize
		/// applies only to code 16.
		/// </summary>
		protected internal int DefaultColumnSize;

		protected internal int BooleanColumnSize;

		protected internal int DateTimeColumnSize;

		protected internal int DateColumnSize;

		protected internal int TimeColumnSize;

		protected internal int DefaultDecimalPrecision;

		protected internal int DefaultDecimalScale;

		protected internal int DefaultTimestampScale;

		protected internal int MaxKeyColumnSize;

		/// <summary>
		/// Precision cap applied to codes 7, 8 and 15; -1 disables it.
		/// </summary>
		protected internal int MaxPrecision;

		protected internal int DefaultDecimalDisplaySize;
	}
}
