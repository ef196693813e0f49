/*
 * Handles SELECT statements whose table carries a CROSS APPLY chain by running a second query,
 * obtained from QueryRewriter.D, through the base class and wrapping its result in a
 * PagedResultSet. BuildColumnMappings classifies each select-list column as produced by a
 * table-valued function, matched by alias to a column of the second query, or direct, and
 * CreateOutputColumns turns these into bindings. CreateTableFunctions builds one JSONTABLE,
 * XMLTABLE, CSVTABLE or DELIMITEDTABLE buffer per chain entry over the base result. Statements
 * without CROSS APPLY reach the base class unchanged.
 */
using System;

using EvdeFen.Sql;

namespace MongoDbProvider {
    internal partial class CrossApplyDataAccess : ProxyIDataAccess {

    private sealed partial class ColumnMapping {
      /// <summary>
      /// Stores the column in W, its position in the second query's select list in J (-1 when none)
      /// and the declaring CROSS APPLY in S (null when none).
      /// </summary>
      public ColumnMapping(SqlColumn column, int index, SqlCrossApply crossApply) {
        W = column;
        J = index;
        S = crossApply;
      }

      public int GetIndex() {
        int result = J;
        return result;
      }

      public SqlColumn GetColumn() {
        SqlColumn result = W;
        return result;
      }

      public SqlCrossApply GetCrossApply2() {
        SqlCrossApply result = S;
        return result;
      }

      public bool HasCrossApplyClause() {
        bool result = S != null;
        return result;
      }

      /// <summary>
      /// As BuildColumnMappings creates mappings, one with S set always has J -1, so this test and
      /// HasCrossApplyClause never both hold.
      /// </summary>
      public bool IsDirectColumn() {
        bool result = S == null && J < 0;
        return result;
      }
    }

    /// <summary>
    /// Metadata is derived without executing: the second query is prepared, a result set is built
    /// from its prepared columns, and the same bindings as in ExecuteQuery yield the output
    /// metadata.
    /// </summary>
    public override PreparedResult PrepareQuery(IDataStatement prepStmt) {
      SqlParser mp = prepStmt.GetQuery().GetQuery();
      if (HasCrossApply(mp)) {
        // A one-element array is passed to QueryRewriter.D, and its element is then read as the
        // first index for the table functions.
        int[] crossApplyIndex = new int[1];
        SQLQuery virtualQuery = QueryRewriter.D(prepStmt.GetQuery(), crossApplyIndex);
        ColumnMapping[] metadataHelpers = BuildColumnMappings(mp, virtualQuery);
        IDataStatement virtualStmt = CreateStatement(virtualQuery);
        PreparedResult virtualInfo = base.PrepareQuery(virtualStmt);
        IResultSet virtualResultSet = new ResultSetBuilder((IDbSession)c, null).u(virtualInfo.Columns, null).k();
        RowBuffer[] crossTableValueFunctions = this.CreateTableFunctions(mp, crossApplyIndex[0], virtualResultSet);
        ColumnBinding[] outputColumns = this.CreateOutputColumns(metadataHelpers, crossTableValueFunctions, virtualResultSet);
        PagedResultSet virtualOutputResultSet = new PagedResultSet(virtualResultSet, (IDbSession)c, outputColumns, crossTableValueFunctions);
        return new PreparedResult(InfoUtilities.ConvertToMetaInfos(virtualOutputResultSet.GetMetadata()), null);
      }
      return base.PrepareQuery(prepStmt);
    }

