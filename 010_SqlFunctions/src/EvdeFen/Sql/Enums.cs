/*
 * Declares the shared enumerations for SQL parsing and execution: clause kinds, comparison and
 * join types, provider options, normalization steps, token kinds, union and window frame settings.
 * None of these enums gives its members explicit values. Each member's number is therefore its
 * position from zero, and default(T) is always the first member. Adding or reordering members
 * shifts the value of every member after it.
 */
namespace EvdeFen.Sql
{
	/// <summary>
	/// NONE is 0, so an unassigned field of this type reads as NONE; NESTED_QUERY is 7.
	/// </summary>
	public enum CLAUSE_TYPE
	{
		NONE,
		COLUMNS,
		TABLE,
		CRITERIA,
		GROUPBY,
		HAVING,
		ORDERBY,
		NESTED_QUERY
	}

	/// <summary>
	/// Passed to IValueComparer.Compare to choose the comparison. NONE is 0 and is the default;
	/// CUSTOM is 14, the last member.
	/// </summary>
	public enum ComparisonType
	{
		NONE,
		EQUAL,
		BIGGER_EQUAL,
		BIGGER,
		SMALLER_EQUAL,
		SMALLER,
		NOT_EQUAL,
		IS_NOT,
		IS,
		FALSE,
		LIKE,
		IN,
		NOT_IN,
		CONTAINS,
		CUSTOM
	}

