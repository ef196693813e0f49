/*
 * Holds the metadata of one result or table column: ordinal, catalog, schema, table and name, a
 * type code with size, precision and scale, seven yes/no properties packed as bits in one byte,
 * description, reference and an extra info list. Every public constructor chains, directly or
 * through another, into the protected constructor, which stores the values and picks the binary
 * format. Objects are not changed after construction. CreateFrom and the copying constructors
 * build new objects, and several of them reuse the source's extra info list rather than building a
 * new one.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql {
    public class ColumnInfo : IExtraInfo{
        private const int SUB_TYPE_UUID = 0x10000;

        /// <summary>
        /// VARBINARY, LONGVARBINARY and BLOB all equal BINARY (1), so these four codes can't be
        /// told apart once stored. DATA_TYPE_NOT_SPECIFIED (-99) lies outside the positive range
        /// the others use.
        /// </summary>
        public const int DATA_TYPE_NOT_SPECIFIED = -99;
        public const int DATA_TYPE_BINARY = 1;
        public const int DATA_TYPE_VARBINARY = DATA_TYPE_BINARY;
        public const int DATA_TYPE_LONGVARBINARY = DATA_TYPE_BINARY;
        public const int DATA_TYPE_BLOB = DATA_TYPE_BINARY;
        public const int DATA_TYPE_BOOLEAN = 3;
        public const int DATA_TYPE_DATE = 5;
        public const int DATA_TYPE_TIMESTAMP = 6;
        public const int DATA_TYPE_DECIMAL = 7;
        public const int DATA_TYPE_DOUBLE = 8;
        public const int DATA_TYPE_TINYINT = 2;
        public const int DATA_TYPE_SMALLINT = 10;
        public const int DATA_TYPE_INTEGER = 11;
        public const int DATA_TYPE_BIGINT = 12;
        public const int DATA_TYPE_FLOAT = 15;
        public const int DATA_TYPE_VARCHAR = 16;
        public const int DATA_TYPE_TIME = 17;
        public const int DATA_TYPE_OBJECT = 13;
        public const int DATA_TYPE_NUMERIC = 21;
        public const int DATA_TYPE_UUID = 9;

        /// <summary>
        /// Custom type codes start above this base, so the two below are 1001 and 1002.
        /// </summary>
        public const int NET_CUSTOM_TYPE_BASE = 1000;
        public const int NET_DATA_TYPE_SYSTEM_TYPE = NET_CUSTOM_TYPE_BASE + 1;
        public const int NET_DATA_TYPE_BIG_DECIMAL = NET_CUSTOM_TYPE_BASE + 2;

        /// <summary>
        /// Bit masks for the byte in _flags, one bit per property from 0x01 up to 0x40. The flag
        /// getters below test these bits; for example, a byte of 0x06 reads as nullable and
        /// readonly and nothing else.
        /// </summary>
        public const byte FLAG_ISHIDDEN = 0x01;
        public const byte FLAG_ISNULLABLE = 0x02;
        public const byte FLAG_ISREADONLY = 0x04;
        public const byte FLAG_ISKEY = 0x08;
        public const byte FLAG_ISAUTOINCREMENT = 0x10;
        public const byte FLAG_ISDBGENERATED = 0x20;
        public const byte FLAG_ISOWNEDBYDB = 0x40;

        /// <summary>
        /// Formats for binary column data; the protected constructor replaces UNKNOW (0) with
        /// BASE64 for binary types.
        /// </summary>
        public const int BINARY_DATA_FORMAT_UNKNOW = 0;
        public const int BINARY_DATA_FORMAT_BASE64 = 1;
        public const int BINARY_DATA_FORMAT_RAW    = 2;
        public const int BINARY_DATA_FORMAT_STREAM = 3;

        /// <summary>
        /// These fields are read-only and set only in the protected constructor.
        /// </summary>
        protected readonly int _ordinal;
        protected readonly string _catalogName;
        protected readonly string _schemaName;
        protected readonly string _tableName;
        protected readonly string _columnName;
        protected readonly int _dataType;
        protected readonly int _binaryDataType;
        protected readonly int _columnSize;
        protected readonly int _precision;
        protected readonly int _scale;
        protected readonly byte _flags;
        protected readonly string _description;
        protected readonly string _reference;

        /// <summary>
        /// This can be null when a caller passes null, which GetDataTypeName checks for.
        /// </summary>
        protected readonly IList<string> _extraInfo;

        /// <summary>
        /// Simplest form: unknown ordinal (-1), empty catalog, schema and table strings, VARCHAR of
        /// size 2000, precision and scale 0, and of the seven flags only nullable and readonly set.
        /// It resolves to the 21-argument Hashtable constructor with a null table.
        /// </summary>
        public ColumnInfo(string columnName, string columnAlias) : this(-1, "", "", "", "", columnName, columnAlias, DATA_TYPE_VARCHAR, 2000, 0, 0,
            false, false, false, true, true, false, false, null, null, null) {
        }

        /// <summary>
        /// Same defaults as above, with the caller's type and size and no column alias.
        /// </summary>
        public ColumnInfo(string columnName, int dataType, int columnSize) : this(-1, "", "", "", "", columnName, null, dataType, columnSize, 0, 0,
            false, false, false, true, true, false, false, null, null, null) {
        }

        public ColumnInfo(string columnName, string columnAlias, int dataType, int columnSize) : this(-1, "", "", "", "", columnName, columnAlias,
            dataType, columnSize, 0, 0, false, false, false, true, true, false, false, null, null, null) {
        }


        /// <summary>
        /// Catalog and schema become empty strings; the other defaults match the simplest
        /// constructor.
        /// </summary>
        public ColumnInfo(int ordinal, string tableName, string tableAlias, string columnName, string columnAlias,
            int dataType, int columnSize) : this(ordinal, "", "", tableName, tableAlias, columnName, columnAlias, dataType,
            columnSize, 0, 0, false, false, false, true, true, false, false, null, null, null) {
        }

        /// <summary>
        /// Ordinal -1; otherwise as the form above.
        /// </summary>
        public ColumnInfo(string tableName, string tableAlias, string columnName, string columnAlias,
            int dataType, int columnSize) : this(-1, "", "", tableName, tableAlias, columnName, columnAlias, dataType,
            columnSize, 0, 0, false, false, false, true, true, false, false, null, null, null) {
        }

        /// <summary>
        /// Copies every stored value of info except the ordinal, passing its flags byte and extra
        /// info list straight to the protected constructor, so the copy shares that list; the alias
        /// arguments are null.
        /// </summary>
        public ColumnInfo(int ordinal, ColumnInfo info) : this(ordinal,
            info._catalogName, info._schemaName, info._tableName, null, info._columnName, null, 
            info._dataType, info._binaryDataType, info._columnSize, info._precision, info._scale, info._flags, 
            info._description, info._reference, info._extraInfo) {
        }

        /// <summary>
        /// Copy of info under another table name, keeping its column name.
        /// </summary>
        public ColumnInfo(int ordinal, string tableName, string tableAlias, ColumnInfo info) : this(ordinal,
            info._catalogName, info._schemaName, tableName, tableAlias, info._columnName, null,
            info._dataType, info._binaryDataType, info._columnSize, info._precision, info._scale, info._flags, 
            info._description, info._reference, info._extraInfo) {
        }

        public ColumnInfo(int ordinal, string tableName, string tableAlias, string columnName, string columnAlias, ColumnInfo info) : this(ordinal,
            info._catalogName, info._schemaName, tableName, tableAlias, columnName, columnAlias,
            info._dataType, info._binaryDataType, info._columnSize, info._precision, info._scale, info._flags, 
            info._description, info._reference, info._extraInfo) {
        }



        /// <summary>
        /// Only one name each is taken for table and column: tableAlias is passed as both table
        /// name and table alias, and columnName as both column name and column alias.
        /// </summary>
        public ColumnInfo(int ordinal, string catalogName, string schemaName, string tableAlias, string columnName,
                          int dataType, int columnSize, int precision, int scale,
                          bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable,
                          bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, Hashtable extraInfo)
            : this(ordinal, catalogName, schemaName, tableAlias, tableAlias, columnName, columnName,
                   dataType, columnSize, precision, scale, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement,
                   description, reference, extraInfo) {
        }


        /// <summary>
        /// Copies info with a fresh extra info list that CreateExtraInfo builds from null and the
        /// given table. CreateFrom(ColumnInfo, Hashtable) instead passes info's own list as the
        /// first argument.
        /// </summary>
        public ColumnInfo(ColumnInfo info, Hashtable extraInfo) : this(info._ordinal, info._catalogName, info._schemaName, info._tableName,
                   null, info._columnName, null, info._dataType, info._binaryDataType,
                   info._columnSize, info._precision, info._scale, info._flags, info._description, info._reference, InfoUtilities.CreateExtraInfo(null, extraInfo)) {
        }


        /// <summary>
        /// Passes binary format 0 (UNKNOW), so a binary column built here ends up with the BASE64
        /// format.
        /// </summary>
        public ColumnInfo(int ordinal, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias,
            int dataType, int columnSize, int precision, int scale,
            bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable,
            bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, Hashtable extraInfo)
            : this(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias,
                   dataType, 0, columnSize, precision, scale, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement,
                   description, reference, extraInfo) {
        }


        /// <summary>
        /// Packs the seven flags into one byte and turns the Hashtable into the extra info list
        /// before reaching the protected constructor.
        /// </summary>
        public ColumnInfo(int ordinal, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias,
            int dataType, int binaryDataType, int columnSize, int precision, int scale,
            bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable,
            bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, Hashtable extraInfo) :
                this(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, binaryDataType, columnSize, precision, scale,
                     InfoUtilities.BuildColumnFlags(isDbGenerated, isOwnedByDB, isHidden, isNullable,
                                            isReadonly, isKey, isAutoIncrement), description, reference, InfoUtilities.CreateExtraInfo(null, extraInfo)) {
        }


        /// <summary>
        /// Stores the given extra info list without copying it and leaves both aliases null.
        /// </summary>
        public ColumnInfo(int ordinal, string catalogName, string schemaName, string tableName, string columnName, int dataType, int binaryDataType, int columnSize, int precision, int scale, 
                bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable,
			 	bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, IList<string> extraInfo) :
                this(ordinal, catalogName, schemaName, tableName, null, columnName, null, dataType, binaryDataType, columnSize, precision, scale,
                     InfoUtilities.BuildColumnFlags(isDbGenerated, isOwnedByDB, isHidden, isNullable,
                                            isReadonly, isKey, isAutoIncrement), description, reference, extraInfo) {
        }


        /// <summary>
        /// Stores the values. tableAlias and columnAlias are accepted but not kept, so
        /// GetTableAlias and GetColumnAlias report null unless a subclass overrides them.
        /// </summary>
        protected ColumnInfo(int ordinal, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias,
            int dataType, int binaryDataType, int columnSize, int precision, int scale, byte boolFlags, string description, string reference, IList<string> extraInfo) {
            _ordinal = ordinal;
            _catalogName = catalogName;
            _schemaName = schemaName;
            _tableName = tableName;
            _columnName = columnName;
            _dataType = dataType;
            // Because BLOB equals BINARY, this covers all four binary codes. For example, dataType
            // 1 with binaryDataType 0 stores 1 (BASE64), while binaryDataType 2 (RAW) is kept.
            if((_dataType == DATA_TYPE_BINARY || _dataType == DATA_TYPE_BLOB) && binaryDataType == BINARY_DATA_FORMAT_UNKNOW) {
                _binaryDataType = BINARY_DATA_FORMAT_BASE64;
            } else {
                _binaryDataType = binaryDataType;
            }
            _columnSize = columnSize;
            _precision = precision;
            _scale = scale;
            _flags = boolFlags;
            _description = description;
            _reference = reference;
            _extraInfo = extraInfo;
        }

        /// <summary>
        /// Builds a column from explicit values for every field but reuses baseInfo's extra info
        /// list; nothing else is read from baseInfo.
        /// </summary>
        public static ColumnInfo CreateFrom(ColumnInfo baseInfo, int ordinal, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias,
            int dataType, int binaryDataType, int columnSize, int precision, int scale,
            bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable,
            bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference)
        {
            ColumnInfo info1 = new ColumnInfo(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, binaryDataType, columnSize, precision, scale,
                     InfoUtilities.BuildColumnFlags(isDbGenerated, isOwnedByDB, isHidden, isNullable,
                                            isReadonly, isKey, isAutoIncrement), description, reference, baseInfo._extraInfo);
            return info1;
        }



        /// <summary>
        /// Copies baseInfo with an extra info list that CreateExtraInfo builds from baseInfo's list
        /// and the given table; aliases are not carried over.
        /// </summary>
        public static ColumnInfo CreateFrom(ColumnInfo baseInfo, Hashtable extraInfo)
        {
            ColumnInfo info1 = new ColumnInfo(baseInfo._ordinal, baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName,
                null, baseInfo._columnName, null,
                baseInfo._dataType, baseInfo._binaryDataType, baseInfo._columnSize, baseInfo._precision, baseInfo._scale,
                baseInfo._flags, baseInfo._description, baseInfo._reference, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return info1;
        }

        public int GetOrdinal()
        {
            return this._ordinal;
        }

        public string GetCatalogName()
        {
            return this._catalogName;
        }

        public string GetSchemaName()
        {
            return _schemaName;
        }

        public string GetTableName()
        {
            return _tableName;
        }

        public virtual string GetTableAlias()
        {
            return null;
        }

        public string GetColumnName()
        {
            return this._columnName;
        }

        public virtual string GetColumnAlias()
        {
            return null;
        }

        public int GetDataType()
        {
            return _dataType;
        }

        /// <summary>
        /// For a binary type code this is never 0, because of the rule in the protected
        /// constructor; for other types it is the value passed in.
        /// </summary>
        public int GetBinaryDataType() {
            return _binaryDataType;
        }

        public int GetColumnSize()
        {
            return _columnSize;
        }

        public int GetPrecision()
        {
            return _precision;
        }

        public int GetScale()
        {
            return _scale;
        }

        /// <summary>
        /// Reads the name from the SystemDataType extra info entry, not from _dataType, and returns
        /// null when there is no extra info list.
        /// </summary>
        public virtual string GetDataTypeName() {
            if(_extraInfo != null) {
                return GetExtraInfo("SystemDataType");
            }
            return null;
        }



        /// <summary>
        /// Each flag getter masks _flags with its bit, and any nonzero result means the flag is
        /// set.
        /// </summary>
        public bool GetIsDbGenerated()
        {
            return (_flags & FLAG_ISDBGENERATED) != 0;
        }

        public bool GetIsOwnedByDB() {
            return (_flags & FLAG_ISOWNEDBYDB) != 0;
        }

        public bool GetIsHidden()
        {
            return (_flags & FLAG_ISHIDDEN) != 0;
        }

        public bool GetIsNullable()
        {
            return (_flags & FLAG_ISNULLABLE) != 0;
        }

        public bool GetIsReadonly()
        {
            return (_flags & FLAG_ISREADONLY) != 0;
        }

        public bool GetIsKey()
        {
            return (_flags & FLAG_ISKEY) != 0;
        }

        public bool GetIsAutoIncrement()
        {
            return (_flags & FLAG_ISAUTOINCREMENT) != 0;
        }

        public string GetDescription()
        {
            return this._description;
        }

        public string GetReference()
        {
            return this._reference;
        }

        

        /// <summary>
        /// Looks up infoName in this column's extra info list through InfoUtilities.
        /// </summary>
        public string GetExtraInfo(string infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

        public string[] ListExtraInfoNames()
        {
            return InfoUtilities.ListExtraInfoNames(_extraInfo);
        }



        /// <summary>
        /// Copy with the same values and the same extra info list object; both aliases are passed
        /// as null.
        /// </summary>
        public ColumnInfo Clone()
        {
            ColumnInfo t = new ColumnInfo(_ordinal, _catalogName, _schemaName, _tableName, null, _columnName, null,
                _dataType, _binaryDataType, _columnSize, _precision, _scale, _flags, _description, _reference, _extraInfo);
            return t;
        }

        /// <summary>
        /// Returns the stored list itself, so callers inside the assembly share the same object.
        /// </summary>
        internal IList<string> GetExtraInfo() { return _extraInfo; }

        /// <summary>
        /// Maps a type code to a lower-case name, for example VARCHAR (16) to "string" and
        /// TIMESTAMP (6) to "datetime". The binary aliases share case 1. Codes without a case, such
        /// as UUID (9), NOT_SPECIFIED (-99) or the custom codes, give an empty string.
        /// </summary>
        private static string GetDataTypeName(int dataType) {
            switch (dataType) {
                case DATA_TYPE_BINARY:
                    return "binary";
                case DATA_TYPE_BOOLEAN:
                    return "boolean";
                case DATA_TYPE_DATE:
                    return "date";
                case DATA_TYPE_TIMESTAMP:
                    return "datetime";
                case DATA_TYPE_DECIMAL:
                    return "decimal";
                case DATA_TYPE_DOUBLE:
                    return "double";
                case DATA_TYPE_TINYINT:
                    return "tinyint";
                case DATA_TYPE_SMALLINT:
                    return "smallint";
                case DATA_TYPE_INTEGER:
                    return "integer";
                case DATA_TYPE_BIGINT:
                    return "bigint";
                case DATA_TYPE_FLOAT:
                    return "float";
                case DATA_TYPE_VARCHAR:
                    return "string";
                case DATA_TYPE_TIME:
                    return "time";
                case DATA_TYPE_OBJECT:
                    return "object";
                case DATA_TYPE_NUMERIC:
                    return "numeric";
                default:
                    return "";
            }
        }

    }
}
