/*
 * Records what a data source reports about one data type: its code, name, precision, literal
 * affixes, creation parameters, nullability and searchability codes, and optional scale, radix and
 * yes/no attributes. The nullable int and bool fields allow null where no value is given. All
 * fields are read-only and set once by the constructor.
 */
using System;

namespace EvdeFen.Sql {
    public class DataTypeInfo {
        public readonly int DataType;
        public readonly int Precision;
        public readonly int Nullable;
        public readonly int Searchable;
        public readonly string TypeName;
        public readonly string LocalTypeName;
        public readonly string LiteralPrefix;
        public readonly string LiteralSuffix;
        public readonly string CreateParams;
        public readonly int? MinimumScale;
        public readonly int? MaximumScale;
        public readonly int? SqlDateTimeSub;
        public readonly int? NumPrecRadix;

        public readonly bool? CaseSensitive;
        public readonly bool? UnsignedAttribute;
        public readonly bool? FixedPrecScale;
        public readonly bool? AutoIncrement;

        /// <summary>
        /// Arguments are positional and many share a type, so order matters. The order starts with
        /// typeName, dataType and precision and differs from the field order, and a swapped pair
        /// compiles without error.
        /// </summary>
        public DataTypeInfo(string typeName, int dataType, int precision, string literalPrefix, string literalSuffix, string createParams, 
            int nullable, bool? caseSensitive, int searchable, bool? unsignedAttribute, bool? fixedPrecScale, bool? autoIncrement, 
            string localTypeName, int? minimumScale, int? maximumScale, int? sqlDateTimeSub, int? numPrecRadix) {

            TypeName = typeName;
            DataType = dataType;
            Precision = precision;
            LiteralPrefix = literalPrefix;
            LiteralSuffix = literalSuffix;
            CreateParams = createParams;
            Nullable = nullable;
            CaseSensitive = caseSensitive;
            Searchable = searchable;
            UnsignedAttribute = unsignedAttribute;
            FixedPrecScale = fixedPrecScale;
            AutoIncrement = autoIncrement;
            LocalTypeName = localTypeName;
            MinimumScale = minimumScale;
            MaximumScale = maximumScale; 
            SqlDateTimeSub = sqlDateTimeSub;
            NumPrecRadix = numPrecRadix;
        }
    }
}
