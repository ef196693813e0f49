/*
 * Declares the public contracts between the SQL layer and a data source. They cover connections
 * and pools, metadata and statements, paged result sets, formulas and function resolution, query
 * evaluation, value conversion and logging. The signatures chain as follows:
 * IDataAccess.CreateStatement turns an SQLQuery into an IDataStatement, and PrepareQuery and
 * ExecuteQuery take that statement. ExecuteQuery returns an IResultSet, which is read with Next
 * and GetValue. IDataAccess.GetNext returns another IDataAccess, so implementations can be linked
 * one after another.
 */
using System.Collections.Generic;
namespace EvdeFen.Sql
{
	/// <summary>
	/// ExecuteBatch returns an int array. Per-entry results are read by int index through
	/// GetBatchAffectedRows and GetBatchError, and GetBatchCount gives the number of entries.
	/// </summary>
	public interface IBatchOperationMgr
	{
		void AddBatch(SqlParser query);
		void AddBatch(SqlParser query, QueryParameterCollection parameters);
		void ClearBatch();
		int[] ExecuteBatch();
		int GetBatchAffectedRows(int index);
		System.Exception GetBatchError(int index);
		int GetBatchCount();
	}

	/// <summary>
	/// Acquire takes an edition and a connection string, with an optional property collection.
	/// Connections are returned through ReleaseConn. ClearPool targets one connection string, while
	/// ClearAll takes no argument.
	/// </summary>
	public interface IConnectionPool
	{
		IDataConnection Acquire(string edition, string connectionString);
		IDataConnection Acquire(string edition, string connectionString, SqlFunctions.ColumnCollection properties);
		void ReleaseConn(IDataConnection conn);
		void ClearPool(string connectionString);
		void ClearAll();
	}

	/// <summary>
	/// ConvertTo takes an int data type code and a scale, the same pair
	/// IValueConverter.GetValueAsObject accepts.
	/// </summary>
	public interface IConvertibleObject
	{
		object ConvertTo(int dataType, int scale);
	}

