/*
 * Adapts a property collection and an optional inner connection to the session, connection and
 * error-sink interfaces, so the data-access sessions that DataAccessFactory creates can read their
 * settings from it. Reads and writes both lower-case the property name, so lookups ignore case.
 * GetResultTypeMap and GetParameterTypeMap build their converters from these properties on the
 * first call and then cache them. A property added after that call does not change a converter
 * that is already built. Logging goes to the inner connection when one exists.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ConnectionWrapper : IDataSession, IDataConnection, IErrorSink
    {
        /// <summary>
        /// Source of the logger; may be null, and then GetLogger returns null.
        /// </summary>
        private IDataConnection innerConnection;
        /// <summary>
        /// Null until the first GetResultTypeMap call, which builds it; the same object is returned
        /// from then on.
        /// </summary>
        private DataValueConverter resultConverter;
        /// <summary>
        /// Null until the first GetParameterTypeMap call, which builds it; the same object is
        /// returned from then on.
        /// </summary>
        private DataValueConverter parameterConverter;
        /// <summary>
        /// The only constructor always replaces this initial collection with its argument. Entries
        /// added directly to the collection need lower-case names, because GetConnectionProperty
        /// lower-cases the name before the lookup. DataAccessFactory writes its keys in lower case.
        /// </summary>
        private ColumnCollection properties = new ColumnCollection();

        public ConnectionWrapper(ColumnCollection properties, IDataConnection innerConnection)
        {
            this.properties = properties;
            this.innerConnection = innerConnection;
        }

        /// <summary>
        /// No catalog is tracked, so callers get null.
        /// </summary>
        public string GetCatalogName()
        {
            return null;
        }

        /// <summary>
        /// No schema is tracked, so callers get null.
        /// </summary>
        public string GetSchemaName()
        {
            return null;
        }

        /// <summary>
        /// Returns a new list filled from properties.G(), with each item cast to string, so editing
        /// the list leaves the properties unchanged.
        /// </summary>
        public RecordList<string> ListConnectionPropertyNames()
        {
            RecordList<string> names = new RecordList<string>();
            IValueSource keys = properties.G();
            while (keys.YO())
            {
                names.Add((string)keys.Yi());
            }
            return names;
        }

        public IDataAccess GetDataAccess()
        {
            throw new Exception("Not implemented");
        }

        public IDataAccess GetMetadataAccess()
        {
            throw new Exception("Not implemented");
        }

        public QueryCacheManager GetSchemaProvider()
        {
            throw new Exception("Not implemented");
        }

        public ISqlDataSession GetQueryBuilder(bool create)
        {
            throw new Exception("Not implemented");
        }

        public IRecordFinder GetStatementCache()
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// The name is lower-cased first, so "UseGMTForDates" and "usegmtfordates" read the same
        /// entry. A null name throws from ToLower; GetBoolProperty and GetIntProperty catch that
        /// and return their default.
        /// </summary>
        public string GetConnectionProperty(string name)
        {
            return (string)properties.W(name.ToLower());
        }

        /// <summary>
        /// Adds the value only when the lower-cased name is absent, so an existing value is never
        /// overwritten and the first value set wins. Setting "Timeout" to 30 and then "timeout" to
        /// 60 leaves 30.
        /// </summary>
        public void SetConnectionProperty(string name, string value)
        {
            if (!properties.ContainsKey(name.ToLower()))
            {
                properties.o(name.ToLower(), value);
            }
        }

        public CatalogInfo[] GetCatalogs()
        {
            throw new Exception("Not implemented");
        }

        public SchemaInfo[] GetSchemas(string catalog)
        {
            throw new Exception("Not implemented");
        }

        public TableInfo[] GetTables(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }

        public TableInfo[] GetViews(string catalog, string schema, string view)
        {
            throw new Exception("Not implemented");
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            throw new Exception("Not implemented");
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            throw new Exception("Not implemented");
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// No database options are held, so this is always null.
        /// </summary>
        public object GetDbOption(DbOptions option)
        {
            return null;
        }

        /// <summary>
        /// The function is ignored and not stored.
        /// </summary>
        public void RegisterFunction(IFunction function)
        {
        }

        /// <summary>
        /// Always null; no resolver is offered.
        /// </summary>
        public IFunctionResolver GetFunctionResolver(SqlStatement statement)
        {
            return null;
        }

        public IQueryEvaluation GetQueryEvaluation()
        {
            throw new Exception("Not implemented");
        }

        public QueryResultState GetSqlDialect()
        {
            throw new Exception("Not implemented");
        }

        public FormulaEvaluationContext GetFormulaContext()
        {
            throw new Exception("Not implemented");
        }

        public IFormulaBuilder GetFormulaBuilder()
        {
            throw new Exception("Not implemented");
        }

        public object GetServiceObject(Type serviceType)
        {
            throw new Exception("Not implemented");
        }

        public void WriteLog(string message, int level, string category, string source)
        {
            throw new Exception("Not implemented");
        }

        public void ResetState()
        {
            throw new Exception("Not implemented");
        }

        public void SetSessionValue(string scope, string name, string value)
        {
            throw new Exception("Not implemented");
        }

        public TypedHashtable<string, ColumnInfoCollection> GetStatementSources(SqlStatement statement)
        {
            throw new Exception("Not implemented");
        }

        public ConnectionOptionsCache GetSqlOptions()
        {
            throw new Exception("Not implemented");
        }

        public uint GetTimeoutSeconds()
        {
            throw new Exception("Not implemented");
        }

        public DataConnection GetEvaluationEngine()
        {
            throw new Exception("Not implemented");
        }

        public void Reconnect()
        {
            throw new Exception("Not implemented");
        }

        public BulkRowsManager GetQueryCache()
        {
            throw new Exception("Not implemented");
        }

        public RecordList<string> GetSchemaNames(string catalog)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Null when no inner connection was given; otherwise the inner connection's logger.
        /// </summary>
        public ILogger GetLogger()
        {
            if (innerConnection == null)
            {
                return null;
            }
            return innerConnection.GetLogger();
        }

        /// <summary>
        /// The first call builds and caches the converter for values read from results; later calls
        /// return that same object even if properties change afterwards.
        /// </summary>
        public DataValueConverter GetResultTypeMap()
        {
            if (resultConverter == null)
            {
                resultConverter = DataValueConverter.Instance.Clone();
                resultConverter.SetUseGmtForDates(GetBoolProperty("UseGMTForDates", false));
                // The single convertdatetimetogmt property sets both the to-GMT and the from-GMT
                // flag of this converter.
                resultConverter.SetConvertToGmt(GetBoolProperty("convertdatetimetogmt", false));
                resultConverter.SetConvertFromGmt(GetBoolProperty("convertdatetimetogmt", false));
                // If getting or applying the current culture throws, the exception is swallowed
                // and setup goes on with the remaining options.
                try
                {
                    resultConverter.SetCulture(DataValueConverter.GetCurrentCulture("Current"));
                }
                catch (Exception)
                {
                }
                // When StringUtil.Xh is true for the value read, each format falls back to a fixed
                // pattern: date-time with milliseconds and offset, date only, or time with
                // milliseconds.
                string format = GetConnectionProperty("DateTimeStringFormat");
                if (StringUtil.Xh(format))
                {
                    format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                }
                resultConverter.SetDateTimeFormat(format);
                format = GetConnectionProperty("DateStringFormat");
                if (StringUtil.Xh(format))
                {
                    format = "yyyy-MM-dd";
                }
                resultConverter.SetDateFormat(format);
                format = GetConnectionProperty("TimeStringFormat");
                if (StringUtil.Xh(format))
                {
                    format = "HH:mm:ss.fff";
                }
                resultConverter.SetTimeFormat(format);
                // Results get no preferred date formats and an unspecified date kind. The
                // parameter converter uses Utc instead.
                resultConverter.SetPreferredDateFormats(new string[0]);
                resultConverter.SetDateKind(DataValueConverter.DateKind.Unspecified);
                resultConverter.SetBooleanAsBit(GetBoolProperty("BooleanAsBit", false));
            }
            return resultConverter;
        }

        /// <summary>
        /// Built once and cached like the result converter, but for values sent as parameters. Here
        /// ConvertToGmt comes from ReportsGMTTime, which defaults to true, and convertdatetimetogmt
        /// sets only ConvertFromGmt.
        /// </summary>
        public DataValueConverter GetParameterTypeMap()
        {
            if (parameterConverter == null)
            {
                parameterConverter = DataValueConverter.Instance.Clone();
                parameterConverter.SetUseGmtForDates(GetBoolProperty("UseGMTForDates", false));
                parameterConverter.SetConvertFromGmt(GetBoolProperty("convertdatetimetogmt", false));
                parameterConverter.SetConvertToGmt(GetBoolProperty("ReportsGMTTime", true));
                // Always passes a one-element array holding the PreferredDateFormats property as
                // read, whether or not that property is set.
                parameterConverter.SetPreferredDateFormats(new string[] { GetConnectionProperty("PreferredDateFormats") });
                // SourceDatetimeStringFormat becomes the date-time format when StringUtil.Xh is
                // false for it; otherwise the format is an empty string. The date format below is
                // fixed and ignores DateStringFormat.
                if (!StringUtil.Xh(GetConnectionProperty("SourceDatetimeStringFormat")))
                {
                    parameterConverter.SetDateTimeFormat(GetConnectionProperty("SourceDatetimeStringFormat"));
                }
                else
                {
                    parameterConverter.SetDateTimeFormat("");
                }
                parameterConverter.SetDateFormat("yyyy-MM-dd");
                parameterConverter.SetReplaceInvalidDates(GetBoolProperty("replaceinvaliddateswithnull", false));
                parameterConverter.SetReplaceInvalidTypesWithNull(GetBoolProperty("ReplaceInvalidTypesWithNull", false));
                parameterConverter.SetDateKind(DataValueConverter.DateKind.Utc);
                // The scale is 3 when defaulttimestampscale is absent or cannot be read.
                parameterConverter.SetTimestampScale(GetIntProperty("defaulttimestampscale", 3));
                parameterConverter.SetEmptyDateValue(StringUtil.sR(GetConnectionProperty("EmptyDateValue"), null));
            }
            return parameterConverter;
        }

        /// <summary>
        /// Converts the property text with StringUtil.su. Any exception returns defaultValue,
        /// including a null name or a stored value that is not a string and so fails the cast.
        /// </summary>
        public bool GetBoolProperty(string name, bool defaultValue)
        {
            try
            {
                return StringUtil.su(GetConnectionProperty(name), defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Works like GetBoolProperty for integers: any exception from the lookup or from
        /// StringUtil.sv returns defaultValue.
        /// </summary>
        public int GetIntProperty(string name, int defaultValue)
        {
            try
            {
                return StringUtil.sv(GetConnectionProperty(name), defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public object GetDbOptionValue(DbOptions option)
        {
            throw new Exception("Not implemented");
        }

        public string GetStringOption(DbOptions option, string defaultValue)
        {
            throw new Exception("Not implemented");
        }

        public string[] GetStringArrayOption(DbOptions option, string[] defaultValue)
        {
            throw new Exception("Not implemented");
        }

        public bool GetBoolOption(DbOptions option, bool defaultValue)
        {
            throw new Exception("Not implemented");
        }

        public int GetIntOption(DbOptions option, int defaultValue)
        {
            throw new Exception("Not implemented");
        }

        public bool IsConnectionPropertySupported(string name)
        {
            throw new Exception("Not implemented");
        }

        public string GetSourceName()
        {
            throw new Exception("Not implemented");
        }

        public SourceDataTimeFormats GetSourceDateTimeFormats()
        {
            throw new Exception("Not implemented");
        }

        public void SetIntProperty(string name, int value)
        {
            throw new Exception("Not implemented");
        }

        public void HandleError(Exception error, int code)
        {
            throw new Exception("Not implemented");
        }
    }
}
