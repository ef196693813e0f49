/*
 * Translates a parsed SELECT statement into a tree of column, condition and subquery nodes, binds
 * every column reference to a source table, and passes the result to a query executor.
 * CollectTables drives the pass: it resolves the join chain, then handles the select list, WHERE,
 * ORDER BY with GROUP BY, and HAVING in that order. Each clause goes through TranslateExpression
 * and ExpandColumnNodes, and BindColumnTables records each bound leaf in the shared columnMap.
 * EmitNode later reads that columnMap and the ordering flag set during CollectTables. It merges
 * the map into the source translator's map, validates grouping, and configures the executor.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions; // regex

using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// A tree node keyed by the data connection. Besides translating its own statement, it builds
  /// nested SelectTranslator instances to learn which outer columns a subquery uses.
  /// </summary>
  internal class SelectTranslator : TreeNodeBase<IDataConnection> {

    /// <summary>
    /// Handed unchanged to every subquery node and nested translator this class creates.
    /// </summary>
    private IDataSession session = null;
    /// <summary>
    /// Supplies the target table that resolves an unqualified column when several tables are in
    /// scope. It is also shared with nested translators.
    /// </summary>
    private IQueryContext queryContext = null;
    /// <summary>
    /// Holds every bound column node of this statement, keyed by "tableAlias.displayName".
    /// ClearChildren empties it, and the source translator's EmitNode reads it as the child map.
    /// </summary>
    private ColumnMap columnMap = new ColumnMap();
    /// <summary>
    /// Set by AnalyzeOrdering and passed to executor.Configure in EmitNode. It is true when ORDER
    /// BY holds an aggregate or cannot be fully folded into GROUP BY.
    /// </summary>
    private bool hasUnmatchedOrdering = false;

    internal SelectTranslator(IDataConnection connection, IDataSession session, SqlStatement statement, TreeNodeBase<IDataConnection> parent, IQueryContext queryContext)
      : base(connection, statement, parent) {
      this.TryClearChildren();
      this.session = session;
      this.queryContext = queryContext;
    }

    #region SOme static utility methods related to query analysis

    /// <summary>
    /// TranslateColumn upper-cases the name before calling this method, but the comparison is
    /// case-insensitive anyway. A null or unlisted name returns false, so TranslateColumn falls
    /// through to the window, DISTINCT and resolver branches.
    /// </summary>
    public static bool IsAggregateFunction(String name) {
      var isAggregate = StringHelper.EqualsIgnoreCase(name, AggregateFunction.AverageName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.MedianName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.CountName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.CountBigName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.MinName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.MaxName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.SumName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.VarName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.StdDevName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.StdDevPopName)
        || StringHelper.EqualsIgnoreCase(name, AggregateFunction.VarPopName);

      return isAggregate;
    }

    /// <summary>
    /// Only these two names count. Matching formulas are built by WindowFunctionBase.CreateWindow
    /// rather than the function resolver.
    /// </summary>
    public static bool IsWindowFunction(String name) {
      return StringHelper.EqualsIgnoreCase(name, "TumblingWindow")
        || StringHelper.EqualsIgnoreCase(name, "HoppingWindow");
    }

    /// <summary>
    /// Always throws. The " for '...'" suffix is added only when the table and its full name are
    /// both non-null, so callers passing null get just the column name.
    /// </summary>
    public static void ThrowAmbiguousColumn(String columnName, SqlTable table) {
      throw new Exception("Ambiguous column name '"
        + columnName + "' " + (table == null || table.GetFullName() == null ? "" : " for '" + table.GetFullName() + "'"));
    }
    /// <summary>
    /// Climbs to the topmost ancestor so the message can name the clause holding the star. It
    /// throws unconditionally, and the callers decide when a star is misplaced.
    /// </summary>
    private static void ThrowIfAsterisk(IColumnNode node) {
      var root = node == null ? null : node.GetParent();
      while (root != null && root.GetParent() != null) {
        root = root.GetParent();
      }

      throw new Exception("* cannot be put into clause " + root.GetName2());
    }

    /// <summary>
    /// A null node is reported as "..". When the node has no parent, the clause part is left out of
    /// the message.
    /// </summary>
    private static void ThrowUnknownColumn(IColumnNode node, Exception inner) {
      var columnName = node == null ? ".." : node.GetText();
      var root = node == null ? null : node.GetParent();
      while (root != null && root.GetParent() != null) {
        root = root.GetParent();
      }

      if (root == null) {
        throw new Exception("Unknown column name '" + columnName + "'", inner);
      }
      throw new Exception("Unknown column name '" + columnName + "'in " + root.GetName2(), inner);

    }

    /// <summary>
    /// Always throws. The expression and clause text are placed into one fixed sentence.
    /// </summary>
    private static void ThrowNotInGroupBy(String expression, String clause) {
      var message = new TextBuilder();
      message.uS("Column or expression '").uS(expression)
        .uS("' is invalid in the ").uS(clause)
        .uS(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
      throw new Exception(message.ToString());
    }

    #endregion

    #region Data Flow for projection columns, having, join on, order by clauses to detect alias for sub-queries

    /// <summary>
    /// parentMap comes from the source translator and childMap from this one. A null parentMap
    /// means there is no source, and nothing is merged.
    /// </summary>
    private void PushDownColumns(ColumnMap parentMap, ColumnMap childMap, int depth) {
      if (parentMap == null) {
        return;
      }

      // Snapshot of the parent's nodes, because the loop below removes and adds entries in
      // parentMap while it walks them.
      var parentNodes = new ItemList<IColumnNode>();
      foreach (var bucket in parentMap.Values) {
        foreach (var node in bucket.GetColumns()) {
          parentNodes.Add(node);
        }
      }
      foreach (var node in parentNodes) {
        var text = node.GetText();
        var tableName = node.GetTable().GetName();
        // A star in the parent is replaced by one column per child bucket. Each bucket contributes
        // its first non-flattened node, at consecutive output indexes starting at the star's
        // index. For example, a star at index 3 over child buckets x and y yields x at 3 and y at
        // 4.
        if (text.Equals("*")) {
          var index = node.GetOutputIndex();
          foreach (var childBucket in childMap.Values) {
            if (childBucket.HasAmbiguousSource()) {
              ThrowAmbiguousColumn(node.GetText(), node.GetTable());
            }
            parentMap.RemoveColumn(node);
            foreach (var childNode in childBucket.GetColumns()) {
              if (childNode.IsFlattened()) {
                continue;
              }
              parentMap.AddColumn(childNode.GetDepth(), index++, childNode);
              // Only the first non-flattened node of a bucket is added. HasAmbiguousSource has
              // already thrown if there were two.
              break;
            }
          }
        } else {
          // A named parent column looks up the child bucket under its table name and the column
          // text. When found, it takes over the child's non-flattened binding through CopyFrom.
          String key = tableName + "." + text;
          if (childMap.ContainsKey(key)) {
            var childBucket = childMap.Hj(key);
            if (childBucket.HasAmbiguousSource()) {
              ThrowAmbiguousColumn(node.GetText(), node.GetTable());
            }

            foreach (var childNode in childBucket.GetColumns()) {
              if (childNode.IsFlattened()) {
                continue;
              }
              node.CopyFrom(childNode);
            }
          }
        }
      }
      // Flattened child nodes are carried into the parent with index -1. ResolveIndex turns that
      // into int.MaxValue, because these nodes are flattened.
      foreach (var childBucket in childMap.Values) {
        foreach (var childNode in childBucket.GetColumns()) {
          if (!childNode.IsFlattened()) {
            continue;
          }
          parentMap.AddColumn(childNode.GetDepth(), -1, childNode);
        }
      }
    }

    /// <summary>
    /// Requires a bound table, because GetGroupedColumns groups by the table's full name. Index -1
    /// lets ResolveIndex allocate the next automatic slot.
    /// </summary>
    private void AddDefaultColumnNode(IColumnNode node) { // setDefaultColumnNode
      Assertions.Require(node.GetTable() != null);
      columnMap.AddColumn(GetDepth(), -1, node);
    }
    /// <summary>
    /// Leaves an already bound table as it is. An unbound column with no tables in scope throws
    /// "Unknown column". A pseudo column, or any column when there is exactly one table, takes the
    /// first table.
    /// </summary>
    protected void BindColumnTables(IColumnNode node, ItemList<SqlTable> tables) { // determineTable
      Assertions.Require(node != null);
      Assertions.Require(node.HasExpression() || !StringHelper.IsNullOrEmpty(node.GetText()));
      var table = node.GetTable();
      if (table == null) {
        var text = node.GetText();
        if (tables.CountItems() == 0) {
          ThrowUnknownColumn(node, null);
        }
        if (tables.CountItems() > 1 && !node.IsPseudo()) {
          // With several tables, a star is cloned once per flattened table of every candidate, and
          // only the clones are registered. For example, "*" over "a JOIN b" yields one clone for
          // a and one for b; the original node is never added.
          if (StringSlicer.t(text, "*")) {
            foreach (var candidate in tables) {
              var flattened = FlattenTables(candidate);
              foreach (var flatTable in flattened) {
                var copy = node.CloneWithSlot(node.GetDepth(), node.GetOperator());
                copy.SetTable(flatTable);
                AddDefaultColumnNode(copy);
              }
            }
            return;
          }
          // Any other unqualified column among several tables binds to the query context's target
          // table. If there is no target table, it is reported as ambiguous.
          table = queryContext.GetTargetTable();
          if (table == null) {
            ThrowAmbiguousColumn(text, null);
          }
          node.SetTable(table);
        } else {
          table = tables.GetItem(0);
          node.SetTable(table);
        }
      }
      AddDefaultColumnNode(node);
    }

    /**
		 * Recursively determine nested join and store into parameter
		 * finalTableList.
		 */
    private static void CollectNestedJoin(ItemList<SqlTable> finalTableList, SqlTable table) {
      // The joined table is collected before the table that joins it. For T joined to U, the list
      // gets U and then T. A nested join is descended into in place of its owner. A table backed
      // by a subquery is added as it is and not descended into.
      if (table.HasJoin()) {
        CollectNestedJoin(finalTableList, table.GetJoin().GetTable());
      }
      var nestedJoin = table.GetNestedJoin();
      var query = table.GetQuery();
      if (nestedJoin == null && query == null) {
        finalTableList.Add(table);
      } else {
        if (nestedJoin != null) {
          table = nestedJoin;
        } else if (query != null) {
          finalTableList.Add(table);
          return;
        }

        CollectNestedJoin(finalTableList, table);
      }
    }

    /// <summary>
    /// Without a nested join, only the table itself is taken and its own join link is not followed.
    /// Each cross-apply pseudo table is then appended in chain order.
    /// </summary>
    public static ItemList<SqlTable> FlattenTables(SqlTable table) { // getFlattenTableList
      var tables = new ItemList<SqlTable>();
      if (table.GetNestedJoin() != null) {
        CollectNestedJoin(tables, table.GetNestedJoin());
      } else {
        tables.Add(table);
      }
      var crossApply = table.GetCrossApply();
      while (crossApply != null) {
        tables.Add(crossApply.GetPseudoTable());
        crossApply = crossApply.GetCrossApply();
      }
      var result = tables;

      return result;
    }


    /// <summary>
    /// Formula columns are checked in this order: aggregate, window, DISTINCT, the FunctionValueSet
    /// marker, and finally the connection's function resolver. Non-formula columns translate their
    /// expression, or become a ColumnNode when they are a general column.
    /// </summary>
    private ISegment TranslateColumn(SqlColumn column, ITreeNode parent, bool isHaving, ItemList<SqlTable> tables) {
      ISegment node;
      if (column is SqlFormulaColumn) {
        var formula = (SqlFormulaColumn)column;
        node = null;
        var functionName = formula.GetColumnName();
        if (functionName != null) {
          functionName = functionName.ToUpper();
        }

        var isPlain = false;
        if (IsAggregateFunction(functionName)) {
          // An aggregate whose parent reports IsLiteral is refused. IsLiteral is the flag
          // ValidateGrouping treats as marking an aggregate.
          if (parent != null && parent.IsLiteral()) {
            throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
          }
          node = new AggregateColumn(formula, parent);
        } else if (IsWindowFunction(functionName)) {
          node = WindowFunctionBase.CreateWindow(formula, parent);
          // The window node may wrap the formula, so the parameters translated below are taken
          // from the window's formula column.
          formula = ((WindowFunctionBase)node).GetFormulaColumn();
        } else if (StringHelper.EqualsIgnoreCase(functionName, "DISTINCT")) {
          node = new DistinctWrapper(formula, parent);
        } else if (StringHelper.EqualsIgnoreCase(functionName, FunctionValueSet.FunctionMarker)) {
          node = new FunctionValueSet(functionName, parent);
        } else {
          var connection = this.GetKey();
          var function = connection.GetFunctionResolver(this.GetStatement()).ResolveFunction(formula);
          Assertions.Require(function != null);
          // Server-side functions translate their parameters only to collect the table aliases
          // they refer to. Aliases are upper-cased, so "t" and "T" count once. More than one alias
          // throws. Zero or one alias returns an adapter bound to that table, or to null, and the
          // parameters are not attached as children.
          if (function != null && function.IsServerSideFunction()) {
            var aliasTables = new TypedHashtable<String, SqlTable>();
            foreach (var parameter in formula.GetParameters()) {
              var child = TranslateExpression(parameter, formula.GetAlias(), null, null, isHaving, tables);
              CollectTableAliases(child, aliasTables);
            }
            if (aliasTables.GetCount2() > 1) {
              throw new Exception("Statement clause with server-side function is not supported: "
                + SqlBuilder.CreateBuilder().BuildExpr(formula));
            }
            SqlTable functionTable = null;
            foreach (var aliasTable in aliasTables.GetValues()) {
              functionTable = aliasTable;
              break;
            }
            return new FormulaColumnAdapter(formula, parent, functionTable);
          }

          // A resolved function becomes a FunctionFormulaColumn only under a FunctionValueSet or a
          // parent flagged literal, flattened, grouped or ordered. Otherwise it becomes a
          // PlainColumnSet.
          var needsFormula = parent != null && (parent is FunctionValueSet || parent.IsLiteral() || parent.IsFlattened() || parent.IsGrouped() || parent.IsOrdered());
          if (needsFormula) {
            node = new FunctionFormulaColumn(formula, functionName, parent, function);
          } else {
            node = new PlainColumnSet(functionName, parent);
            isPlain = true;
          }
        }

        foreach (var parameter in formula.GetParameters()) {
          // For a plain set, parameters are translated with no parent. A nested call then sees a
          // null parent, so it also becomes a plain set and skips the aggregate-in-aggregate
          // check. Each translated child is appended by passing null as the replaced child.
          var child = TranslateExpression(parameter, formula.GetAlias(), isPlain ? null : node, null, isHaving, tables);
          node.ReplaceChild(null, child);
        }
      } else {
        // An expression on the column takes precedence over treating it as a general column
        // reference.
        var expr = column.GetExpr();
        if (expr != null) {
          return TranslateExpression(expr, column.GetAlias(), parent, null, isHaving, tables);
        }
        if (column is SqlGeneralColumn) {
          return new ColumnNode(column, parent, column.GetTable());
        }
        throw new Exception("Not supported clause: " + column.GetColumnName());

      }

      return node;
    }


    /// <summary>
    /// Visits children first, then records a column node's table under its upper-cased alias. A
    /// repeated alias overwrites the earlier entry. Aliases matched by StringSlicer.t against
    /// ConstantMarker are skipped.
    /// </summary>
    private void CollectTableAliases(ITreeNode node, TypedHashtable<String, SqlTable> aliasTables) {
      if (node.GetChildren() != null) {
        foreach (var child in node.GetChildren()) {
          CollectTableAliases(child, aliasTables);
        }
      }

      if (node is IColumnNode) {
        var table = ((IColumnNode)node).GetTable();
        if (table != null) {
          var alias = table.GetAlias();
          if (alias != null && !StringSlicer.t(alias, ExpressionNodeBase.ConstantMarker)) {
            aliasTables.SetItem(alias.ToUpper(), table);
          }
          return;
        }
      }
    }

    private ISegment TranslateCondition(SqlConditionNode condition, string alias, ITreeNode parent, SqlJoin join, bool isHaving, ItemList<SqlTable> tables) {
      if (condition is SqlCondition) {
        var logical = new LogicalConditionNode((SqlCondition)condition, parent, join, isHaving);
        logical.SetLeft(TranslateExpression(((SqlCondition)condition).GetLeft(), null, logical, null, isHaving, tables));
        logical.SetRight(TranslateExpression(((SqlCondition)condition).GetRight(), null, logical, null, isHaving, tables));

        return logical;
      }

      // A criterion missing one side gets a boolean true constant on that side. If both sides are
      // null, TranslateExpression turns each into a null constant.
      if (condition is SqlCriteria) {
        var filter = new SqlCriteriaFilter((SqlCriteria)condition, parent, join, isHaving);
        var left = ((SqlCriteria)condition).GetLeft();
        var right = ((SqlCriteria)condition).GetRight();

        if (left == null && right != null) {
          left = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
        }
        if (right == null && left != null) {
          right = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
        }
        var leftNode = TranslateExpression(left, null, filter, null, isHaving, tables);
        var rightNode = TranslateExpression(right, null, filter, null, isHaving, tables);

        filter.SetLeft(leftNode);
        filter.SetRight(rightNode);
        return filter;
      }

      if (condition is SqlConditionNot) {
        // Only NOT receives the join. The other condition nodes pass null down to their operands.
        var not = new NotCondition((SqlConditionNot)condition, parent, join, isHaving);
        not.ReplaceChild(null, TranslateExpression(((SqlConditionNot)condition).GetCondition(), null, not, join, isHaving, tables));
        return not;
      }

      if (condition is SqlConditionExists) {
        // EXISTS becomes a correlated subquery node that carries the outer columns the subquery
        // refers to, as found by GetSubQueryColumns.
        var subQuery = ((SqlConditionExists)condition).GetSubQuery();
        var columns = this.GetSubQueryColumns(subQuery, tables);
        var subQueryExpr = new SqlSubQueryExpression(subQuery);
        var existsNode = new CorrelatedSubQueryNode(columns, subQueryExpr, alias, parent, isHaving, session, this.GetKey());

        return existsNode;
      }

      throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
    }

    /// <summary>
    /// Renders a separate translator for the subquery into a QueryPlanner, then asks the planner
    /// which columns it requested from each outer table alias. Inner aliases are gathered
    /// lower-cased along the subquery's join chain. An outer table is skipped when an inner table
    /// has the same alias and the same name. An empty result means the subquery uses no outer
    /// columns.
    /// </summary>
    private ItemList<IColumnNode> GetSubQueryColumns(SqlQueryStatement query, ItemList<SqlTable> outerTables) {
      var translator = new SelectTranslator(this.GetKey(), session, query, null, queryContext);
      var planner = new QueryPlanner();
      translator.Render(planner);
      planner.SetContext(queryContext, null);

      var innerTables = new TypedHashtable<String, SqlTable>();

      var table = query.GetTable();
      while (table != null) {
        var alias = table.GetAlias();
        if (!StringHelper.IsNullOrEmpty(alias)) {
          innerTables.SetItem(table.GetAlias().ToLower(), table);
        }

        table = table.GetJoin()?.GetTable();
      }

      var columns = new ItemList<IColumnNode>();
      foreach (var outerTable in outerTables) {
        var alias = outerTable.GetAlias();
        if (!StringHelper.IsNullOrEmpty(alias)) {
          alias = alias.ToLower();
        }

        if (innerTables.ContainsKey(alias)) {
          table = innerTables.GetItem(alias);
          if (StringHelper.EqualsIgnoreCase(outerTable.GetName(), table.GetName())) {
            continue;
          }
        }

        var outerColumns = planner.GetResultItemsFor(outerTable.GetAlias());
        foreach (var column in outerColumns) {
          columns.Add(column);
        }
      }


      var result = columns;
      return result;
    }

    /// <summary>
    /// A null expression is translated as a SQL NULL constant. A subquery that is not a SELECT
    /// falls through to the final throw.
    /// </summary>
    private ISegment TranslateExpression(SqlExpression expr, String alias, ITreeNode parent, SqlJoin join, bool isHaving, ItemList<SqlTable> tables) {
      if (expr == null) {
        expr = new SqlValueExpression(SqlValue.GetNullValueInstance());
      }

      if (expr is SqlColumn) {
        return TranslateColumn((SqlColumn)expr, parent, isHaving, tables);
      }

      if (expr is SqlConditionNode) {
        return TranslateCondition((SqlConditionNode)expr, alias, parent, join, isHaving, tables);
      }

      if (expr is SqlValueExpression) {
        return new ConstantNode((SqlValueExpression)expr, parent, alias);
      }

      if (expr is SqlSubQueryExpression) {
        var query = ((SqlSubQueryExpression)expr).GetQuery();
        if (query is SqlSelectStatement) {
          // A subquery on the right of an IN criterion is translated as an IN-subquery. Every
          // other SELECT subquery is scalar.
          var isInSelect = parent != null && parent is SqlCriteriaFilter && ((SqlCriteriaFilter)parent).IsInSelect();
          if (isInSelect) {
            return new InSubqueryExpression((SqlSubQueryExpression)expr, alias, parent, isHaving, session, GetKey());
          }
          var columns = this.GetSubQueryColumns(query, tables);
          // A scalar subquery that references no outer columns gets the plain
          // ScalarSubqueryExpression. A correlated one gets a ScalarSubQueryNode, whose first flag
          // is false only at the root of a clause.
          if (columns == null || columns.CountItems() == 0) {
            return new ScalarSubqueryExpression((SqlSubQueryExpression)expr, alias, parent, isHaving, session, GetKey());
          }

          var isRoot = parent == null;
          var scalarNode = new ScalarSubQueryNode(!isRoot, columns, (SqlSubQueryExpression)expr, alias, parent, isHaving, session, GetKey());
          return scalarNode;
        }
      }

      if (expr is SqlExpressionList) {
        return TranslateExpressionList((SqlExpressionList)expr, alias, parent, join, isHaving, tables);
      }

      throw new Exception("Expression is not supported: " + expr.ToString());
    }

    /// <summary>
    /// Each list item becomes a child of a PlainColumnSet named "IN", in list order.
    /// </summary>
    private ISegment TranslateExpressionList(SqlExpressionList list, string alias, ITreeNode parent, SqlJoin join, bool isHaving, ItemList<SqlTable> tables) {
      var exprs = list.GetExprList();
      ISegment node = new PlainColumnSet("IN", parent);
      foreach (var expr in exprs) {
        node.ReplaceChild(null, TranslateExpression(expr, alias, node, join, isHaving, tables));
      }

      var result = node;
      return result;
    }

    /// <summary>
    /// Collects the leaf column nodes under node, visiting children before the node itself. The
    /// children are copied to an array first, because ReplaceChild can change the list while it is
    /// walked. Correlated subquery nodes are not collected, but their children are.
    /// </summary>
    protected ItemList<IColumnNode> ExpandColumnNodes(ITreeNode node, SqlCollection<SqlColumn> selectColumns, SqlJoin join, bool isHaving, ItemList<SqlTable> tables) {

      var result = new ItemList<IColumnNode>();
      if (node == null) {
        return result;
      }
      var children = node.GetChildren();
      if (children != null) {
        foreach (ISegment child in children.ToArrayOf(typeof(ISegment))) {
          result.AddRange(ExpandColumnNodes(child, selectColumns, join, isHaving, tables));
        }
      }

      if (node is IColumnNode && !(node is CorrelatedSubQueryNode)) {
        var columnNode = (IColumnNode)node;
        var index = -1;
        if (columnNode.IsOrdered()) {
          // A display name made only of digits, such as ORDER BY 2, is taken as a position. The
          // one-based position is converted to a zero-based index into the select list.
          index = this.ParseOrdinal(columnNode.GetDisplayName()) - 1;
        }
        // An ordered, grouped or correlated column with no ordinal may name a select-list alias.
        // GetDefaultColumnIndex finds its position in that case.
        if (index < 0 && (columnNode.IsOrdered() || columnNode.IsGrouped() || columnNode.IsCorrelated())) {
          index = this.GetDefaultColumnIndex(columnNode, selectColumns);
        }
        // The matching select expression is translated and swapped in for the reference. It is
        // then expanded again with null selectColumns, so an alias cannot resolve a second time.
        // For example, ORDER BY 2 picks select column index 1 and returns that expression's
        // leaves.
        if (index >= 0) {
          var column = selectColumns.Get(index);
          var parent = node.GetParent();
          var newParentNode = TranslateExpression(column, column.GetAlias(), parent, join, isHaving, tables);
          if (parent != null) {
            parent.ReplaceChild(columnNode, newParentNode);
          }
          return ExpandColumnNodes(newParentNode, null, join, isHaving, tables);
        }

        result.Add(columnNode);
      }

      return result;
    }

    private SqlTable ResolveTable(SqlStatement statement, SqlTable table) {
      var resolved = ResolveTableJoins(statement, table);
      return resolved;
    }

    /// <summary>
    /// Must run after the WHERE pass. Its result is only stored here and read in EmitNode.
    /// </summary>
    private void AnalyzeOrdering(SqlStatement statement, ItemList<SqlTable> tables) {
      this.hasUnmatchedOrdering = this.HasUnmatchedOrdering(GetGroupByColumns(statement), GetOrderByColumns(statement), tables, GetExclusiveColumns(statement));
    }

    private SqlCollection<SqlExpression> GetGroupByColumns(SqlStatement statement) // getGroupByColumns
        {
      var columns = GetGroupByList(statement);
      return columns;
    }

    private SqlCollection<SqlOrderSpec> GetOrderByColumns(SqlStatement statement) // getOrderByColumns
        {
      var columns = GetOrderByList(statement);
      return columns;
    }

    private SqlCollection<SqlColumn> GetExclusiveColumns(SqlStatement statement) // getExclusiveColumns
        {
      var columns = this.GetSelectList(statement);
      return columns;
    }

    private void ProcessHavingClause(SqlStatement statement, ItemList<SqlTable> tables) {
      ApplyHavingClause(statement, tables);
    }

    private void CollectStatementMetaInfo(SqlStatement statement, IQueryExecutor executor) { // collectStatementMetaInfo
      ApplyPagingClause(statement, executor);
    }

    private void DetermineJoinTable(ItemList<SqlTable> tables) // determineJoinTable
        {
      // ExpandJoinChain requires exactly one starting table, so an empty table list skips it.
      if (tables.CountItems() > 0) {
        ExpandJoinChain(tables);
      }
    }

    private void CheckColumns(SqlStatement statement, ItemList<SqlTable> tables) {
      // here is the check for the otherwise ambiguous column name
      TranslateColumns(statement.GetColumns(), tables);
    }

    /// <summary>
    /// Returns -1 without a select list, or when the node sits two or more levels below the top.
    /// Select aliases are compared case-insensitively.
    /// </summary>
    private int GetDefaultColumnIndex(IColumnNode node, SqlCollection<SqlColumn> selectColumns) // getDefaultColumnIndex
        {
      if (selectColumns == null) {
        return -1;
      }
      if (node.GetParent() != null && node.GetParent().GetParent() != null) {
        return -1;
      }
      var name = node.GetDisplayName();
      var table = node.GetTable();
      var tableAlias = table == null ? null : table.GetAlias();
      var position = -1;
      var found = -1;
      foreach (var column in selectColumns) {
        position++;
        if (!StringHelper.EqualsIgnoreCase(name, column.GetAlias())) {
          continue;
        }
        // When both the reference and the select column carry a table alias, an equal alias
        // returns that position at once and a different alias is skipped. Otherwise a second match
        // throws. For example, ORDER BY total against "a.x AS total, b.y AS total" is ambiguous,
        // but ORDER BY a.total returns 0.
        if (tableAlias != null) {
          var columnTable = column.GetTable();
          if (columnTable != null) {
            var columnTableAlias = columnTable.GetAlias();
            if (!StringHelper.IsNullOrEmpty(columnTableAlias)) {
              if (StringHelper.EqualsIgnoreCase(columnTableAlias, tableAlias)) {
                return position;
              }
              continue;
            }
          }
        }
        if (found >= 0) {
          ThrowAmbiguousColumn(name, table);
        }

        found = position;
      }
      return found;
    }

    /// <summary>
    /// Returns false when neither ORDER BY nor GROUP BY is present. Each clause is expanded twice:
    /// first against select aliases with binding, then without aliases to collect the final leaves.
    /// </summary>
    private bool HasUnmatchedOrdering(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy, ItemList<SqlTable> tables, SqlCollection<SqlColumn> selectColumns) {
      if ((groupBy == null || groupBy.Size() == 0) && (orderBy == null || orderBy.Size() == 0)) {
        return false;
      }

      var orderNodes = null as ItemList<IColumnNode>;
      var orderGroup = null as OrderGroupNode;
      var orderMap = null as TypedHashtable<ITreeNode, SqlOrderSpec>;
      var unmatched = false;
      if (orderBy != null && orderBy.Size() > 0) {
        orderMap = new TypedHashtable<ITreeNode, SqlOrderSpec>();
        orderGroup = new OrderGroupNode(null, orderBy);
        orderGroup.SetOrderMap(orderMap);
        foreach (var spec in orderBy) {
          var child = TranslateExpression(spec.GetExpr(), null, orderGroup, null, false, tables);
          orderGroup.ReplaceChild(null, child);
          // Each translated ORDER BY item is mapped back to its spec, so OrderGroupNode can find
          // the direction and other spec details for a child.
          orderMap.SetItem(child, spec);
        }

        orderNodes = ExpandColumnNodes(orderGroup, selectColumns, null, false, tables);
        foreach (var node in orderNodes) {
          BindColumnTables(node, tables);
        }

        orderNodes = this.ExpandColumnNodes(orderGroup, null, null, false, tables);
        foreach (var node in orderNodes) {
          // Any ORDER BY leaf that reports IsLiteral marks the ordering as unmatched, and GROUP BY
          // is then given no ORDER BY list.
          if (node.IsLiteral()) {
            unmatched = true;
            break;
          }
        }
      }


      ItemList<IColumnNode> groupNodes = null;
      OrderGroupNode groupNode = null;

      if (groupBy != null && groupBy.Size() > 0) {
        groupNode = new OrderGroupNode(groupBy, unmatched ? null : orderBy);
        foreach (var expr in groupBy) {
          var child = TranslateExpression(expr, null, groupNode, null, false, tables);
          groupNode.ReplaceChild(null, child);
        }

        groupNodes = ExpandColumnNodes(groupNode, selectColumns, null, false, tables);
        foreach (var node in groupNodes) {
          BindColumnTables(node, tables);
        }

        groupNodes = this.ExpandColumnNodes(groupNode, null, null, false, tables);
      }

      if (!unmatched && orderNodes != null && groupNodes != null) {
        var orderChildren = orderGroup.GetChildren();
        var groupChildren = groupNode.GetChildren();
        // Each ORDER BY item, from last to first, must be equivalent to some GROUP BY item. The
        // group item is reordered, and the order item is removed from the tree and from columnMap.
        // Removing children while walking from the last index leaves the indexes still to visit
        // unchanged. For example, GROUP BY a, b ORDER BY b, a stays matched, while ORDER BY c
        // makes the result true.
        for (var orderIndex = orderChildren.CountItems() - 1; orderIndex >= 0; orderIndex--) {
          var orderChild = orderChildren.GetItem(orderIndex);
          var matched = false;
          for (var groupIndex = 0; groupIndex < groupChildren.CountItems(); groupIndex++) {
            var groupChild = groupChildren.GetItem(groupIndex);
            if (orderChild.IsEquivalentTo(groupChild)) {
              groupNode.ReorderChildren(groupChild);
              foreach (var node in ExpandColumnNodes(orderChild, null, null, false, tables)) {
                this.columnMap.RemoveColumn(node);
              }

              orderGroup.RemoveChild(orderChild);
              matched = true;

              break;
            }
          }

          if (!matched) {
            unmatched = true;
            break;
          }
        }
      }

      return unmatched;
    }

    /// <summary>
    /// Only all-digit text is parsed. Digits too large for int make TryParse fail and set ordinal
    /// to 0, so the caller gets index -1.
    /// </summary>
    private int ParseOrdinal(String text) {
      if (text != null && Regex.IsMatch(text, "^\\d+$")) {
        var ordinal = -1;
        int.TryParse(text, out ordinal);
        return ordinal;
      }
      return -1;
    }

    /// <summary>
    /// A null condition adds nothing. Select aliases are consulted only when selectColumns is
    /// passed, which ApplyHavingClause does.
    /// </summary>
    private void ProcessCondition(SqlConditionNode condition, ItemList<SqlTable> tables, SqlJoin join, bool isHaving, SqlCollection<SqlColumn> selectColumns) {
      if (condition == null) {
        return;
      }
      var conditionNode = TranslateExpression(condition, null, null, join, isHaving, tables);
      var columnNodes = ExpandColumnNodes(conditionNode, selectColumns, join, isHaving, tables);
      foreach (var node in columnNodes) {
        BindColumnTables(node, tables);
      }
    }

    /// <summary>
    /// Scans all bound columns and rejects a star inside a flattened or grouped node. A star under
    /// an aggregate also throws when the topmost node reports IsLiteral and is not a leaf join
    /// node. An aggregate inside GROUP BY throws. The remaining columns are sorted into GROUP BY,
    /// ORDER BY and other root segments for the coverage checks.
    /// </summary>
    private static void ValidateGrouping(ComparableSortedMap<string, IColumnSet> groupedColumns) {
      var hasAggregate = false;
      var groupBySegments = new TypedHashtable<ISegment, ISegment>();
      var orderBySegments = new TypedHashtable<ISegment, ISegment>();
      var havingSegments = new TypedHashtable<ISegment, ISegment>();

      foreach (IColumnSet columnSet in groupedColumns.Values) {
        foreach (var node in columnSet.AsList()) {
          hasAggregate = hasAggregate || node.IsLiteral();
          if (StringHelper.EqualsIgnoreCase(node.GetText(), "*")) {
            if (node.IsFlattened() || node.IsGrouped()) {
              ThrowIfAsterisk(node);
            }
            if (node.IsLiteral()) {
              ITreeNode root = node;
              while (root.GetParent() != null) {
                root = root.GetParent();
              }
              if (root.IsLiteral() && !((IJoinNode)root).IsLeaf()) {
                ThrowIfAsterisk(node);
              }
            }
          }

          if (node.IsGrouped()) {
            if (node.IsLiteral()) {
              throw new Exception("Cannot use an aggregate in GROUP BY clause");
            }

            AddRootSegment(node, groupBySegments);
          } else if (node.IsOrdered()) {
            AddRootSegment(node, orderBySegments);
          } else {
            // Only plain, non-expression, correlated columns outside GROUP BY and ORDER BY are
            // checked as HAVING segments.
            if (!node.IsLiteral() && !node.HasExpression() && node.IsCorrelated()) {
              AddRootSegment(node, havingSegments);
            }
          }
        }
      }

      // ORDER BY coverage is enforced only when the query aggregates or groups. HAVING coverage is
      // always checked.
      if (hasAggregate || groupBySegments.GetCount2() > 0) {
        CheckColumnsInGroupBy(orderBySegments, groupBySegments, "ORDER BY");
      }

      CheckColumnsInGroupBy(havingSegments, groupBySegments, "HAVING");
    }

    /// <summary>
    /// Climbs to the segment just below the topmost ancestor, which is one item of a clause's group
    /// node. For node N under P under root R, the key is P. A node with no parent is its own key.
    /// Keying by the segment collapses repeats.
    /// </summary>
    private static void AddRootSegment(IColumnNode node, TypedHashtable<ISegment, ISegment> segments) {
      ISegment segment = node;
      ITreeNode current = segment;
      while (current is ISegment && current.GetParent() != null) {
        segment = (ISegment)current;
        current = current.GetParent();
      }

      segments.SetItem(segment, segment);
    }

    /// <summary>
    /// Segments that report IsLiteral are exempt, so aggregated ORDER BY or HAVING items pass.
    /// </summary>
    private static void CheckColumnsInGroupBy(TypedHashtable<ISegment, ISegment> segments, TypedHashtable<ISegment, ISegment> groupBySegments, String clause) {
      foreach (var segment in segments.GetKeys()) {
        if (segment.IsLiteral()) {
          continue;
        }
        if (!IsCoveredByGroupBy(segment, groupBySegments)) {
          ThrowNotInGroupBy(segment.GetName2(), clause);
        }
      }
    }

    /// <summary>
    /// A node is covered when it is equivalent to a GROUP BY item, or when its parent is a subquery
    /// node. A node is also covered when every child that is neither an expression nor literal is
    /// covered. For example, with GROUP BY a, ORDER BY UPPER(a) passes through its child a. A leaf
    /// that matches nothing fails.
    /// </summary>
    private static bool IsCoveredByGroupBy(ITreeNode node, TypedHashtable<ISegment, ISegment> groupBySegments) {
      foreach (var groupSegment in groupBySegments.GetKeys()) {
        if (node.IsEquivalentTo(groupSegment)) {
          return true;
        }
      }

      if (node.GetParent() != null && node.GetParent() is SubQueryNodeBase) {
        return true;
      }

      var children = node.GetChildren();
      if (children != null) {
        foreach (var child in children) {
          if (child.HasExpression()) {
            continue;
          }
          if (child.IsLiteral()) {
            continue;
          }
          if (!IsCoveredByGroupBy(child, groupBySegments)) {
            return false;
          }
        }
        return true;
      }

      return false;
    }
    // checkColumnListInGroupByClause

    private ComparableSortedMap<string, IColumnSet> GetGroupedColumns() {
      // The result is cached inside ColumnMap until RemoveColumn clears it.
      var grouped = columnMap.GetGroupedColumns();
      return grouped;
    }

    protected override ItemList<SqlTable> CollectTables(IQueryExecutor executor, SqlStatement statement) { // buildDataFlow
      // The base class supplies the tables in scope. Every step below binds columns against this
      // same list.
      var tables = base.CollectTables(executor, statement);

      // determineJoinTable
      DetermineJoinTable(tables);

      // check for the unhandled remaining columns ahead of time, for better
      // error reporting
      CheckColumns(statement, tables);

      // DataFlow process for the where clause
      ProcessCondition(statement.GetCriteria(), tables, null, false, null);

      // Runs after WHERE binding and before HAVING, so ORDER BY and GROUP BY leaves enter
      // columnMap before HAVING validation reads it.
      AnalyzeOrdering(statement, tables);

      ProcessHavingClause(statement, tables);

      CollectStatementMetaInfo(statement, executor);

      var result = tables;
      return result;
    }

    /// <summary>
    /// Also empties columnMap, so a later pass rebinds from scratch.
    /// </summary>
    protected override void ClearChildren(ItemList<IVisitable<IDataConnection>> children) {
      base.ClearChildren(children);

      columnMap.Clear();
    }

    protected override void EmitNode(int depth, IQueryExecutor executor) { // pushDownMetaInfToTable

      // The source translator's map is the parent and this map is the child. Without a source,
      // PushDownColumns returns at once. Validation runs before Configure, so an invalid grouping
      // throws before the executor is touched.
      PushDownColumns(GetSource() == null ? null : ((SelectTranslator)GetSource()).columnMap, columnMap, depth);
      ValidateGrouping(GetGroupedColumns());
      executor.Configure(GetGroupedColumns(), hasUnmatchedOrdering);
    }

    /// <summary>
    /// Any table returned by the base class goes through ResolveTableJoins, so a comma-separated
    /// FROM list arrives here already chained into joins.
    /// </summary>
    protected override SqlTable ExtractTable(SqlStatement statement) {
      var table = base.ExtractTable(statement);
      var resolved = ResolveTable(statement, table);
      return resolved;
    }

    /// <summary>
    /// Select columns are expanded without select aliases, so the select list cannot refer to its
    /// own aliases.
    /// </summary>
    protected virtual void TranslateColumns(SqlCollection<SqlColumn> columns, ItemList<SqlTable> tables) {
      foreach (var column in columns) {
        var node = TranslateExpression(column, column.GetAlias(), null, null, false, tables);
        var columnNodes = ExpandColumnNodes(node, null, null, false, tables);
        foreach (var columnNode in columnNodes) {
          BindColumnTables(columnNode, tables);
        }
      }
    }

    /// <summary>
    /// These clause getters cast to SqlSelectStatement, which throws InvalidCastException for any
    /// other statement type.
    /// </summary>
    protected virtual SqlCollection<SqlExpression> GetGroupByList(SqlStatement statement) {
      var select = (SqlSelectStatement)statement;
      var groupBy = select.GetGroupBy();
      return groupBy;
    }

    protected virtual SqlCollection<SqlOrderSpec> GetOrderByList(SqlStatement statement) {
      SqlSelectStatement select = (SqlSelectStatement)statement;
      var orderBy = select.GetOrderBy();
      return orderBy;
    }

    protected virtual SqlCollection<SqlColumn> GetSelectList(SqlStatement statement) {
      SqlCollection<SqlColumn> columns = statement.GetColumns();
      return columns;
    }

    protected virtual void ApplyHavingClause(SqlStatement statement, ItemList<SqlTable> tables) {
      SqlSelectStatement select = (SqlSelectStatement)statement;
      this.ProcessCondition(select.GetHavingClause(), tables, null, true, statement.GetColumns());
    }

    protected virtual void ApplyPagingClause(SqlStatement statement, IQueryExecutor executor) {
      SqlSelectStatement select = (SqlSelectStatement)statement;
      executor.SetOffset(select.GetLimit());
      executor.SetLimit(select.GetOffset());
    }

    /// <summary>
    /// Follows the join links from the single starting table. Each joined table is appended before
    /// its ON condition is bound, so the condition sees every table joined so far. For a JOIN b
    /// JOIN c, b's condition sees [a, b] and c's sees [a, b, c].
    /// </summary>
    protected virtual void ExpandJoinChain(ItemList<SqlTable> tables) {
      Assertions.Require(tables.CountItems() == 1);
      var table = tables.GetItem(0);
      var join = table.GetJoin();
      while (join != null) {
        table = join.GetTable();
        tables.Add(table);

        this.ProcessCondition(join.GetCondition(), tables, join, false, null);

        join = table.GetJoin();
      }
    }

    /// <summary>
    /// A FROM list of several tables with no explicit join is rebuilt as a right-nested chain of
    /// INNER joins. The WHERE criteria are attached only to the first join built. For [a, b, c], b
    /// joins c under WHERE, and a joins that result with no condition.
    /// </summary>
    protected virtual SqlTable ResolveTableJoins(SqlStatement statement, SqlTable table) {
      SqlSelectStatement select = (SqlSelectStatement)statement;
      var criteria = statement.GetCriteria();
      var tables = select.GetTables();
      if (table.GetJoin() == null && tables.Size() > 1) {
        var joined = tables.Get(tables.Size() - 1);
        for (var index = tables.Size() - 2; index >= 0; index--) {
          var join = new SqlJoin(JoinType.INNER, joined, criteria);
          var current = tables.Get(index);
          current = new SqlTable(current.GetCatalog(), current.GetSchema(), current.GetName(), current.GetAlias(), join, null, current.GetQuery(), null, current.GetCrossApply());
          joined = current;
          criteria = null;
        }
        table = joined;
      }

      var result = table;
      return result;
    }
    #endregion
    #region Inner data structures

    /// <summary>
    /// A sorted map with case-insensitive keys, from "tableAlias.displayName" to the bucket of
    /// bound copies under that key. It also caches a per-table grouping.
    /// </summary>
    public sealed class ColumnMap : ComparableSortedMap<String, SelectTranslator.ColumnMap.ColumnBucket> {

      private ComparableSortedMap<String, IColumnSet> groupedColumns = null;
      /// <summary>
      /// The counter for automatic output indexes. The first auto index is 9999, the next 19999,
      /// and so on.
      /// </summary>
      private int nextIndex = -1;

      public ColumnMap() : base(new CaseInsensitiveComparer()) { }

      #region methods of its own

      /// <summary>
      /// Flattened, grouped or ordered nodes always get int.MaxValue, even when an index is passed.
      /// Otherwise a non-negative index is kept, and -1 draws the next automatic slot.
      /// </summary>
      private int ResolveIndex(int index, ISegment node) {
        if (node != null && (node.IsFlattened() || node.IsGrouped() || node.IsOrdered())) {
          return int.MaxValue;
        }
        if (index >= 0) {
          return index;
        }

        nextIndex += 10000;
        return nextIndex;
      }

      /// <summary>
      /// A null alias concatenates as empty, giving ".name".
      /// </summary>
      private String BuildKey(String name, string tableAlias) {
        var key = tableAlias + "." + name;
        return key;
      }

      /// <summary>
      /// The bucket stores a clone rather than node itself. AddBinding also swaps the clone into
      /// node's parent.
      /// </summary>
      public void AddColumn(int depth, int index, IColumnNode node) {
        var key = BuildKey(node.GetDisplayName(), node.GetTableAlias());
        ColumnBucket bucket;
        if (this.ContainsKey(key)) {
          bucket = this.Hj(key);
        } else {
          bucket = new ColumnBucket();
          this.wM(key, bucket);
        }

        bucket.AddBinding(depth, ResolveIndex(index, node), node);
      }

      /// <summary>
      /// The bucket is read back from the node's operator, which AddBinding set when it cloned the
      /// node. Only stored copies can be removed. An emptied bucket drops its key, and the grouped
      /// cache is reset.
      /// </summary>
      public void RemoveColumn(IColumnNode node) {
        var bucket = node.GetOperator();
        var key = BuildKey(node.GetDisplayName(), node.GetTableAlias());
        Assertions.Check(bucket != null, "Associated node is not assigned");
        bucket.GetColumns().Remove(node);
        if (bucket.GetColumns().CountItems() == 0) {
          Remove(key);
        }
        groupedColumns = null;
      }

      /// <summary>
      /// Groups every stored node under its table's full name, case-insensitively. The grouping is
      /// rebuilt only after RemoveColumn has cleared the cache.
      /// </summary>
      public ComparableSortedMap<string, IColumnSet> GetGroupedColumns() {
        if (groupedColumns != null) {
          return groupedColumns;
        }
        var grouped = new ComparableSortedMap<string, IColumnSet>(new CaseInsensitiveComparer());
        foreach (var bucket in Values) {
          foreach (var node in bucket.GetColumns()) {
            var tableName = node.GetTable().GetFullName();
            IColumnSet columnSet;
            if (grouped.ContainsKey(tableName)) {
              columnSet = grouped.Hj(tableName);
            } else {
              columnSet = new IndexedColumnList();
              grouped.wM(tableName, columnSet);
            }

            columnSet.AddItem(node);
          }
        }

        groupedColumns = grouped;
        return grouped;
      }

      #endregion

      #region Entries of Table Column Information

      /// <summary>
      /// Holds the bound copies that share one key. More than one non-flattened copy makes the key
      /// ambiguous.
      /// </summary>
      public sealed class ColumnBucket { // ColumnEntry

        private ItemList<IColumnNode> columns = new ItemList<IColumnNode>();

        public ColumnBucket() { }

        #region methods of its own
        /// <summary>
        /// The clone records the depth and this bucket and receives the output index. Replacing the
        /// original in its parent keeps the tree pointing at the stored copy.
        /// </summary>
        public void AddBinding(int depth, int index, IColumnNode node) {
          Assertions.Require(node != null);
          var parent = node.GetParent();
          var copy = node.CloneWithSlot(depth, this);
          copy.SetOutputIndex(index);
          if (parent != null) {
            parent.ReplaceChild(node, copy);
          }

          columns.Add(copy);
        }

        /// <summary>
        /// Flattened copies are ignored. Two or more remaining copies make the bucket ambiguous.
        /// </summary>
        public bool HasAmbiguousSource() {
          int count = 0;
          foreach (var node in columns) {
            if (!node.IsFlattened()) {
              count++;
            }
          }

          var ambiguous = count > 1;
          return ambiguous;
        }

        public ItemList<IColumnNode> GetColumns() {
          var result = columns;
          return result;
        }

        #endregion
      }
      #endregion
    }


    /// <summary>
    /// The per-table list built by GetGroupedColumns. Its position starts at -1 and only
    /// SetPosition changes it.
    /// </summary>
    public sealed class IndexedColumnList : ItemList<IColumnNode>, IColumnSet {
      private int position;

      public IndexedColumnList() {
        position = -1;
      }

      public int GetPosition() {
        var result = position;
        return result;
      }

      public void SetPosition(int value) { // setColumnIndex
        position = value;
      }

      public ItemList<IColumnNode> AsList() {
        ItemList<IColumnNode> result = this;
        return result;
      }

      public void AddItem(IColumnNode node) { // addFlowColumnNode
        this.Add(node);
      }
    }

    #endregion
  }
}
