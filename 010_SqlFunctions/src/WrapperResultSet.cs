/*
 * Wraps result sets to add locally computed columns, to read several result sets from paged data,
 * and to retry requests. WrapperResultSet gives each selected column one of two sources. The first
 * is a position in the inner result set, found through lower-cased name or alias keys, which carry
 * a table-alias prefix in join queries. The second is a formula evaluated against the current
 * inner row through a shared SqlFormulaContext, whose row state is cleared before every cursor
 * move. MultipleResultSetWrapper reads pages of value nodes from an iterator, splits them into
 * schema rows marked "@isschema" and data rows, and builds one inner result per schema block; Next
 * carries data across pages. RetryingRequestHandler repeats inner execute and fetch calls,
 * sleeping between attempts, up to a configured retry count.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions {
/// <summary>
/// A WrapperResultSet that can alter the input and output of another IResultSet that it wraps.
/// </summary>
internal sealed class WrapperResultSet : PagedResultSetBase, ICounter {
		/// <summary>
		/// The parsed statement; a null statement leaves table and columns null, so the wrapper
		/// exposes zero columns.
		/// </summary>
		private EvdeFen.Sql.SqlStatement statement;
		private EvdeFen.Sql.SqlTable table;
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
		/// <summary>
		/// One entry per statement column: the inner position to read, or -1 when the value comes
		/// from the formula at the same index.
		/// </summary>
		private WrapperResultSet.ColumnMapping[] mappings;
		/// <summary>
		/// Parallel to metadata; a non-null entry means the column is computed locally instead of
		/// read from the inner result set.
		/// </summary>
		private EvdeFen.Sql.IFormula[] formulas;
		/// <summary>
		/// Row-scoped evaluation state handed to every formula; its row state is cleared before
		/// each cursor move on the inner result set.
		/// </summary>
		private SqlFormulaContext context;
		private FormulaBuilder builder;
		private ColumnResolverBase resolver;
		private bool useAlias;
		/// <summary>
		/// Starts at -1 before the first row and is set back to -1 by Close; Next and Previous
		/// change it only when the inner move succeeds.
		/// </summary>
		private int currentRow; // current row
		/// <summary>
		/// Only captures the statement parts; no metadata or mappings exist until Initialize runs.
		/// </summary>
		public WrapperResultSet (IDataSession pConn, EvdeFen.Sql.SqlStatement pSQLStatement, EvdeFen.Sql.IResultSet pInnerRS) : base(pConn, pInnerRS)
		{
			this.statement = pSQLStatement;
			if (this.statement != null) {
				this.table = this.statement.GetTable ();
				this.columns = this.statement.GetColumns ();
			}
			this.useAlias = false;
			this.currentRow = -1;
		}
		/// <summary>
		/// These setters replace defaults and must be called before Initialize, which reads them;
		/// the resolver has no default, and CreateColumnInfo calls it for every column that is not
		/// computed locally.
		/// </summary>
		public void SetColumnBuilder (FormulaBuilder pBuilder)
		{
			this.builder = pBuilder;
		}
		public void SetMetadataResolver (ColumnResolverBase pMetaHelper)
		{
			this.resolver = pMetaHelper;
		}
		public void SetRowState (SqlFormulaContext pProcessor)
		{
			this.context = pProcessor;
		}
		/// <summary>
		/// Alias names affect only how general columns are matched in BuildColumnMappings, so this
		/// must also precede Initialize.
		/// </summary>
		public void SetUseAliasNames (bool pUseAlias)
		{
			this.useAlias = pUseAlias;
		}
		/// <summary>
		/// Order matters: the context must exist before BuildMetadata, which hands it to formulas
		/// for functions and result types, and BuildMetadata must fill formulas before
		/// BuildColumnMappings, which marks every column with a formula as unmapped.
		/// </summary>
		public void Initialize ()
		{
			if (this.context == null)
			{
				this.context = new SqlFormulaContext (this.connection, this.table, this.columns, this._innerRS.GetMetadata ());
			}
			// This wrapper is registered as the function resolver even when the context was
			// supplied through SetRowState.
			this.context.SetFunctionResolver (this);
			if (this.builder == null)
			{
				this.builder = new FormulaBuilder ();
			}
			this.BuildMetadata (this.columns);
			this.BuildColumnMappings ();
		}
		/// <summary>
		/// Return the current cursor row of this IResultSet.
		/// </summary>
		/// <returns>The current cursor row of this IResultSet.</returns>
		public int GetRowIndex ()
		{
			return this.currentRow;
		}
		/// <summary>
		/// Moves the cursor to the previous result in the result set.
		/// </summary>
		/// <returns>true if the new current result is valid, or false if there are no more results</returns>
		public override bool Previous ()
		{
			bool result;
			if (this.closed)
			{
				result = false;
			}
			else
			{
				try
				{
					// Row state is cleared before moving even when the move then fails, so after a
					// false return the context holds no row state.
					this.context.ClearRowState ();
					if (this._innerRS.Previous ())
					{
						// Example: at row 0 a successful Previous gives -1, the same value as
						// before the first row.
						this.currentRow--;
						result = true;
					}
					else
					{
						result = false;
					}
				}
				catch (Exception ex)
				{
					// Any failure, including one from ClearRowState, is rethrown as a LogException
					// tagged WrapperResultSet with the original as inner exception.
					throw new LogException ("WrapperResultSet", ExceptionFormatter.T (ex), ex);
				}
			}
			return result;
		}
		/// <summary>
		/// Moves the cursor to the next result in the result set.
		/// </summary>
		/// <returns>true if the new current result is valid, or false if there are no more results</returns>
		public override bool Next ()
		{
			bool result;
			if (this.closed)
			{
				result = false;
			}
			else
			{
				try
				{
					this.context.ClearRowState ();
					if (this._innerRS.Next ())
					{
						this.currentRow++;
						result = true;
					}
					else
					{
						result = false;
					}
				}
				catch (Exception ex)
				{
					throw new LogException ("WrapperResultSet", ExceptionFormatter.T (ex), ex);
				}
			}
			return result;
		}
		/// <summary>
		/// Moves the cursor to the specified result in the result set.
		/// </summary>
		/// <returns>true if the new current result is valid, or false if there are no more results</returns>
		public override bool Absolute (int pRow)
		{
			bool result;
			if (this.closed)
			{
				result = false;
			}
			else
			{
				try
				{
					this.context.ClearRowState ();
					if (this._innerRS.Absolute (pRow))
					{
						// The index is stored as passed, so currentRow follows whatever numbering
						// the inner Absolute accepts.
						this.currentRow = pRow;
						result = true;
					}
					else
					{
						result = false;
					}
				}
				catch (Exception ex)
				{
					throw new LogException ("WrapperResultSet", ExceptionFormatter.T (ex), ex);
				}
			}
			return result;
		}
		/// <summary>
		/// Releases the current resources used by this object.
		/// </summary>
		public override void Close ()
		{
			// Metadata, handlers and mappings are dropped and the context cleared and released
			// before base.Close runs.
			if (!this.closed)
			{
				this.table = null;
				this.columns = null;
				base.metadata = null;
				base.columnHandlers = null;
				this.mappings = null;
				this.context.ClearRowState ();
				this.context = null;
				this.currentRow = -1;
				base.Close ();
			}
		}
		/// <summary>
		/// Returns the value of the specified column in its current result
		/// </summary>
		/// <param name="pColumnIndex">The zero-based index of the target column</param>
		/// <returns>The value of the specified column</returns>
		public override object GetValue (int pColumnIndex)
		{
			// -99 is the sentinel for no requested type: inner columns are then read in their
			// metadata type and computed columns return the raw formula result; the length
			// argument is fixed at -1.
			object result = this.ReadValue (pColumnIndex, -99, -1);
			return result;
		}
		/// <summary>
		/// Returns the value of the specified column in its current result as a specified type
		/// </summary>
		/// <param name="pColumnIndex">The zero-based index of the target column</param>
		/// <param name="pResultType">The data type of the result</param>
		/// <returns>The value of the specified column as a specified type</returns>
		public override object GetValue (int pColumnIndex, int pResultType)
		{
			object result = this.ReadValue (pColumnIndex, pResultType, -1);
			return result;
		}
		/// <summary>
		/// Works index by index over the statement columns, so metadata[i], formulas[i] and later
		/// mappings[i] all describe statement column i.
		/// </summary>
		private void BuildMetadata (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> pColumns)
		{
			int num = (pColumns != null) ? pColumns.Size () : 0;
			this.metadata = new EvdeFen.Sql.ColumnInfo[num];
			this.formulas = new EvdeFen.Sql.IFormula[num];
			for (int i = 0; i < num; i++)
			{
				EvdeFen.Sql.SqlColumn sqlColumn = pColumns.Get (i);
				EvdeFen.Sql.SqlTable table = sqlColumn.GetTable ();
				EvdeFen.Sql.ColumnInfo columnInfo = null;
				string text = (table != null) ? table.GetAlias () : null;
				// A formula column is computed locally unless its formula resolves to a
				// server-side function; then formulas[i] stays null, the column gets resolver
				// metadata, and BuildColumnMappings looks it up among the inner columns by alias.
				if (sqlColumn is EvdeFen.Sql.SqlFormulaColumn)
				{
					EvdeFen.Sql.IFormula formula = this.builder.Build (sqlColumn);
					EvdeFen.Sql.IFunction function = null;
					if (formula is FunctionFormula)
					{
						function = ((FunctionFormula)formula).GetFunction (this.context);
					}
					if (function == null || !function.IsServerSideFunction ())
					{
						columnInfo = this.CreateFormulaColumnInfo (i, text, sqlColumn, formula);
						this.formulas [i] = formula;
					}
				}
				else if (sqlColumn is EvdeFen.Sql.SqlConstantColumn)
				{
					// A constant column is computed locally only when the builder returns a
					// formula; a null result falls through to resolver metadata.
					this.formulas [i] = this.builder.Build (sqlColumn);
					if (this.formulas [i] != null)
					{
						columnInfo = this.CreateFormulaColumnInfo (i, text, sqlColumn, this.formulas [i]);
					}
				}
				// Resolver metadata can itself be null; ReadValue then reads the inner value
				// without a type.
				if (columnInfo == null)
				{
					columnInfo = this.CreateColumnInfo (i, text, sqlColumn);
				}
				this.metadata [i] = columnInfo;
			}
		}
		/// <summary>
		/// Inner-mapped columns are read first; computed columns are evaluated against the current
		/// inner row, then converted only when a concrete type differing from the formula's result
		/// type is requested.
		/// </summary>
		private object ReadValue (int pColumnIndex, int pResultType, int pLength)
		{
			object result;
			if (this._innerRS == null)
			{
				result = null;
			}
			else
			{
				// pColumnIndex indexes mappings, metadata and formulas alike, so it must lie in 0
				// to column count minus 1.
				WrapperResultSet.ColumnMapping mapping = this.mappings [pColumnIndex];
				int value = mapping.Ordinal;
				if (value > -1)
				{
					try
					{
						object value2;
						if (pResultType == -99)
						{
							EvdeFen.Sql.ColumnInfo columnInfo = this.metadata [pColumnIndex];
							if (columnInfo != null)
							{
								value2 = this._innerRS.GetValue (value, columnInfo.GetDataType ());
							}
							else
							{
								value2 = this._innerRS.GetValue (value);
							}
						}
						else
						{
							value2 = this._innerRS.GetValue (value, pResultType);
						}
						return value2;
					}
					catch (Exception ex)
					{
						throw new LogException ("WrapperResultSet", ExceptionFormatter.T (ex), ex);
					}
				}
				EvdeFen.Sql.IFormula iFormula = this.formulas [pColumnIndex];
				object obj;
				try
				{
					// Evaluation failures are logged when a logger exists and then wrapped, while
					// failures of inner reads are only wrapped.
					obj = iFormula.Evaluate (this.context, this._innerRS);
				}
				catch (Exception ex2)
				{
					if (this.logger != null)
					{
						this.logger.LogException (0, "", ex2);
					}
					throw new LogException ("WrapperResultSet", ExceptionFormatter.T (ex2), ex2);
				}
				if (pResultType == -99)
				{
					result = obj;
				}
				else
				{
					EvdeFen.Sql.ResultDataType resultDataType;
					try
					{
						resultDataType = iFormula.GetResultDataType (this.context);
					}
					catch (Exception ex3)
					{
						if (this.logger != null)
						{
							this.logger.LogException (0, "", ex3);
						}
						throw new LogException ("WrapperResultSet", ExceptionFormatter.T (ex3), ex3);
					}
					// Example: a formula whose result type is T, asked for T, returns its value
					// unchanged; asked for another type U, the client converter produces U from it
					// using pLength.
					if (pResultType == resultDataType.DataType)
					{
						result = obj;
					}
					else
					{
						try
						{
							EvdeFen.Sql.IValueConverter clientConverter = this.context.GetClientConverter ();
							result = clientConverter.GetValueAsObject (obj, pResultType, pLength, null);
						}
						catch (Exception ex4)
						{
							// A conversion failure for a type IsIgnoredType accepts is logged and
							// yields null; for other types the converter's exception is rethrown
							// with its stack, not wrapped in a LogException.
							if (this.IsIgnoredType (pResultType))
							{
								if (this.logger != null)
								{
									this.logger.LogException (0, "", ex4);
								}
								result = null;
							}
							else
							{
								throw;
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Builds a lower-cased key-to-position table from the inner metadata, then resolves each
		/// statement column to a position in it, so inner columns can come in any order.
		/// </summary>
		private void BuildColumnMappings ()
		{
			// In join queries both sides of the lookup use "tablealias.name" keys, so equal column
			// names from different tables stay apart.
			bool flag = this.statement != null && this.statement.IsJoinQuery ();
			ColumnCollection ordinals = null;
			if (this._innerRS != null)
			{
				try
				{
					EvdeFen.Sql.ColumnInfo[] metadata = this._innerRS.GetMetadata ();
					if (metadata != null && metadata.Length > 0)
					{
						ordinals = new ColumnCollection ();
						int num = 0;
						EvdeFen.Sql.ColumnInfo[] array = metadata;
						for (int i = 0; i < array.Length; i++)
						{
							EvdeFen.Sql.ColumnInfo columnInfo = array [i];
							// The inner alias wins over the column name; e.g. a column named AMT
							// aliased Total gives key total, or o.total in a join where its table
							// alias is O.
							string text = (columnInfo.GetColumnAlias () != null) ? columnInfo.GetColumnAlias ().ToLower () : columnInfo.GetColumnName ().ToLower ();
							if (flag)
							{
								string text2 = columnInfo.GetTableAlias ();
								// An inner column without a table alias takes the statement
								// table's alias; if that is empty too, the bare name is the key.
								if (StringUtil.Xh (text2))
								{
									EvdeFen.Sql.SqlTable sqlTable = this.table;
									text2 = ((sqlTable != null) ? sqlTable.GetAlias () : null);
								}
								string key;
								if (StringUtil.Xh (text2))
								{
									key = text;
								}
								else
								{
									key = text2.ToLower () + "." + text;
								}
								// Only the first inner column with a given key is passed to o; a
								// later duplicate is skipped, while num still counts it so stored
								// positions stay equal to inner indexes.
								if (!ordinals.ContainsKey (key))
								{
									ordinals.o (key, num);
								}
							}
							else if (!ordinals.ContainsKey (text))
							{
								ordinals.o (text, num);
							}
							num++;
						}
					}
				}
				catch (Exception ex)
				{
					throw new LogException ("WrapperResultSet", ExceptionFormatter.T (ex), ex);
				}
			}
			EvdeFen.Sql.SqlTable sqlTable2 = this.table;
			int num2 = (this.columns != null) ? this.columns.Size () : 0;
			this.mappings = new WrapperResultSet.ColumnMapping[num2];
			for (int j = 0; j < num2; j++)
			{
				EvdeFen.Sql.SqlColumn col = this.columns.Get (j);
				string columnName = col.GetColumnName ();
				// Columns computed locally get -1, so ReadValue evaluates their formula.
				if (this.formulas [j] != null)
				{
					this.mappings [j] = new WrapperResultSet.ColumnMapping (-1, columnName);
				}
				else
				{
					object obj = null;
					if (ordinals != null)
					{
						if (col is EvdeFen.Sql.SqlGeneralColumn)
						{
							// With alias names on, general columns are matched by their select
							// alias rather than their source name, or by their name when they have
							// no alias.
							string text3 = (this.useAlias && col.GetAlias () != null) ? col.GetAlias () : col.GetColumnName ();
							if (flag)
							{
								// The column's own table alias is preferred for the join prefix,
								// with the statement table as fallback.
								EvdeFen.Sql.SqlTable sqlTable3 = col.GetTable ();
								if (sqlTable3 == null)
								{
									sqlTable3 = sqlTable2;
								}
								if (sqlTable3 != null)
								{
									string alias = sqlTable3.GetAlias ();
									if (!StringUtil.Xh (alias))
									{
										text3 = alias.ToLower () + "." + text3;
									}
								}
							}
							if (text3 != null)
							{
								obj = ordinals.W (text3.ToLower ());
							}
						}
						else if (col is EvdeFen.Sql.SqlFormulaColumn)
						{
							// Only formula columns left without a local formula reach this branch;
							// they are matched by select alias, with the statement table's alias
							// as join prefix.
							string text3 = col.GetAlias ();
							if (flag && sqlTable2 != null)
							{
								string alias2 = sqlTable2.GetAlias ();
								if (!StringUtil.Xh (alias2))
								{
									text3 = alias2.ToLower () + "." + text3;
								}
							}
							obj = ordinals.W (text3.ToLower ());
						}
						else
						{
							EvdeFen.Sql.SqlTable sqlTable4 = col.GetTable ();
							if (sqlTable4 == null)
							{
								sqlTable4 = sqlTable2;
							}
							// Other columns use their select alias, else the alias the resolver
							// reports for the column in its table.
							string text3 = col.GetAlias ();
							if (text3 == null)
							{
								text3 = this.resolver.FindColumnInfo (sqlTable4, col).GetColumnAlias ();
							}
							if (flag)
							{
								string alias3 = sqlTable4.GetAlias ();
								if (!StringUtil.Xh (alias3))
								{
									text3 = alias3.ToLower () + "." + text3;
								}
							}
							obj = ordinals.W (text3.ToLower ());
						}
					}
					// A key not found leaves the ordinal at -1, the same value used for computed
					// columns.
					int iD = -1;
					if (obj != null)
					{
						iD = (int)obj;
					}
					this.mappings [j] = new WrapperResultSet.ColumnMapping (iD, columnName);
				}
			}
		}
		/// <summary>
		/// Describes a computed column: no catalog, schema or table, the select alias as both name
		/// and alias, the formula result type's size, precision and scale, and fixed flags. In the
		/// argument order used by CreateColumnInfo, these flags mark it nullable and read-only but
		/// not a key or auto-increment.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo CreateFormulaColumnInfo (int pColumnIndex, string pTableAlias, EvdeFen.Sql.SqlColumn pCol, EvdeFen.Sql.IFormula pFormula)
		{
			EvdeFen.Sql.ResultDataType resultDataType = pFormula.GetResultDataType (this.context);
			EvdeFen.Sql.ColumnInfo result = new EvdeFen.Sql.MetaInfo (pColumnIndex, "", "", null, null, pCol.GetAlias (), pCol.GetAlias (), resultDataType.DataType, 0, resultDataType.ColumnSize, resultDataType.Precision, resultDataType.Scale, false, false, false, true, true, false, false, null, null, null);
			return result;
		}
		private EvdeFen.Sql.ColumnInfo CreateColumnInfo (int pColumnIndex, string pTableAlias, EvdeFen.Sql.SqlColumn pCol)
		{
			// The resolver is asked first without a table, then with the statement table; null
			// from both makes this method return null.
			EvdeFen.Sql.ColumnInfo columnInfo = this.resolver.FindColumnInfo (null, pCol);
			if (columnInfo == null)
			{
				columnInfo = this.resolver.FindColumnInfo (this.table, pCol);
			}
			// General columns report their source name; all others report their alias as the name
			// too.
			string text = (pCol is EvdeFen.Sql.SqlGeneralColumn) ? pCol.GetColumnName () : pCol.GetAlias ();
			string text2 = pCol.GetAlias ();
			// When both names are null, the resolver's names are used if the resolver found
			// the column.
			if (text == null && text2 == null && columnInfo != null)
			{
				text = columnInfo.GetColumnName ();
				text2 = columnInfo.GetColumnAlias ();
			}
			EvdeFen.Sql.ColumnInfo result;
			if (columnInfo != null)
			{
				// For joins the column is always reported nullable and never a key or
				// auto-increment, whatever the resolver says; the remaining fields and a clone of
				// the extra info are taken from the resolver's info in both branches.
				if (this.statement.IsJoinQuery ())
				{
					result = new EvdeFen.Sql.MetaInfo (pColumnIndex, columnInfo.GetCatalogName (), columnInfo.GetSchemaName (), columnInfo.GetTableName (), pTableAlias, text, text2, columnInfo.GetDataType (), columnInfo.GetBinaryDataType (), columnInfo.GetColumnSize (), columnInfo.GetPrecision (), columnInfo.GetScale (), columnInfo.GetIsDbGenerated (), columnInfo.GetIsOwnedByDB (), columnInfo.GetIsHidden (), true, columnInfo.GetIsReadonly (), false, false, columnInfo.GetDescription (), columnInfo.GetReference (), EvdeFen.Sql.InfoUtilities.CloneExtraInfo (columnInfo));
				}
				else
				{
					result = new EvdeFen.Sql.MetaInfo (pColumnIndex, columnInfo.GetCatalogName (), columnInfo.GetSchemaName (), columnInfo.GetTableName (), pTableAlias, text, text2, columnInfo.GetDataType (), columnInfo.GetBinaryDataType (), columnInfo.GetColumnSize (), columnInfo.GetPrecision (), columnInfo.GetScale (), columnInfo.GetIsDbGenerated (), columnInfo.GetIsOwnedByDB (), columnInfo.GetIsHidden (), columnInfo.GetIsNullable (), columnInfo.GetIsReadonly (), columnInfo.GetIsKey (), columnInfo.GetIsAutoIncrement (), columnInfo.GetDescription (), columnInfo.GetReference (), EvdeFen.Sql.InfoUtilities.CloneExtraInfo (columnInfo));
				}
			}
			else
			{
				result = null;
			}
			return result;
		}
	/// <summary>
	/// A simple class to hold the real index of the ResultColumn.
	/// </summary>
	private sealed class ColumnMapping
	{
		/// <summary>
		/// The real index of the ResultColumn.  This equals -1, if not found.
		/// </summary>
		public readonly int Ordinal;
		/// <summary>
		/// The internal column name.
		/// </summary>
		public readonly string ColumnName;
		/// <summary>
		/// Instantiates a new ResultColumn using the given parameters.
		/// </summary>
		/// <param name="pIndex">The index of the ResultColumn</param>
		/// <param name="pColumnName">The internal column name of the column</param>
		public ColumnMapping (int pIndex, string pColumnName)
		{
			this.Ordinal = pIndex;
			this.ColumnName = pColumnName;
		}
	}
}
}
namespace SqlFunctions {
/// <summary>
/// A WrapperResultSet that can alter the input and output of another IResultSet that it wraps.
/// </summary>
internal sealed class MetadataResultSet : PagedResultSetBase {
	/// <summary>
	/// Only replaces the reported metadata with the given array; cursor and value behaviour are
	/// those of PagedResultSetBase over the inner result set.
	/// </summary>
	public MetadataResultSet (IDataSession pConn, EvdeFen.Sql.IResultSet pInnerRS, EvdeFen.Sql.ColumnInfo[] pMeta) : base(pConn, pInnerRS)
	{
		metadata = pMeta;
	}
}
}
namespace SqlFunctions {
/// <summary>
/// An IResultSetIterator that can iterator a result set of multiple results.
/// </summary>
internal sealed class MultipleResultSetWrapper : PagedResultSetBase, EvdeFen.Sql.IMultipleResultSet {
	private IResultSet2 iterator;
	private EvdeFen.Sql.SqlParser parser;
	/// <summary>
	/// Current page of nodes from the iterator; set to null once AdvancePage finds no more pages.
	/// </summary>
	private RecordList<IValueNode> rows;
	/// <summary>
	/// Read position in rows shared by ReadSchemaRows, ReadDataRows and Next; each leaves it on the
	/// first node it did not consume.
	/// </summary>
	private int position = -1;
	/// <summary>
	/// Columns of the current result, kept so data continuing on a later page in Next is read with
	/// the same columns.
	/// </summary>
	private ColumnInfoCollection columns;
	private EvdeFen.Sql.SqlTable table;
	public MultipleResultSetWrapper (IDataSession pConn, IResultSet2 pIterator, EvdeFen.Sql.SqlParser pParser) : base(pConn, null)
	{
		this.iterator = pIterator;
		this.parser = pParser;
	}
	/// <summary>
	/// Must be called before use: it reads the first page, then builds the first result from it and
	/// reports that result's metadata.
	/// </summary>
	public void Initialize ()
	{
		this.AdvancePage ();
		// The table is resolved before CreateResultSet, which passes it to every result it builds.
		this.table = MultipleResultSetWrapper.ResolveTable (this.parser);
		this._innerRS = this.CreateResultSet ();
		if (this._innerRS != null)
		{
			base.metadata = this._innerRS.GetMetadata ();
		}
	}
	/// <summary>
	/// The old result is closed first; AdvancePage keeps the current page while it has unread
	/// nodes, such as a schema block left by Next, and fetches a new page only when the old one is
	/// used up.
	/// </summary>
	public bool NextResult ()
	{
		bool result;
		if (this._innerRS != null)
		{
			this._innerRS.Close ();
			this._innerRS = null;
			base.metadata = null;
		}
		this.AdvancePage ();
		// False only once the iterator has no more pages; a page that is merely used up is
		// replaced first.
		if (this.rows == null)
		{
			result = false;
		}
		else
		{
			this._innerRS = this.CreateResultSet ();
			base.metadata = this._innerRS.GetMetadata ();
			result = true;
		}
		return result;
	}
	public bool IsSPResult ()
	{
		bool result;
		if (this._innerRS != null && this._innerRS is EvdeFen.Sql.ISPResultSet)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
	/// <summary>
	/// Moves the cursor to the previous result in the result set.
	/// </summary>
	/// <returns>true if the new current result is valid, or false if there are no more results</returns>
	public override bool Previous ()
	{
		// Moves within the current inner result only; rows of an inner result that Next has
		// already closed cannot be reached.
		bool result = base.Previous ();
		return result;
	}
	/// <summary>
	/// Moves the cursor to the next result in the result set.
	/// </summary>
	/// <returns>true if the new current result is valid, or false if there are no more results</returns>
	public override bool Next ()
	{
		bool result;
		if (this._innerRS == null)
		{
			result = false;
		}
		else
		{
			bool flag = this._innerRS.Next ();
			if (flag)
			{
				result = true;
			}
			else
			{
				while (true)
				{
					// This loop keeps fetching pages until one yields a data row, skipping empty
					// pages, and stops when the iterator has no more pages or the current page
					// still holds rows of the next result set.
					flag = (this.rows != null && this.position < this.rows.CountItems ()) || !this.iterator.TryFillBuffer ();
					if (!flag)
					{
						// Example: a result's rows d1 and d2 fill one page, and the next page
						// holds d3, s1, d4. d3 becomes a new inner result and is returned. The
						// call after that finds position 1 below the count of 3, stops and returns
						// false. NextResult then reads s1 as schema and d4 as data.
						RecordList<IValueNode> bqg = this.iterator.ReadPage ();
						flag = (bqg.CountItems () <= 0);
						if (!flag)
						{
							this.ResetRows (bqg);
							// A page starting with a schema row begins a new result, so Next
							// reports the end and leaves the page for NextResult.
							if (this.rows.GetAt (0).GetValue ("@isschema") != null)
							{
								result = false;
								break;
							}
							// Data continuing on a new page reuses the current columns and table;
							// only the leading data rows of the page are consumed.
							this._innerRS = new ResultSetChain (this.connection, null).CreateTableResult (this.columns, this.ReadDataRows (), this.table);
							flag = this._innerRS.Next ();
							if (flag)
							{
								return true;
							}
						}
					}
					else
					{
						break;
					}
				}
				// The inner set is closed here when the loop stopped without a new page. After the
				// schema-row exit it is already null, because ResetRows cleared it.
				if (this._innerRS != null)
				{
					this._innerRS.Close ();
					this._innerRS = null;
				}
				result = false;
			}
		}
		return result;
	}
	/// <summary>
	/// Moves the cursor to the specified result in the result set.
	/// </summary>
	/// <returns>true if the new current result is valid, or false if there are no more results</returns>
	public override bool Absolute (int pRow)
	{
		bool result = base.Absolute (pRow);
		return result;
	}
	/// <summary>
	/// Releases the current resources used by this object.
	/// </summary>
	public override void Close ()
	{
		base.Close ();
	}
	/// <summary>
	/// Does nothing while unread nodes remain; otherwise it loads the first page, or replaces a
	/// used-up page when TryFillBuffer returns true and sets rows to null when it returns false.
	/// </summary>
	private void AdvancePage ()
	{
		if (this.rows == null)
		{
			this.rows = this.iterator.ReadPage ();
			this.position = 0;
		}
		else if (this.position >= this.rows.CountItems ())
		{
			if (!this.iterator.TryFillBuffer ())
			{
				this.rows = null;
			}
			else
			{
				this.rows = this.iterator.ReadPage ();
				this.position = 0;
			}
		}
	}
	/// <summary>
	/// Consumes one schema block, if there is one, and the data rows after it from the current
	/// page.
	/// </summary>
	private EvdeFen.Sql.IResultSet CreateResultSet ()
	{
		RecordList<IValueNode> bqg = this.ReadSchemaRows ();
		RecordList<IValueNode> bqg2 = this.ReadDataRows ();
		ResultSetChain chain = new ResultSetChain (this.connection, null);
		EvdeFen.Sql.IResultSet result;
		// Without schema rows the columns come from the iterator's state; when S() is true on them
		// the rows go into a MemoryResultSet with rows affected set to -1, otherwise into a table
		// result.
		if (bqg == null)
		{
			this.columns = this.iterator.GetState ();
			if (this.columns.S ())
			{
				MemoryResultSet memoryResultSet = new MemoryResultSet (this.connection, null, bqg2);
				memoryResultSet.SetRowsAffected (-1);
				result = memoryResultSet;
			}
			else
			{
				result = chain.CreateTableResult (this.columns, bqg2, this.table);
			}
		}
		else
		{
			// With schema rows, the column infos come from ColumnAliasResolver for the resolved
			// table's name, and the result is built as a statement result over the data rows.
			EvdeFen.Sql.ColumnInfo[] array = ColumnAliasResolver.GetColumnInfos ((EvdeFen.Sql.IDataConnection)this.connection, this.table.GetName (), bqg);
			this.columns = new ColumnInfoCollection (array);
			result = chain.CreateStatementResult (this.parser, this.columns, bqg2, this.table);
		}
		return result;
	}
	/// <summary>
	/// Close errors from the old inner result are swallowed, and the field is cleared in finally,
	/// so a failed close never leaves the old result in place.
	/// </summary>
	private void ResetRows (RecordList<IValueNode> pRows)
	{
		this.rows = pRows;
		this.position = 0;
		if (this._innerRS != null)
		{
			try
			{
				this._innerRS.Close ();
			}
			catch (Exception)
			{
			}
			finally
			{
				this._innerRS = null;
			}
		}
	}
	private RecordList<IValueNode> ReadSchemaRows ()
	{
		RecordList<IValueNode> bqg = null;
		for (; this.position < this.rows.CountItems (); this.position++)
		{
			IValueNode node = this.rows.GetAt (this.position);
			if (node.GetValue ("@isschema") != null)
			{
				if (bqg == null)
				{
					bqg = new RecordList<IValueNode> ();
				}
				if (node.GetValue ("@start") != null && bqg.CountItems () > 0)
				{
					break;
				}
				bqg.Add (node);
			}
			else
			{
				break;
			}
		}
		return bqg;
	}
	/// <summary>
	/// Never returns null; an empty list means position was at the page end or on a schema row.
	/// </summary>
	private RecordList<IValueNode> ReadDataRows ()
	{
		RecordList<IValueNode> bqg = new RecordList<IValueNode> ();
		for (; this.position < this.rows.CountItems (); this.position++)
		{
			IValueNode node = this.rows.GetAt (this.position);
			if (node.GetValue ("@isschema") != null)
			{
				break;
			}
			bqg.Add (node);
		}
		return bqg;
	}
	/// <summary>
	/// A callable statement, then an exec statement, supplies the table. Otherwise the first three
	/// entries of SqlTokenizerHelper.T over the original SQL build it, and a failure inside that
	/// call yields a table named DUMMY.
	/// </summary>
	private static EvdeFen.Sql.SqlTable ResolveTable (EvdeFen.Sql.SqlParser pParser)
	{
		EvdeFen.Sql.SqlTable result;
		if (pParser.GetCallable () != null)
		{
			result = pParser.GetCallable ().GetTable ();
		}
		else if (pParser.GetExec () != null)
		{
			result = pParser.GetExec ().GetTable ();
		}
		else
		{
			string[] array = null;
			try
			{
				array = SqlTokenizerHelper.T (new EvdeFen.Sql.SqlTokenizer (pParser.GetOriginal ()));
			}
			catch (Exception)
			{
				result = new EvdeFen.Sql.SqlTable ("DUMMY");
				return result;
			}
			result = new EvdeFen.Sql.SqlTable (array [0], array [1], array [2]);
		}
		return result;
	}
}
}
namespace SqlFunctions {
	/// <summary>
	/// a wrapper for IQueryResultIterator to implement retries
	/// </summary>
	internal class RetryingRequestHandler : IRowProvider {
		private EvdeFen.Sql.IDataConnection connection;
		/// <summary>
		/// Retries used by the current call; reset to 0 after each success, so the limit applies
		/// per call rather than per handler.
		/// </summary>
		private int attempt;
		/// <summary>
		/// Current sleep in milliseconds; doubled by RecordRetry and reset from configuration after
		/// each success.
		/// </summary>
		private int waitTime;
		private int maxRetries;
		/// <summary>
		/// Counts authentication refreshes; it is never reset, so at most one refresh happens over
		/// the handler's life.
		/// </summary>
		private int reauthCount;
		private IRowProvider inner;
		/// <summary>
		/// Retryable errors recorded since the last success; cleared only when a call succeeds.
		/// </summary>
		private RecordList <FilterCondition2> errors;
		public RetryingRequestHandler (EvdeFen.Sql.IDataConnection pConn, IRowProvider pItr)
		{
			this.connection = pConn;
			this.inner = pItr;
			this.errors = new RecordList <FilterCondition2> ();
			this.attempt = 0;
			this.waitTime = RetryingRequestHandler.ResolveRetryWaitTime (pConn);
			this.maxRetries = RetryingRequestHandler.ResolveMaxRetries (pConn);
			this.reauthCount = 0;
		}
		/// <summary>
		/// try until successful or until retry-count reached
		/// </summary>
		public void ExecuteWithRetry ()
		{
			// At most maxRetries inner calls are made, since each failure counted by RecordRetry
			// uses one; e.g. with the default 4, the fourth failure ends the loop. A call that
			// reaches the limit without success returns normally, and its errors stay available
			// through GetErrors.
			bool flag = false;
			while (!this.IsRetryLimitReached ()) {
				FilterCondition2 retryException = null;
				try {
					this.inner.ExecuteWithRetry ();
					flag = true;
					this.attempt = 0;
					this.waitTime = RetryingRequestHandler.ResolveRetryWaitTime (this.connection);
					break;
				} catch (FilterCondition2 e) {
					retryException = e;
				} catch (LogException exc) {
					// When StringUtil.OJ holds for the exception and OAuthExpiredException and no
					// refresh has happened yet, authentication is refreshed and the inner execute
					// runs again outside the try, so its exceptions propagate, and the loop ends
					// as a success.
					bool flag2 = StringUtil.OJ (exc, typeof (OAuthExpiredException)) && this.reauthCount < 1;
					if (flag2) {
						OAuthRetryDataAccess access = new OAuthRetryDataAccess (this.connection, null);
						access.Authenticate (AccessMode.Refresh);
						this.RunInner ();
						this.reauthCount++;
						flag = true;
						break;
					} else {
						// Other LogExceptions are retried only when a FilterCondition2 sits in
						// their inner-exception chain; otherwise the original is rethrown.
						retryException = this.FindRetryException (exc);
						flag2 = (retryException == null);
						if (flag2) {
							throw;
						}
					}
				}
				bool flag3 = retryException != null;
				if (flag3) {
					// A positive GetFullMessage value becomes the sleep in milliseconds and
					// persists for later retries; a negative one keeps the current wait and
					// RecordRetry doubles it after the sleep. Example: wait 2000 and value -1
					// sleeps 2000, then sets 4000; value 500 sleeps 500.
					flag3 = (retryException.GetFullMessage () > 0);
					if (flag3) {
						this.waitTime = retryException.GetFullMessage ();
					}
					System.Threading.Thread.Sleep (this.waitTime);
					this.RecordRetry (retryException);
				}
			}
			if (flag) {
				this.errors.Clear ();
			}
		}
		public void RunInner ()
		{
			this.inner.ExecuteWithRetry ();
		}
		/// <summary>
		/// Same loop as ExecuteWithRetry, but it returns null when the limit is reached, and each
		/// retry re-runs the inner execute after the sleep before fetching again.
		/// </summary>
		public RecordList<IValueNode> FetchWithRetry ()
		{
			bool flag = false;
			RecordList<IValueNode> result = null;
			while (!this.IsRetryLimitReached ()) {
				FilterCondition2 retryException = null;
				try {
					result = this.inner.FetchWithRetry ();
					flag = true;
					this.attempt = 0;
					this.waitTime = RetryingRequestHandler.ResolveRetryWaitTime (this.connection);
					break;
				} catch (FilterCondition2 e) {
					retryException = e;
				} catch (LogException exc) {
					bool flag2 = StringUtil.OJ (exc, typeof (OAuthExpiredException)) && this.reauthCount < 1;
					if (flag2) {
						OAuthRetryDataAccess access = new OAuthRetryDataAccess (this.connection, null);
						access.Authenticate (AccessMode.Refresh);
						// Unlike ExecuteWithRetry, the loop goes on after the refresh, so the
						// fetch is tried again without counting an attempt or sleeping.
						this.RunInner ();
						this.reauthCount++;
					} else {
						retryException = this.FindRetryException (exc);
						flag2 = (retryException == null);
						if (flag2) {
							throw;
						}
					}
				}
				bool flag3 = retryException != null;
				if (flag3) {
					flag3 = (retryException.GetFullMessage () > 0);
					if (flag3) {
						this.waitTime = retryException.GetFullMessage ();
					}
					System.Threading.Thread.Sleep (this.waitTime);
					this.RecordRetry (retryException);
					this.RunInner ();
				}
			}
			if (flag) {
				this.errors.Clear ();
			}
			return result;
		}
		public RecordList<FilterCondition2> GetErrors ()
		{
			RecordList<FilterCondition2> result = this.errors;
			return result;
		}
		private bool IsRetryLimitReached ()
		{
			bool result = this.attempt >= this.maxRetries;
			return result;
		}
		private void RecordRetry (FilterCondition2 pRe)
		{
			// The attempt number written to the log is 1-based, since it is taken after this
			// increment.
			this.attempt++;
			bool flag = pRe.GetFullMessage () >= 0;
			if (!flag) {
				this.waitTime *= 2;
			}
			this.errors.Add (pRe);
			if (this.connection is DataConnection) {
				((DataConnection)this.connection).WriteLog (LogMessages.Format ("Retrying the request attempt number [{0}] after finding error: {1}", new object[] {
					this.attempt, 
					StringUtil.qD (pRe)
				}), 2, "INFO", "Connec");
			}
		}
		/// <summary>
		/// A connection property above -1 wins, then a configured value above -1, else 2000 ms; a
		/// LogException while reading the property counts as unset, and 0 is accepted as a zero
		/// sleep.
		/// </summary>
		public static int ResolveRetryWaitTime (EvdeFen.Sql.IDataConnection pConn)
		{
			int result;
			int num;
			try {
				num = StringUtil.sv (pConn.GetConnectionProperty ("RetryWaitTime"), -1);
			} catch (LogException) {
				num = -1;
			}
			bool flag = num > -1;
			if (flag) {
				result = num;
			} else {
				flag = (ProviderSetup.OptionBuilder.GetConfigAsInteger (EvdeFen.Sql.DbOptions.RetryWaitTime) > -1);
				if (flag) {
					result = ProviderSetup.OptionBuilder.GetConfigAsInteger (EvdeFen.Sql.DbOptions.RetryWaitTime);
				} else {
					result = 2000;
				}
			}
			return result;
		}
		/// <summary>
		/// Same precedence as the wait time, with default 4; any result of 0 or less becomes 1, so
		/// at least one call is made, e.g. a property of 0 gives 1.
		/// </summary>
		public static int ResolveMaxRetries (EvdeFen.Sql.IDataConnection pConn)
		{
			int result;
			int num;
			try {
				num = StringUtil.sv (pConn.GetConnectionProperty ("MaximumRequestRetries"), -1);
			} catch (LogException) {
				num = -1;
			}
			bool flag = num > -1;
			if (flag) {
				result = num;
			} else {
				flag = (ProviderSetup.OptionBuilder.GetConfigAsInteger (EvdeFen.Sql.DbOptions.MaximumRequestRetries) > -1);
				if (flag) {
					result = ProviderSetup.OptionBuilder.GetConfigAsInteger (EvdeFen.Sql.DbOptions.MaximumRequestRetries);
				} else {
					result = 4;
				}
			}
			if (result <= 0) {
				result = 1;
			}
			return result;
		}
		/// <summary>
		/// Starts below pEx itself and returns the nearest FilterCondition2 in the inner-exception
		/// chain, or null when there is none.
		/// </summary>
		private FilterCondition2 FindRetryException (LogException pEx)
		{
			Exception exception = pEx.InnerException;
			FilterCondition2 result;
			while (exception != null) {
				if (exception is FilterCondition2) {
					result = (FilterCondition2)exception;
					return result;
				}
				exception = exception.InnerException;
			}
			result = null;
			return result;
		}
	}
}
