/*
 * Stores a command parameter's value, direction, size and DbType, and maps an integer type code
 * plus optional column size, precision and scale to a ResultDataType descriptor. A parameter's
 * value comes in through AssignValue. That method may trim a byte array to the set size, infers
 * the DbType unless one was set explicitly, and wraps binary content in BinaryValue. GetSize then
 * reports either the set size or one measured from the stored value. The mapper reads sizing
 * settings from a connection when it is given one, and builds its own default descriptors when it
 * is not. Its resolve methods treat -1 as "not given" and fall back to the descriptors held by the
 * static Instance when nothing is given; otherwise they reuse or create per-mapper cached
 * descriptors, with ResolveDataType throwing on missing required values and
 * ResolveDataTypeWithDefaults filling them in.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Transactions;
using EvdeFen.Sql;
using EvdeFen;

namespace MongoDbProvider
{
    /// <summary>
    /// Parameter
    /// </summary>
    public abstract class ProviderParameter : DbParameter
    {

        #region Fileds

        /// <summary>
        /// DbType sent with the value. SetDbType sets it explicitly, AssignValue infers it from the
        /// value while TypeExplicit is false, and ResetDbType sets it back to Object.
        /// </summary>
        internal DbType ParamDbType;

        internal ParameterDirection ParamDirection;

        /// <summary>
        /// Only written and read through SetHasCustomSize and GetHasCustomSize. GetSize does not
        /// consult it and goes by ValueSize alone.
        /// </summary>
        internal Boolean HasCustomSize;

        internal String SourceColumnName;

        /// <summary>
        /// -1 means no size was set. In that case GetSize measures RawValue, and AssignValue only
        /// trims byte arrays when this is not -1.
        /// </summary>
        internal Int32 ValueSize;

        internal String BaseParameterName;

        internal Boolean IsSourceNullable;

        internal DataRowVersion SourceRowVersionValue;

        /// <summary>
        /// Holds the value as assigned, with one exception: binary content is replaced by a
        /// BinaryValue wrapper. That covers a Stream, or a byte array when the type is inferred or
        /// explicitly Binary.
        /// </summary>
        internal Object RawValue;

        /// <summary>
        /// True when the DbType came from SetDbType, or from SetDbTypeWithFlag called with true.
        /// While it is false, each AssignValue call re-infers ParamDbType from the new value.
        /// </summary>
        internal Boolean TypeExplicit;

        #endregion
        /// <summary>
        /// constructor
        /// </summary>
        public ProviderParameter()
        {
            // A new parameter starts with its type not fixed and with no size, so the first
            // AssignValue infers the DbType and GetSize measures the value.
            TypeExplicit = false;
            ValueSize = -1;
        }

        internal DbType GetDbType()
        {
            DbType dbType = this.ParamDbType;
            return dbType;
        }

        internal void SetDbType(DbType dbType)
        {
            // Marks the type as explicit, which stops later AssignValue calls from overwriting it
            // with an inferred type.
            SetDbTypeWithFlag(dbType, true);
        }

        /// <summary>
        /// Passing false sets the type for now but leaves later AssignValue calls free to replace
        /// it with one inferred from the value.
        /// </summary>
        internal void SetDbTypeWithFlag(DbType dbType, Boolean isSetUsed)
        {
            this.ParamDbType = dbType;
            TypeExplicit = isSetUsed;
        }

        internal ParameterDirection GetDirection()
        {
            ParameterDirection direction = this.ParamDirection;
            return direction;
        }

        internal void SetDirection(ParameterDirection direction)
        {
            this.ParamDirection = direction;
        }

        internal Boolean GetHasCustomSize()
        {
            Boolean hasCustomSize = this.HasCustomSize;
            return hasCustomSize;
        }

        internal void SetHasCustomSize(Boolean hasCustomSize)
        {
            this.HasCustomSize = hasCustomSize;
        }

        internal String GetSourceColumnName()
        {
            String sourceColumnName = this.SourceColumnName;
            return sourceColumnName;
        }

        internal void SetSourceColumnName(String sourceColumnName)
        {
            this.SourceColumnName = sourceColumnName;
        }

        /// <summary>
        /// Returns the set size if there is one. With no size (-1) it returns the length of a
        /// string in chars, of a byte array, or of a stream whose length fits in Int32; any other
        /// value, including null, gives 0. Example: no size and RawValue "abcd" gives 4, while
        /// after SetSize(10) it gives 10 whatever the value.
        /// </summary>
        internal Int32 GetSize()
        {
            Int32 size;

            if (this.ValueSize == -1)
            {
                if (RawValue is String)
                {
                    size = ((String)RawValue).Length;
                }
                else if (RawValue is Byte[])
                {
                    size = ((Byte[])RawValue).Length;
                }
                else if (RawValue is Stream && ((Stream)RawValue).Length <= Int32.MaxValue)
                {
                    // The length check before this cast keeps a stream longer than Int32.MaxValue
                    // from wrapping to a negative size; such a stream falls through to the 0
                    // branch.
                    size = (int)((Stream)RawValue).Length;
                }
                else
                {
                    size = 0;
                }
            }
            else
            {
                size = this.ValueSize;
            }

            return size;
        }
        internal void SetSize(Int32 valueSize)
        {
            // Setting -1 brings back measuring from the value. Any other number is returned by
            // GetSize as is and makes AssignValue cut longer byte arrays to that length.
            this.ValueSize = valueSize;
        }

        internal String GetBaseParameterName()
        {
            String baseParameterName = this.BaseParameterName;
            return baseParameterName;
        }

        internal void SetBaseParameterName(String baseParameterName)
        {
            this.BaseParameterName = baseParameterName;
        }

        internal Boolean GetIsSourceNullable()
        {
            Boolean isSourceNullable = this.IsSourceNullable;
            return isSourceNullable;
        }

        internal void SetIsSourceNullable(Boolean isSourceNullable)
        {
            this.IsSourceNullable = isSourceNullable;
        }

        internal DataRowVersion GetSourceRowVersion()
        {
            DataRowVersion sourceRowVersion = this.SourceRowVersionValue;
            return sourceRowVersion;
        }

        internal void SetSourceRowVersion(DataRowVersion dataRowVersion)
        {
            this.SourceRowVersionValue = dataRowVersion;
        }

        internal Object GetRawValue()
        {
            Object rawValue = this.RawValue;
            return rawValue;
        }

        /// <summary>
        /// Besides setting the type back to Object, this clears the value and resets the name,
        /// source column, nullability, source version and direction through the DbParameter
        /// properties. TypeExplicit and ValueSize are left as they were, so a type fixed earlier
        /// still blocks inference in AssignValue.
        /// </summary>
        public override void ResetDbType()
        {
            RawValue = null;
            ParamDbType = DbType.Object;
            ParameterName = null;
            SourceColumn = null;
            IsNullable = true;
            SourceVersion = DataRowVersion.Current;
            Direction = ParameterDirection.Input;
        }



        /// <summary>
        /// A null or empty name throws ArgumentNullException rather than returning false. Otherwise
        /// the result is true only when the name begins with '@'.
        /// </summary>
        internal static Boolean HasAtPrefix(String name)
        {
            Boolean RetVal;

            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            RetVal = name.StartsWith("@");
            return RetVal;
        }

        internal String GetUnprefixedName()
        {
            String RetVal;

            if (String.IsNullOrEmpty(ParameterName))
            {
                RetVal = ParameterName;
            }
            else
            {
                if (ParameterName[0] == '@')
                {
                    RetVal = ParameterName.Substring(1);
                }
                else
                {
                    RetVal = ParameterName;
                }
            }
            return RetVal;
        }


        /// <summary>
        /// Stores a new value in three steps. It trims a byte array to ValueSize when a size is set
        /// and stores the value. It then either infers ParamDbType from the value (type not
        /// explicit) or, for an explicit Binary type, wraps byte or stream content in BinaryValue.
        /// Values of an explicit non-Binary type are stored exactly as given.
        /// </summary>
        internal void AssignValue(Object value)
        {
            Byte[] byteValue;

            int newLength;

            // Only byte arrays are trimmed here; strings and streams keep their full length even
            // when a size is set.
            if (ValueSize != -1)
            {
                if ((value != null) && (value is byte[]))
                {
                    byteValue = (byte[])value;
                    if (byteValue.Length != ValueSize)
                    {
                        // Takes the smaller of the two lengths, so only a longer array is cut.
                        // With ValueSize 4, a 6-byte array becomes its first 4 bytes, while a
                        // 3-byte array keeps all 3.
                        newLength = (ValueSize < byteValue.Length) ? ValueSize : byteValue.Length;
                        Array.Resize(ref byteValue, newLength);
                        value = byteValue;
                    }
                }
            }
            // Stored before the type handling, so the branches below only replace it when they
            // wrap binary content.
            RawValue = value;
            if (!TypeExplicit)
            {
                // A null value yields DbType.Object, and GetSize then reports 0 unless a size was
                // set.
                if (value == null)
                {
                    ParamDbType = DbType.Object;
                }
                else
                {
                    if (value is Stream)
                    {
                        ParamDbType = DbType.Binary;
                        // The stream is handed to BinaryValue as it is. A byte array below is
                        // first placed in a MemoryStream, so both forms reach BinaryValue as a
                        // Stream.
                        RawValue = new BinaryValue((Stream)value);
                    }
                    else if (value is Byte[])
                    {
                        ParamDbType = DbType.Binary;
                        RawValue = new BinaryValue(new MemoryStream((byte[])value));
                    }
                    else
                    {
                        // Every other runtime type is mapped by DataTypeMapper, and that result
                        // stands until the next AssignValue or until the type is set explicitly.
                        ParamDbType = DataTypeMapper.GetDbType(value.GetType());
                    }
                }
            }
            else if (ParamDbType == DbType.Binary)
            {
                // With an explicit Binary type the same wrapping as above applies. A value of any
                // other runtime type, such as a string, is kept unwrapped.
                if (value is byte[])
                {
                    RawValue = new BinaryValue(new MemoryStream((byte[])value));
                }
                else
                {
                    if (value is Stream)
                    {
                        RawValue = new BinaryValue((Stream)value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Provider Factory
    /// </summary>
    public abstract class ProviderFactoryBase : DbProviderFactory
    {
        /// <summary>
        /// Has no setup of its own; derived factories do all construction and supply the
        /// DbProviderFactory members they use.
        /// </summary>
        protected ProviderFactoryBase()
        {

        }
    }

    /// <summary>
    /// Resolves a type code plus optional column size, precision and scale into a ResultDataType,
    /// with -1 meaning a value was not given. Descriptors for requests that give no values come
    /// from the static Instance. Requests with values are matched against this mapper's own cached
    /// descriptor for the code, and a new descriptor is made when they differ.
    /// </summary>
    public abstract class DataTypeMapper2
    {
        /// <summary>
        /// Shared mapper whose descriptors answer requests that give no values. The resolve methods
        /// read its fields directly, so it must be set, with those fields filled, before any such
        /// request.
        /// </summary>
        protected internal static DataTypeMapper2 Instance;

        /// <summary>
        /// Per-mapper descriptor for code 2. On a mapper built from connection properties it starts
        /// null and is seeded by the first request that gives values for that code; later requests
        /// with equal values reuse it. The other twelve descriptor fields below follow the same
        /// pattern.
        /// </summary>
        private ResultDataType tinyIntType;

        private ResultDataType smallIntType;

        private ResultDataType intType;

        private ResultDataType bigIntType;

        private ResultDataType realType;

        private ResultDataType doubleType;

        private ResultDataType decimalType;

        private ResultDataType booleanType;

        private ResultDataType timeType;

        private ResultDataType dateType;

        private ResultDataType timestampType;

        private ResultDataType binaryType;

        private ResultDataType stringType;

        /// <summary>
        /// This and the other size settings hold what ReadIntProperty returns, which is -1 whenever
        /// parsing throws. On a mapper built without properties they keep the Int32 default of 0.
        /// </summary>
        protected internal Int32 DefaultColumnSize;

        protected internal Int32 BooleanColumnSize;

        protected internal Int32 DateTimeColumnSize;

        protected internal Int32 DateColumnSize;

        protected internal Int32 TimeColumnSize;

        /// <summary>
        /// Read only by the code-7 branches. When above -1, it replaces the default descriptor's
        /// precision for requests that give no values.
        /// </summary>
        protected internal Int32 DefaultDecimalPrecision;

        protected internal Int32 DefaultDecimalScale;

        /// <summary>
        /// Read only by the code-6 branches. When above -1, a request that gives no values gets
        /// this scale together with the Instance descriptor's column size.
        /// </summary>
        protected internal Int32 DefaultTimestampScale;

        protected internal Int32 MaxKeyColumnSize;

        /// <summary>
        /// Upper bound for precision in the code 15, 8 and 7 branches; -1 turns the clamp off.
        /// Example: MaxPrecision 10 and a requested precision of 18 yield a descriptor with
        /// precision 10.
        /// </summary>
        protected internal Int32 MaxPrecision;

        #region Abstract Methods

        public abstract Int32 ResolveSize(Int32 dataType, Int32 columnSize, Boolean isCaseSensitive);

        /// <summary>
        /// Supplies the precision used when a request leaves it at -1. The constructor also calls
        /// it to build the default descriptors.
        /// </summary>
        protected internal abstract Int32 GetDefaultPrecision(Int32 dataType);

        /// <summary>
        /// Supplies the scale used when a request leaves it at -1. The constructor also calls it
        /// for the code 7, 17 and 6 default descriptors.
        /// </summary>
        protected internal abstract Int32 GetDefaultScale(Int32 dataType);

        #endregion

        /// <summary>
        /// With connection properties, it only reads sizing settings and leaves every cached
        /// descriptor null. Without them, it builds the default descriptors and leaves the settings
        /// at 0. A single mapper therefore plays only one of the two roles.
        /// </summary>
        protected internal DataTypeMapper2(MongoDbConnection2 connectionProperties)

        {
            if (connectionProperties != null)
            {
                DefaultColumnSize = ReadIntProperty(connectionProperties, "defaultcolumnsize");
                DefaultDecimalPrecision = ReadIntProperty(connectionProperties, "defaultdecimalprecision");
                DefaultDecimalScale = ReadIntProperty(connectionProperties, "defaultdecimalscale");
                DefaultTimestampScale = ReadIntProperty(connectionProperties, "defaulttimestampscale");
                BooleanColumnSize = ReadIntProperty(connectionProperties, "booleancolumnsize");
                DateTimeColumnSize = ReadIntProperty(connectionProperties, "datetimecolumnsize");
                DateColumnSize = ReadIntProperty(connectionProperties, "datecolumnsize");
                TimeColumnSize = ReadIntProperty(connectionProperties, "timecolumnsize");
                // Unlike the other settings, max precision gives 28 to the parser as its fallback.
                // A parse exception still yields -1, which turns the clamp off.
                MaxPrecision = ReadIntPropertyOrDefault(connectionProperties, "maxprecision", 28);
                // The assignment sits inside the condition. When the connection property yields
                // -1, the connection's MaxKeyColumnSize option is read instead, with 255 as its
                // default.
                if ((MaxKeyColumnSize = ReadIntProperty(connectionProperties, "MaxKeyColumnSize")) == -1)
                {
                    MaxKeyColumnSize = connectionProperties.GetIntOptionOrDefault(DbOptions.MaxKeyColumnSize, 255);
                }
            }
            else
            {
                // These calls run the GetDefaultPrecision and GetDefaultScale overrides before any
                // derived constructor body has run, so the overrides must not rely on fields that
                // body sets. Each descriptor's column size matches what GetDefaultSize returns for
                // its code.
                tinyIntType = new ResultDataType(2, 1, GetDefaultPrecision(2), 0);
                smallIntType = new ResultDataType(10, 2, GetDefaultPrecision(10), 0);
                intType = new ResultDataType(11, 4, GetDefaultPrecision(11), 0);
                bigIntType = new ResultDataType(12, 8, GetDefaultPrecision(12), 0);
                realType = new ResultDataType(15, 4, GetDefaultPrecision(15), 0);
                doubleType = new ResultDataType(8, 8, GetDefaultPrecision(8), 0);
                decimalType = new ResultDataType(7, 17, GetDefaultPrecision(7), GetDefaultScale(7));
                booleanType = new ResultDataType(3, 1, GetDefaultPrecision(3), 0);
                // Only time and timestamp take a default scale here. The date descriptor's scale
                // is fixed at 0, and none of the three carries a precision.
                timeType = new ResultDataType(17, 5, 0, GetDefaultScale(17));
                dateType = new ResultDataType(5, 3, 0, 0);
                timestampType = new ResultDataType(6, 8, 0, GetDefaultScale(6));
                binaryType = new ResultDataType(16, 2000, 0, 0);
                stringType = new ResultDataType(1, 2000, 0, 0);
            }
        }

        /// <summary>
        /// Converts each boxed argument with ToInt32, where null becomes -1, and passes them to the
        /// strict ResolveDataType. A missing required value therefore throws instead of being
        /// defaulted.
        /// </summary>
        public ResultDataType CreateResultDataType(Int32 dataType, Object columnSizeValue, Object precisionValue, Object scaleValue)
        {
            Int32 columnSize = ToInt32(columnSizeValue);
            Int32 precision = ToInt32(precisionValue);
            Int32 scale = ToInt32(scaleValue);
            ResultDataType RetVal = ResolveDataType(dataType, columnSize, precision, scale);
            return RetVal;
        }
        /// <summary>
        /// Strict resolver. For each listed code, a request that gives nothing returns the Instance
        /// default descriptor. A request that gives some values must supply the ones that code
        /// requires, or one of the Check methods throws. Values the code does not require are
        /// filled from the default size, precision or scale, and unlisted codes always get a new
        /// descriptor built from defaults.
        /// </summary>
        public ResultDataType ResolveDataType(Int32 dataType, Int32 columnSize, Int32 precision, Int32 scale)
        {
            ResultDataType RetVal;
            ResultDataType defaultType;
            switch (dataType)
            {
                // Codes 2, 10, 11 and 12 share one shape: once any value is given, precision is
                // required, column size falls back to GetDefaultSize, and scale is ignored and
                // stored as 0. Example: code 11 with column size -1 and precision 10 gets column
                // size 4 and, if intType is null, seeds it with (11, 4, 10, 0).
                case 2:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        CheckPrecision(precision, dataType);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        // The first request with values seeds the cache, so the comparison below
                        // always succeeds for it. The cache is never replaced, so later requests
                        // reuse it only when their values match that first request.
                        if (tinyIntType == null)
                        {
                            tinyIntType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((tinyIntType.ColumnSize == columnSize) && (tinyIntType.Precision == precision))
                        {
                            RetVal = tinyIntType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        // Reads the shared Instance, not this mapper, so a mapper built from
                        // connection properties still answers requests without values with the
                        // default descriptors.
                        RetVal = Instance.tinyIntType;
                    }
                    break;
                case 10:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        CheckPrecision(precision, dataType);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (smallIntType == null)
                        {
                            smallIntType = new ResultDataType(dataType, columnSize, precision, 0);
                        }

                        if ((smallIntType.ColumnSize == columnSize) && (smallIntType.Precision == precision))
                        {
                            RetVal = smallIntType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.smallIntType;
                    }
                    break;
                case 11:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        CheckPrecision(precision, dataType);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (intType == null)
                        {
                            intType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((intType.ColumnSize == columnSize) && (intType.Precision == precision))
                        {
                            RetVal = intType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.intType;
                    }
                    break;
                case 12:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        CheckPrecision(precision, dataType);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (bigIntType == null)
                        {
                            bigIntType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((bigIntType.ColumnSize == columnSize) && (bigIntType.Precision == precision))
                        {
                            RetVal = bigIntType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.bigIntType;
                    }
                    break;
                // Codes 15 and 8 first check the default descriptor against MaxPrecision. If it
                // fits, or MaxPrecision is -1, the default is returned directly; otherwise its
                // column size and MaxPrecision are carried into the path below. Example: a default
                // precision of 15 with MaxPrecision 10 gives a descriptor with the default size
                // and precision 10.
                case 15:
                    if ((columnSize == -1) && (precision == -1))
                    {
                        defaultType = Instance.realType;
                        if (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = this.MaxPrecision;
                        }
                        else
                        {
                            RetVal = defaultType;
                            break;
                        }
                    }
                    // Precision is required here, so a caller that gives only a column size
                    // throws. The clamp path above always sets precision before reaching this
                    // check.
                    CheckPrecision(precision, dataType);
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    // Requested precisions are clamped too, so a requested 18 with MaxPrecision 10
                    // is stored as 10 and compared against the cache as 10.
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }
                    if (realType == null)
                    {
                        realType = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    if ((realType.ColumnSize == columnSize) && (realType.Precision == precision))
                    {
                        RetVal = realType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    break;
                // Same flow as code 15, using the double descriptors and GetDefaultSize's value
                // for code 8.
                case 8:
                    if ((columnSize == -1) && (precision == -1))
                    {
                        defaultType = Instance.doubleType;
                        if (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = this.MaxPrecision;
                        }
                        else
                        {
                            RetVal = defaultType;
                            break;
                        }
                    }
                    CheckPrecision(precision, dataType);
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }
                    if (doubleType == null)
                    {
                        doubleType = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    if ((doubleType.ColumnSize == columnSize) && (doubleType.Precision == precision))
                    {
                        RetVal = doubleType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    break;
                // When no values are given, three checks run in order. Each overwrites column
                // size, precision and scale from the default descriptor plus its own setting, so
                // the last matching check wins. With DefaultDecimalScale 4 and a default precision
                // above MaxPrecision, the result has MaxPrecision and the default scale, not 4.
                case 7:
                    if ((columnSize == -1) && (precision == -1) && (scale == -1))
                    {
                        defaultType = Instance.decimalType;
                        if (DefaultDecimalPrecision > -1 && defaultType.Precision != DefaultDecimalPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = DefaultDecimalPrecision;
                            scale = defaultType.Scale;
                        }
                        if (DefaultDecimalScale > -1 && defaultType.Scale != DefaultDecimalScale)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = defaultType.Precision;
                            scale = DefaultDecimalScale;
                        }
                        if (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = this.MaxPrecision;
                            scale = defaultType.Scale;
                        }
                        // A column size still at -1 means none of the three checks matched, so the
                        // Instance default descriptor is returned unchanged.
                        if (columnSize == -1)
                        {
                            RetVal = defaultType;
                            break;
                        }
                    }
                    // Decimal requests with values must give both precision and scale, and only
                    // column size falls back to a default. Clamping precision below does not
                    // change scale.
                    CheckPrecisionAndScale(precision, scale, dataType);
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }
                    if (decimalType == null)
                    {
                        decimalType = new ResultDataType(dataType, columnSize, precision, scale);
                    }
                    // Decimal descriptors reuse the cache only when column size, precision and
                    // scale all match.
                    if ((decimalType.ColumnSize == columnSize) && (decimalType.Precision == precision) && (decimalType.Scale == scale))
                    {
                        RetVal = decimalType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, precision, scale);
                    }
                    break;
                // Here column size is the required value. It is checked even when only precision
                // is given, and a missing precision is filled from GetDefaultPrecision.
                case 3:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        CheckColumnSize(columnSize, dataType);
                        if (precision == -1)
                        {
                            precision = GetDefaultPrecision(dataType);
                        }
                        if (booleanType == null)
                        {
                            booleanType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((booleanType.ColumnSize == columnSize) && (booleanType.Precision == precision))
                        {
                            RetVal = booleanType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.booleanType;
                    }
                    break;
                // Once column size or scale is given, scale is required; column size falls back to
                // the default and precision is always 0.
                case 17:
                    if ((columnSize != -1) || (scale != -1))
                    {
                        CheckScale(scale, dataType);
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (timeType == null)
                        {
                            timeType = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                        if ((timeType.ColumnSize == columnSize) && (timeType.Scale == scale))
                        {
                            RetVal = timeType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                    }
                    else
                    {
                        RetVal = Instance.timeType;
                    }
                    break;
                // The reverse of code 17: column size is required, and a missing scale is filled
                // from GetDefaultScale.
                case 5:
                    if ((columnSize != -1) || (scale != -1))
                    {
                        CheckColumnSize(columnSize, dataType);
                        if (scale == -1)
                        {
                            scale = GetDefaultScale(dataType);
                        }
                        if (dateType == null)
                        {
                            dateType = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                        if ((dateType.ColumnSize == columnSize) && (dateType.Scale == scale))
                        {
                            RetVal = dateType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                    }
                    else
                    {
                        RetVal = Instance.dateType;
                    }
                    break;
                // When nothing is given and DefaultTimestampScale is above -1, the request goes on
                // with the Instance descriptor's column size and that scale; otherwise the
                // Instance descriptor is returned. Example: DefaultTimestampScale 3 with a
                // constructor-built Instance gives column size 8 and scale 3.
                case 6:
                    if ((columnSize == -1) && (scale == -1))
                    {
                        if (DefaultTimestampScale > -1)
                        {
                            columnSize = Instance.timestampType.ColumnSize;
                            scale = DefaultTimestampScale;
                        }
                        else
                        {
                            RetVal = Instance.timestampType;
                            break;
                        }
                    }
                    // Scale is required, so a request that gives only a column size throws; the
                    // column size is then defaulted if it is missing.
                    CheckScale(scale, dataType);
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (timestampType == null)
                    {
                        timestampType = new ResultDataType(dataType, columnSize, 0, scale);
                    }
                    if ((timestampType.ColumnSize == columnSize) && (timestampType.Scale == scale))
                    {
                        RetVal = timestampType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, 0, scale);
                    }
                    break;
                // Codes 16 and 1 only look at column size. Precision and scale are ignored and
                // stored as 0, and no value is required.
                case 16:
                    if (columnSize != -1)
                    {
                        if (binaryType == null)
                        {
                            binaryType = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                        if (binaryType.ColumnSize == columnSize)
                        {
                            RetVal = binaryType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.binaryType;
                    }
                    break;
                case 1:
                    if (columnSize != -1)
                    {
                        if (stringType == null)
                        {
                            stringType = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                        if (stringType.ColumnSize == columnSize)
                        {
                            RetVal = stringType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.stringType;
                    }
                    break;
                // Any other code skips the cache and the checks. Each -1 is replaced by its
                // default, and every call returns a fresh descriptor.
                default:
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (precision == -1)
                    {
                        precision = GetDefaultPrecision(dataType);
                    }
                    if (scale == -1)
                    {
                        scale = GetDefaultScale(dataType);
                    }
                    RetVal = new ResultDataType(dataType, columnSize, precision, scale);
                    break;
            }
            return RetVal;
        }
        /// <summary>
        /// Get the data type given the data type information.
        /// </summary>
        public ResultDataType ResolveDataTypeWithDefaults(Int32 dataType, Object columnSizeValue, Object precisionValue, Object scaleValue)
        {
            // Follows the same branches and caching as ResolveDataType but never throws for
            // missing values. Each -1 that ResolveDataType would check is filled from
            // GetDefaultPrecision, GetDefaultScale or GetDefaultSize instead. Boxed inputs go
            // through ToInt32 first, so null, Int32, Int16, Byte and strings parsed by
            // StringUtil.ParseInt are accepted.
            Int32 columnSize = ToInt32(columnSizeValue);
            Int32 precision = ToInt32(precisionValue);
            Int32 scale = ToInt32(scaleValue);
            ResultDataType RetVal;
            ResultDataType defaultType;
            switch (dataType)
            {
                case 2:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        // Example: code 2 with column size 3 and no precision takes the default
                        // precision instead of throwing, then compares column size 3 and that
                        // precision with the cache.
                        if (precision == -1)
                        {
                            precision = GetDefaultPrecision(dataType);
                        }
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (tinyIntType == null)
                        {
                            tinyIntType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((tinyIntType.ColumnSize == columnSize) && (tinyIntType.Precision == precision))
                        {
                            RetVal = tinyIntType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.tinyIntType;
                    }
                    break;
                case 10:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        if (precision == -1)
                        {
                            precision = GetDefaultPrecision(dataType);
                        }
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (smallIntType == null)
                        {
                            smallIntType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((smallIntType.ColumnSize == columnSize) && (smallIntType.Precision == precision))
                        {
                            RetVal = smallIntType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.smallIntType;
                    }
                    break;
                case 11:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        if (precision == -1)
                        {
                            precision = GetDefaultPrecision(dataType);
                        }
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (intType == null)
                        {
                            intType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((intType.ColumnSize == columnSize) && (intType.Precision == precision))
                        {
                            RetVal = intType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.intType;
                    }
                    break;
                case 12:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        if (precision == -1)
                        {
                            precision = GetDefaultPrecision(dataType);
                        }
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (bigIntType == null)
                        {
                            bigIntType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((bigIntType.ColumnSize == columnSize) && (bigIntType.Precision == precision))
                        {
                            RetVal = bigIntType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.bigIntType;
                    }
                    break;
                case 15:
                    if ((columnSize == -1) && (precision == -1))
                    {
                        defaultType = Instance.realType;
                        if (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = this.MaxPrecision;
                        }
                        else
                        {
                            RetVal = defaultType;
                            break;
                        }
                    }
                    // Precision can only be -1 here when a column size was given, because the path
                    // above without values sets it. It is defaulted before the clamp runs.
                    if (precision == -1)
                    {
                        precision = GetDefaultPrecision(dataType);
                    }
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }
                    if (realType == null)
                    {
                        realType = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    if ((realType.ColumnSize == columnSize) && (realType.Precision == precision))
                    {
                        RetVal = realType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    break;
                case 8:
                    if ((columnSize == -1) && (precision == -1))
                    {
                        defaultType = Instance.doubleType;
                        if (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = this.MaxPrecision;
                        }
                        else
                        {
                            RetVal = defaultType;
                            break;
                        }
                    }
                    if (precision == -1)
                    {
                        precision = GetDefaultPrecision(dataType);
                    }
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }
                    if (doubleType == null)
                    {
                        doubleType = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    if ((doubleType.ColumnSize == columnSize) && (doubleType.Precision == precision))
                    {
                        RetVal = doubleType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                    }
                    break;
                case 7:
                    if ((columnSize == -1) && (precision == -1) && (scale == -1))
                    {
                        defaultType = Instance.decimalType;
                        if (DefaultDecimalPrecision > -1 && defaultType.Precision != DefaultDecimalPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = DefaultDecimalPrecision;
                            scale = defaultType.Scale;
                        }
                        if (DefaultDecimalScale > -1 && defaultType.Scale != DefaultDecimalScale)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = defaultType.Precision;
                            scale = DefaultDecimalScale;
                        }
                        if (this.MaxPrecision != -1 && defaultType.Precision > this.MaxPrecision)
                        {
                            columnSize = defaultType.ColumnSize;
                            precision = this.MaxPrecision;
                            scale = defaultType.Scale;
                        }
                        if (columnSize == -1)
                        {
                            RetVal = defaultType;
                            break;
                        }
                    }
                    // When a check above matched, all three values are already set here. Otherwise
                    // each missing value is filled on its own, so a request that gives only scale
                    // 2 gets the default precision and size.
                    if (precision == -1)
                    {
                        precision = GetDefaultPrecision(dataType);
                    }
                    if (scale == -1)
                    {
                        scale = GetDefaultScale(dataType);
                    }
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
                    {
                        precision = this.MaxPrecision;
                    }
                    if (decimalType == null)
                    {
                        decimalType = new ResultDataType(dataType, columnSize, precision, scale);
                    }
                    if ((decimalType.ColumnSize == columnSize) && (decimalType.Precision == precision) && (decimalType.Scale == scale))
                    {
                        RetVal = decimalType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, precision, scale);
                    }
                    break;
                case 3:
                    if ((columnSize != -1) || (precision != -1))
                    {
                        // Unlike the strict version, code 3 accepts a missing column size and
                        // fills it from GetDefaultSize.
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (precision == -1)
                        {
                            precision = GetDefaultPrecision(dataType);
                        }
                        if (booleanType == null)
                        {
                            booleanType = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                        if ((booleanType.ColumnSize == columnSize) && (booleanType.Precision == precision))
                        {
                            RetVal = booleanType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, precision, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.booleanType;
                    }
                    break;
                case 17:
                    if ((columnSize != -1) || (scale != -1))
                    {
                        // Scale is filled from the default rather than checked, so a request for
                        // code 17 that gives only a column size succeeds.
                        if (scale == -1)
                        {
                            scale = GetDefaultScale(dataType);
                        }
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (timeType == null)
                        {
                            timeType = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                        if ((timeType.ColumnSize == columnSize) && (timeType.Scale == scale))
                        {
                            RetVal = timeType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                    }
                    else
                    {
                        RetVal = Instance.timeType;
                    }
                    break;
                case 5:
                    if ((columnSize != -1) || (scale != -1))
                    {
                        // Column size is defaulted here instead of checked, so code 5 accepts a
                        // request that gives only a scale.
                        if (columnSize == -1)
                        {
                            columnSize = GetDefaultSize(dataType);
                        }
                        if (scale == -1)
                        {
                            scale = GetDefaultScale(dataType);
                        }
                        if (dateType == null)
                        {
                            dateType = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                        if ((dateType.ColumnSize == columnSize) && (dateType.Scale == scale))
                        {
                            RetVal = dateType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, scale);
                        }
                    }
                    else
                    {
                        RetVal = Instance.dateType;
                    }
                    break;
                case 6:
                    if ((columnSize == -1) && (scale == -1))
                    {
                        if (DefaultTimestampScale > -1)
                        {
                            columnSize = Instance.timestampType.ColumnSize;
                            scale = DefaultTimestampScale;
                        }
                        else
                        {
                            RetVal = Instance.timestampType;
                            break;
                        }
                    }
                    // The default scale replaces the strict check, so a timestamp request that
                    // gives only a column size succeeds.
                    if (scale == -1)
                    {
                        scale = GetDefaultScale(dataType);
                    }
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (timestampType == null)
                    {
                        timestampType = new ResultDataType(dataType, columnSize, 0, scale);
                    }
                    if ((timestampType.ColumnSize == columnSize) && (timestampType.Scale == scale))
                    {
                        RetVal = timestampType;
                    }
                    else
                    {
                        RetVal = new ResultDataType(dataType, columnSize, 0, scale);
                    }
                    break;
                case 16:
                    if (columnSize != -1)
                    {
                        if (binaryType == null)
                        {
                            binaryType = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                        if (binaryType.ColumnSize == columnSize)
                        {
                            RetVal = binaryType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.binaryType;
                    }
                    break;
                case 1:
                    if (columnSize != -1)
                    {
                        if (stringType == null)
                        {
                            stringType = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                        if (stringType.ColumnSize == columnSize)
                        {
                            RetVal = stringType;
                        }
                        else
                        {
                            RetVal = new ResultDataType(dataType, columnSize, 0, 0);
                        }
                    }
                    else
                    {
                        RetVal = Instance.stringType;
                    }
                    break;
                default:
                    if (columnSize == -1)
                    {
                        columnSize = GetDefaultSize(dataType);
                    }
                    if (precision == -1)
                    {
                        precision = GetDefaultPrecision(dataType);
                    }
                    if (scale == -1)
                    {
                        scale = GetDefaultScale(dataType);
                    }
                    RetVal = new ResultDataType(dataType, columnSize, precision, scale);
                    break;
            }
            return RetVal;
        }

        /// <summary>
        /// Fixed sizes per code. Code 21 shares the value of code 7, and every unlisted code,
        /// including 1, gets 2000. The constructor's default descriptors use these same sizes.
        /// </summary>
        protected internal Int32 GetDefaultSize(Int32 dataType)
        {
            Int32 RetVal;
            switch (dataType)
            {
                case 2:
                    RetVal = 1;
                    break;
                case 10:
                    RetVal = 2;
                    break;
                case 11:
                    RetVal = 4;
                    break;
                case 12:
                    RetVal = 8;
                    break;
                case 15:
                    RetVal = 4;
                    break;
                case 8:
                    RetVal = 8;
                    break;
                case 21:
                case 7:
                    RetVal = 17;
                    break;
                case 3:
                    RetVal = 1;
                    break;
                case 5:
                    RetVal = 3;
                    break;
                case 17:
                    RetVal = 5;
                    break;
                case 6:
                    RetVal = 8;
                    break;
                case 16:
                    RetVal = 2000;
                    break;
                default:
                    RetVal = 2000;
                    break;
            }
            return RetVal;
        }

        /// <summary>
        /// Turns a boxed size, precision or scale into an Int32, mapping null to -1 ("not given").
        /// Int32, Int16 and Byte each get their own cast, because unboxing needs the exact boxed
        /// type. Strings go through StringUtil.ParseInt with -1 as fallback, and its exceptions are
        /// rethrown wrapped. Any other type, such as Int64 or Decimal, throws.
        /// </summary>
        private static Int32 ToInt32(Object value)
        {
            Int32 RetVal;

            if (value == null)
            {
                RetVal = -1;
            }
            else
            {
                if (value is Int32)
                {
                    RetVal = (Int32)value;
                }
                else if (value is String)
                {
                    Int32 Value = -1;
                    try
                    {
                        Value = StringUtil.ParseInt((String)value, -1);
                    }
                    catch (Exception ex)
                    {
                        throw MessageFormatter.CreateWrappedException("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex, new object[0]);
                    }
                    RetVal = Value;
                }
                else if (value is Int16)
                {
                    RetVal = (Int16)value;
                }
                else if (value is Byte)
                {
                    RetVal = (Byte)value;
                }
                else
                {
                    throw MessageFormatter.CreateException("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", new object[0]);
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Each of these checks throws only when its value is exactly -1, naming the type through
        /// ColumnTypeInfo.GetTypeName; 0 and other negatives pass.
        /// </summary>
        private static void CheckColumnSize(Int32 columnSize, Int32 type)
        {
            if (columnSize == -1)
            {
                throw MessageFormatter.CreateException("", "The provider doesn't specify the columnsize value for type '{0}'", new object[] { ColumnTypeInfo.GetTypeName(type) });
            }
        }
        private static void CheckPrecision(Int32 precision, Int32 type)
        {
            if (precision == -1)
            {
                throw MessageFormatter.CreateException("", "The provider doesn't specify the precision value for type '{0}'", new object[] { ColumnTypeInfo.GetTypeName(type) });
            }
        }
        private static void CheckScale(Int32 scale, Int32 type)
        {
            if (scale == -1)
            {
                throw MessageFormatter.CreateException("", "The provider doesn't specify the scale value for type '{0}'", new object[] { ColumnTypeInfo.GetTypeName(type) });
            }
        }

        /// <summary>
        /// Precision is checked first, so when both values are missing the message names precision.
        /// </summary>
        private static void CheckPrecisionAndScale(Int32 precision, Int32 scale, Int32 type)
        {
            if (precision == -1)
            {
                throw MessageFormatter.CreateException("", "The provider doesn't specify the precision value for type '{0}'", new object[] { ColumnTypeInfo.GetTypeName(type) });
            }
            if (scale == -1)
            {
                throw MessageFormatter.CreateException("", "The provider doesn't specify the scale value for type '{0}'", new object[] { ColumnTypeInfo.GetTypeName(type) });
            }
        }

        /// <summary>
        /// Reads a connection setting by name. Any exception from parsing yields -1, the same value
        /// the resolvers read as "not given".
        /// </summary>
        private Int32 ReadIntProperty(MongoDbConnection2 properties, String name)
        {
            String value = properties.GetConnectionProperty(name);
            try
            {
                return StringUtil.ParseInt(value, -1);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Passes defaultValue to the parser as its fallback, but an exception still returns -1
        /// rather than defaultValue. For maxprecision, that -1 turns the clamp off.
        /// </summary>
        private Int32 ReadIntPropertyOrDefault(MongoDbConnection2 properties, String name, Int32 defaultValue)
        {
            String value = properties.GetConnectionProperty(name);
            try
            {
                return StringUtil.ParseInt(value, defaultValue);
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
