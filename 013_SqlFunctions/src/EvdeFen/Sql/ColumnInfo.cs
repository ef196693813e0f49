/*
 * Holds the metadata for one column in readonly fields: its position, catalog, schema, table and
 * column names, a numeric type code with size, precision and scale, seven boolean traits packed
 * into one byte, a description and reference, and a flat list of named extra-info strings. The
 * overloads that take separate booleans and a PropertyMap reach the 22-argument constructor, which
 * packs the booleans with InfoUtilities.BuildColumnFlags and builds the extra list with
 * InfoUtilities.CreateExtraInfo. The copy constructors, CreateFrom factories and Clone go straight
 * to the protected constructor with already packed flags and an existing list. Getters unpack the
 * flags bit by bit and pass extra-info lookups to InfoUtilities.
 */
using System;
using EvdeFen.SqlFunctions;

namespace EvdeFen.Sql
{
    /// <summary>
    /// ColumnInfo provides info about a column.
    /// </summary>
    public class ColumnInfo : IExtraInfo
    {
        private const int SUB_TYPE_UUID = 0x010000;

        /// <summary>
        /// Sentinel code -99 lies outside the positive range used by the other type codes.
        /// </summary>
        public const int DATA_TYPE_NOT_SPECIFIED  = -99;
        /// <summary>
        /// BINARY, VARBINARY, LONGVARBINARY and BLOB all carry code 1, so a column with dataType 1
        /// compares equal to each of them. The binary-format default in the protected constructor
        /// and GetDataTypeName(int) both treat them as one type.
        /// </summary>
        public const int DATA_TYPE_BINARY         = 1;
        public const int DATA_TYPE_VARBINARY      = 1;
        public const int DATA_TYPE_LONGVARBINARY  = 1;
        public const int DATA_TYPE_BLOB           = 1;
        public const int DATA_TYPE_BOOLEAN        = 3;
        public const int DATA_TYPE_DATE           = 5;
        public const int DATA_TYPE_TIMESTAMP      = 6;
        public const int DATA_TYPE_DECIMAL        = 7;
        public const int DATA_TYPE_DOUBLE         = 8;
        /// <summary>
        /// The codes are not declared in ascending order (TINYINT is 2, OBJECT is 13). Only the
        /// numeric value matters in comparisons.
        /// </summary>
        public const int DATA_TYPE_TINYINT        = 2;
        public const int DATA_TYPE_SMALLINT       = 10;
        public const int DATA_TYPE_INTEGER        = 11;
        public const int DATA_TYPE_BIGINT         = 12;
        public const int DATA_TYPE_FLOAT          = 15;
        public const int DATA_TYPE_VARCHAR        = 16;
        public const int DATA_TYPE_TIME           = 17;
        public const int DATA_TYPE_OBJECT         = 13;
        public const int DATA_TYPE_NUMERIC        = 21;
        /// <summary>
        /// GetDataTypeName(int) has no case for code 9, so it yields the empty string for a UUID
        /// column.
        /// </summary>
        public const int DATA_TYPE_UUID           = 9;
        
        
        /// <summary>
        /// Codes from 1000 upward are kept apart from the base type codes: SYSTEM_TYPE is 1001 and
        /// BIG_DECIMAL is 1002.
        /// </summary>
        public const int NET_CUSTOM_TYPE_BASE = 1000;
        public const int NET_DATA_TYPE_SYSTEM_TYPE = (NET_CUSTOM_TYPE_BASE + 1);
        public const int NET_DATA_TYPE_BIG_DECIMAL = (NET_CUSTOM_TYPE_BASE + 2);


        /// <summary>
        /// Each flag is a distinct bit of _flags, from 0x01 to 0x40. BuildColumnFlags ORs them
        /// together and the GetIs… getters test them one at a time. For example, a nullable key
        /// column has flags 0x02 | 0x08 = 0x0A.
        /// </summary>
        public const byte FLAG_ISHIDDEN           = 0x01;
        public const byte FLAG_ISNULLABLE         = 0x02;
        public const byte FLAG_ISREADONLY         = 0x04;
        public const byte FLAG_ISKEY              = 0x08;
        public const byte FLAG_ISAUTOINCREMENT    = 0x10;
        public const byte FLAG_ISDBGENERATED      = 0x20;
        public const byte FLAG_ISOWNEDBYDB        = 0x40;
        