	/// <summary>
	/// Keys read through IDataConnection.GetDbOption and IProviderOptionsExtension.GetConfig. Both
	/// return object, so the type of each option's value is decided by the implementer, not by this
	/// enum. Numbering is positional: ADOOpsFullColumnNameForJoins is 0. The member
	/// NormalizationOptions is a DbOptions value and is distinct from the NormalizationOptions enum
	/// declared below.
	/// </summary>
	public enum DbOptions
	{
		ADOOpsFullColumnNameForJoins,
		ADOOpsTableAliasAsPrefix,
		AllowDateLiterals,
		AllowListExtraColumns,
		AllowMultipleSchemas,
		AllowUpdatesWithoutKey,
		AllowUpdateKeys,
		AllowNormalizeSQL,
		AllowEvaluateCriteria,
		AllowScalarFunctions,
		AltQueryProcessor,
		BatchOperationMode,
		BinaryDataFormat,
		BinaryDataOperation,
		CacheKeyProperties,
		CacheMetadataSchemas,
		CacheMetadataTables,
		CacheMetadataTableColumns,
		CacheMetadataProcedures,
		CacheMetadataProcedureParameters,
		CacheMetadataIndex,
		CaseSensitive,
		CatalogProperty,
		ClusterManager,
		CultureName,
		CustomizedProviderFunctionFilter,
		CustomizedSysCatalogs,
		CustomizedSysTableColumns,
		CustomizedSysViewColumns,
		CustomizedSysTables,
		CustomizedSysViews,
		CustomizedTableTypeExtension,
		CustomizedCapabilities,
		CustomTokenStores,
		CheckCacheUseParentId,
		ClientPagingMode,
		CreateSchemaProcedures,
		CriteriaDateFilter,
		DataTypeExtensionClass,
		DataContextChain,
		DefaultCatalog,
		Dialect,
		DisableAutoCommitInBatch,
		DisableEngineOptimization,
		EnableEFAdvancedQuery,
		ExpandAsteriskColumn,
		ExternalBulkInfoColumns,
		ExpandCatalogSchemas,
		FixedPageSize,
		FlexibleSchema,
		FunctionResolverExtension,
		HasDynamicProperty,
		HasEmbeddedOAuthToken,
		IdentifierCloseQuote,
		IdentifierOpenQuote,
		IdentifierPattern,
		IsBulkModeSupport,
		JdbcDbUrlPattern,
		KeyProperties,
		MaxCachePageCount,
		MaximumRequestRetries,
		MaxKeyColumnSize,
		MergeAlways,
		NewGeneralEvaluation,
		NormalizationOptions,
		NumericFunctions,
		OptimizationEtc,
		PageSizeValueSource,
		ParallelLevel,
		ParallelPageProviderQueueSize,
		ParameterNameMaxLength,
		ParseSql,
		PersistingInternalTables,
		PreferredCacheOptions,
		PreferredDateFormats,
		ProviderOptionsExtensionClass,
		PseudoColumns,
		PseudoFunctions,
		PagingMode,
		PageBufferMaxPages,
		QueryEvaluation,
		QueryFullMetadata,
		QueryPassthroughAlternativeName,
		QuerySlicer,
		ReplicateQueryIndividualRecords,
		ReplicationGetDeletedBuffer,
		ReplicationMaxDateQuery,
		ReplicationMaxFunction,
		ReplicationMinDateQuery,
		ReplicationMinFunction,
		ReplicationStartDate,
		ReplicationSkipGetDeleted,
		ReplicationSupportDeleted,
		ReplicationTimeCheckColumns,
		IgnoreIntervalsOnInitialReplicate,
		ReplicationReplaceInvalidDatesWithNull,
		ReplicationSkipTables,
		ReportsGMTTime,
		RequiresInputArgs,
		RetryWaitTime,
		MIRORELKnownOperations,
		ResultsIncludeSchema,
		SchemaProperty,
		ServerSideFunctions,
		SortProcedures,
		SortTables,
		SourceDatetimeStringFormat,
		SourceDateStringFormat,
		SourceTimeStringFormat,
		SourceResolvesAliases,
		SourceResolvesBatchSize,
		SourceResolvesConstantColumns,
		SourceResolvesFunctions,
		SQLDialectCustomCompareOp,
		SQLCapabilityCriteria,
		SSISSourceDefineClass,
		StringFunctions,
		SupportsAccessMultipleIdSelect,
		SupportsDateLiterals,
		SupportsDataStorage,
		SupportDeleteAll,
		SupportNoTableQuery,
		SupportPreparedQuerySchema,
		SupportSchemaOnlyQuery,
		SupportsMultipleCatalogs,
		SupportsMultipleSchemas,
		SupportsOnlyCatalogOrSchema,
		SupportTransaction,
		SupportsMetadataTableExactFilter,
		SupportIndexInProvider,
		SystemFunctions,
		TestConnectionOp,
		TimeDateFunctions,
		UseConnectionPooling,
		UseGMTForDates,
		UseInternalName,
		UseICoreConnectionInProvider,
		UseMappedInput,
		UseNewHttpApi,
		UseNewResultSetPolicy,
		UseOAuth,
		UseSSL,
		UseVectorItemsInBatch,
		UseNewBatch,
		ValidateInsertColumns,
		VerifyQueryTableQualifier,
		XAuthProperties,
		HttpInBufferSize,
		SQLKeywords
	}

	/// <summary>
	/// NONE is the last member (9), not the first, so default(JoinType) is LEFT. A field meant to
	/// hold "no join" must be set to NONE explicitly.
	/// </summary>
	public enum JoinType
	{
		LEFT,
		RIGHT,
		FULL,
		INNER,
		CROSS,
		NATURAL,
		COMMA,
		LEFT_SEMI,
		LEFT_ANTI,
		NONE
	}

	/// <summary>
	/// Positional values run from ImplicitCommaJoin = 0 to ReplaceAliasInGroupBy = 32, which is 33
	/// members.
	/// </summary>
	public enum NormalizationOptions
	{
		ImplicitCommaJoin,
		ImplicitNaturalJoin,
		ImplicitCrossJoin,
		ImplicitInnerJoin,
		TableExprWithQuery,
		CriteriaWithSubQuery,
		CriteriaWithNot,
		Criteria,
		ResolveTableAlias,
		FixUniqueAlias,
		UniqueAlias,
		CriteriaInJoin,
		OperationExpression,
		AppendNestedQueryTableName,
		RightJoin,
		MinimizeCriteria,
		ConstantColumn,
		FormulaAlias,
		NestedJoin,
		Distinct,
		Count_Distinct,
		PredictTrue,
		EquiInnerJoin,
		SemiAntiJoinIN,
		SemiAntiJoinEXISTS,
		FunctionSubstitute,
		RemoveDistinctIfColumnUnique,
		StrExprOrderBy,
		WrapSubExpr,
		ConcatFlatten,
		ExpandAsterisk,
		AnonymousAlias,
		ReplaceAliasInGroupBy
	}