    public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection qParams, int resultSetType) {
      SqlParser mp = stmt.GetQuery().GetQuery();
      if (HasCrossApply(mp)) {
			  int[] crossApplyIndex = new int[1];
				SQLQuery virtualQuery = QueryRewriter.D(stmt.GetQuery(), crossApplyIndex);
				ColumnMapping[] metadataHelpers = BuildColumnMappings(mp, virtualQuery);
				// The statement's query is swapped only around the base call and restored in
				// finally, so the caller's statement keeps its original query even if execution
				// throws.
				stmt.GetQuery().SetQuery(virtualQuery.GetQuery());
				IResultSet rowsWrapper;
				try {
					rowsWrapper = base.ExecuteQuery(stmt, qParams, resultSetType);
				} finally {
					stmt.GetQuery().SetQuery(mp);
				}
				try {
					RowBuffer[] crossTableValueFunctions = CreateTableFunctions(mp, crossApplyIndex[0], rowsWrapper);
					ColumnBinding[] outputColumns = CreateOutputColumns(metadataHelpers, crossTableValueFunctions, rowsWrapper);
					return new PagedResultSet(rowsWrapper, (MongoDbConnection2)c, outputColumns, crossTableValueFunctions);
				} catch (System.Exception e) {
					if (rowsWrapper != null) {
						try {
							rowsWrapper.Close();
						} catch (System.Exception) {
						}
					}
					throw e;
				}
      }
      return base.ExecuteQuery(stmt, qParams, resultSetType);
    }

    /// <summary>
    /// Only SqlGeneralColumn entries are checked against the chain, and a declared one gets index
    /// -1. Otherwise the first second-query column whose alias StringUtil.eq matches gives the
    /// index; with no match, the column is direct.
    /// </summary>
    private ColumnMapping[] BuildColumnMappings(SqlParser mp, SQLQuery virtualQuery) {
      SqlCrossApply crossApply = mp.GetSelect().GetTable().GetCrossApply();

      SqlCollection<SqlColumn> sqlSelectColumns = mp.GetSelect().GetColumns();
      SqlCollection<SqlColumn> virtualSelectColumns = virtualQuery.GetQuery().GetSelect().GetColumns();
      ColumnMapping[] result = new ColumnMapping[sqlSelectColumns.Size()];
      for (int i = 0; i < sqlSelectColumns.Size(); ++i) {
        SqlColumn sqlOldColumn = sqlSelectColumns.Get(i);
        if (sqlOldColumn is SqlGeneralColumn) {
          SqlCrossApply tableValueFunction = this.FindDeclaringCrossApply(sqlOldColumn, crossApply);
          if (tableValueFunction != null) {
            result[i] = new ColumnMapping(sqlOldColumn, -1, tableValueFunction);
            continue;
          }
        }
        for (int j = 0; j < virtualSelectColumns.Size(); ++j) {
          SqlColumn virtualColumn = virtualSelectColumns.Get(j);
          if (StringUtil.eq(sqlOldColumn.GetAlias(), virtualColumn.GetAlias())) {
            result[i] = new ColumnMapping(sqlOldColumn, j, null);
            break;
          }
        }
        if (result[i] == null) {
          result[i] = new ColumnMapping(sqlOldColumn, -1, null);
        }
      }
      return result;
    }

    /// <summary>
    /// A column bound to a non-pseudo table is never attributed to a function; otherwise the first
    /// CROSS APPLY in the chain whose DeclaresColumn returns true wins.
    /// </summary>
    private SqlCrossApply FindDeclaringCrossApply(SqlColumn column, SqlCrossApply firstTableValueFunction) {
      SqlTable table = column.GetTable();
      if (table != null && !table.IsPseudoTable()) {
        return null;
      }
      for (SqlCrossApply current = firstTableValueFunction; current != null; current = current.GetCrossApply()) {
        if (current.DeclaresColumn(column, false)) {
          return current;
        }
      }
      return null;
    }

    /// <summary>
    /// A stored parse failure is thrown here, so it surfaces on prepare or execute; non-SELECT
    /// statements report no CROSS APPLY and fall to the base class.
    /// </summary>
    private SqlCrossApply GetCrossApply(SqlParser nn) {
      if (nn.failedParseException != null) {
        throw nn.failedParseException;
      }
      if (nn.GetStatementType() != StatementType.SELECT) {
        return null;
      }
      return nn.GetSelect().GetTable().GetCrossApply();
    }