        /// <summary>
        /// Formats for binary values. The protected constructor replaces UNKNOW (0) with BASE64 (1)
        /// for type code 1.
        /// </summary>
        public const int BINARY_DATA_FORMAT_UNKNOW = 0;
        public const int BINARY_DATA_FORMAT_BASE64 = 1;
        public const int BINARY_DATA_FORMAT_RAW = 2;
        public const int BINARY_DATA_FORMAT_STREAM = 3;

        // instance variables
        protected readonly int    _ordinal;
        
        protected readonly String _catalogName;
        protected readonly String _schemaName;
        protected readonly String _tableName;

        protected readonly String _columnName;
        
        /// <summary>
        /// Holds one of the DATA_TYPE_* or NET_* codes exactly as passed; no range check is made.
        /// </summary>
        protected readonly int    _dataType;
        /// <summary>
        /// Equals the binaryDataType argument, except for the base64 default described in the
        /// protected constructor.
        /// </summary>
        protected readonly int    _binaryDataType;
        protected readonly int    _columnSize;
        protected readonly int    _precision;
        protected readonly int    _scale;
        
        /// <summary>
        /// Packs the seven booleans and is read only through the bit tests in the GetIs… methods.
        /// </summary>
        protected readonly byte      _flags;
        
        protected readonly String _description;
        protected readonly String _reference;
        
        /// <summary>
        /// Flat list with each name at an even index and its value right after it. It is null when
        /// no extra info was given.
        /// </summary>
        protected readonly ItemList<String> _extraInfo;
        
        // Constructors
        public ColumnInfo(String columnName, String columnAlias)
            : this(-1, "", "", "", "", columnName, columnAlias,
                   DATA_TYPE_VARCHAR, 2000, 0, 0,
                   false, false, false, true, true, false, false,
                   null, null, null)
        {}

        /// <summary>
        /// Like the other short overloads, this fills the rest with defaults: ordinal -1 (unless
        /// given), empty catalog and schema, precision and scale 0, nullable and readonly set with
        /// every other flag clear (flags 0x06), and no description, reference or extra info. The
        /// two-string form also picks VARCHAR with size 2000.
        /// </summary>
        public ColumnInfo(String columnName, int dataType, int columnSize)
            : this(-1, "", "", "", "", columnName, null,
                   dataType, columnSize, 0, 0,
                   false, false, false, true, true, false, false,
                   null, null, null)
        {}
                   
        public ColumnInfo(String columnName, String columnAlias, int dataType, int columnSize)
            : this(-1, "", "", "", "", columnName, columnAlias,
                   dataType, columnSize, 0, 0,
                   false, false, false, true, true, false, false,
                   null, null, null)
        {}
               
        /// <summary>
        /// The only short overload that sets an ordinal. Catalog and schema still default to empty
        /// strings.
        /// </summary>
        public ColumnInfo(int ordinal, String tableName, String tableAlias, String columnName, String columnAlias, int dataType, int columnSize)
            : this(ordinal, "", "", tableName, tableAlias, columnName, columnAlias,
                   dataType, columnSize, 0, 0,
                   false, false, false, true, true, false, false,
                   null, null, null)
        {}
               
        public ColumnInfo(String tableName, String tableAlias, String columnName, String columnAlias, int dataType, int columnSize)
            : this(-1, "", "", tableName, tableAlias, columnName, columnAlias,
                   dataType, columnSize, 0, 0,
                   false, false, false, true, true, false, false,
                   null, null, null)
        {}


		/// <summary>
		/// Copies every field of info except the ordinal. Info's extra-info list is passed along as
		/// is, not rebuilt.
		/// </summary>
		public ColumnInfo(int ordinal, ColumnInfo info)
			: this(ordinal, info._catalogName, info._schemaName, info._tableName, null,
                   info._columnName, null, info._dataType, info._binaryDataType,
                   info._columnSize, info._precision, info._scale,
                   info._flags,
                   info._description, info._reference,
                   info._extraInfo)
		{}

		/// <summary>
		/// Replaces the ordinal and table name. tableAlias is forwarded, but the protected
		/// constructor keeps no alias.
		/// </summary>
		public ColumnInfo(int ordinal, String tableName, String tableAlias, ColumnInfo info)
			: this(ordinal, info._catalogName, info._schemaName, tableName, tableAlias,
                   info._columnName, null, info._dataType, info._binaryDataType,
                   info._columnSize, info._precision, info._scale,
                   info._flags,
                   info._description, info._reference,
                   info._extraInfo)
		{}
		
