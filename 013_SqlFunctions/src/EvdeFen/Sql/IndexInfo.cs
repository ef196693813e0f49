/*
 * Describes one column's place in an index: catalog, schema, table, index and column names,
 * uniqueness, primary status, an index-type code, sort order, ordinal, and a name/value extra-info
 * list. The public constructor builds that list from a PropertyMap through
 * InfoUtilities.CreateExtraInfo. CreateFrom and Clone pass an existing list to the private
 * constructor. Lookups go through InfoUtilities, which ignores case and falls back to the OTHER:
 * prefix.
 */
using System;
using EvdeFen.SqlFunctions;

namespace EvdeFen.Sql {
    /// <summary>
    /// IndexInfo provides info about an index.
    /// </summary>
    public sealed class IndexInfo : IExtraInfo
    {
        /// <summary>
        /// Codes for _Type. GetType returns the stored value without checking it against these.
        /// </summary>
        public const int INDEX_TYPE_STATISTIC = 0;
        public const int INDEX_TYPE_CLUSTERED = 1;
        public const int INDEX_TYPE_HASHED    = 2;
        public const int INDEX_TYPE_OTHER     = 3;

        /// <summary>
        /// The fields are public as well as readonly, so callers can read them directly as well as
        /// through the getters.
        /// </summary>
        public readonly String _catalogName;
        public readonly String _schemaName;
        public readonly String _tableName;
        public readonly String _indexName;
        public readonly String _columnName;
        public readonly String _sortOrder;
        public readonly bool   _isUnique;
        public readonly bool   _isPrimary;
        public readonly int    _Type;
        public readonly int    _ordinal;
        
        /// <summary>
        /// Alternating name and value strings. It is null when built from a null or empty map.
        /// </summary>
        public readonly ItemList<String> _extraInfo;


        public IndexInfo(String catalogName, String schemaName, String tableName, String indexName, String columnName,
                            bool isUnique, bool isPrimary, int type, String sortOrder, int ordinal, PropertyMap extraInfo)
        {
            _catalogName  = catalogName;
            _schemaName   = schemaName;
            _tableName    = tableName;
            _indexName    = indexName;
            _columnName   = columnName;
            _isUnique     = isUnique;
            _isPrimary    = isPrimary;
            _Type         = type;
            _sortOrder    = sortOrder;
            _ordinal      = ordinal;
            // A null or empty map leaves the list null; otherwise a new list is filled from the
            // map.
            _extraInfo = InfoUtilities.CreateExtraInfo(null, extraInfo);
        }
        
        /// <summary>
        /// Stores the given list as is; CreateFrom and Clone call this.
        /// </summary>
        private IndexInfo(String catalogName, String schemaName, String tableName, String indexName, String columnName,
                            bool isUnique, bool isPrimary, int type, String sortOrder, int ordinal, ItemList<String> extraInfo)
        {
            _catalogName  = catalogName;
            _schemaName   = schemaName;
            _tableName    = tableName;
            _indexName    = indexName;
            _columnName   = columnName;
            _isUnique     = isUnique;
            _isPrimary    = isPrimary;
            _Type         = type;
            _sortOrder    = sortOrder;
            _ordinal      = ordinal;
            _extraInfo    = extraInfo;
        }
        
        // StaticFactoryMethods

        public static IndexInfo CreateFrom(IndexInfo baseInfo, String catalogName, String schemaName, String tableName, String indexName, String columnName,
                            bool isUnique, bool isPrimary, int type, String sortOrder, int ordinal)
        {
            // Every field comes from the arguments; only the extra-info list is taken from
            // baseInfo.
            return new IndexInfo(catalogName, schemaName, tableName, indexName, columnName, isUnique, isPrimary, type, sortOrder, ordinal, baseInfo._extraInfo);
        }
        
        public static IndexInfo CreateFrom(IndexInfo baseInfo, PropertyMap extraInfo)
        {
            // When baseInfo has a list, extraInfo is merged into it in place: matching names (case
            // ignored) get the new value and other names are appended. With no base list, a new
            // one is made.
            return new IndexInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName, baseInfo._indexName, baseInfo._columnName,
                                 baseInfo._isUnique, baseInfo._isPrimary, baseInfo._Type, baseInfo._sortOrder, baseInfo._ordinal,
                                 InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo) );
        }

        public String GetCatalogName()
        { return _catalogName; }
        
        public String GetSchemaName()
        { return _schemaName; }
        
        public String GetTableName()
        { return _tableName; }
        
        public String GetIndexName()
        { return _indexName; }
        
        public String GetColumnName()
        { return _columnName; }
        
        /// <summary>
        /// This has the same signature as object.GetType. A call through an IndexInfo reference
        /// returns this int code, while a call through an object reference returns the runtime
        /// Type.
        /// </summary>
        public int GetType()
        { return _Type; }
        
        public String GetSortOrder()
        { return _sortOrder; }
        
        public bool GetIsUnique()
        { return _isUnique; }
        
        public bool GetIsprimary()
        { return _isPrimary; }
        
        public int GetOrdinal()
        { return _ordinal; }
        
        public String GetExtraInfo(String infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

		public String[] ListExtraInfoNames()
		{
		    return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}
		
        public IndexInfo Clone()
        {
            // The clone receives the same _extraInfo list rather than a copy of its entries.
            return new IndexInfo(_catalogName, _schemaName, _tableName, _indexName, _columnName,
                                 _isUnique, _isPrimary, _Type, _sortOrder, _ordinal, _extraInfo);
        }
    }
}