    private bool HasCrossApply(SqlParser prepStmt) {
      return this.GetCrossApply(prepStmt) != null;
    }

		private RowBuffer[] CreateTableFunctions(SqlParser parser, int crossApplyIndex, IResultSet resultSet) {
      SqlQueryStatement select = parser.GetSelect();
      SqlCrossApply crossApply = select.GetTable().GetCrossApply();
			ItemList<RowBuffer> vector = new ItemList<RowBuffer>();
      // Indexes count up from crossApplyIndex along the chain, e.g. a start of 2 with JSONTABLE
      // then CSVTABLE gives 2 and 3, and buffers come back in chain order.
      int index = crossApplyIndex;
      while (crossApply != null) {
        string functionName = QueryRewriter.m(crossApply);
        // This check precedes name matching, so an unsupported function with no column definitions
        // reports the missing-definition error first.
        if (crossApply.GetColumnDefinitions().Size() == 0) {
          throw TableErrorFactory.E("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", functionName);
        }
        if (StringUtil.eq("JSONTABLE", functionName)) {
					vector.Add(new JsonTableFunction(resultSet, index, crossApply));
        } else if (StringUtil.eq("XMLTABLE", functionName)) {
					vector.Add(new XmlTableFunction(resultSet, index, crossApply));
        } else if (StringUtil.eq("CSVTABLE", functionName)) {
					vector.Add(new CsvTableFunction(resultSet, index, crossApply));
        } else {
          if (!StringUtil.eq("DELIMITEDTABLE", functionName)) {
            throw TableErrorFactory.E("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", functionName);
          }
					// DELIMITEDTABLE additionally allows only one column definition.
					if (crossApply.GetColumnDefinitions().Size() > 1) {
						throw TableErrorFactory.E("SqlException", "DELIMITEDTABLE expression only supports a single column definition.");
					}
					vector.Add(new DelimitedTableFunction(resultSet, index, crossApply));
				}
        crossApply = crossApply.GetCrossApply();
        index++;
      }
      return vector.J();
    }

    /// <summary>
    /// One binding per mapping in select-list order, with position i given to CrossApplyColumn and
    /// MetadataColumn; MetadataColumn takes the base result's metadata at the mapped index.
    /// </summary>
    private ColumnBinding[] CreateOutputColumns(ColumnMapping[] mappings, RowBuffer[] functions, IResultSet physicalResultSet) {
      ColumnInfo[] virtualMetadata = physicalResultSet.GetMetadata();
      ColumnBinding[] array = new ColumnBinding[mappings.Length];
      for (int i = 0; i < array.Length; ++i) {
        SqlColumn column = mappings[i].GetColumn();
        if (mappings[i].IsDirectColumn()) {
          array[i] = new PassThroughColumn(column);
        } else if (mappings[i].HasCrossApplyClause()) {
          SqlCrossApply declaringTableValueFunction = mappings[i].GetCrossApply2();
          SqlColumnDefinition columnDefinition = declaringTableValueFunction.GetColumnDef(column.GetColumnName());
          RowBuffer matchingTableValueFunction = this.FindTableFunction(functions, declaringTableValueFunction);
					array[i] = new CrossApplyColumn(i, matchingTableValueFunction, columnDefinition, column.GetAlias());
        } else {
          array[i] = new MetadataColumn(virtualMetadata[mappings[i].GetIndex()], i);
        }
      }
      return array;
    }

    /// <summary>
    /// Returns the first buffer whose hV accepts the CROSS APPLY node, or null when none does.
    /// </summary>
    private RowBuffer FindTableFunction(RowBuffer[] functions, SqlCrossApply crossApplyTVF) {
      foreach (RowBuffer function in functions) {
        if (function.hV(crossApplyTVF)) {
          return function;
        }
      }
      return null;
    }

  }
}