		/// <summary>
		/// Replaces the ordinal, table name and column name. Both aliases are forwarded but not
		/// stored.
		/// </summary>
		public ColumnInfo(int ordinal, String tableName, String tableAlias,String columnName, String columnAlias, ColumnInfo info)
			: this(ordinal, info._catalogName, info._schemaName, tableName, tableAlias,
                   columnName, columnAlias, info._dataType, info._binaryDataType,
                   info._columnSize, info._precision, info._scale,
                   info._flags,
                   info._description, info._reference,
                   info._extraInfo)
		{}

        /// <summary>
        /// The argument named tableAlias becomes the stored table name. It and columnName are each
        /// passed twice, as name and alias, to the 21-argument overload.
        /// </summary>
        public ColumnInfo(int ordinal, String catalogName, String schemaName, String tableAlias, String columnName, int dataType, int columnSize, int precision, int scale,
                          bool isDbGenerated,
                          bool isOwnedByDB,
                          bool isHidden,
                          bool isNullable,
                          bool isReadonly,
                          bool isKey,
                          bool isAutoIncrement,
                          String description, String reference, PropertyMap extraInfo)
            : this(ordinal, catalogName, schemaName, tableAlias, tableAlias, columnName, columnName, dataType, columnSize, precision, scale, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo)
        {}

		/// <summary>
		/// Keeps every field of info but builds the extra list from extraInfo alone, so info's
		/// existing entries are dropped; CreateFrom(ColumnInfo, PropertyMap) merges them instead. A
		/// null or empty map leaves the list null.
		/// </summary>
		public ColumnInfo(ColumnInfo info, PropertyMap extraInfo)
			: this( info._ordinal, info._catalogName, info._schemaName, info._tableName, null,
                   info._columnName, null, info._dataType, info._binaryDataType, 
                   info._columnSize, info._precision, info._scale, info._flags,
                   info._description, info._reference,
                   InfoUtilities.CreateExtraInfo(null, extraInfo) )
		{}
        
        /// <summary>
        /// Supplies binaryDataType 0, so a type-1 column built through here ends up with the base64
        /// format.
        /// </summary>
        public ColumnInfo(int ordinal, String catalogName, String schemaName,
                          String tableName, String tableAlias,
                          String columnName, String columnAlias,
                          int dataType, int columnSize, int precision, int scale,
                          bool isDbGenerated,
                          bool isOwnedByDB,
                          bool isHidden,
                          bool isNullable,
                          bool isReadonly,
                          bool isKey,
                          bool isAutoIncrement,
                          String description, String reference, PropertyMap extraInfo)
			: this (ordinal, catalogName, schemaName,
                     tableName, tableAlias,
                     columnName, columnAlias,
                     dataType, 0, columnSize, precision, scale, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo)
		{}
		
        /// <summary>
        /// Packs the seven booleans into one byte and builds a new extra list from the PropertyMap
        /// before storing. The list is null when the map is null or empty.
        /// </summary>
        public ColumnInfo(int ordinal, String catalogName, String schemaName,
                          String tableName, String tableAlias,
                          String columnName, String columnAlias,
                          int dataType, int binaryDataType, int columnSize, int precision, int scale, 
                          bool isDbGenerated,
                          bool isOwnedByDB,
                          bool isHidden,
                          bool isNullable,
                          bool isReadonly,
                          bool isKey,
                          bool isAutoIncrement,
                          String description, String reference, PropertyMap extraInfo)
            : this (ordinal, catalogName, schemaName,
                     tableName, tableAlias,
                     columnName, columnAlias,
                     dataType, binaryDataType, columnSize, precision, scale,
                     InfoUtilities.BuildColumnFlags(isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement),
                     description, reference,
                     InfoUtilities.CreateExtraInfo(null, extraInfo)) 
        {}
        
