/*
 * Holds the metadata records that describe indexes, schemas, stored procedures, procedure
 * parameters and aliased result columns, along with the parameter and query objects used to run
 * SQL. Every descriptor that implements IExtraInfo keeps its extra attributes in one flat list of
 * alternating names and values, and InfoUtilities reads, lists and merges that list for all of
 * them. Each descriptor has two CreateFrom overloads: one swaps the core fields and keeps the
 * base's extra-info list, and the other keeps the core fields and merges a Hashtable into that
 * list. QueryParameter turns values into strings or streamed bytes, QueryParameterCollection
 * copies parameters one by one, and SQLQuery labels each query with an id from a counter shared by
 * all instances.
 */
using SqlFunctions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using EvdeFen.Sql;
namespace EvdeFen.Sql {
    /// <summary>
    /// Describes one column's place in one index, so a multi-column index is stored as several
    /// IndexInfo records that differ in column name and ordinal. All fields are readonly, so a
    /// changed record is built through CreateFrom instead.
    /// </summary>
    public sealed class IndexInfo : IExtraInfo {
        /// <summary>
        /// The INDEX_TYPE_* codes are the values meant for _Type and GetType; the constructor does
        /// not check them, so any int is stored as given.
        /// </summary>
        public const int INDEX_TYPE_STATISTIC =0;
        public const int INDEX_TYPE_CLUSTERED =1;
        public const int INDEX_TYPE_HASHED =2;
        public const int INDEX_TYPE_OTHER =3;
        public readonly string _catalogName;
        public readonly string _schemaName;
        public readonly string _tableName;
        public readonly string _indexName;
        public readonly string _columnName;
        public readonly string _sortOrder;
        public readonly bool _isUnique;
        public readonly bool _isPrimary;
        public readonly int _Type;
        public readonly int _ordinal;
        /// <summary>
        /// Flat pair list: even indexes hold names and the following odd index holds that name's
        /// value, e.g. ["Owner","dbo","OTHER:Engine","x"].
        /// </summary>
        public readonly IList<string> _extraInfo;
        public IndexInfo(string catalogName, string schemaName, string tableName, string indexName, string columnName, bool isUnique, bool isPrimary, int type, string sortOrder, int ordinal, IList<string> extraInfo) {
            _catalogName=catalogName;
            _schemaName=schemaName;
            _tableName=tableName;
            _indexName=indexName;
            _columnName=columnName;
            _isUnique=isUnique;
            _isPrimary=isPrimary;
            _Type=type;
            _sortOrder=sortOrder;
            _ordinal=ordinal;
            _extraInfo=extraInfo;
        }
        /// <summary>
        /// Replaces every core field but passes on the base's extra-info list by reference, so the
        /// new record and baseInfo share one list object.
        /// </summary>
        public static IndexInfo CreateFrom(IndexInfo baseInfo, string catalogName, string schemaName, string tableName, string indexName, string columnName, bool isUnique, bool isPrimary, int type, string sortOrder, int ordinal) {
            IndexInfo indexInfo=new IndexInfo(catalogName, schemaName, tableName, indexName, columnName, isUnique, isPrimary, type, sortOrder, ordinal, baseInfo._extraInfo);
            return indexInfo;
        }
        /// <summary>
        /// Keeps every core field and merges the Hashtable into the extra info. When the base list
        /// is non-null, CreateExtraInfo writes into that same list and returns it, so baseInfo sees
        /// the merged pairs as well.
        /// </summary>
        public static IndexInfo CreateFrom(IndexInfo baseInfo, Hashtable extraInfo) {
            IndexInfo indexInfo=new IndexInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName, baseInfo._indexName, baseInfo._columnName, baseInfo._isUnique, baseInfo._isPrimary, baseInfo._Type, baseInfo._sortOrder, baseInfo._ordinal, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return indexInfo;
        }
        public string GetCatalogName() {
            return _catalogName;
        }
        public string GetSchemaName() {
            return _schemaName;
        }
        public string GetTableName() {
            return _tableName;
        }
        public string GetIndexName() {
            return _indexName;
        }
        public string GetColumnName() {
            return _columnName;
        }
        public int GetType() {
            return _Type;
        }
        public string GetSortOrder() {
            return _sortOrder;
        }
        public bool GetIsUnique() {
            return _isUnique;
        }
        public bool GetIsprimary() {
            return _isPrimary;
        }
        public int GetOrdinal() {
            return _ordinal;
        }
        /// <summary>
        /// Lookup ignores case, and a name without the "OTHER:" prefix also matches an
        /// "OTHER:"-prefixed entry; returns null when neither is found.
        /// </summary>
        public string GetExtraInfo(string infoName) {
            string extraInfo=InfoUtilities.GetExtraInfo(this._extraInfo, infoName);
            return extraInfo;
        }
        public string[] ListExtraInfoNames() {
            string[] names=InfoUtilities.ListExtraInfoNames(this._extraInfo);
            return names;
        }
        /// <summary>
        /// The copy gets the same field values and the same extra-info list reference, so a later
        /// in-place merge through CreateExtraInfo shows up in both.
        /// </summary>
        public IndexInfo Clone() {
            IndexInfo cloned=new IndexInfo(_catalogName, _schemaName, _tableName, _indexName, _columnName, _isUnique, _isPrimary, _Type, _sortOrder, _ordinal, _extraInfo);
            return cloned;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Static helpers that operate on the flat name/value pair lists shared by the descriptor
    /// classes, and that turn ColumnInfo objects into MetaInfo.
    /// </summary>
    public class InfoUtilities {
        /// <summary>
        /// Returned for a null list so that callers of ListExtraInfoNames always get an array;
        /// every such caller gets this same instance.
        /// </summary>
        private static string [] EMPTY = new string[0];
        /// <summary>
        /// Entries stored under this prefix are found by plain-name lookups through the fallback in
        /// IndexOf.
        /// </summary>
        private const string  PREFIX_OTHER = "OTHER:";
        /// <summary>
        /// Merges each Hashtable entry into the pair list: an existing name, matched without regard
        /// to case, gets its value overwritten, and a new name is appended as two entries. Keys and
        /// values must be strings or the casts throw InvalidCastException. A null or empty
        /// Hashtable returns the list untouched, null included.
        /// </summary>
        public static IList<string> CreateExtraInfo(IList<string> extraInfo, Hashtable properties) {
            // Taken before any pairs are added; when false, every property is appended with no
            // lookup, which cannot create duplicates because Hashtable keys are unique.
            bool hasExtraInfo=(extraInfo!=null) && (extraInfo.Count>0);
            string name;
            string val;
            ArrayList names;
            int i;
            int index;
            bool hasProperty=(!(properties==null)) && properties.Count>0;
            if (hasProperty) {
                 if (extraInfo==null) {
                    // Only runs when there is something to add, so a null list plus an empty
                    // Hashtable still yields null. The new RecordList is given twice the property
                    // count, one slot per name and one per value.
                    extraInfo=new RecordList<string>(properties.Count*2);
                }
                // The keys are copied into an ArrayList first so the loop can index them by
                // position.
                names=new ArrayList(properties.Keys);
                 for (i=0; i < names.Count; i++) {
                    name=(string)names[i];
                    val=(string)properties[(object)name];
                     if (hasExtraInfo) {
                        // searchInOther is false here, so a key "Engine" overwrites only an entry
                        // named "Engine" in any casing, never "OTHER:Engine"; in that case a
                        // separate "Engine" pair is appended.
                        index=IndexOf(extraInfo, name, false);
                         if (index>-1) {
                            // IndexOf returns the position of the name, and its value sits one
                            // slot later.
                            extraInfo[index + 1]=val;
                        }
                         else {
                            extraInfo.Add(name);
                            extraInfo.Add(val);
                        }
                    }
                     else {
                        extraInfo.Add(name);
                        extraInfo.Add(val);
                    }
                }
            }
            IList<string> buff=extraInfo;
            return buff;
        }
        /// <summary>
        /// Example: for ["Owner","dbo","OTHER:Engine","x"], infoName "engine" finds no direct
        /// match, retries as "OTHER:engine", matches at index 2 and returns "x". A null list, a
        /// null name or no match returns null.
        /// </summary>
        public static string GetExtraInfo(IList<string> extraInfo, string infoName) {
            int index=InfoUtilities.IndexOf(extraInfo, infoName, true);
            string buff;
             if (index>-1) {
                 buff=extraInfo[index + 1];
            }
             else {
                 buff=null;
            }
            return buff;
        }
        /// <summary>
        /// Null-tolerant wrapper: a null ColumnInfo gives null instead of throwing.
        /// </summary>
        public static IList<string> GetExtraInfo(ColumnInfo info) {
            IList<string> buff;
             if (info==null) {
                 buff=null;
            }
             else {
                 buff=info.GetExtraInfo();
            }
            return buff;
        }
        /// <summary>
        /// Takes every even slot as a name, so a list of 4 entries gives 2 names; the list is
        /// expected to hold whole pairs. Returns the shared EMPTY array for null and a new empty
        /// array for an empty list.
        /// </summary>
        public static string[] ListExtraInfoNames(IList<string> extraInfo) {
            string[] buff=null;
            int i;
            if (!(extraInfo==null)) {
                 buff=new String[extraInfo.Count / 2];
                 for (i=0; i < extraInfo.Count; i+=2) {
                    buff[i / 2]=extraInfo[i];
                }
            }
            string[] names=buff==null ? EMPTY : buff;
            return names;
        }
        /// <summary>
        /// Builds a new List rather than reusing the info's list, so later merges into the copy do
        /// not reach the source. Each value is fetched by name through info.GetExtraInfo instead of
        /// by position. A null info throws NullReferenceException.
        /// </summary>
        public static IList<string> CloneExtraInfo(ColumnInfo info) {
            string[] extraInfoNames=info.ListExtraInfoNames();
            List<string> buf=new List<string>(extraInfoNames.Length*2);
            string name;
            IList<string> buff;
            string[] names=extraInfoNames;
            int nameIndex=0;
             while (nameIndex < names.Length) {
                name=names[nameIndex];
                buf.Add(name);
                buf.Add(info.GetExtraInfo(name));
                nameIndex++;
            }
             buff=buf;
            return buff;
        }
        /// <summary>
        /// The bit order differs from the parameter order: hidden=1, nullable=2, readonly=4, key=8,
        /// autoincrement=16, dbGenerated=32, ownedByDB=64, with bit 128 never set. Example: a
        /// nullable key column with the rest false gives 2|8 = 10.
        /// </summary>
        public static byte BuildColumnFlags(bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement) {
            byte buff=(byte)0;
             if (isHidden) {
                buff|=1;
            }
             if (isNullable) {
                buff|=2;
            }
             if (isReadonly) {
                buff|=4;
            }
             if (isKey) {
                buff|=8;
            }
             if (isAutoIncrement) {
                buff|=16;
            }
             if (isDbGenerated) {
                buff|=32;
            }
             if (isOwnedByDB) {
                buff|=64;
            }
            byte flags=buff;
            return flags;
        }
        /// <summary>
        /// A null array gives an empty array rather than null. Elements that are already MetaInfo
        /// are placed in the result as the same objects; any other element is wrapped, using its
        /// table name as table alias and its column name as column alias.
        /// </summary>
        public static MetaInfo[] ConvertToMetaInfos(ColumnInfo[] infos) {
            MetaInfo[] buff;
            int i;
            MetaInfo[] info;
             if (infos==null) {
                 info=new MetaInfo[0];
            }
             else {
                 buff=new MetaInfo[infos.Length];
                 for (i=0; i < infos.Length; i++) {
                     if (infos[i] is MetaInfo) {
                        buff[i]=(MetaInfo)infos[i];
                    }
                     else {
                        buff[i]=MetaInfo.CreateFrom(infos[i].GetOrdinal(), infos[i].GetTableName(), infos[i].GetTableName(), infos[i].GetColumnName(), infos[i].GetColumnName(), infos[i]);
                    }
                }
                 info=buff;
            }
            return info;
        }
        /// <summary>
        /// Single-item form of ConvertToMetaInfos, except that null input returns null. It uses the
        /// same rule of taking a MetaInfo as is and otherwise aliasing each name to itself.
        /// </summary>
        public static MetaInfo ConvertToMetaInfo(ColumnInfo info) {
            MetaInfo buff;
             if (info==null) {
                 buff=null;
            }
             else {
                 if (info is MetaInfo) {
                     buff=(MetaInfo)info;
                }
                 else {
                     buff=MetaInfo.CreateFrom(info.GetOrdinal(), info.GetTableName(), info.GetTableName(), info.GetColumnName(), info.GetColumnName(), info);
                }
            }
            return buff;
        }
        /// <summary>
        /// Scans only the even (name) slots, comparing with OrdinalIgnoreCase, and returns the
        /// index of the first match. When searchInOther is set and the name is not already
        /// prefixed, it makes one more search for "OTHER:"+name with searchInOther false, so the
        /// recursion is at most one level deep. Returns -1 when nothing matches or when either
        /// argument is null.
        /// </summary>
        private static int IndexOf(IList<string> extraInfo, string infoName, bool searchInOther) {
            int otherIndex;
            int size;
            int i;
            string name;
            int buff;
            if ((extraInfo!=null) && (infoName!=null)) {
                size=extraInfo.Count;
                 for (i=0; i < size; i+=2) {
                    name=(string)extraInfo[i];
                     if (infoName.Equals(name, StringComparison.OrdinalIgnoreCase)) {
                        buff=i;
                        return buff;
                    }
                }
                 if (searchInOther && !HasPrefix(infoName, PREFIX_OTHER)) {
                    otherIndex=IndexOf(extraInfo, PREFIX_OTHER + infoName, false);
                     buff=otherIndex;
                    return buff;
                }
            }
            buff=-1;
            return buff;
        }
        /// <summary>
        /// True only when str is strictly longer than prefix, contains a colon and starts with
        /// prefix in any casing. A bare "OTHER:" is not counted as prefixed, so IndexOf then also
        /// searches for "OTHER:OTHER:".
        /// </summary>
        private static bool HasPrefix(string str, string prefix) {
            bool buff;
             if ((str==null) || (prefix==null)) {
                 buff=false;
            }
             else {
                 if (str.Length <=prefix.Length) {
                     buff=false;
                }
                 else {
                     if (str.IndexOf(":")==-1) {
                         buff=false;
                    }
                     else {
                         buff=str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            return buff;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// A ColumnInfo that also carries table and column aliases, which are returned through the
    /// GetTableAlias and GetColumnAlias overrides.
    /// </summary>
    public class MetaInfo : ColumnInfo {
        string _tableAlias;
        string _columnAlias;
        public MetaInfo(int ordinal, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int binaryDataType, int columnSize, int precision, int scale, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, IList<string> extraInfo) : base(ordinal,catalogName,schemaName,tableName,columnName,dataType,binaryDataType,columnSize,precision,scale,isDbGenerated,isOwnedByDB,isHidden,isNullable,isReadonly,isKey,isAutoIncrement,description,reference,extraInfo) {
            _tableAlias=tableAlias;
            _columnAlias=columnAlias;
        }
        /// <summary>
        /// The ordinal, table name, column name and both aliases come from the arguments; all other
        /// fields come from baseInfo, and the extra info is copied into a new list through
        /// CloneExtraInfo.
        /// </summary>
        public static MetaInfo CreateFrom(int ordinal, string tableName, string tableAlias, string columnName, string columnAlias, ColumnInfo baseInfo) {
            MetaInfo metaInfo=new MetaInfo(ordinal, baseInfo.GetCatalogName(), baseInfo.GetSchemaName(), tableName, tableAlias, columnName, columnAlias, baseInfo.GetDataType(), baseInfo.GetBinaryDataType(), baseInfo.GetColumnSize(), baseInfo.GetPrecision(), baseInfo.GetScale(), baseInfo.GetIsDbGenerated(), baseInfo.GetIsOwnedByDB(), baseInfo.GetIsHidden(), baseInfo.GetIsNullable(), baseInfo.GetIsReadonly(), baseInfo.GetIsKey(), baseInfo.GetIsAutoIncrement(), baseInfo.GetDescription(), baseInfo.GetReference(), InfoUtilities.CloneExtraInfo(baseInfo));
            return metaInfo;
        }
        public override string GetTableAlias() {
            return this._tableAlias;
        }
        public override string GetColumnAlias() {
            return this._columnAlias;
        }
        /// <summary>
        /// Unlike CreateFrom, this copy shares the same extra-info list object with the original.
        /// The flag values are read through the getters, and the other values are read directly
        /// from the base fields.
        /// </summary>
        public ColumnInfo Clone() {
            ColumnInfo cloned=new MetaInfo(_ordinal, _catalogName, _schemaName, _tableName, _tableAlias, _columnName, _columnAlias, _dataType, _binaryDataType, _columnSize, _precision, _scale, GetIsDbGenerated(), GetIsOwnedByDB(), GetIsHidden(), GetIsNullable(), GetIsReadonly(), GetIsKey(), GetIsAutoIncrement(), _description, _reference, this._extraInfo);
            return cloned;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Wraps a page token string; the constructor stores it as given, null included.
    /// </summary>
    public class PageInfo {
        readonly string _pageToken;
        public PageInfo(string pageToken) {
            _pageToken=pageToken;
        }
        public string GetPageToken() {
            return _pageToken;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Name and data-type code for one parameter of a prepared statement.
    /// </summary>
    public sealed class PreparedParameterInfo {
        public readonly string Name;
        public readonly int DataType;
        public PreparedParameterInfo(string name, int dataType) {
            Name=name;
            DataType=dataType;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// The result columns and parameter descriptions of a prepared statement. Both arrays are
    /// stored by reference and can be null.
    /// </summary>
    public class PreparedResult {
        public readonly MetaInfo[] Columns;
        public readonly PreparedParameterInfo[] Parameters;
        public PreparedResult(MetaInfo[] columns, PreparedParameterInfo[] parameters) {
            Columns=columns;
            Parameters=parameters;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// One named query argument with a data-type code, a direction (one of the DIR_* codes) and a
    /// value. The value can be a plain object or a StreamWrapper that is read out in chunks.
    /// </summary>
    public class QueryParameter {
        public const int DIR_IN = 0;
        public const int DIR_OUT = 1;
        public const int DIR_INOUT = 2;
        public const int DIR_RETURN = 3;
        /// <summary>
        /// Used by GetValueAsString for DateTime and FlexibleDateTime values whenever
        /// SetDatetimeFormat has not supplied a format.
        /// </summary>
        const string DEFAULT_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
        string _name;
        int _dataType;
        int _direction;
        object _value;
        /// <summary>
        /// Remaining byte budget for stream reads. Only the stream constructor and Clone set it;
        /// otherwise it stays 0.
        /// </summary>
        int _length;
        /// <summary>
        /// Passes the fixed data type code 16 with direction DIR_IN.
        /// </summary>
        public QueryParameter(string name, object value) : this(name,16,QueryParameter.DIR_IN, value) { }
        public QueryParameter(string name, int dataType, object value) : this(name,dataType,QueryParameter.DIR_IN, value) { }
        string _sourceDatetimeFormat=null;
        public QueryParameter(string name, int dataType, int direction, object value) {
            _name=name;
            _dataType=dataType;
            _direction=direction;
            _value=value;
        }
        public QueryParameter(string name, int dataType, int direction, StreamWrapper stream, int length) {
            _name=name;
            _dataType=dataType;
            _direction=direction;
            _value=stream;
            _length=length;
        }
        public string GetName() {
            return _name;
        }
        public void SetName(string val) {
            this._name=val;
        }
        public int GetDataType() {
            return _dataType;
        }
        public void SetDataType(int val) {
            this._dataType=val;
        }
        public int GetDirection() {
            return _direction;
        }
        public object GetOriginalValue() {
            return _value;
        }
        public void SetValue(object value) {
            _value=value;
        }
        public void SetDirection(int direction) {
            _direction=direction;
        }
        public void SetDatetimeFormat(string val) {
            this._sourceDatetimeFormat = val;
        }
        /// <summary>
        /// Returns -1 unless the data type is 1 and the value is a StreamWrapper. With a
        /// non-negative budget each read is capped by it and the budget drops by the count
        /// returned; e.g. budget 1500 and length 1024 read up to 1024, leaving 476 after a full
        /// read. A negative budget reads without a cap.
        /// </summary>
        public int ReadValue(byte[] buff, int offset, int length) {
            int num=-1;
            int l;
                int num2;
            if (_dataType==1) {
                if (_value is StreamWrapper) {
                    StreamWrapper inputStream=(StreamWrapper)_value;
                     if (_length >=0) {
                        l=Math.Min(length, _length);
                        num=ReadValue(inputStream, buff, offset, l);
                        _length-=num;
                        num2=num;
                        return num2;
                    }
                    num=ReadValue(inputStream, buff, offset, length);
                }
            }
            num2=num;
            return num2;
        }
        /// <summary>
        /// Uses the invariant culture so numbers and dates format the same way on every machine.
        /// </summary>
        public string GetValueAsString() {
            string  valueAsString;
                string valueAsString2=GetValueAsString(CultureInfo.InvariantCulture);
                 valueAsString=valueAsString2;
            return valueAsString;
        }
        /// <summary>
        /// Null stays null and strings are returned unchanged. Any other value goes to
        /// ConvertToString with the format set through SetDatetimeFormat, or with
        /// DEFAULT_DATE_FORMAT when none was set.
        /// </summary>
        public string GetValueAsString(CultureInfo culture) {
            string  valueAsString;
                 if (_value==null) {
                 valueAsString=null;
             }
             else {
                 if (_value is string) {
                     valueAsString=(string)_value;
                }
                 else {
                     valueAsString=ConvertToString(_value, culture, _sourceDatetimeFormat != null ? _sourceDatetimeFormat : DEFAULT_DATE_FORMAT);
                }
            }
            return valueAsString;
        }
        /// <summary>
        /// The copy shares the same value object, keeps the stream length and date format, and is
        /// built with the 4-argument constructor. Copying a stream parameter therefore keeps its
        /// remaining byte budget.
        /// </summary>
        public object Clone() {
            QueryParameter copy=new QueryParameter(_name, _dataType, _direction, _value);
            copy._length=_length;
            copy._sourceDatetimeFormat=_sourceDatetimeFormat;
            object cloned=copy;
            return cloned;
        }
        /// <summary>
        /// Thin pass-through to StreamWrapper.ReadRange that returns whatever count it gives.
        /// </summary>
        static int ReadValue(StreamWrapper stream, byte[] buff, int offset, int length) {
            int num=stream.ReadRange(buff, offset, length);
            return num;
        }
        /// <summary>
        /// Checks types in order: FlexibleDateTime and DateTime use the date format, then any
        /// IFormattable uses the culture with a null format, e.g. 1234.5 under the invariant
        /// culture gives "1234.5". A StreamWrapper is hex-encoded; if reading it throws, the
        /// exception is dropped and the value falls through to obj.ToString(). Byte arrays become
        /// hex, and anything else uses ToString().
        /// </summary>
        static string ConvertToString(object obj, CultureInfo culture, string dateFormats) {
            string valueAsString;
                 if (obj==null) {
                 valueAsString="";
             }
             else {
                 if (obj is FlexibleDateTime) {
                     valueAsString=((FlexibleDateTime)obj).Format(dateFormats);
                }
                 else {
                     if (obj is DateTime) {
                         valueAsString=((DateTime)obj).ToString(dateFormats, culture);
                    }
                     else {
                         if (obj is IFormattable) {
                             valueAsString=((IFormattable)obj).ToString(null, culture);
                        }
                         else {
                             if (obj is StreamWrapper) {
                                 try {
                                        return GetHex((StreamWrapper)obj);
                                }
                                  catch (Exception) {
                                   }
                            }
                             if (obj is byte[]) {
                                 valueAsString=BytesToHex((byte[])obj);
                            }
                             else {
                                 valueAsString=obj.ToString();
                            }
                        }
                    }
                }
            }
            string buff=valueAsString;
            return buff;
        }
        /// <summary>
        /// Lowercase hex digits indexed by nibble value, shared by GetHex and BytesToHex.
        /// </summary>
        static char[] HEX_CODE = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
        /// <summary>
        /// Reads the stream in 1024-byte chunks until ReadRange returns 0 or less and appends two
        /// lowercase hex digits per byte, high nibble first; bytes 0x0A,0xFF become "0aff".
        /// </summary>
        static string GetHex(StreamWrapper stream) {
            StringBuilder buf=new StringBuilder();
            byte[] buff=new byte[1024];
            int num;
                while ((num=stream.ReadRange(buff, 0, buff.Length)) > 0) {
                 for (int i=0; i < num; i++) {
                    buf.Append(HEX_CODE[(buff[i] & 0xf0) >> 4]);
                    buf.Append(HEX_CODE[buff[i] & 0x0f]);
                }
            }
            string sb=buf.ToString();
            return sb;
        }
        /// <summary>
        /// Same encoding as GetHex for an in-memory array; null gives an empty string.
        /// </summary>
        static string BytesToHex(byte[] data) {
            string msg;
            if (data!=null) {
                StringBuilder sb=new StringBuilder();
                for (int i=0; i < data.Length; i++) {
                    sb.Append(HEX_CODE[(data[i] & 0xf0) >> 4]);
                    sb.Append(HEX_CODE[data[i] & 0x0f]);
                }
                msg=sb.ToString();
            }
            else msg="";
            return msg;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// A SqlCollection of QueryParameter whose Clone copies each parameter rather than sharing it.
    /// </summary>
    public sealed class QueryParameterCollection : SqlCollection<QueryParameter> {
        public QueryParameterCollection() : base() {
        }
        public QueryParameterCollection(int capacity) : base(capacity) {
        }
        /// <summary>
        /// One static instance shared by every caller that uses Empty, so anything added to it is
        /// seen by all of them.
        /// </summary>
        public new static QueryParameterCollection Empty=new QueryParameterCollection();
        /// <summary>
        /// Trims from the end or pads with null entries until the count equals size. Example: 5
        /// items and SetSize(3) removes the last two; 5 items and SetSize(7) appends two nulls.
        /// </summary>
        public void SetSize(int size) {
            int i;
            if (Size() >=size) {
                 if (Size()>size) {
                    i=Size() - 1;
                     while (i >= size) {
                        // Always removes the current last item; i only counts how many removals
                        // are left.
                        RemoveAt(Size() - 1);
                        i--;
                    }
                }
            }
             else {
                 for (i=Size(); i < size; i++) {
                    Add(null);
                }
            }
        }
        /// <summary>
        /// Each parameter is copied through QueryParameter.Clone, so the new collection can have
        /// names or values changed without touching this one. The enumerator is disposed in finally
        /// even if a copy throws.
        /// </summary>
        public override object Clone() {
            QueryParameterCollection cloned=new QueryParameterCollection(this.Size());
            SqlCollectionEnum<QueryParameter> iter=GetEnumerator();
            try {
                 while (iter.MoveNext()) {
                    QueryParameter qp=iter.Current;
                    cloned.Add((QueryParameter)qp.Clone());
                }
            }
            finally {
                 if (!(iter==null)) {
                     ((IDisposable)iter).Dispose();
                }
            }
            object buff=cloned;
            return buff;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Catalog and schema names plus extra info; it follows the same CreateFrom and Clone pattern
    /// as the other IExtraInfo descriptors.
    /// </summary>
    public sealed class SchemaInfo : IExtraInfo {
        public readonly string _catalogName;
        public readonly string _schemaName;
        public readonly IList<string> _extraInfo;
        public SchemaInfo(string catalogName, string schemaName, IList<string> extraInfo) {
            _catalogName=catalogName;
            _schemaName=schemaName;
            _extraInfo=extraInfo;
        }
        /// <summary>
        /// The new record shares baseInfo's extra-info list object.
        /// </summary>
        public static SchemaInfo CreateFrom(SchemaInfo baseInfo, string catalogName, string schemaName) {
            SchemaInfo schemaInfo=new SchemaInfo(catalogName, schemaName, baseInfo._extraInfo);
            return schemaInfo;
        }
        /// <summary>
        /// When the base list is non-null, the merge writes into it in place, so baseInfo sees the
        /// merged pairs too.
        /// </summary>
        public static SchemaInfo CreateFrom(SchemaInfo baseInfo, Hashtable extraInfo) {
            SchemaInfo schemaInfo=new SchemaInfo(baseInfo._catalogName, baseInfo._schemaName, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return schemaInfo;
        }
        public string GetCatalogName() {
            return _catalogName;
        }
        public string GetSchemaName() {
            return _schemaName;
        }
        public string GetExtraInfo(string infoName) {
            string extraInfo=InfoUtilities.GetExtraInfo(this._extraInfo, infoName);
            return extraInfo;
        }
        public string[] ListExtraInfoNames() {
            string[] names=InfoUtilities.ListExtraInfoNames(this._extraInfo);
            return names;
        }
        /// <summary>
        /// The copy shares the same extra-info list reference.
        /// </summary>
        public SchemaInfo Clone() {
            SchemaInfo cloned=new SchemaInfo(_catalogName, _schemaName, _extraInfo);
            return cloned;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Holds three separate source format strings for combined date-time, date-only and time-only
    /// values.
    /// </summary>
    public class SourceDataTimeFormats {
        public readonly string DateTimeFormat;
        public readonly string DateFormat;
        public readonly string TimeFormat;
        public SourceDataTimeFormats(string dateTimeFormat, string dateFormat, string timeFormat) {
            DateTimeFormat=dateTimeFormat;
            DateFormat=dateFormat;
            TimeFormat=timeFormat;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Describes one stored procedure: its location, type string, description, hidden flag and
    /// extra info.
    /// </summary>
    public sealed class SpInfo : IExtraInfo {
        readonly string _catalogName;
        readonly string _schemaName;
        readonly string _procedureName;
        readonly string _procedureType;
        readonly string _description;
        readonly bool _isHidden;
        readonly IList<string> _extraInfo;
        /// <summary>
        /// Forwards to the full constructor with isHidden set to false.
        /// </summary>
        public SpInfo(string catalogName, string schemaName, string procedureName, string procedureType, string description, IList<string> extraInfo) : this(catalogName, schemaName, procedureName, procedureType, false, description, extraInfo) {
        }
        public SpInfo(string catalogName, string schemaName, string procedureName, string procedureType, bool isHidden, string description, IList<string> extraInfo) {
            _catalogName=catalogName;
            _schemaName=schemaName;
            _procedureName=procedureName;
            _procedureType=procedureType;
            _isHidden=isHidden;
            _description=description;
            _extraInfo=extraInfo;
        }
        /// <summary>
        /// Replaces every core field but keeps a reference to baseInfo's extra-info list.
        /// </summary>
        public static SpInfo CreateFrom(SpInfo baseInfo, string catalogName, string schemaName, string procedureName, string procedureType, bool isHidden, string description) {
            SpInfo info=new SpInfo(catalogName, schemaName, procedureName, procedureType, isHidden, description, baseInfo._extraInfo);
            return info;
        }
        /// <summary>
        /// Keeps every core field and merges the Hashtable into the extra info, writing into
        /// baseInfo's own list when that list is non-null.
        /// </summary>
        public static SpInfo CreateFrom(SpInfo baseInfo, Hashtable extraInfo) {
            SpInfo info=new SpInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._procedureName, baseInfo._procedureType, baseInfo._isHidden, baseInfo._description, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return info;
        }
        public string GetCatalogName() {
            return _catalogName;
        }
        public string GetSchemaName() {
            return _schemaName;
        }
        public string GetProcedureName() {
            return _procedureName;
        }
        public string GetProcedureType() {
            return _procedureType;
        }
        public bool GetIsHidden() {
            return _isHidden;
        }
        public string GetDescription() {
            return _description;
        }
        public string GetExtraInfo(string infoName) {
            string extraInfo=InfoUtilities.GetExtraInfo(_extraInfo, infoName);
            return extraInfo;
        }
        public string[] ListExtraInfoNames() {
            string[] names=InfoUtilities.ListExtraInfoNames(_extraInfo);
            return names;
        }
        /// <summary>
        /// The copy shares the extra-info list with the original.
        /// </summary>
        public SpInfo Clone() {
            SpInfo cloned=new SpInfo(_catalogName, _schemaName, _procedureName, _procedureType, _isHidden, _description, _extraInfo);
            return cloned;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Describes one procedure parameter or result column; _paramType is meant to hold one of the
    /// PROC_PARAM_TYPE_* codes, though the constructor accepts any int.
    /// </summary>
    public sealed class SpParameterInfo : IExtraInfo {
        public const int PROC_PARAM_TYPE_UNKNOWN =0;
        public const int PROC_PARAM_TYPE_IN =1;
        public const int PROC_PARAM_TYPE_INOUT =2;
        public const int PROC_PARAM_TYPE_RESULT =3;
        public const int PROC_PARAM_TYPE_OUT =4;
        public const int PROC_PARAM_TYPE_RETURN =5;
        public const int PROC_PARAM_TYPE_RESULT_COLUMN =6;
        readonly int _ordinal;
        readonly string _id;
        readonly string _catalogName;
        readonly string _schemaName;
        readonly string _procedureName;
        readonly string _parameterName;
        readonly int _paramType;
        readonly int _dataType;
        readonly int _columnSize;
        readonly int _precision;
        readonly int _scale;
        readonly bool _isNullable;
        readonly bool _isRequired;
        readonly string _dataTypeName;
        readonly string _description;
        readonly IList<string> _extraInfo;
        public SpParameterInfo(int ordinal, string id, string catalogName, string schemaName, string procedureName, string parameterName, int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, bool isRequired, string dataTypeName, string description, IList<string> extraInfo) {
            _ordinal=ordinal;
            _id=id;
            _catalogName=catalogName;
            _schemaName=schemaName;
            _procedureName=procedureName;
            _parameterName=parameterName;
            _paramType=paramType;
            _dataType=dataType;
            _columnSize=columnSize;
            _precision=precision;
            _scale=scale;
            _isNullable=isNullable;
            _isRequired=isRequired;
            _dataTypeName=dataTypeName;
            _description=description;
            _extraInfo=extraInfo;
        }
        /// <summary>
        /// Every core field comes from the arguments; only the extra-info list reference is taken
        /// from baseInfo.
        /// </summary>
        public static SpParameterInfo CreateFrom(SpParameterInfo baseInfo, int ordinal, string id, string catalogName, string schemaName, string procedureName, string parameterName, int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, bool isRequired, string dataTypeName, string description) {
            SpParameterInfo info=new SpParameterInfo(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, baseInfo._extraInfo);
            return info;
        }
        /// <summary>
        /// Keeps the core fields of baseInfo and merges the Hashtable through CreateExtraInfo,
        /// which writes into baseInfo's list when it is non-null.
        /// </summary>
        public static SpParameterInfo CreateFrom(SpParameterInfo baseInfo, Hashtable extraInfo) {
            SpParameterInfo info=new SpParameterInfo(baseInfo._ordinal, baseInfo._id, baseInfo._catalogName, baseInfo._schemaName, baseInfo._procedureName, baseInfo._parameterName, baseInfo._paramType, baseInfo._dataType, baseInfo._columnSize, baseInfo._precision, baseInfo._scale, baseInfo._isNullable, baseInfo._isRequired, baseInfo._dataTypeName, baseInfo._description, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return info;
        }
        public int GetOrdinal() {
            return _ordinal;
        }
        public string GetId() {
            return _id;
        }
        public string GetCatalogName() {
            return _catalogName;
        }
        public string GetSchemaName() {
            return _schemaName;
        }
        public string GetProcedureName() {
            return _procedureName;
        }
        public string GetParameterName() {
            return _parameterName;
        }
        public int GetParamType() {
            return _paramType;
        }
        public int GetDataType() {
            return _dataType;
        }
        public int GetColumnSize() {
            return _columnSize;
        }
        public int GetPrecision() {
            return _precision;
        }
        public int GetScale() {
            return _scale;
        }
        public bool GetIsNullable() {
            return _isNullable;
        }
        public bool GetIsRequired() {
            return _isRequired;
        }
        public string GetDataTypeName() {
            return _dataTypeName;
        }
        public string GetDescription() {
            return _description;
        }
        public string GetExtraInfo(string infoName) {
            string extraInfo=InfoUtilities.GetExtraInfo(_extraInfo, infoName);
            return extraInfo;
        }
        public string[] ListExtraInfoNames() {
            string[] names=InfoUtilities.ListExtraInfoNames(_extraInfo);
            return names;
        }
        /// <summary>
        /// The copy shares the same extra-info list reference.
        /// </summary>
        public SpParameterInfo Clone() {
            SpParameterInfo cloned=new SpParameterInfo(_ordinal, _id, _catalogName, _schemaName, _procedureName, _parameterName, _paramType, _dataType, _columnSize, _precision, _scale, _isNullable, _isRequired, _dataTypeName, _description, _extraInfo);
            return cloned;
        }
    }
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Pairs a parsed statement with a command type, an id, optional settings and a batch id. Ids
    /// come from one static counter shared by every instance.
    /// </summary>
    public class SQLQuery {
        SqlParser _query;
        readonly int _commandType;
        TypedHashtable<string, object> _settings;
        string _queryId= "";
        /// <summary>
        /// Next value handed out by GenerateQueryId. It is static, so all instances draw from one
        /// sequence, and SyncObj guards every access.
        /// </summary>
        static int QUERYINDEX=0;
        static object SyncObj=new object();
        string _batchId="";
        /// <summary>
        /// This constructor always generates the id and leaves the batch id as an empty string.
        /// </summary>
        public SQLQuery(SqlParser query, int commandType) {
            _query=query;
            _commandType=commandType;
            _queryId=GenerateQueryId();
        }
        /// <summary>
        /// A null or empty queryId is replaced by a generated one, so GetQueryId never returns
        /// empty from this path.
        /// </summary>
        public SQLQuery(SqlParser query, int commandType, string queryId) {
            _query=query;
            _commandType=commandType;
             if (queryId==null || queryId.Length <=0) {
                _queryId=GenerateQueryId();
            }
             else {
                _queryId=queryId;
            }
        }
        /// <summary>
        /// batchId is stored as given, so it can be null here, unlike the "" default of the other
        /// constructors.
        /// </summary>
        public SQLQuery(SqlParser query, int commandType, string queryId, string batchId) {
            _query=query;
            _commandType=commandType;
            _batchId=batchId;
             if (queryId==null || queryId.Length <=0) {
                _queryId=GenerateQueryId();
            }
             else {
                _queryId=queryId;
            }
        }
        public SqlParser GetQuery() {
            return this._query;
        }
        public void SetQuery(SqlParser query) {
            _query=query;
        }
        public int GetCommandType() {
            return _commandType;
        }
        public void SetSettings(TypedHashtable<string, object> settings) {
            this._settings=settings;
        }
        public TypedHashtable<string, object> GetSettings() {
            return this._settings;
        }
        public string GetQueryId() {
            return this._queryId;
        }
        public string GetBatchId() {
            return this._batchId;
        }
        /// <summary>
        /// Returns the counter's value before incrementing it. Once the counter reaches 32767 it
        /// resets to 0 and then increments, giving the sequence 0, 1, …, 32767, 1, 2, …, so ids
        /// repeat after the wrap and 0 is only issued once.
        /// </summary>
        string GenerateQueryId() {
            int hashCode;
            lock (SyncObj) {
                hashCode=QUERYINDEX;
                 if (QUERYINDEX >=32767) {
                    QUERYINDEX=0;
                }
                QUERYINDEX++;
            }
            // string.Concat of a single int gives its decimal text, e.g. 42 becomes "42".
            string buff=string.Concat(hashCode);
            return buff;
        }
    }
}
