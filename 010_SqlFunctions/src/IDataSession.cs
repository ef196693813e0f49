/*
 * Data session contract that joins IDataConnection and IErrorSink. It adds data and metadata
 * access, caches, type maps, dialect, formula support, option lookups, logging, session values and
 * reconnection. Each typed property or option getter takes a default value as its second argument.
 * Property getters are keyed by string name, while option getters are keyed by DbOptions.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal interface IDataSession : IDataConnection, IErrorSink
    {
        IDataAccess GetDataAccess();

        IDataAccess GetMetadataAccess();

        QueryCacheManager GetSchemaProvider();

        ISqlDataSession GetQueryBuilder(bool create);

        IRecordFinder GetStatementCache();

        string GetConnectionProperty(string name);

        bool GetBoolProperty(string name, bool defaultValue);

        int GetIntProperty(string name, int defaultValue);

        /// <summary>
        /// Returns an untyped object; the typed getters below take the same DbOptions key plus a
        /// default.
        /// </summary>
        object GetDbOptionValue(DbOptions option);

        string GetStringOption(DbOptions option, string defaultValue);

        string[] GetStringArrayOption(DbOptions option, string[] defaultValue);

        bool GetBoolOption(DbOptions option, bool defaultValue);

        int GetIntOption(DbOptions option, int defaultValue);

        bool IsConnectionPropertySupported(string name);

        string GetSourceName();

        SourceDataTimeFormats GetSourceDateTimeFormats();

        /// <summary>
        /// Results and parameters each have their own DataValueConverter getter.
        /// </summary>
        DataValueConverter GetResultTypeMap();

        DataValueConverter GetParameterTypeMap();

        /// <summary>
        /// Function resolution is asked for per statement, so the SqlStatement is passed in.
        /// </summary>
        IFunctionResolver GetFunctionResolver(SqlStatement statement);

        IQueryEvaluation GetQueryEvaluation();

        QueryResultState GetSqlDialect();

        FormulaEvaluationContext GetFormulaContext();

        IFormulaBuilder GetFormulaBuilder();

        object GetServiceObject(Type serviceType);

        void WriteLog(string module, int level, string message, string detail);

        void ResetState();

        void SetSessionValue(string scope, string name, string value);

        TypedHashtable<string, ColumnInfoCollection> GetStatementSources(SqlStatement statement);

        ConnectionOptionsCache GetSqlOptions();

        /// <summary>
        /// The timeout is a uint, so it can never be negative.
        /// </summary>
        uint GetTimeoutSeconds();

        DataConnection GetEvaluationEngine();

        void Reconnect();

        BulkRowsManager GetQueryCache();

        RecordList<string> GetSchemaNames(string catalog);
    }
}