	/// <summary>
	/// Metadata lookups take catalog, schema and name strings and return arrays. For execution, the
	/// IDataStatement from CreateStatement is passed to PrepareQuery or ExecuteQuery, and
	/// CancelQuery takes that same statement.
	/// </summary>
	public interface IDataAccess
	{
		IDataAccess GetNext();
		int GetIsolationLevel();
		bool GetAutoCommit();
		CatalogInfo[] GetCatalogs();
		SchemaInfo[] GetSchemas(string catalog);
		TableInfo[] GetTables(string catalog, string schema, string table, string[] types);
		ColumnInfo[] GetColumns(string catalog, string schema, string table);
		ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType);
		IndexInfo[] GetIndexes(string catalog, string schema, string table);
		SpInfo[] GetProcedures(string catalog, string schema, string procedure);
		SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
		IDataStatement CreateStatement(SQLQuery query);
		PreparedResult PrepareQuery(IDataStatement statement);
		IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection commandParameters, int behavior);
		void TestConnection();
		void Connect();
		void Disconnect();
		void Reset();
		void SetAutoCommit(bool commitOption);
		void BeginTransaction();
		void CommitTransaction();
		void RollbackTransaction();
		void SetIsolationLevel(int level);
		void CancelQuery(IDataStatement statement);
	}

	/// <summary>
	/// Connection-level view covering properties by name, metadata lookups, option values keyed by
	/// DbOptions, function registration, and an IFunctionResolver obtained for a given
	/// SqlStatement.
	/// </summary>
	public interface IDataConnection
	{
		string GetCatalogName();
		string GetSchemaName();
		SqlFunctions.RecordList<string> ListConnectionPropertyNames();
		string GetConnectionProperty(string name);
		void SetConnectionProperty(string name, string value);
		CatalogInfo[] GetCatalogs();
		SchemaInfo[] GetSchemas(string catalog);
		TableInfo[] GetTables(string catalog, string schema, string table);
		TableInfo[] GetViews(string catalog, string schema, string view);
		ColumnInfo[] GetColumns(string catalog, string schema, string table);
		SpInfo[] GetProcedures(string catalog, string schema, string procedure);
		SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
		/// <summary>
		/// Returns object, so callers cast to whatever type the requested option holds.
		/// </summary>
		object GetDbOption(DbOptions option);
		void RegisterFunction(IFunction function);
		IFunctionResolver GetFunctionResolver(SqlStatement statement);
		ILogger GetLogger();
	}

	public interface IDataMetadata
	{
		ColumnInfo[] GetTableMetadata(string catalog, string schema, string table);
	}

	public interface IDataStatement
	{
		IDataConnection GetConnection();
		string GetUserStatementId();
		SQLQuery GetQuery();
		void SetQuery(SQLQuery query);
		void Close();
	}

	public interface IDataTypeExtension
	{
		DataTypeInfo[] GetSupportedDataTypes();
		string GetDataTypeName(ColumnInfo info);
		bool CanConvertTo(ColumnInfo info, int type);
		object ConvertTo(object orgValue, ColumnInfo info, int dataType);
	}

	public interface IExtraInfo
	{
		string GetExtraInfo(string infoName);
		string[] ListExtraInfoNames();
	}

	/// <summary>
	/// Evaluate receives both a FormulaEvaluationContext and the IResultSet. Instances come from
	/// IFormulaBuilder.Build, which starts from a SqlExpression.
	/// </summary>
	public interface IFormula
	{
		object Evaluate(FormulaEvaluationContext ctx, IResultSet rs);
		ResultDataType GetResultDataType(FormulaEvaluationContext ctx);
		IFunction GetFunction(FormulaEvaluationContext ctx);
		bool ResultIsConstant();
	}

	public interface IFormulaBuilder
	{
		IFormula Build(SqlExpression expr);
	}

	/// <summary>
	/// Offers two bindings: a ColumnInfo from GetDynamicBinding and a SqlValue from
	/// GetStaticBinding.
	/// </summary>
	public interface IFunctionArg
	{
		ColumnInfo GetDynamicBinding();
		SqlValue GetStaticBinding();
	}

	/// <summary>
	/// Lookup searches by name with an int search option and a string behavior setting.
	/// ResolveFunction starts from a SqlFormulaColumn instead.
	/// </summary>
	public interface IFunctionResolver
	{
		IFunction ResolveFunction(SqlFormulaColumn formula);
		IFunction Lookup(string name, int searchOption, string resolvesFunctionBehavior);
		void Register(IFunction function);
		bool IsServerSideFunction(SqlTable table, SqlFormulaColumn formula);
	}

	/// <summary>
	/// The message can be given as a string, a whole byte array, a byte slice set by offset and
	/// length, or a format with string arguments. Each form also has an overload that adds module
	/// and subModule. LogException takes the exception itself.
	/// </summary>
	public interface ILogger
	{
		void Log(int logLevel, string code, string message);
		void Log(int logLevel, string code, string message, string module, string subModule);
		void Log(int logLevel, string code, byte[] message);
		void Log(int logLevel, string code, byte[] message, string module, string subModule);
		void Log(int logLevel, string code, byte[] message, int offset, int length);
		void Log(int logLevel, string code, byte[] message, int offset, int length, string module, string subModule);
		void Log(int logLevel, string code, string format, string[] args);
		void Log(int logLevel, string code, string format, string[] args, string module, string subModule);
		void LogException(int verbosity, string code, System.Exception ex);
	}

	public interface IMultipleResultSet
	{
		bool NextResult();
		bool IsSPResult();
	}

	/// <summary>
	/// Registered through IResultSet.AddNextPageWatcher and IJoinStage.AddPageWatcher.
	/// </summary>
	public interface INextPageWatcher
	{
		void OnNextPage(object sender);
		void OnPageEnd(PageInfo nextPage);
	}

	/// <summary>
	/// Position inside the current page with SetIndexWithinPage, move between pages with
	/// MoveToFirstPage and NextPage, and check IsPagingSupport. All of these return bool.
	/// </summary>
	public interface IPageResult
	{
		bool SetIndexWithinPage(int idx);
		int GetRowsInPage();
		void SetCacheSize(int size);
		int GetCacheSize();
		bool MoveToFirstPage();
		bool NextPage();
		bool IsPagingSupport();
	}

	public interface IProviderOptionsExtension
	{
		void Initialize();
		IDataConnection GetDataConnection();
		object GetConfig(DbOptions dboption);
	}

	/// <summary>
	/// CanExecute and CanExecuteCUD both return an IQueryEvaluationResult. Its GetResultInfo gives
	/// Complete, None or Partial, and its GetExecutableQuery gives an SQLQuery.
	/// </summary>
	public interface IQueryEvaluation
	{
		IQueryEvaluationResult CanExecute(SQLQuery query);
		IQueryEvaluationResult CanExecuteCUD(SQLQuery query);
		IDataConnection GetConnection();
		void SetConnection(IDataConnection connection);
	}

	/// <summary>
	/// Unsupported operations are grouped by OperationRank, each key mapping to a RecordList of
	/// objects.
	/// </summary>
	public interface IQueryEvaluationResult
	{
		ResultInfo GetResultInfo();
		SQLQuery GetExecutableQuery();
		SqlFunctions.RecordList<object> GetUnsupportedElements();
		SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.RecordList<object>> GetUnsupportedOperations();
		SqlFunctions.TypedHashtable<object, object> GetExecutionTips();
	}

	public interface IRelationalDataAccess
	{
		IResultSet GetRelationalCatalogs(string catalogName);
		IResultSet GetRelationalUsers(string userName);
	}

	/// <summary>
	/// Cursor movement uses Previous, Next and Absolute, each returning bool. GetValue reads by
	/// column index, optionally with an int data type code for conversion.
	/// </summary>
	public interface IResultSet
	{
		bool Previous();
		bool Next();
		bool Absolute(int row);
		void Close();
		ColumnInfo[] GetMetadata();
		object GetValue(int colIndex);
		object GetValue(int colIndex, int dataType);
		int GetColumnCount();
		int GetRowsAffected();
		void AddNextPageWatcher(INextPageWatcher watcher);
	}

	public interface ISPResultSet
	{
		SpParameterInfo[] GetOutputParameters();
		object GetOutputValue(string parameterName, int dataType);
		object GetReturnValue(int dataType);
	}

	public interface ISqlCloneable
	{
		object Clone();
	}

	/// <summary>
	/// Visitor entry point. ISqlElementComparable below restricts its type argument to
	/// implementations of this interface.
	/// </summary>
	public interface ISqlElement
	{
		void Accept(ISqlQueryVisitor visitor);
	}

	public interface ISqlElementComparable<T> where T : ISqlElement
	{
		int CompareTo(T o);
	}

	public interface ISqlExprEvaluator
	{
		SqlValue Evaluate(SqlExpression expr);
	}

	public interface ISupportConnection
	{
		void SetConnection(IDataConnection conn);
		IDataConnection GetConnection();
	}

	/// <summary>
	/// Each method takes a SqlTable together with the TablePartType of that table part.
	/// </summary>
	public interface ITableMatch
	{
		SqlTable Create(SqlTable t, TablePartType type);
		bool Accept(SqlTable t, TablePartType type);
		bool Unwind(SqlTable t, TablePartType type);
	}

	public interface ITableTypeExtension
	{
		string[] GetTableTypes();
		string[] GetViewTypes();
	}

	/// <summary>
	/// Compare takes two object operands and a ComparisonType and returns bool.
	/// </summary>
	public interface IValueComparer
	{
		bool Compare(object left, object right, ComparisonType comparison);
	}

	/// <summary>
	/// Each typed getter takes a second argument of its own return type, named nullVal or
	/// nullValue. GetValueAsObject also takes a data type code and scale.
	/// </summary>
	public interface IValueConverter
	{
		string GetValueAsString(object objVal, string nullValue);
		long GetValueAsLong(object objVal, long nullVal);
		int GetValueAsInt(object objVal, int nullVal);
		short GetValueAsShort(object objVal, short nullVal);
		byte GetValueAsByte(object objVal, byte nullVal);
		bool GetValueAsBoolean(object objVal, bool nullVal);
		double GetValueAsDouble(object objVal, double nullVal);
		float GetValueAsFloat(object objVal, float nullVal);
		decimal GetValueAsDecimal(object objVal, decimal nullVal);
		SqlFunctions.FlexibleDateTime GetValueAsMIRORELDateTime(object objVal, SqlFunctions.FlexibleDateTime nullVal);
		object GetValueAsObject(object objVal, int dataType, int scale, object nullValue);
	}

	public interface IWarningsSupport
	{
		List<SQLWarning> GetWarnings();
		void ClearWarnings();
	}
}
