/*
 * Declares the internal contracts of the row and join execution layer. They cover row sources and
 * mapper lists, node sets and builders, join plans and stages, cursors, folding, and expression,
 * table and column comparison. It also adds an extended data access that puts plan-based execution
 * on top of IDataAccess. IDataAccessExtended.CreateJoinPlan returns an IJoinStage, which
 * ConfigurePage sets up against an IJoinPlan, and which yields rows as RecordList<IMapper>.
 * IJoinPlan.BuildParsers produces the SqlParser array for a table.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions
{
	/// <summary>
	/// The six WriteRecord overloads differ only by parameter list. Two take a byte array with
	/// name, type and value: one adds an offset and length, the other a bool.
	/// </summary>
	internal interface IRecordWriter2
	{
		void WriteRecord(byte[] data, string name, string type, string value, int offset, int length);
		void WriteRecord(byte[] data, string name, string type, string value, bool flag);
		void WriteRecord(string name, int index, string value, int length);
		void WriteRecord(int index, string value);
		void WriteRecord(string value);
		void WriteRecord(int index, string name, string value);
	}

	internal interface IDataSink
	{
		void AppendRow(int index, string value);
		void UpdateField(string catalog, int type, string role);
		void InsertField(int type, string schema);
		void RemoveRow(int index);
		void SetParameter(int type, string tableType);
		void BindName(string table, string name);
		void ApplyFilter(int index, string value, string op);
		void SetFlags(string tableName, bool[] columns);
		void ExecuteCommand(string tableName, string columnName, string commandText, string type, string orderWord, bool foreignKeys);
		void ExecuteCommand(byte[] data, string commandText, string type, string returnType, bool[] parameters);
		void LogMessage(string query);
		void AppendRow(int index);
		void ReportError(string connection, int type, string role);
		void ExecuteCommand(int index, long id, int depth, byte[] data);
	}

	/// <summary>
	/// AttachRows and DetachRows take an IMapper of rows, GetRows returns one, and GetRowCount and
	/// ClearRows act on the rows held.
	/// </summary>
	internal interface IRowSource
	{
		void AttachRows(IMapper rows);
		void DetachRows(IMapper rows);
		IMapper GetRows();
		int GetRowCount();
		void ClearRows();
	}

	internal interface StatementProcessor
	{
		void BindStatementMetadata(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metadata);
	}

	/// <summary>
	/// AreEquivalent compares two SqlExpression values, and Combine returns one SqlExpression for
	/// the pair.
	/// </summary>
	internal interface IExpressionMerger
	{
		bool AreEquivalent(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression right);
		EvdeFen.Sql.SqlExpression Combine(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression right);
	}

	internal interface ITableEquality
	{
		bool IsSameTable(EvdeFen.Sql.SqlTable left, EvdeFen.Sql.SqlTable right);
	}

	/// <summary>
	/// IsResolvable and ResolveColumn both take a SqlColumn; ResolveColumn returns a SqlExpression
	/// for it.
	/// </summary>
	internal interface IRewriteRule
	{
		EvdeFen.Sql.SqlExpression ResolveColumn(EvdeFen.Sql.SqlColumn column);
		bool IsResolvable(EvdeFen.Sql.SqlColumn column);
	}

	internal interface IColumnComparer
	{
		bool IsSameColumn(EvdeFen.Sql.SqlColumn left, EvdeFen.Sql.SqlColumn right);
	}

	internal interface LocalizedResourcesBase
	{
		string MapString(string key, string defaultValue);
	}

	/// <summary>
	/// QueryRows has two overloads: one takes a bool and returns bool, the other takes and returns
	/// a RecordList of IMapper rows. LinkPlan takes another IJoinStage, so stages can reference
	/// each other.
	/// </summary>
	internal interface IJoinStage
	{
		void SetPageWindow(int start, int end, int pageSize, int pageCount);
		CursorBase GetPageSource();
		int GetPageCount();
		void ConfigurePage(IJoinPlan plan, int index, EvdeFen.Sql.ColumnInfo[] columns);
		void SetLazyLoad(bool lazy);
		void LinkPlan(IJoinStage stage);
		bool QueryRows(bool flag);
		RecordList<IMapper> QueryRows(RecordList<IMapper> rows);
		RecordList<IMapper> GetAllRows();
		int GetTotalRows();
		EvdeFen.Sql.ColumnInfo[] GetColumnInfos();
		bool SetTrackChanges(bool track);
		bool HasNextPage();
		bool IsEmpty();
		void AddPageWatcher(EvdeFen.Sql.INextPageWatcher watcher);
		IMapper MergeRows(IMapper row);
		bool UseJoins(RecordList<EvdeFen.Sql.JoinType> joinTypes);
		string GetPlanText();
	}

	internal interface CursorBase
	{
		RecordList<IMapper> GetRowLists();
	}

	/// <summary>
	/// Fold passes an IMapper2 whose Transform receives this foldable and one item, so the mapper
	/// sees both the source and the element. Snapshot returns another IFoldable of the same item
	/// type.
	/// </summary>
	internal interface IFoldable<TItem>
	{
		void Fold<TResult>(IMapper2<TResult, TItem> mapper);
		IFoldable<TItem> Snapshot();
	}

	/// <summary>
	/// ExecuteWithPlan takes the same statement, parameters and behavior as
	/// IDataAccess.ExecuteQuery, plus a bool, a ValueCache and a SqlTable.
	/// </summary>
	internal interface IDataAccessExtended : EvdeFen.Sql.IDataAccess
	{
		IJoinStage CreateJoinPlan(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType);
		EvdeFen.Sql.IResultSet ExecuteWithPlan(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int behavior, bool flag, ValueCache cache, EvdeFen.Sql.SqlTable table);
		IDataSession GetExecutionContext();
		EvdeFen.Sql.IQueryEvaluation GetEvaluation();
		EvdeFen.Sql.IDataAccess GetDataAccess();
		void CloseStatement(EvdeFen.Sql.IDataStatement statement);
		ExecutionSettings GetParameterSet();
		EvdeFen.Sql.IDataStatement PrepareStatement(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SqlParser parser);
	}

	/// <summary>
	/// SelectNode takes an int and returns another IRangeNode, so range nodes can be walked by
	/// index.
	/// </summary>
	internal interface IRangeNode : ColumnDescriptor
	{
		IRangeNode SelectNode(int index);
		int GetIndex();
		bool IsIndexed();
	}

	/// <summary>
	/// Holds ISqlQueryNode entries and an int position. IJoinPlan.SetCache takes these keyed by
	/// string in an OrderedStore.
	/// </summary>
	internal interface QueryBlock
	{
		int GetPosition();
		void SetPosition(int position);
		void AddEntry(ISqlQueryNode entry);
		RecordList<ISqlQueryNode> GetEntries();
	}

	internal interface IMapper2<TResult, TItem>
	{
		TResult Transform(IFoldable<TItem> source, TItem item);
	}

	/// <summary>
	/// Through INodeBuilder it is itself a ColumnDescriptor, so a set can sit inside another node
	/// list or set.
	/// </summary>
	internal interface INodeSet : INodeBuilder, System.Collections.Generic.IList<ColumnDescriptor>, System.Collections.Generic.ICollection<ColumnDescriptor>, System.Collections.Generic.IEnumerable<ColumnDescriptor>, System.Collections.IEnumerable, ColumnDescriptor
	{
		bool IsEmptyNode();
		INodeSet WithFlag(bool flag);
	}

	/// <summary>
	/// An IChildNode that also exposes a SqlConditionNode and a SqlJoin.
	/// </summary>
	internal interface IJoinCondition : IChildNode, INode, IMatchable, ColumnDescriptor
	{
		EvdeFen.Sql.SqlConditionNode GetCondition();
		EvdeFen.Sql.SqlJoin GetJoin();
	}

	/// <summary>
	/// Initialize takes two bools, the table list, column lists keyed by string, the full column
	/// array and a depth. GetTables and SetTables are indexed by int. GetRequiredNodes,
	/// GetOptionalNodes and GetHiddenNodes return three separate INode lists.
	/// </summary>
	internal interface IJoinPlan
	{
		bool HasPending();
		RecordList<EvdeFen.Sql.SqlTable> GetTables(int index);
		RecordList<INode> GetRequiredNodes();
		RecordList<INode> GetOptionalNodes();
		RecordList<INode> GetHiddenNodes();
		int GetMaxDepth();
		ISqlStatementState GetColumnSet();
		RecordList<ISqlQueryNode> GetEntriesByKey(string key);
		void SetRange(int start, int end);
		ConditionPlan GetBatch(EvdeFen.Sql.SqlTable table, int index);
		EvdeFen.Sql.SqlParser[] BuildParsers(bool flag, EvdeFen.Sql.SqlTable table, IDataSession session);
		EvdeFen.Sql.QueryParameterCollection GetParameters(EvdeFen.Sql.SqlTable table);
		void SetTables(int index, RecordList<EvdeFen.Sql.SqlTable> tables);
		void SetStrict(bool strict);
		void ApplyOptions(ISqlStatementState state, ValueCache cache);
		void SetCache(OrderedStore<string, QueryBlock> store, bool flag);
		void Initialize(bool first, bool second, RecordList<EvdeFen.Sql.SqlTable> tables, TypedHashtable<string, RecordList<EvdeFen.Sql.ColumnInfo>> columnsByTable, EvdeFen.Sql.ColumnInfo[] columns, int depth);
		void SetLimit(int limit);
		int GetLimit();
		void SetOffset(int offset);
		int GetBatchSize();
		bool IsTableIncluded(EvdeFen.Sql.SqlTable table);
		ValueCache GetOptions();
		void AliasTable(EvdeFen.Sql.SqlTable table, string alias);
		bool IsJoinedTable(EvdeFen.Sql.SqlTable table);
		void SetColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns);
	}

	/// <summary>
	/// MergeWith returns an int. GetSize and GetAt sit beside the Count and indexer inherited from
	/// IList.
	/// </summary>
	internal interface INodeBuilder : System.Collections.Generic.IList<ColumnDescriptor>, System.Collections.Generic.ICollection<ColumnDescriptor>, System.Collections.Generic.IEnumerable<ColumnDescriptor>, System.Collections.IEnumerable, ColumnDescriptor
	{
		int GetSize();
		ColumnDescriptor GetAt(int index);
		void AddNode(ColumnDescriptor node);
		int MergeWith(INodeBuilder other);
	}
}