	/// <summary>
	/// Used as the key type of the map returned by IQueryEvaluationResult.GetUnsupportedOperations.
	/// None is 0 and Full is 11.
	/// </summary>
	public enum OperationRank
	{
		None,
		Where,
		Join,
		Grouping,
		Having,
		OrderBy,
		Limit,
		Offset,
		SubSelect,
		Union,
		SelectListItem,
		Full
	}

	/// <summary>
	/// Complete is 0, so default(ResultInfo) is Complete rather than None.
	/// IQueryEvaluationResult.GetResultInfo returns this type.
	/// </summary>
	public enum ResultInfo
	{
		Complete,
		None,
		Partial
	}

	/// <summary>
	/// Asc is 0 and therefore the default.
	/// </summary>
	public enum SortOrder
	{
		Asc,
		Desc
	}

	public enum SqlAlterOptions
	{
		ADD_COLUMN,
		ALTER_COLUMN,
		DROP_COLUMN,
		RENAME_COLUMN,
		RENAME_TABLE,
		ADD_FOREIGN_KEY,
		DROP_CONSTRAINT,
		ADD_CONSTRAINT
	}

	/// <summary>
	/// Ordered from YEAR (0) down to MICROSECOND (6).
	/// </summary>
	public enum SqlIntervalFieldTypes
	{
		YEAR,
		MONTH,
		DAY,
		HOUR,
		MINUTE,
		SECOND,
		MICROSECOND
	}

	/// <summary>
	/// Unknown is 0, so an unset operator is neither And nor Or.
	/// </summary>
	public enum SqlLogicalOperator
	{
		Unknown,
		And,
		Or
	}

	public enum SqlMergeOpType
	{
		MERGE_UPDATE,
		MERGE_INSERT,
		MERGE_DELETE
	}

	public enum SqlOperationType
	{
		CONCAT,
		PLUS,
		MINUS,
		MULTIPLY,
		DIVIDE,
		MODULUS,
		BitwiseAND
	}

	/// <summary>
	/// UNKNOWN (0) and NULL (1) are separate members, so the default is UNKNOWN, not NULL.
	/// </summary>
	public enum SqlValueType
	{
		UNKNOWN,
		NULL,
		STRING,
		BOOLEAN,
		NUMBER,
		DATETIME,
		BINARY
	}

	public enum TableConstraintType
	{
		UNIQUE,
		PRIMARY_KEY,
		FOREIGN_KEY,
		CHECK
	}

	public enum TablePartType
	{
		NestedJoin,
		NestedQuery,
		SimpleTable,
		JoinPart,
		CrossApply
	}

	public enum TokenKind
	{
		Identifier,
		Keyword,
		Parameter,
		Str,
		UnquotedStr,
		Number,
		Bool,
		Operator,
		Comment,
		Open,
		Close,
		Dot,
		Null,
		ESCInitiator,
		ESCTerminator,
		Reference
	}

	public enum UnionType
	{
		UNION,
		UNION_ALL,
		EXCEPT,
		INTERSECT
	}

	public enum WinFrameOptionType
	{
		UNBOUNDED_PRECEDING,
		UNBOUNDED_FOLLOWING,
		CURRENT_ROW,
		PRECEDING,
		FOLLOWING
	}

	public enum WinFrameType
	{
		ROWS,
		RANGE
	}
}