        /// <summary>
        /// Takes an already built extra-info list and stores it as given, with null aliases.
        /// </summary>
        public ColumnInfo(int ordinal, String catalogName, String schemaName,
                          String tableName,
                          String columnName,
                          int dataType, int binaryDataType, int columnSize, int precision, int scale, 
                          bool isDbGenerated,
                          bool isOwnedByDB,
                          bool isHidden,
                          bool isNullable,
                          bool isReadonly,
                          bool isKey,
                          bool isAutoIncrement,
                          String description, String reference, ItemList<String> extraInfo)
            : this (ordinal, catalogName, schemaName,
                     tableName, null,
                     columnName, null,
                     dataType, binaryDataType, columnSize, precision, scale,
                     InfoUtilities.BuildColumnFlags(isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement),
                     description, reference,
                     extraInfo) 
        {}
        
        /// <summary>
        /// The only place where fields are assigned; every other constructor, both CreateFrom
        /// methods and Clone end here. tableAlias and columnAlias are accepted but not stored,
        /// which is why GetTableAlias and GetColumnAlias return null unless a subclass overrides
        /// them.
        /// </summary>
        protected ColumnInfo(int ordinal, String catalogName, String schemaName,
                          String tableName, String tableAlias,
                          String columnName, String columnAlias,
                          int dataType, int binaryDataType, int columnSize, int precision, int scale, 
                          byte boolFlags,
                          String description, String reference, ItemList<String> extraInfo)
        {
            _ordinal     = ordinal;
            
            _catalogName = catalogName;
            _schemaName  = schemaName;
            _tableName   = tableName;
            
            _columnName  = columnName;
            
            _dataType       = dataType;
            
            // With dataType 1 and binaryDataType 0, the stored format is 1 (base64). With dataType
            // 1 and format 2, it stays 2. Any other type keeps the format it was given.
            if ( (_dataType == DATA_TYPE_BINARY || _dataType == DATA_TYPE_BLOB) && binaryDataType == BINARY_DATA_FORMAT_UNKNOW)
                _binaryDataType = BINARY_DATA_FORMAT_BASE64;
            else
                _binaryDataType = binaryDataType;
                
            _columnSize     = columnSize;
            _precision      = precision;
            _scale          = scale;
            
            _flags          = boolFlags;
            
            _description = description;
            _reference   = reference;
            
            _extraInfo = extraInfo;
        }

        // Static Factory Methods
        
        public static ColumnInfo CreateFrom(ColumnInfo baseInfo,
                                            int ordinal, String catalogName, String schemaName,
                                            String tableName, String tableAlias,
                                            String columnName, String columnAlias,
                                            int dataType, int binaryDataType,
                                            int columnSize, int precision, int scale, 
                                            bool isDbGenerated,
                                            bool isOwnedByDB,
                                            bool isHidden,
                                            bool isNullable,
                                            bool isReadonly,
                                            bool isKey,
                                            bool isAutoIncrement,
                                            String description, String reference)
        {
            // Every field comes from the arguments; only the extra-info list is taken from
            // baseInfo.
            return new ColumnInfo(ordinal, catalogName, schemaName,
                                     tableName, tableAlias, 
                                     columnName, columnAlias,
                                     dataType, binaryDataType, 
                                     columnSize, precision, scale,
                                     InfoUtilities.BuildColumnFlags(isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement),
                                     description, reference,
                                     baseInfo._extraInfo);
        }
        
        public static ColumnInfo CreateFrom(ColumnInfo baseInfo, PropertyMap extraInfo)
        {
            // Keeps baseInfo's fields but merges extraInfo into its list: names already present
            // (case ignored) get the new value, and new names are appended. CreateExtraInfo
            // updates a non-null list in place, so baseInfo reads the merged entries as well.
            return new ColumnInfo( baseInfo._ordinal, baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName, null,
                                   baseInfo._columnName, null,
                                   baseInfo._dataType, baseInfo._binaryDataType, 
                                   baseInfo._columnSize, baseInfo._precision, baseInfo._scale,
                                   baseInfo._flags,
                                   baseInfo._description, baseInfo._reference,
                                   InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo) );
        }
        
        // Gets
        public int GetOrdinal()
        { return _ordinal; }
        
        public String GetCatalogName()
        { return _catalogName; }
        
        public String GetSchemaName()
        { return _schemaName; }
        
        public String GetTableName()
        { return _tableName; }
        
        /// <summary>
        /// This class stores no alias, so here this returns null; subclasses may override it.
        /// </summary>
        public virtual String GetTableAlias()
        { return null; }
        
        public String GetColumnName()
        { return _columnName; }
        
        public virtual String GetColumnAlias()
        { return null; }

