using System;
using System.Collections.Generic;
using System.Threading;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Column metadata that also carries the table and column aliases used in the query; all other
    /// fields come from the ColumnInfo base.
    /// </summary>
    public class MetaInfo : ColumnInfo
    {
        private string _tableAlias;

        private string _columnAlias;

        public MetaInfo(int ordinal, string catalogName, string schemaName, string tableName, string tableAlias, string columnName, string columnAlias, int dataType, int binaryDataType, int columnSize, int precision, int scale, bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement, string description, string reference, SqlFunctions.ItemList<string> extraInfo)
            : base(ordinal, catalogName, schemaName, tableName, columnName, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo)
        {
            _tableAlias = tableAlias;
            _columnAlias = columnAlias;
        }

        /// <summary>
        /// Copies every property of baseInfo except the ordinal, table name, column name and both
        /// aliases, which are taken from the arguments instead.
        /// </summary>
        public static MetaInfo CreateFrom(int ordinal, string tableName, string tableAlias, string columnName, string columnAlias, ColumnInfo baseInfo)
        {
            // Extra info is cloned, so later changes to this object's extra info do not reach
            // baseInfo.
            MetaInfo info = new MetaInfo(ordinal, baseInfo.GetCatalogName(), baseInfo.GetSchemaName(), tableName, tableAlias, columnName, columnAlias, baseInfo.GetDataType(), baseInfo.GetBinaryDataType(), baseInfo.GetColumnSize(), baseInfo.GetPrecision(), baseInfo.GetScale(), baseInfo.GetIsDbGenerated(), baseInfo.GetIsOwnedByDB(), baseInfo.GetIsHidden(), baseInfo.GetIsNullable(), baseInfo.GetIsReadonly(), baseInfo.GetIsKey(), baseInfo.GetIsAutoIncrement(), baseInfo.GetDescription(), baseInfo.GetReference(), InfoUtilities.CloneExtraInfo(baseInfo));
            return info;
        }

        /// <summary>
        ///     The alias of table name as in query.
        /// </summary>
        public override string GetTableAlias()
        {
            string alias = _tableAlias;
            return alias;
        }

        /// <summary>
        ///     The alias of column name as in query.
        /// </summary>
        public override string GetColumnAlias()
        {
            string alias = _columnAlias;
            return alias;
        }

        /// <summary>
        /// Unlike CreateFrom, the clone shares the same extra info list with this object instead of
        /// copying it.
        /// </summary>
        public ColumnInfo Clone()
        {
            ColumnInfo item = new MetaInfo(_ordinal, _catalogName, _schemaName, _tableName, _tableAlias, _columnName, _columnAlias, _dataType, _binaryDataType, _columnSize, _precision, _scale, GetIsDbGenerated(), GetIsOwnedByDB(), GetIsHidden(), GetIsNullable(), GetIsReadonly(), GetIsKey(), GetIsAutoIncrement(), _description, _reference, _extraInfo);
            return item;
        }
    }

    /// <summary>
    /// PageInfo object, store information about page.
    /// </summary>
    public class PageInfo
    {
        /// <summary>
        /// Readonly, so a PageInfo never changes its token after construction.
        /// </summary>
        private readonly string _pageToken;

        public PageInfo(string pageToken)
        {
            _pageToken = pageToken;
        }

        public string GetPageToken(){
            string pageToken = _pageToken;
            return pageToken;
        }
    }

    /// <summary>
    /// A class contains parameter's information.
    /// </summary>
    public class QueryParameter
    {
        /// <summary>
        /// Used by GetValueAsString when no preferred date formats are set, or when the array is
        /// empty.
        /// </summary>
        private const string DEFAULT_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        public const int DIR_IN = 0;

        public const int DIR_OUT = 1;

        public const int DIR_INOUT = 2;

        private string _name;

        private int _dataType;

        private int _direction;

        private object _value;

        /// <summary>
        /// Initializes QueryParameter object.
        /// </summary>
        /// <param name="name"> name of parameter </param>
        /// <param name="value"> value </param>
        public QueryParameter(string name, object value)
            : this(name, 16, 0, value)
        {
        }

        /// <summary>
        /// Initializes QueryParameter object.
        /// </summary>
        /// <param name="name"> name of parameter </param>
        /// <param name="dataType"> data type of parameter </param>
        /// <param name="value"> value </param>
        public QueryParameter(string name, int dataType, object value)
            : this(name, dataType, 0, value)
        {
        }

        /// <summary>
        /// Null until SetPreferredDateFormats is called; only element 0 is ever read.
        /// </summary>
        private string[] _preferredDateFormats = null;

        /// <summary>
        /// Initializes QueryParameter object.
        /// </summary>
        /// <param name="name"> name of parameter </param>
        /// <param name="dataType"> data type of parameter </param>
        /// <param name="direction"> Parameter direction </param>
        /// <param name="value"> value </param>
        public QueryParameter(string name, int dataType, int direction, object value)
        {
            _name = name;
            _dataType = dataType;
            _direction = direction;
            _value = value;
        }

        /// <summary>
        /// Gets the name of parameter
        /// </summary>
        /// <returns> name of parameter </returns>
        public string GetName(){
            string name = _name;
            return name;
        }

        /// <summary>
        /// Sets the name of parameter.
        /// </summary>
        public void SetName(string val){
            _name = val;
        }

        /// <summary>
        /// Gets the data type of parameter.
        /// </summary>
        /// <returns> data type of parameter </returns>
        public int GetDataType(){
            int dataType = _dataType;
            return dataType;
        }

        /// <summary>
        /// Sets the data type of parameter.
        /// </summary>
        public void SetDataType(int val){
            _dataType = val;
        }

        /// <summary>
        /// Gets the direction of parameter.<br>
        /// Returns DIR_IN, DIR_OUT or DIR_INOUT.
        /// </summary>
        /// <returns> direction of parameter </returns>
        public int GetDirection(){
            int direction = _direction;
            return direction;
        }

        /// <summary>
        /// Returns the stored value as it is, without the string conversion done by
        /// GetValueAsString.
        /// </summary>
        public object GetOriginalValue(){
            object value = _value;
            return value;
        }

        /// <summary>
        /// Sets the value of parameter.
        /// </summary>
        /// <param name="value"> value </param>
        public void SetValue(object value){
            _value = value;
        }

        /// <summary>
        /// Sets the direction of parameter.<br>
        /// Use DIR_IN, DIR_OUT or DIR_INOUT for the value.
        /// </summary>
        public void SetDirection(int direction){
            _direction = direction;
        }

        /// <summary>
        /// Specify the preferred date formats to convert the value to string.<br>
        /// The first format is used by GetValueAsString() when the value is a date.
        /// </summary>
        public void SetPreferredDateFormats(string[] val){
            _preferredDateFormats = val;
        }

        /// <summary>
        /// Returns the value of parameter as string.
        /// </summary>
        /// <returns> value of parameter as string </returns>
        public string GetValueAsString(){
            // Defaults to the invariant culture, so the text does not change with the machine's
            // regional settings.
            string valueAs = GetValueAsString(System.Globalization.CultureInfo.InvariantCulture);
            return valueAs;
        }

        /// <summary>
        /// Specify the culture to use to convert the value to string.
        /// </summary>
        public string GetValueAsString(System.Globalization.CultureInfo culture)
        {
            string str;
            bool valueContext = _value == null;
            if (!valueContext)
            {
                valueContext = !(_value is string);
                if (!valueContext)
                {
                    // String values are returned as they are; culture and date format are not
                    // applied to them.
                    str = (string)_value;
                }
                else
                {
                    // Only the first preferred format is used. For example, with formats {
                    // "dd/MM/yyyy", "yyyy" } a DateTime is written as "dd/MM/yyyy".
                    str = ConvertToString(_value, culture, _preferredDateFormats != null && _preferredDateFormats.Length > 0 ? _preferredDateFormats[0] : DEFAULT_DATE_FORMAT);
                }
            }
            else
            {
                str = null;
            }
            return str;
        }

        /// <summary>
        /// Copy this object.
        /// </summary>
        public object Clone()
        {
            QueryParameter copy = new QueryParameter(_name, _dataType, _direction, _value);
            copy._preferredDateFormats = _preferredDateFormats;
            object obj = copy;
            return obj;
        }
        
        /// <summary>
        /// The order of the checks matters. FlexibleDateTime and DateTime must be tested before
        /// IFormattable, because DateTime is IFormattable and would otherwise be formatted with its
        /// default pattern instead of dateFormats.
        /// </summary>
        private static string ConvertToString(object obj, System.Globalization.CultureInfo culture, string dateFormats)
        {
            string str;
            bool valueContext = obj == null;
            if (!valueContext)
            {
                valueContext = !(obj is SqlFunctions.FlexibleDateTime);
                if (!valueContext)
                {
                    str = ((SqlFunctions.FlexibleDateTime)obj).Format(dateFormats);
                }
                else
                {
                    valueContext = !(obj is DateTime);
                    if (!valueContext)
                    {
                        str = (((DateTime)obj).ToString(dateFormats, culture));
                    }
                    else
                    {
                        valueContext = !(obj is IFormattable);
                        if (!valueContext)
                        {
                            // Numbers and other formattable values use their general format in the
                            // given culture.
                            str = (((IFormattable)obj).ToString(null, culture));
                        }
                        else
                        {
                            valueContext = !(obj is byte[]);
                            if (!valueContext)
                            {
                                str = (BytesToHex((byte[])obj));
                            }
                            else
                            {
                                // Any other type falls back to its own ToString.
                                str = (obj.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                str = "";
            }
            return str;
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, high nibble first. For example, { 0x0A,
        /// 0xFF } becomes "0aff". A null array gives "".
        /// </summary>
        private static string BytesToHex(byte[] data)
        {
            SqlFunctions.TextBuilder builder;
            int i;
            string str;
            bool valueContext = data == null;
            if (!valueContext)
            {
                builder = new SqlFunctions.TextBuilder();
                for (i = 0; i < data.Length; i++)
                {
                    // (b & 240) >> 4 is the high nibble, 0 to 15, so it always indexes inside
                    // HEX_CODE.
                    builder.uS(HEX_CODE[(data[i] & 240) >> 4]);
                    builder.uS(HEX_CODE[data[i] & 15]);
                }
                str = builder.ToString();
            }
            else
            {
                str = "";
            }
            return str;
        }

        /// <summary>
        /// Indexes 0 to 15 map to the digit characters; letters are lowercase.
        /// </summary>
        private static char[] HEX_CODE = new char[] { 
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'a',
			'b',
			'c',
			'd',
			'e',
			'f'
		};
    }
    public sealed class QueryParameterCollection : SqlCollection<QueryParameter>
    {
        /// <summary>
        /// NOTE: The method will copy this object's all items to a new object and return it, so all changes to the new object will NOT effect this object. 
        /// </summary>
        public object Clone()
        {
            QueryParameterCollection item = new QueryParameterCollection();
            SqlCollectionEnum<QueryParameter> enumerator = GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    QueryParameter parameter = enumerator.Current;
                    item.Add((QueryParameter)parameter.Clone());
                }
            }
            finally
            {
                bool valueContext = enumerator != null;
                if (valueContext)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            object obj = item;
            return obj;
        }

        /// <summary>
        /// A shared, mutable instance; anything added to it is seen by every user of Empty.
        /// </summary>
        public static QueryParameterCollection Empty = new QueryParameterCollection();
    }
    /// <summary>
    /// SchemaInfo object, store information about schema.
    /// </summary>
    public sealed class SchemaInfo : IExtraInfo
    {
        public readonly string _catalogName;

        public readonly string _schemaName;

        public readonly SqlFunctions.ItemList<string> _extraInfo;

        public SchemaInfo(string catalogName, string schemaName, SqlFunctions.PropertyMap extraInfo)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            // Builds a new extra info list from the map only, with no base list.
            _extraInfo = InfoUtilities.CreateExtraInfo(null, extraInfo);
        }

        private SchemaInfo(string catalogName, string schemaName, SqlFunctions.ItemList<string> extraInfo)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            _extraInfo = extraInfo;
        }

        /// <summary>
        /// Returns a new SchemaInfo which copy all information from <paramref name="baseInfo"/> but replaces <paramref name="catalogName"/> and <paramref name="schemaName"/> with specified values.
        /// </summary>
        public static SchemaInfo CreateFrom(SchemaInfo baseInfo, string catalogName, string schemaName)
        {
            // Shares baseInfo's extra info list rather than copying it.
            SchemaInfo item = new SchemaInfo(catalogName, schemaName, baseInfo._extraInfo);
            return item;
        }

        /// <summary>
        /// Returns a new SchemaInfo which copy all information from <paramref name="baseInfo"/> but replaces extra info with specified values.
        /// </summary>
        /// <param name="extraInfo"> Boxed value is either a string map (key is InfoName) or a list of InfoValue objects. </param>
        public static SchemaInfo CreateFrom(SchemaInfo baseInfo, SqlFunctions.PropertyMap extraInfo)
        {
            // Builds new extra info from baseInfo's entries combined with extraInfo; baseInfo
            // itself is not changed.
            SchemaInfo item = new SchemaInfo(baseInfo._catalogName, baseInfo._schemaName, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return item;
        }

        public string GetCatalogName(){
            string catalogName = _catalogName;
            return catalogName;
        }

        public string GetSchemaName(){
            string schemaName = _schemaName;
            return schemaName;
        }

        /// <summary>
        ///     Extra information of data schema.
        /// </summary>
        public string GetExtraInfo(string infoName){
            string extraInfo = InfoUtilities.GetExtraInfo(_extraInfo, infoName);
            return extraInfo;
        }

        /// <summary>
        ///     List all valid extra information names of data schema.
        /// </summary>
        public string[] ListExtraInfoNames(){
            string[] infoNames = InfoUtilities.ListExtraInfoNames(_extraInfo);
            return infoNames;
        }

        public SchemaInfo Clone(){
            SchemaInfo item = new SchemaInfo(_catalogName, _schemaName, _extraInfo);
            return item;
        }
    }
    /// <summary>
    /// SpInfo object, store information about stored procedure.
    /// </summary>
    public sealed class SpInfo : IExtraInfo
    {
        private readonly string _catalogName;

        private readonly string _schemaName;

        private readonly string _procedureName;

        private readonly string _procedureType;

        private readonly string _description;

        private readonly bool _isHidden;

        private readonly SqlFunctions.ItemList<string> _extraInfo;

        /// <summary>
        /// isHidden defaults to false.
        /// </summary>
        public SpInfo(string catalogName, string schemaName, string procedureName, string procedureType, string description, SqlFunctions.ItemList<string> extraInfo)
            : this(catalogName, schemaName, procedureName, procedureType, false, description, extraInfo)
        {

        }

        public SpInfo(string catalogName, string schemaName, string procedureName, string procedureType, bool isHidden, string description, SqlFunctions.ItemList<string> extraInfo)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            _procedureName = procedureName;
            _procedureType = procedureType;
            _isHidden = isHidden;
            _description = description;
            _extraInfo = extraInfo;
        }

        /// <summary>
        /// Returns a new SpInfo which copy all information from <paramref name="baseInfo"/> but replaces <paramref name="catalogName"/>, <paramref name="schemaName"/>, <paramref name="procedureName"/>, <paramref name="procedureType"/>, <paramref name="description"/> with specified values.
        /// </summary>
        public static SpInfo CreateFrom(SpInfo baseInfo, string catalogName, string schemaName, string procedureName, string procedureType, bool isHidden, string description)
        {
            // Shares baseInfo's extra info list rather than copying it.
            SpInfo item = new SpInfo(catalogName, schemaName, procedureName, procedureType, isHidden, description, baseInfo._extraInfo);
            return item;
        }

        /// <summary>
        /// Returns a new SpInfo which copy all information from <paramref name="baseInfo"/> but replaces extra info with specified values.
        /// </summary>
        /// <param name="extraInfo"> Boxed value is either a string map (key is InfoName) or a list of InfoValue objects. </param>
        public static SpInfo CreateFrom(SpInfo baseInfo, SqlFunctions.PropertyMap extraInfo)
        {
            // Builds new extra info from baseInfo's entries combined with extraInfo; baseInfo
            // itself is not changed.
            SpInfo item = new SpInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._procedureName, baseInfo._procedureType, baseInfo._isHidden, baseInfo._description, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return item;
        }

        public string GetCatalogName(){
            string catalogName = _catalogName;
            return catalogName;
        }

        public string GetSchemaName(){
            string schemaName = _schemaName;
            return schemaName;
        }

        public string GetProcedureName(){
            string procedureName = _procedureName;
            return procedureName;
        }

        public string GetProcedureType(){
            string type = _procedureType;
            return type;
        }

        public bool GetIsHidden(){
            bool valueContext = _isHidden;
            return valueContext;
        }

        /// <summary>
        ///     Description of stored procedure.
        /// </summary>
        public string GetDescription(){
            string description = _description;
            return description;
        }

        /// <summary>
        ///     Extra information of stored procedure.
        /// </summary>
        public string GetExtraInfo(string infoName){
            string extraInfo = InfoUtilities.GetExtraInfo(_extraInfo, infoName);
            return extraInfo;
        }

        /// <summary>
        ///     List all valid extra information names of stored procedure.
        /// </summary>
        public string[] ListExtraInfoNames(){
            string[] infoNames = InfoUtilities.ListExtraInfoNames(_extraInfo);
            return infoNames;
        }

        public SpInfo Clone()
        {
            SpInfo item = new SpInfo(_catalogName, _schemaName, _procedureName, _procedureType,
                    _isHidden, _description, _extraInfo);
            return item;
        }
    }

    /// <summary>
    /// SpParameterInfo object, store information about parameter of stored procedure.
    /// </summary>
    public sealed class SpParameterInfo : IExtraInfo
    {
        /// <summary>
        /// Values returned by GetParamType.
        /// </summary>
        public const int PROC_PARAM_TYPE_UNKNOWN = 0;

        public const int PROC_PARAM_TYPE_IN = 1;

        public const int PROC_PARAM_TYPE_INOUT = 2;

        public const int PROC_PARAM_TYPE_RESULT = 3;

        public const int PROC_PARAM_TYPE_OUT = 4;

        public const int PROC_PARAM_TYPE_RETURN = 5;

        public const int PROC_PARAM_TYPE_RESULT_COLUMN = 6;

        private readonly int _ordinal;

        private readonly string _id;

        private readonly string _catalogName;

        private readonly string _schemaName;

        private readonly string _procedureName;

        private readonly string _parameterName;

        private readonly int _paramType;

        private readonly int _dataType;

        private readonly int _columnSize;

        private readonly int _precision;

        private readonly int _scale;

        private readonly bool _isNullable;

        private readonly bool _isRequired;

        private readonly string _dataTypeName;

        private readonly string _description;

        private readonly SqlFunctions.ItemList<string> _extraInfo;

        public SpParameterInfo(int ordinal, string id, string catalogName, string schemaName, string procedureName, string parameterName, int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, bool isRequired, string dataTypeName, string description, SqlFunctions.ItemList<string> extraInfo)
        {
            _ordinal = ordinal;
            _id = id;
            _catalogName = catalogName;
            _schemaName = schemaName;
            _procedureName = procedureName;
            _parameterName = parameterName;
            _paramType = paramType;
            _dataType = dataType;
            _columnSize = columnSize;
            _precision = precision;
            _scale = scale;
            _isNullable = isNullable;
            _isRequired = isRequired;
            _dataTypeName = dataTypeName;
            _description = description;
            _extraInfo = extraInfo;
        }

        /// <summary>
        /// Returns a new SpParameterInfo which copy all information from <paramref name="baseInfo"/> but replaces <paramref name="ordinal"/>, <paramref name="id"/>, <paramref name="catalogName"/>, <paramref name="schemaName"/>, <paramref name="procedureName"/>, <paramref name="parameterName"/>, <paramref name="paramType"/>, <paramref name="dataType"/>, <paramref name="columnSize"/>, <paramref name="precision"/>, <paramref name="scale"/>, <paramref name="isNullable"/>, <paramref name="isRequired"/>, <paramref name="dataTypeName"/>, <paramref name="description"/> with specified values.
        /// </summary>
        public static SpParameterInfo CreateFrom(SpParameterInfo baseInfo, int ordinal, string id, string catalogName, string schemaName, string procedureName, string parameterName, int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, bool isRequired, string dataTypeName, string description)
        {
            // Shares baseInfo's extra info list rather than copying it.
            SpParameterInfo item = new SpParameterInfo(ordinal, id, catalogName,
                    schemaName, procedureName, parameterName, paramType,
                    dataType, columnSize, precision, scale, isNullable,
                    isRequired, dataTypeName, description, baseInfo._extraInfo);
            return item;
        }

        /// <summary>
        /// Returns a new SpParameterInfo which copy all information from <paramref name="baseInfo"/> but replaces extra info with specified values.
        /// </summary>
        /// <param name="extraInfo"> Boxed value is either a string map (key is InfoName) or a list of InfoValue objects. </param>
        public static SpParameterInfo CreateFrom(SpParameterInfo baseInfo, SqlFunctions.PropertyMap extraInfo)
        {
            // Builds new extra info from baseInfo's entries combined with extraInfo; baseInfo
            // itself is not changed.
            SpParameterInfo item = new SpParameterInfo(baseInfo._ordinal, baseInfo._id, baseInfo._catalogName, baseInfo._schemaName, baseInfo._procedureName, baseInfo._parameterName, baseInfo._paramType, baseInfo._dataType, baseInfo._columnSize, baseInfo._precision, baseInfo._scale, baseInfo._isNullable, baseInfo._isRequired, baseInfo._dataTypeName, baseInfo._description, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return item;
        }

        public int GetOrdinal(){
            int ordinal = _ordinal;
            return ordinal;
        }

        public string GetId(){
            string id = _id;
            return id;
        }

        public string GetCatalogName(){
            string catalogName = _catalogName;
            return catalogName;
        }

        public string GetSchemaName(){
            string schemaName = _schemaName;
            return schemaName;
        }

        public string GetProcedureName(){
            string procedureName = _procedureName;
            return procedureName;
        }

        public string GetParameterName(){
            string parameterName = _parameterName;
            return parameterName;
        }

        /// <summary>
        ///     Type of parameter.
        /// </summary>
        public int GetParamType(){
            int paramType = _paramType;
            return paramType;
        }

        /// <summary>
        ///     SQL type of data.
        /// </summary>
        public int GetDataType(){
            int dataType = _dataType;
            return dataType;
        }

        /// <summary>
        ///     Length of data.
        /// </summary>
        public int GetColumnSize(){
            int columnSize = _columnSize;
            return columnSize;
        }

        /// <summary>
        ///     Precision of data.
        /// </summary>
        public int GetPrecision(){
            int precision = _precision;
            return precision;
        }

        /// <summary>
        ///     Scale of data.
        /// </summary>
        public int GetScale(){
            int scale = _scale;
            return scale;
        }

        /// <summary>
        ///     Whether it is nullable.
        /// </summary>
        public bool GetIsNullable(){
            bool isNullable = _isNullable;
            return isNullable;
        }

        public bool GetIsRequired(){
            bool valueContext = _isRequired;
            return valueContext;
        }

        public string GetDataTypeName(){
            string dataTypeName = _dataTypeName;
            return dataTypeName;
        }

        /// <summary>
        ///     Description of parameter.
        /// </summary>
        public string GetDescription(){
            string description = _description;
            return description;
        }

        /// <summary>
        ///     Extra information of parameter.
        /// </summary>
        public string GetExtraInfo(string infoName){
            string extraInfo = InfoUtilities.GetExtraInfo(_extraInfo, infoName);
            return extraInfo;
        }

        /// <summary>
        ///     List all valid extra information names of parameter.
        /// </summary>
        public string[] ListExtraInfoNames(){
            string[] infoNames = InfoUtilities.ListExtraInfoNames(_extraInfo);
            return infoNames;
        }

        public SpParameterInfo Clone(){
            SpParameterInfo item = new SpParameterInfo(_ordinal, _id, _catalogName, _schemaName, _procedureName, _parameterName, _paramType, _dataType, _columnSize, _precision, _scale, _isNullable, _isRequired, _dataTypeName, _description, _extraInfo);
            return item;
        }
    }
    /// <summary>
    /// Holds a parsed query, its command type, an id, and the optional prepared result set.
    /// </summary>
    public class SQLQuery
    {
        /// <summary>
        /// Shared by every SQLQuery in the process; it is only read or written while SyncObj is
        /// locked.
        /// </summary>
        private static int QUERYINDEX = 0;

        private static object SyncObj = new object();

        private readonly SqlParser _query;

        private readonly int _commandType;

        private IResultSet _preparedResults;

        private SqlFunctions.TypedHashtable<string, object> _settings;

        /// <summary>
        /// Never empty after construction, because every constructor assigns a given or generated
        /// id.
        /// </summary>
        private string _queryId = "";

        /// <summary>
        /// Stays "" unless the four-argument constructor is used; that constructor stores its
        /// batchId as given, even null.
        /// </summary>
        private string _batchId = "";

        /// <summary>
        /// Initializes SQLQuery object.
        /// </summary>
        public SQLQuery(SqlParser query, int commandType)
        {
            _query = query;
            _commandType = commandType;
            _queryId = GenerateQueryId();
        }

        /// <summary>
        /// Initializes SQLQuery object.
        /// </summary>
        public SQLQuery(SqlParser query, int commandType, string queryId)
        {
            _query = query;
            _commandType = commandType;

            // A null or empty queryId is replaced with a generated one.
            if (queryId != null && queryId.Length > 0)
            {
                _queryId = queryId;
            }
            else
            {
                _queryId = GenerateQueryId();
            }
        }

        /// <summary>
        /// Initializes SQLQuery object.
        /// </summary>
        public SQLQuery(SqlParser query, int commandType, string queryId, string batchId)
        {
            _query = query;
            _commandType = commandType;
            _batchId = batchId;

            // A null or empty queryId is replaced with a generated one.
            if (queryId != null && queryId.Length > 0)
            {
                _queryId = queryId;
            }
            else
            {
                _queryId = GenerateQueryId();
            }
        }

        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <returns> the query </returns>
        public SqlParser GetQuery(){
            SqlParser query = _query;
            return query;
        }

        /// <summary>
        /// Gets the command type.
        /// </summary>
        /// <returns> the command type </returns>
        public int GetCommandType(){
            int commandType = _commandType;
            return commandType;
        }

        /// <summary>
        /// Gets the prepared result.
        /// </summary>
        /// <returns> the prepared result </returns>
        public IResultSet GetPreparedResult(){
            IResultSet preparedResult = _preparedResults;
            return preparedResult;
        }

        /// <summary>
        /// Sets the prepared result.
        /// </summary>
        /// <param name="rs"> the prepared result </param>
        public void SetPrepared(IResultSet rs){
            _preparedResults = rs;
        }

        public void SetSettings(SqlFunctions.TypedHashtable<string, object> settings){
            _settings = settings;
        }

        public SqlFunctions.TypedHashtable<string, object> GetSettings(){
            SqlFunctions.TypedHashtable<string, object> settings = _settings;
            return settings;
        }

        /// <summary>
        /// Verifies if the query has been prepared.
        /// </summary>
        /// <returns> if the query has been prepared </returns>
        public bool IsPrepared(){
            // Prepared means only that a result set has been set; passing null to SetPrepared
            // makes this false again.
            bool valueContext = _preparedResults != null;
            return valueContext;
        }

        public string GetQueryId(){
            string value = _queryId;
            return value;
        }

        public string GetBatchId(){
            string value = _batchId;
            return value;
        }

        /// <summary>
        /// Ids wrap around, so they are not unique over time. The first id is "0", and after
        /// "32767" the counter resets and the next id is "0" again.
        /// </summary>
        private string GenerateQueryId()
        {
            int index;
            bool lockTaken = false;
            string str;
            object syncObj = default;
            try
            {
                // Locking makes the read and the increment one step, so two threads cannot get the
                // same index within one cycle.
                Monitor.Enter(syncObj = SyncObj, ref lockTaken);
                // The value is captured before the increment, so the id is the counter's value
                // before this call.
                index = QUERYINDEX;
                // Once the counter reaches 32767 it resets and then increments to 1; the current
                // call still returns the pre-reset value.
                bool valueContext = QUERYINDEX >= 32767;
                if (valueContext)
                {
                    QUERYINDEX = 0;
                }
                QUERYINDEX++;
                str = (index.ToString());
            }
            finally
            {
                bool valueContext = lockTaken;
                if (valueContext)
                {
                    Monitor.Exit(syncObj);
                }
            }
            return str;
        }
    }
    /// <summary>
    /// TableInfo object, store information about table.
    /// </summary>
    public sealed class TableInfo : IExtraInfo
    {
        private readonly string _catalogName;

        private readonly string _schemaName;

        private readonly string _tableName;

        private readonly string _tableType;

        private readonly string _properties;

        private readonly string _remark;

        private readonly bool _isHidden;

        private readonly SqlFunctions.ItemList<string> _extraInfo;

        public TableInfo(string catalogName, string schemaName, string tableName, string tableType, string properties, string remark, bool isHidden, SqlFunctions.ItemList<string> extraInfo)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            _tableName = tableName;
            _tableType = tableType;
            _properties = properties;
            _remark = remark;
            _isHidden = isHidden;
            _extraInfo = extraInfo;
        }

        /// <summary>
        /// Returns a new TableInfo which copy all information from <paramref name="baseInfo"/> but replaces <paramref name="catalogName"/>, <paramref name="schemaName"/>, <paramref name="tableName"/>, <paramref name="tableType"/>, <paramref name="properties"/>, <paramref name="remark"/> with specified values.
        /// </summary>
        public static TableInfo CreateFrom(TableInfo baseInfo, string catalogName, string schemaName, string tableName, string tableType, string properties, string remark, bool isHidden)
        {
            TableInfo item = new TableInfo(catalogName, schemaName, tableName, tableType, properties, remark, isHidden, baseInfo._extraInfo);
            return item;
        }

        /// <summary>
        /// Returns a new TableInfo which copy all information from <paramref name="baseInfo"/> but replaces extra info with specified values.
        /// </summary>
        /// <param name="extraInfo"> Boxed value is either a string map (key is InfoName) or a list of InfoValue objects. </param>
        public static TableInfo CreateFrom(TableInfo baseInfo, SqlFunctions.PropertyMap extraInfo)
        {
            TableInfo item = new TableInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName, baseInfo._tableType, baseInfo._properties, baseInfo._remark, baseInfo._isHidden, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
            return item;
        }

        public string GetCatalogName(){
            string catalogName = _catalogName;
            return catalogName;
        }

        public string GetSchemaName(){
            string schemaName = _schemaName;
            return schemaName;
        }

        public string GetTableName(){
            string tableName = _tableName;
            return tableName;
        }

        /// <summary>
        ///     Type of table.
        /// </summary>
        public string GetTableType(){
            string tableType = _tableType;
            return tableType;
        }

        /// <summary>
        ///     The properties of table.
        /// </summary>
        public string GetProperties(){
            string properties = _properties;
            return properties;
        }

        /// <summary>
        ///     The remark of table.
        /// </summary>
        public string GetRemark(){
            string remark = _remark;
            return remark;
        }

        public bool GetIsHidden(){
            bool valueContext = _isHidden;
            return valueContext;
        }

        /// <summary>
        ///     Extra information of table.
        /// </summary>
        public string GetExtraInfo(string infoName){
            string extraInfo = InfoUtilities.GetExtraInfo(_extraInfo, infoName);
            return extraInfo;
        }

        /// <summary>
        ///     List all valid extra information names of table.
        /// </summary>
        public string[] ListExtraInfoNames(){
            string[] infoNames = InfoUtilities.ListExtraInfoNames(_extraInfo);
            return infoNames;
        }

        public TableInfo Clone()
        {
            TableInfo item = new TableInfo(_catalogName, _schemaName,
                    _tableName, _tableType, _properties, _remark, _isHidden,
                    _extraInfo);
            return item;
        }

        /// <summary>
        /// Matches on catalog, schema and table name only, ignoring case; type, remark, hidden flag
        /// and extra info are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool valueContext;
            if (obj is TableInfo)
            {
                TableInfo item = (TableInfo)obj;
                valueContext = EqualIgnoreCase(GetCatalogName(), item.GetCatalogName())
                        && EqualIgnoreCase(GetSchemaName(), item.GetSchemaName())
                        && EqualIgnoreCase(GetTableName(), item.GetTableName());
            }
            else
            {
                valueContext = false;
            }
            return valueContext;
        }

        public override int GetHashCode()
        {
            return _tableName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_tableName);
        }

        /// <summary>
        /// Two nulls count as equal; a null and a non-null value never do.
        /// </summary>
        private bool EqualIgnoreCase(string str1, string str2)
        {
            bool valueContext;
            bool valueContext1 = str1 != null;
            if (!valueContext1)
            {
                valueContext = str2 == null;
            }
            else
            {
                valueContext = SqlFunctions.StringSlicer.t((str1), str2);
            }
            return valueContext;
        }
    }
    /// <summary>
    /// Carries the query and its columns, plus slots for the current row and for replacement
    /// columns and rows that handlers may fill in.
    /// </summary>
    public sealed class TransformEventArgs : EventArgs
    {
        public readonly SqlParser Query;
        public readonly ColumnInfo[] Columns;
        public TransformRow Row;
        public ColumnInfo[] TransformedColumns;
        public TransformRow[] TransformedRows;
        
        public TransformEventArgs(SqlParser query, ColumnInfo[] columns)
        {
            Query = query;
            Columns = columns;
        }
    }

    public sealed class TransformRow
    {
        public object[] Values;
        
        public TransformRow(object[] values)
        {
            Values = values;
        }
    }
}
