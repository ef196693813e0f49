/*
 * Supplies formula evaluation with services from one IDbSession: converters and a comparer built
 * from the session's formatters, column metadata looked up by alias, and function resolution
 * against the table and columns it was created for. The base row state is extended so that
 * resettable values are cleared before they are dropped. A RowCounter attached later through
 * SetRowCounter feeds GetRowCount.
 */
using System;

namespace MongoDbProvider {
internal class ColumnEvaluationContext : EvdeFen.Sql.FormulaEvaluationContext
{
	private IDbSession connection;
	private EvdeFen.Sql.SqlTable table;
	private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
	private EvdeFen.Sql.ColumnInfo[] info;
	private ValueComparer comparer;
	private ValueConverter2 converter;
	private ValueConverter2 clientConverter;
	private string source_resolvesFunctions;
	private RowCounter emulator = null;

	public ColumnEvaluationContext(IDbSession connection, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.ColumnInfo[] info)
	{
		this.connection = connection;
		this.table = table;
		this.columns = columns;
		this.info = info;
		// The comparer and the converter use the secondary formatter, while the client converter
		// uses the primary one; all three are created once here and reused for every call.
		this.comparer = new ValueComparer(connection.GetSecondaryFormatter());
		this.converter = new ValueConverter2(connection.GetSecondaryFormatter());
		this.clientConverter = new ValueConverter2(connection.GetPrimaryFormatter());
		// Kept as a string that SetOption can replace; each GetFunction call passes whatever value
		// is current at that moment.
		this.source_resolvesFunctions = (string) connection.GetDbOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions);
		this._acceptSourceDateTimeString = connection.GetBoolProperty("AcceptDateTimeStringFromSource", false);
	}

	public void SetOption(EvdeFen.Sql.DbOptions option, object value)
	{
		if (EvdeFen.Sql.DbOptions.SourceResolvesFunctions == option) {
			source_resolvesFunctions = (string)value;
		}
	}

	/// <summary>
	/// Returns -1 until SetRowCounter supplies a counter, and the counter's hr() result after that.
	/// </summary>
	public int GetRowCount()
	{
		int c;
		if (this.emulator != null) {
			c = this.emulator.hr();
		}
		else {
			c = -1;
		}
		return c;
	}

	public override void ClearRowState()
	{
		if (_rowStates != null) {
			// Values implementing IResettable get ClearTokens before base.ClearRowState empties
			// the map, because after that they can no longer be reached; an exception from one
			// value is swallowed so the remaining values are still reset.
			foreach (object obj in _rowStates.Values) {
				if (obj is IResettable) {
					try {
						((IResettable) obj).ClearTokens();
					} catch (Exception) {}
				}
			}
		}
		base.ClearRowState();
	}

	public override EvdeFen.Sql.IDataConnection GetConnection()
	{
		EvdeFen.Sql.IDataConnection a = connection;
		return a;
	}

	public override EvdeFen.Sql.IValueConverter GetConverter()
	{
		EvdeFen.Sql.IValueConverter a = converter;
		return a;
	}

	public override EvdeFen.Sql.IValueConverter GetClientConverter()
	{
		EvdeFen.Sql.IValueConverter a = clientConverter;
		return a;
	}

	public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn a)
	{
		if (info != null) {
			string alias = a.GetAlias();
			// Linear scan comparing the column's alias with StringUtil.eq. The first matching
			// entry wins, and null is returned when info is null or nothing matches.
			for (int i = 0; i < info.Length; i += 1) {
				EvdeFen.Sql.ColumnInfo b = info[i];
				if (StringUtil.eq(alias, b.GetColumnAlias())) {
					return b;
				}
			}
		}
		EvdeFen.Sql.ColumnInfo metadata = null;
		return metadata;
	}

	public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn a)
	{
		// Resolves afresh on every call and creates a new query evaluation from the session each
		// time.
		EvdeFen.Sql.IFunction a2 = SqlFunctionResolver.ResolveFormulaFunction((SqlFunctionResolver)connection.GetFunctionResolver(null), connection.CreateQueryEvaluation(), table, columns, a, source_resolvesFunctions);
		return a2;
	}

	/// <summary>
	/// Gets the current AcceptSourceDateTimeString user setting. This is used when
	/// evaluating functions that need to match the source's semantics (for
	/// example, the EXTRACT function). This can be changed during the session.
	/// </summary>
	public override bool GetAcceptSourceDateTimeString()
	{
		bool result = _acceptSourceDateTimeString;
		return result;
	}

	public override EvdeFen.Sql.IValueComparer GetComparer()
	{
		EvdeFen.Sql.IValueComparer a = comparer;
		return a;
	}

	internal void SetRowCounter(RowCounter counter)
	{
		this.emulator = counter;
	}
}
}