        public int GetDataType()
        { return _dataType; }
        
        public int GetBinaryDataType()
        { return _binaryDataType; }
        
        public int GetColumnSize()
        { return _columnSize; }
        
        public int GetPrecision()
        { return _precision; }
        
        public int GetScale()
        { return _scale; }
        
        /// <summary>
        /// Looks up the SystemDataType extra entry, ignoring case and falling back to
        /// OTHER:SystemDataType. It returns null when there is no list or no such entry. The
        /// private static GetDataTypeName(int) is a separate mapping and is not used here.
        /// </summary>
        public virtual String GetDataTypeName()
        {
        	if (_extraInfo != null)
        	    return GetExtraInfo("SystemDataType");
        	    
        	return null;
        }
        
        /// <summary>
        /// Each GetIs… getter tests one bit. With flags 0x06, the short constructors' default,
        /// GetIsNullable and GetIsReadonly return true and the rest return false.
        /// </summary>
        public bool GetIsDbGenerated()
        {
            return !( (_flags & FLAG_ISDBGENERATED) == 0 );
        }
        
        public bool GetIsOwnedByDB()
        {
            return !( (_flags & FLAG_ISOWNEDBYDB) == 0 );
        }
        
        public bool GetIsHidden()
        {
            return !( (_flags & FLAG_ISHIDDEN) == 0 );
        }
        
        public bool GetIsNullable()
        {
            return !( (_flags & FLAG_ISNULLABLE) == 0 );
        }
        
        public bool GetIsReadonly()
        {
            return !( (_flags & FLAG_ISREADONLY) == 0 );
        }
        
        public bool GetIsKey()
        {
            return !( (_flags & FLAG_ISKEY) == 0 );
        }
        
        public bool GetIsAutoIncrement()
        {
            return !( (_flags & FLAG_ISAUTOINCREMENT) == 0 );
        }
        
        public string GetDescription()
        { return _description; }
        
        public string GetReference()
        { return _reference; }
        
        /// <summary>
        /// Name matching ignores case. A plain name also finds an entry stored as OTHER:name.
        /// Returns null when nothing matches.
        /// </summary>
        public String GetExtraInfo(String infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

		/// <summary>
		/// Returns the names at even positions in stored order, or an empty array when there is no
		/// list.
		/// </summary>
		public String[] ListExtraInfoNames()
		{
		    return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}

        // Clone
        public ColumnInfo Clone()
        {
			// Rebuilds from the stored fields with null aliases. The same extra-info list is
			// passed on rather than a new one.
			return new ColumnInfo(_ordinal, _catalogName, _schemaName, _tableName, null,
			                _columnName, null, _dataType, _binaryDataType, _columnSize, _precision, _scale, _flags, _description, _reference,
			                _extraInfo);
        }

        // Internal
        internal ItemList<String> GetExtraInfo()
        { return _extraInfo; }

        /// <summary>
        /// Maps a type code to a lowercase name, e.g. DATA_TYPE_VARCHAR (16) to "string" and
        /// DATA_TYPE_TIMESTAMP (6) to "datetime". Code 1 gives "binary" for all four binary
        /// constants.
        /// </summary>
        private static String GetDataTypeName(int dataType)
        {
        	switch (dataType)
        	{
	            case DATA_TYPE_BINARY         : return "binary";
	            case DATA_TYPE_BOOLEAN        : return "boolean";
	            case DATA_TYPE_DATE           : return "date";
	            case DATA_TYPE_TIMESTAMP      : return "datetime";
	            case DATA_TYPE_DECIMAL        : return "decimal";
	            case DATA_TYPE_DOUBLE         : return "double";
	            case DATA_TYPE_TINYINT        : return "tinyint";
	            case DATA_TYPE_SMALLINT       : return "smallint";
	            case DATA_TYPE_INTEGER        : return "integer";
	            case DATA_TYPE_BIGINT         : return "bigint";
	            case DATA_TYPE_FLOAT          : return "float";
	            case DATA_TYPE_VARCHAR        : return "string";
	            case DATA_TYPE_TIME           : return "time";
	            case DATA_TYPE_OBJECT         : return "object";
	            case DATA_TYPE_NUMERIC        : return "numeric";
			}
			
			// Codes with no case, such as UUID (9), NOT_SPECIFIED (-99) or the 1000-based codes,
			// give the empty string.
			return "";
        }
    }
}
