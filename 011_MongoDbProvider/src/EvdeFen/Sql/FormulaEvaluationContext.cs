namespace EvdeFen.Sql {
/// <summary>
/// This class is used during the evaluation of SQL formulas on each virtual
/// row. It represents the context of the evaluation in terms of what is
/// currently being evaluated on the current row. The instance of this class
/// passed to SqlFormulaColumn.Evaluate() is enough to derive access to the
/// expression being evaluated and the column to which the result of that
/// expression will be assigned. Using this context additional metadata, such as
/// the IValueConverter used by the columns mapper or connection processing the
/// virtual row can be obtained.
///
/// Some cloud sources provide functionality that allows formulas to be evaluated
/// during an API request. This functionality can be accessed by using the
/// connection object provided.
/// </summary>
public abstract class FormulaEvaluationContext {

	protected bool _acceptSourceDateTimeString;
    /// <summary>
    /// The row state map is created lazily on the first SetRowState, so reads before that return
    /// null without allocating.
    /// </summary>
    protected MongoDbProvider.TypedHashtable<string,object> _rowStates = null;

	/// <summary>
	/// Gets the IDataConnection object which holds this formula column object.
	/// This can be used to make additional methods calls on the table to assist
	/// with the evaluation of this formula.
	/// </summary>
	/// <returns>The IDataConnection object which holds this formula column object.</returns>
	public abstract IDataConnection GetConnection();

	/// <summary>
	/// Gets the IValueConverter for the IDataConnection object which holds this
	/// formula column object. The IValueConverter is used to convert values between
	/// all data types.
	/// </summary>
	/// <returns> The IValueConverter for the IDataConnection object which holds this
	/// formula column object.</returns>
	public abstract IValueConverter GetConverter();

	/// <summary>
	/// Gets the IValueConverter for the IDataConnection object which holds this
	/// formula column object. The IValueConverter is used to convert client values between
	/// all data types.
	/// </summary>
	/// <returns> The IValueConverter for the IDataConnection object which holds this
	/// formula column object.</returns>
	public abstract IValueConverter GetClientConverter();

	/// <summary>
	/// Gets the IValueComparer for the IDataConnection object which holds this
	/// formula column object. The IValueComparer is used to compare values to
	/// allow greater/less than comparisons and equality comparisons with
	/// case-insensitivity to be applied by the engine before queries are sent to
	/// the source.
	/// </summary>
	/// <returns> The IValueComparer for the IDataConnection object which holds
	/// this formula column object.</returns>
	public abstract IValueComparer GetComparer();

	/// <summary>
	/// Returns the metadata for a given column. This is useful for obtaining the
	/// data type and column size of columns which reference the current column
	/// with a function like MIN(..). There is no guarantee that all fields will
	/// be populated in the resulting ColumnInfo object.
	/// </summary>
	/// <param name="column">column to return metadata</param>
	/// <returns>A ColumnInfo object for the given column or null.</returns>
	public abstract ColumnInfo GetMetadata(SqlColumn column);

	/// <summary>
	/// Returns the function instance or <c>null</c> if the function could not be
	/// resolved. This is useful for ColumnEvaluator instances that need to apply
	/// some additional transformation or validation on the underlying IFunction
	/// instance.
	/// </summary>
	/// <param name="formulaColumn">formula column to lookup function</param>
	/// <returns>The IFunction instance or null.</returns>
	public abstract IFunction GetFunction(SqlFormulaColumn formulaColumn);

	/// <summary>
	/// Gets the current AcceptSourceDateTimeString user setting. This is used when
	/// evaluating functions that need to match the source's semantics (for
	/// example, the EXTRACT function). This can be changed during the session.
	/// </summary>
	public abstract bool GetAcceptSourceDateTimeString();

	/// <summary>
	/// Gets a state value stored for the current row.
	/// </summary>
	/// <param name="key">The key to retrieve the value for.</param>
	/// <returns>The value associated with the given key, or null if key does not exist.</returns>
	public virtual object GetRowState(string key) {
		if (_rowStates == null) {
			return null;
		}
		return _rowStates.Get(key);
	}

	/// <summary>
	/// Stores a state value for the current row; a null value removes the key.
	/// </summary>
	/// <param name="key">The key to associate a value with.</param>
	/// <param name="state">The value to associate with the key.</param>
	public virtual void SetRowState(string key, object state) {
		// Storing null removes the key rather than storing a null value. A later GetRowState
		// returns null either way.
		if (_rowStates == null) {
			_rowStates = new MongoDbProvider.TypedHashtable<string,object>();
		}
		// A null value for a key that is not present is passed on to Replace.
		if (state == null && _rowStates.ContainsKey(key)) {
			_rowStates.Extract(key);
		} else {
			_rowStates.Replace(key, state);
		}
	}

	/// <summary>
	/// Clears the state collection. Row state is cleared automatically at the end of each row evaluation. But when evaluating aggregates the aggregate row is only reset after the next aggregate is evaluated and we don't know we need to reset the row state.
	/// </summary>
	public virtual void ClearRowState() {
		// Clearing before anything has been stored does nothing.
		if (_rowStates != null) {
			_rowStates.Clear();
		}
	}
}
}
