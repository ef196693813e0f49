/*
 * Works out, table by table, which query conditions the data source can evaluate. PlanJoins runs
 * once over the join conditions and stores a ConditionPlan per table in a JoinPlanMap. It then
 * builds a JoinConditionPropagator, whose equality groups classifyWhere uses when it hoists WHERE
 * conditions into per-table ConditionSets. While criteria are matched, constant expressions are
 * collected as query parameters keyed by the upper-cased table alias, and GetParameters reads them
 * back. GetTablePlan returns a plan rebuilt from a table's join plan, with unmatched criterion
 * groups dropped and column indexes shifted by an offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Decides which conditions of a query can be pushed down to the data source
  /// and keeps the per-table condition plans and query parameters.
  /// </summary>
  internal class SqlFilterPlanner
  {
    /// <summary>
    /// Row limit and offset given at construction; classifyWhere sets both to -1 when any WHERE
    /// condition could not be hoisted, so they only survive when every condition was pushed down.
    /// </summary>
    int limitAt = -1;
    int offsetAt;
    /// <summary>
    /// Translator consulted for the result mode, pushdown capabilities, execution tips and the
    /// query elements of each operation rank.
    /// </summary>
    QueryTranslator fcont;
    /// <summary>
    /// Created by the first PlanJoins call from the finished join plans; while it is null, WHERE
    /// hoisting runs without equality groups and without alias replacement.
    /// </summary>
    JoinConditionPropagator propagator;
    /// <summary>
    /// Join condition plans per table, filled by PlanJoins through AddPlan.
    /// </summary>
    JoinPlanMap joinPlans = new JoinPlanMap();
    /// <summary>
    /// Set after PlanJoins has run, so later calls return at once instead of AND-combining the same
    /// plans into the map a second time.
    /// </summary>
    bool mergedWhere = false;

    TypedHashtable<SqlTable, ConditionSet> TablePlan = new TypedHashtable<SqlTable, ConditionSet>();
    /// <summary>
    /// Query parameters per table, keyed by the upper-cased alias; matchCriteria writes and
    /// GetParameters reads with the same ToUpper, so aliases differing only in case share one
    /// collection.
    /// </summary>
    TypedHashtable<String, QueryParameterCollection> TableParams = new TypedHashtable<String, QueryParameterCollection>();

    public SqlFilterPlanner(int _limitAt, int _offsetAt, QueryTranslator fc) {
      limitAt = _limitAt;
      offsetAt = _offsetAt;
      fcont = fc;
    }

    /// <summary>
    /// True only for an equality comparison; planCriteria keeps the parent plan mode for these and
    /// lowers it for every other comparison.
    /// </summary>
    private bool matchOp(ComparisonType cp) {
      var ret = cp.Equals(ComparisonType.EQUAL);
      return ret;
    }

    /// <summary>
    /// True only for AND; planCondition lowers the mode for OR branches.
    /// </summary>
    private bool matchOp(SqlLogicalOperator cp) {
      var ret = cp.Equals(SqlLogicalOperator.And);
      return ret;
    }

    /// <summary>
    /// Classifies the conditions of the WHERE clause. For a single table query with partial results,
    /// an ORDER BY clause is turned into SQL text; other deterministic conditions are turned into
    /// per-table condition sets. If any condition cannot be pushed down, limit and offset are cleared.
    /// </summary>
    private void classifyWhere(
          RecordList<INode> joins,
          RecordList<SqlTable> tables,    // collection of tables involved in JOIN clause 
          TypedHashtable<SqlTable, ConditionSet> tablePlans,
          TypedHashtable<SqlTable, string> lostWhere,
          ISqlStatementState state)
    {
      SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
      bool isPartialWhere = fcont != null && fcont.GetResultInfo() == ResultInfo.Partial;
      bool singleTable = tables.CountItems() == 1;
      // Paging can only survive when the result is partial and exactly one table is involved;
      // every condition below that is not pushable or gives no usable plan clears this flag.
      bool allHoisted = isPartialWhere && singleTable;
      for (int i = 0; i < joins.CountItems(); i++)
      {
        INode clOp = joins.GetAt(i);

        // Aggregate, countable, numeric and boolean conditions are never hoisted, so they only
        // cancel paging.
        if (clOp.IsAggregate() || clOp.IsCountable() || clOp.IsNumeric() || clOp.IsBoolean())
        {
          allHoisted = false;
          continue;
        }
        // An ordering clause on the only table becomes SQL text stored in lostWhere for that table
        // and is removed from joins, so it is not handled again later.
        if (singleTable && isPartialWhere && clOp.IsOrdered())
        {
          using (var tableEnum = tables.CreateEnumerator())
          {
            if (tableEnum.MoveNext())
            {
              SqlTable table = tableEnum.Current;
              string sql = buildSQLSimpleWhere(clOp, table, sqlBuilder);

              if (sql != null)
              {
                lostWhere.Put(table, sql);
                // Stepping i back after RemoveAt keeps the next element from being skipped:
                // removing at i=2 sets i to 1, the loop raises it to 2, which now holds the
                // element that was at 3.
                joins.RemoveAt(i--);                                 // decrement i                    
              }
              else
              {
                allHoisted = false;
              }
            }
          }
        }
        else if (clOp.IsDeterministic())
        {
          // If the translator refuses WHERE pushdown, the condition stays local and paging is
          // cancelled.
          if (fcont.IsWherePushable() == false)
          {
            allHoisted = false;
            continue;                                    // cannot hoist        
          }

          // Runs before any plan is built, so an unsupported AND of local comparisons throws
          // before anything for this condition is stored.
          ValidateCondition(clOp);

          using (var tableEnum = tables.CreateEnumerator())
          {
            while (tableEnum.MoveNext())
            {
              SqlTable table = tableEnum.Current;
              EqualityGroupBuilder groups = propagator == null ? null : propagator.GetEqualityGroups();
              // A fresh NodeSet per table collects the scalar subqueries met while matching
              // against that table.
              ConditionSet plan = HoistWhere(clOp, table, groups, new NodeSet(), state);

              if (plan != null)
              {
                // After OR-ing all conditions the plan is stored only when it is unknown or false;
                // several conditions or any other state keep paging from being pushed.
                plan.OrAllConditions();
                if (plan.HasMultipleConditions())
                {
                  allHoisted = false;
                }
                if (plan.IsUnknown())
                {
                  tablePlans.Put(table, plan);
                }
                else if (plan.IsFalse())
                {
                  tablePlans.Put(table, plan);
                }
                else
                {
                  allHoisted = false;
                }
              }
            }
          }
        }
      }

      if (!allHoisted)
      {
        this.limitAt = -1;
        offsetAt = -1;
      }
    }

    /// <summary>
    /// Checks the condition of a condition node for local comparisons that cannot be combined.
    /// </summary>
    private void ValidateCondition(INode clOp)
    {
      if (clOp is IConditionNode)
      {
        HasLocalComparison((SqlExpression)((IConditionNode)clOp).GetConditionNode());
      }
    }

    /// <summary>
    /// Returns true for an IN list or IN subquery whose execution tip is an active ExpansionState,
    /// looking through NOT, AND and OR. An AND whose two sides both hold such comparisons throws
    /// with the SQL text of the whole condition; any other AND returns false.
    /// </summary>
    private bool HasLocalComparison(SqlExpression clOp)
    {
      if ((clOp is SqlConditionInSelect) || ((clOp is SqlCriteria) && (((SqlCriteria)clOp).GetOperator() == ComparisonType.IN)))
      {
        object tip = fcont.GetExecutionTip(clOp);
        return tip is ExpansionState && ((ExpansionState)tip).IsActive();
      }
      if (clOp is SqlConditionNot)
      {
        return (HasLocalComparison(((SqlConditionNot)clOp).GetCondition()));
      }
      if (clOp is SqlCondition)
      {
        if (((SqlCondition)clOp).GetLogicOp() == SqlLogicalOperator.And)
        {
          if (HasLocalComparison(((SqlCondition)clOp).GetLeft())
              &&
              HasLocalComparison(((SqlCondition)clOp).GetRight()))
          {
            throw new Exception("WHERE clause or its part is not supported: " + EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildExpr(clOp));
          }
        }
        if (((SqlCondition)clOp).GetLogicOp() == SqlLogicalOperator.Or)
        {
          // The non-short-circuit | evaluates both sides, so an unsupported AND on the right still
          // throws even when the left side already returned true.
          return
              HasLocalComparison(((SqlCondition)clOp).GetLeft())
              | HasLocalComparison(((SqlCondition)clOp).GetRight());
        }
      }
      return (false);
    }

    /// <summary>
    /// Gives ORDER BY text only when the whole query can be pushed down and the clause matches the
    /// table's ORDER BY rank elements; other nodes, or an empty spec list, give null, which makes
    /// the caller keep the clause and clear paging.
    /// </summary>
    private string buildSQLSimpleWhere(INode op, SqlTable table, SqlBuilder sqlBuilder)
    {
      if (!fcont.CanPushdownWholeQuery()) return null;

      if (op is OrderingClause)
      {
        if (!matchCriteria(op, table, PrecedenceOperation(OperationRank.OrderBy), null, null, null))
        {
          return null;
        }
        SqlTextBuilder sb = new SqlTextBuilder();
        SqlCollection<SqlOrderSpec> elems = ((OrderingClause)op).GetOrderSpecs();
        // for cases where we have no elements... ignore and return null                        
        if (elems == null || (elems.Size() == 0))
        {
          return null;
        }
        sb.Ym(" ORDER BY ");
        // firstTime starts false and turns true after the first spec, so commas go only between
        // specs: specs a and b DESC give " ORDER BY a, b DESC".
        bool firstTime = false;
        foreach (SqlOrderSpec elem in elems)
        {
          if (firstTime)
          {
            sb.Ym(", ");
          }
          sb.Ym(sqlBuilder.BuildExpr(elem.GetExpr()));
          if (elem.GetOrder().Equals(SortOrder.Desc))
          {
            sb.Ym(" DESC");
          }
          firstTime = true;
        }
        return sb.ToString();
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Builds the condition set of a WHERE condition for the specified table.
    /// </summary>
    private ConditionSet HoistWhere(
          INode op,
          SqlTable table,
          EqualityGroupBuilder groups,
          NodeSet nodes,
          ISqlStatementState state)
    {
      // A criterion is matched against the WHERE rank elements and then builds its own condition
      // set from that result; alias replacements are tracked only when equality groups exist.
      if (op is CriteriaNode)
      {
        ColumnAliasMap aliasMap = groups == null ? null : new ColumnAliasMap();
        bool matched = matchCriteria(op, table, PrecedenceOperation(OperationRank.Where), groups, aliasMap, nodes);
        return ((CriteriaNode)op).BuildCondition(fcont, matched, table, aliasMap, nodes, state);
      }
      if (op is LogicalConditionNode)
      {
        var logical = (LogicalConditionNode)op;
        // A null from either side makes the whole AND or OR unhoistable for this table, so null
        // propagates to the top.
        ConditionSet left = HoistWhere(logical.GetLeft2(), table, groups, nodes, state);
        if (left == null)
        {
          return null;
        }
        ConditionSet right = HoistWhere(logical.GetRight2(), table, groups, nodes, state);
        if (right == null)
        {
          return null;
        }
        // AND takes the cross combination of both sides' conditions, while OR merges the two sets.
        return logical.GetLogicOp() == SqlLogicalOperator.And ? left.CrossCombine(right, state) : left.MergeWith(right);
      }
      if (op is NotCondition)
      {
        var tpn = (NotCondition)op;
        // NOT hoists its single operand and applies AndAllConditions to the result.
        ConditionSet condition = HoistWhere((INode)tpn.GetOperands().GetAt(0), table, groups, nodes, state);
        if (condition == null)
        {
          return null;
        }
        return condition.AndAllConditions(state);
      }
      return null;
    }

    /// <summary>
    /// Returns the elements of the query for the specified operation rank.
    /// </summary>
    private RecordList<object> PrecedenceOperation(OperationRank rank)
    {
      var left = fcont.GetElements(rank);
      return left;
    }

    /// <summary>
    /// Returns whether the expression can be evaluated against the specified table.
    /// Constant expressions are collected as query parameters of the table.
    /// </summary>
    private bool matchCriteria(INode op, SqlTable table, RecordList<object> template,
          EqualityGroupBuilder groups, ColumnAliasMap aliasMap, NodeSet subQueries)
    {
      SqlValueExpression pname;
      QueryParameter param;
      QueryParameterCollection paramCol;
      string tableKey;

      // An expression depending on any template element cannot be evaluated for this table: a
      // scalar subquery is recorded for the caller, otherwise alias replacements gathered so far
      // are discarded.
      if (((IMatchable)op).ContainsAnyDependent(template))
      {
        if ((op is ScalarSubQuery) && subQueries != null)
        {
          subQueries.Add(op);
        }
        else if (aliasMap != null)
        {
          aliasMap.Clear();
        }
        return false;
      }
      var children = op.GetOperands();
      // An inner node matches only if all operands do. When neither aliases nor subqueries are
      // being collected the first failure returns at once; otherwise every operand is visited so
      // all replacements and subqueries get recorded.
      if (children != null)
      {
        bool allMatched = true;
        using (var childEnum = children.CreateEnumerator())
        {
          while (childEnum.MoveNext())
          {
            if (!matchCriteria(childEnum.Current, table, template, groups, aliasMap, subQueries))
            {
              if (aliasMap == null && subQueries == null)
              {
                return false;
              }
              allMatched = false;
            }
          }
        }
        return allMatched;
      }
      // A constant leaf adds its value as a query parameter of this table, then still goes through
      // the resolvability check below.
      if (op is ISqlQueryNode && ((ISqlQueryNode)op).IsConstantExpression())
      {
        pname = (SqlValueExpression)(object)((ISqlQueryNode)op).GetExpressionValue();
        param = new QueryParameter(pname.GetParameterName(), pname.GetParameterDataType(), pname.GetParameterValue());
        // Push a type constraint as a query parameter.  
        tableKey = table.GetAlias().ToUpper();
        if (TableParams.ContainsKey(tableKey))
        {
          paramCol = TableParams.GetItem(tableKey);
        }
        else
        {
          paramCol = new QueryParameterCollection();
          TableParams.Put(tableKey, paramCol);
        }
        paramCol.Add(param);
      }
      // Resolvable leaves match any table.
      if (op.IsResolvable())
      {
        return true;
      }
      if (!(op is ISqlQueryNode))
      {
        if (aliasMap != null)
        {
          aliasMap.Clear();
        }
        return false;
      }
      else
      {
        var column = (ISqlQueryNode)op;
        // A column matches when its alias equals the table's, ignoring case. Otherwise an
        // equivalent column of the target table found in the equality groups is recorded in
        // aliasMap, but the result stays false.
        var isMatch = TextUtil.EqualsIgnoreCase(column.GetTable2().GetAlias(), table.GetAlias());
        if (isMatch) return true;
        if (groups == null)
        {
          return false;
        }
        ISqlQueryNode match = groups.FindMatchingColumn(column, table);
        if (match != null)
        {
          aliasMap.Replace22(column, match);
        }
        return false;
      }
    }

    /// <summary>
    /// Builds the condition plan of a join condition for the specified table.
    /// </summary>
    private ConditionPlan planCondition(
        INode op,
        SqlTable table,
        RecordList<SqlTable> joinedTables,
        bool isJoin,
        bool isInnerJoin,
        PlanMode parentMode,
        ColumnResolver resolver)
    {
      if (op is CriteriaNode)
      {
        return planCriteria((CriteriaNode)op, table, joinedTables, isJoin, isInnerJoin, parentMode);
      }
      if (op is LogicalConditionNode)
      {
        var logical = (LogicalConditionNode)op;
        // Under OR the mode drops to the lower of Partial and the parent mode in PlanMode order;
        // under AND the parent mode is kept. Nodes that are neither criteria nor AND/OR give null.
        PlanMode mode = parentMode;
        if (!matchOp(logical.GetLogicOp()))
        {
          mode = PlanMode.Partial;
          if (mode.CompareTo(parentMode) > 0)
          {
            mode = parentMode;
          }
        }
        ConditionPlan left = planCondition(logical.GetLeft2(), table, joinedTables, isJoin, isInnerJoin, mode, resolver);
        ConditionPlan right = planCondition(logical.GetRight2(), table, joinedTables, isJoin, isInnerJoin, mode, resolver);
        // Both branches are planned even if one is null, since CombineAnd and CombineOr keep the
        // non-null side.
        return logical.GetLogicOp() == SqlLogicalOperator.And
              ? JoinPlanMap.CombineAnd(left, right, mode, resolver)
              : JoinPlanMap.CombineOr(left, right, mode, resolver);
      }
      return null;
    }

    private ConditionPlan planCriteria(
        CriteriaNode crit,
        SqlTable table,
        RecordList<SqlTable> joinedTables,
        bool isJoin,
        bool isInnerJoin,
        PlanMode parentMode)
    {
      // Builds a one-entry plan keyed on this table's column, holding criteria on the other
      // operands. Example: with tables planned in order A, B, the call for A on A.x = B.y gets
      // null because B is not yet in joinedTables, while the call for B yields key B.y with a
      // criterion on A.x.
      CriterionSet criteria = null;
      ISqlQueryNode ownColumn = null;
      PlanMode mode;

      // IN subquery criteria get mode None; equality keeps the parent mode; other comparisons take
      // the lower of Partial and the parent mode.
      if (crit.IsInSelect())
      {
        mode = PlanMode.None;
      }
      else if (matchOp(crit.GetComparison()))
      {
        mode = parentMode;
      }
      else
      {
        mode = PlanMode.Partial;
        if (mode.CompareTo(parentMode) > 0)
        {
          mode = parentMode;
        }
      }

      using (var operands = crit.GetOperands().CreateEnumerator())
      {
        while (operands.MoveNext())
        {
          IChildNode operand = operands.Current;
          // Any operand that is not a column-like node, is a pseudo column, or belongs to a table
          // not yet planned rejects the whole criterion.
          if (!(operand is ISqlQueryNode))
          {
            return null;
          }
          if (operand.IsPseudoColumn())
          {
            return null;
          }
          if (TextUtil.EqualsIgnoreCase(((ColumnExpression)(object)operand).GetTable2().GetAlias(), table.GetAlias()))
          {
            ownColumn = (ISqlQueryNode)operand;
          }
          else
          {
            if (!IsPlanTable(operand, joinedTables))
            {
              return null;
            }
            // In a partial outer-join criterion the mode becomes None for this and later operands
            // unless the operand is resolvable and the criterion's GetLeft2 flag is set.
            if (mode == PlanMode.Partial && isJoin && !isInnerJoin)
            {
              if (!(operand.IsResolvable() && crit.GetLeft2()))
              {
                mode = PlanMode.None;
              }
            }
            if (criteria == null)
            {
              criteria = new CriterionSet();
            }
            criteria.Add(new Criterion(new TableAliasKey((ISqlQueryNode)operand), crit.GetComparison(), mode));
          }
        }
      }

      // Both an own column and at least one operand of another table are needed; a criterion
      // comparing only this table's columns yields no plan.
      if (ownColumn != null && criteria != null)
      {
        TableAliasKey key = new TableAliasKey(ownColumn);
        CriterionGroup group = new CriterionGroup(key, criteria);
        return new ConditionPlan(key, group);
      }
      return null;
    }

    /// <summary>
    /// Returns whether all columns of the expression belong to the specified tables.
    /// </summary>
    private bool IsPlanTable(INode crit, RecordList<SqlTable> tableAliases)
    {
      // Inner nodes need every operand to pass; a missing or empty operand list falls through to
      // the leaf checks. Resolvable leaves pass, columns pass when their alias matches one of the
      // tables ignoring case, and anything else fails.
      var clo = crit.GetOperands();
      if (clo != null && clo.CountItems() != 0)
      {
        using (var colenum = clo.CreateEnumerator())
        {
          while (colenum.MoveNext())
          {
            if (!IsPlanTable(colenum.Current, tableAliases))
            {
              return false;
            }
          }
        }

        return true;
      }
      if (crit.IsResolvable())
      {
        return true;
      }
      if (crit is ColumnExpression)
      {
        SqlTable table = ((ColumnExpression)crit).GetTable2();
        using (var tabenum = tableAliases.CreateEnumerator())
        {
          while (tabenum.MoveNext())
          {
            if (TextUtil.EqualsIgnoreCase(table.GetAlias(), tabenum.Current.GetAlias()))
            {
              return (true);
            }
          }
        }
        return (false);
      }
      return (false);
    }

    /// <summary>
    /// Builds the condition plans of the join conditions for every table.
    /// </summary>
    public void PlanJoins(
              RecordList<INode> joins,
              RecordList<SqlTable> tables,
              ColumnResolver resolver)
    {
      if (mergedWhere)
      {
        return;
      }
      using (var joinEnum = joins.CreateEnumerator())
      {
        while (joinEnum.MoveNext())
        {
          INode clOp = joinEnum.Current;
          // Countable, ordered, non-deterministic and boolean nodes, and nodes without a
          // condition, are left out of join planning.
          if (clOp.IsCountable() || clOp.IsOrdered())
          {
            continue;
          }
          if (!clOp.IsDeterministic() || clOp.IsBoolean())
          {
            continue;
          }
          if (!(clOp is IConditionNode))
          {
            continue;
          }
          SqlJoin join = ((IConditionNode)clOp).GetJoin();
          bool isJoin = join != null;
          bool isInnerJoin = isJoin && join.GetJoinType().Equals(JoinType.INNER);
          // joinedTables grows as the loop advances, so the plan for table i can only refer to
          // tables before it in the list and each join condition lands on the later of its tables.
          RecordList<SqlTable> joinedTables = new RecordList<SqlTable>();
          for (int i = 0; i < tables.CountItems(); i++)
          {
            SqlTable table = tables.GetAt(i);
            ConditionPlan plan = planCondition(clOp, table, joinedTables, isJoin, isInnerJoin, PlanMode.Full, resolver);
            // AddPlan ignores null plans and AND-combines with a plan already stored for the same
            // table.
            joinPlans.AddPlan(table, plan, resolver);
            joinedTables.Add(table);
          }
        }
      }
      // The propagator is built only after all plans exist and only once; its equality groups are
      // what classifyWhere later uses.
      initPropagator(tables, resolver);
      mergedWhere = true;
    }

    private void initPropagator(RecordList<SqlTable> tables, ColumnResolver resolver)
    {
      if (propagator == null)
      {
        propagator = new JoinConditionPropagator(tables, joinPlans, resolver);
      }
    }

    public ConditionPlan GetTablePlan(SqlTable table, int columnOffset, ColumnResolver resolver)
    {
      // The stored plan is rebuilt in Full mode; a negative columnOffset leaves column indexes as
      // they are.
      ConditionPlan plan = joinPlans.PrepareTablePlan(table, columnOffset, PlanMode.Full, resolver);
      return plan;
    }

    private RecordList<FilterCondition> MergeWhereTableParams(RecordList<FilterCondition> tp1, RecordList<FilterCondition> tp2, ISqlStatementState edx)
    {
      RecordList<FilterCondition> newCond = new RecordList<FilterCondition>();
      using (var enum1 = tp1.CreateEnumerator())
      {
        while (enum1.MoveNext())
        {
          FilterCondition p1 = enum1.Current;
          using (var enum2 = tp2.CreateEnumerator())
          {
            while (enum2.MoveNext())
            {
              newCond.Add(p1.And(enum2.Current, edx));
            }
          }
        }
      }
      return (newCond);
    }

    /// <summary>
    /// Returns the query parameters collected for the table, or null.
    /// </summary>
    public QueryParameterCollection GetParameters(SqlTable table)
    {
      // Upper-casing matches how matchCriteria stored the collection; gives null when no constant
      // was collected for the alias.
      var alias = table.GetAlias().ToUpper();
      var param = TableParams.ContainsKey(alias) ? TableParams.GetItem(alias) : null;
      return param;
    }

    public bool HasRemoteFilter(SqlTable table)
    {
      // True only when a plan is stored for the table and that plan is false.
      var plan = TablePlan.ContainsKey(table) ? TablePlan.GetItem(table) : null;
      var ret = (plan != null && plan.IsFalse());
      return (ret);
    }
  }

  internal class JoinPlanMap : TypedHashtable<SqlTable, ConditionPlan>
  {
    /// <summary>
    /// Either side may be null; the non-null side is merged with it so its groups still pass
    /// through Conjoin, and null comes back when both are null or nothing survives the merge.
    /// </summary>
    public static ConditionPlan CombineAnd(ConditionPlan left, ConditionPlan right, PlanMode mode, ColumnResolver resolver)
    {
      if (left != null)
      {
        return left.MergeAnd(right, mode, resolver);
      }
      if (right != null)
      {
        return right.MergeAnd(left, mode, resolver);
      }
      return null;
    }

    /// <summary>
    /// Same null handling as CombineAnd, using MergeOr and therefore Disjoin.
    /// </summary>
    public static ConditionPlan CombineOr(ConditionPlan left, ConditionPlan right, PlanMode mode, ColumnResolver resolver)
    {
      if (left != null)
      {
        return left.MergeOr(right, mode, resolver);
      }
      if (right != null)
      {
        return right.MergeOr(left, mode, resolver);
      }
      return null;
    }

    /// <summary>
    /// A later plan for a table is AND-combined with the stored one in Partial mode; if that
    /// combination yields null the earlier plan stays in place.
    /// </summary>
    public void AddPlan(SqlTable table, ConditionPlan plan, ColumnResolver resolver)
    {
      if (plan == null)
      {
        return;
      }
      ConditionPlan existing = ContainsKey(table) ? GetItem(table) : null;
      if (existing == null)
      {
        this.Put(table, plan);
      }
      else
      {
        existing = CombineAnd(existing, plan, PlanMode.Partial, resolver);
        if (existing != null)
        {
          this.Put(table, existing);
        }
      }
    }

    public ConditionPlan PrepareTablePlan(SqlTable table, int columnOffset, PlanMode mode, ColumnResolver resolver)
    {
      ConditionPlan plan = ContainsKey(table) ? GetItem(table) : null;
      // MergeAnd with null builds a new plan with each group conjoined alone, so RemoveUnmatched
      // below removes entries from that new plan and not from the stored one.
      plan = plan == null ? null : plan.MergeAnd(null, mode, resolver);
      if (plan != null)
      {
        plan = plan.RemoveUnmatched(mode);
      }
      if (plan != null && columnOffset >= 0)
      {
        plan.ApplyRowOffset(table, columnOffset);
      }
      return plan;
    }

    public JoinPlanMap()
    {
    }
  }

  internal class ConditionPlan : OrderedStore<TableAliasKey, CriterionGroup>
  {
    public ConditionPlan(TableAliasKey key, CriterionGroup group) : base((IComparer<TableAliasKey>)TableAliasKey.Comparer)
    {
      this.Replace22(key, group);
    }

    /// <summary>
    /// Keys of this plan are conjoined with the other plan's group under the same key, or with
    /// null; keys only in the other plan are conjoined alone. Groups that come back null are
    /// dropped, the result is null when none remain, and only Partial and Full modes are accepted.
    /// </summary>
    public ConditionPlan MergeAnd(ConditionPlan other, PlanMode mode, ColumnResolver resolver)
    {
      Assertions.Assert(mode == PlanMode.Partial || mode == PlanMode.Full);
      ConditionPlan result = null;
      foreach (TableAliasKey key in Keys)
      {
        CriterionGroup group = this.GetValue22(key);
        CriterionGroup otherGroup = other != null && other.ContainsKey(key) ? other.GetValue22(key) : null;
        CriterionGroup merged = group.Conjoin(otherGroup, mode, resolver);
        if (merged != null)
        {
          if (result == null)
          {
            result = new ConditionPlan(key, merged);
          }
          else
          {
            result.Replace22(key, merged);
          }
        }
      }
      if (other != null)
      {
        foreach (TableAliasKey key in other.Keys)
        {
          if (ContainsKey(key))
          {
            continue;
          }
          CriterionGroup merged = other.GetValue22(key);
          merged = merged.Conjoin(null, mode, resolver);
          if (merged == null)
          {
            continue;
          }
          if (result == null)
          {
            result = new ConditionPlan(key, merged);
          }
          else
          {
            result.Replace22(key, merged);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Walks the keys the same way as MergeAnd but combines groups with Disjoin.
    /// </summary>
    public ConditionPlan MergeOr(ConditionPlan other, PlanMode mode, ColumnResolver resolver)
    {
      Assertions.Assert(mode == PlanMode.Partial || mode == PlanMode.Full);
      ConditionPlan result = null;
      foreach (TableAliasKey key in Keys)
      {
        CriterionGroup group = this.GetValue22(key);
        CriterionGroup otherGroup = other != null && other.ContainsKey(key) ? other.GetValue22(key) : null;
        CriterionGroup merged = group.Disjoin(otherGroup, mode, resolver);
        if (merged != null)
        {
          if (result == null)
          {
            result = new ConditionPlan(key, merged);
          }
          else
          {
            result.Replace22(key, merged);
          }
        }
      }
      if (other != null)
      {
        foreach (TableAliasKey key in other.Keys)
        {
          if (ContainsKey(key))
          {
            continue;
          }
          CriterionGroup merged = other.GetValue22(key);
          merged = merged.Disjoin(null, mode, resolver);
          if (merged == null)
          {
            continue;
          }
          if (result == null)
          {
            result = new ConditionPlan(key, merged);
          }
          else
          {
            result.Replace22(key, merged);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Shifts column indexes of every group key and criterion key that refers to the given table,
    /// ignoring alias case; each TableAliasKey shifts at most once, so a key reached twice moves
    /// only once.
    /// </summary>
    public void ApplyRowOffset(SqlTable table, int offset)
    {
      foreach (CriterionGroup group in Values)
      {
        TableAliasKey key = group.ToArray();
        if (TextUtil.EqualsIgnoreCase(key.GetValue(), table.GetAlias()))
        {
          key.ApplyOffset(offset);
        }
        using (var sets = group.CreateEnumerator())
        {
          while (sets.MoveNext())
          {
            using (var criteria = sets.Current.CreateEnumerator())
            {
              while (criteria.MoveNext())
              {
                TableAliasKey other = criteria.Current.GetTable();
                if (TextUtil.EqualsIgnoreCase(other.GetValue(), table.GetAlias()))
                {
                  other.ApplyOffset(offset);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Drops groups for which RetainMatching gives null under the mode, while empty groups are
    /// kept. Returns this plan when nothing was dropped and null when every key was, so callers get
    /// null instead of an empty plan.
    /// </summary>
    public ConditionPlan RemoveUnmatched(PlanMode mode)
    {
      RecordList<TableAliasKey> unmatched = null;
      foreach (TableAliasKey key in Keys)
      {
        CriterionGroup group = this.GetValue22(key);
        if (group.CountItems() > 0 && group.RetainMatching(mode) == null)
        {
          if (unmatched == null)
          {
            unmatched = new RecordList<TableAliasKey>();
          }
          unmatched.Add(key);
        }
      }
      if (unmatched == null)
      {
        return this;
      }
      if (unmatched.CountItems() == GetCount())
      {
        return null;
      }
      // Removal happens after the scan over Keys, so the collection is not changed while it is
      // being enumerated.
      using (var keys = unmatched.CreateEnumerator())
      {
        while (keys.MoveNext())
        {
          Remove(keys.Current);
        }
      }
      return this;
    }
  }

  /// <summary>
  /// Holds one value that only subclasses can replace.
  /// </summary>
  internal abstract class ValueHolder<T>
  {
    private T value;

    protected ValueHolder(T initial)
    {
      value = initial;
    }

    public T GetValue()
    {
      return value;
    }

    protected void SetValue(T newValue)
    {
      value = newValue;
    }
  }

  internal class TableAliasKey : ValueHolder<ISqlQueryNode>, IComparable<TableAliasKey>
  {
    private bool offsetApplied;
    /// <summary>
    /// -1 means not yet computed; it also stays -1 for resolvable columns, which are never hashed
    /// by name.
    /// </summary>
    private int hashCode = -1;
    /// <summary>
    /// int.MinValue marks a data type not yet known; TryResolveType and SetDataType each fill it
    /// only while it is unset.
    /// </summary>
    private int dataType = int.MinValue;

    public TableAliasKey(ISqlQueryNode column) : base(column)
    {
    }

    /// <summary>
    /// Returns true at once when a type is cached; otherwise asks the resolver for the column,
    /// caches its data type and returns false when the resolver has no such column.
    /// </summary>
    public bool TryResolveType(ColumnResolver resolver)
    {
      if (dataType != int.MinValue)
      {
        return true;
      }
      ColumnInfo info = resolver.FindColumn(base.GetValue());
      if (info == null)
      {
        return false;
      }
      dataType = info.GetDataType();
      return true;
    }

    public int GetDataType()
    {
      return dataType;
    }

    /// <summary>
    /// Only the first type other than int.MinValue is stored; the column's value is then converted
    /// to that type unless the type equals the column's GetScale value.
    /// </summary>
    public void SetDataType(int type)
    {
      if (dataType == int.MinValue && type != int.MinValue)
      {
        dataType = type;
        ISqlQueryNode column = base.GetValue();
        if (type == ((ColumnDescriptor)column).GetScale())
        {
          return;
        }
        ColumnDescriptor converted = ValueOperations.ConvertTo(column, type);
        column.SetValueObject(converted.GetValueObject());
      }
    }

    /// <summary>
    /// The column is cloned before its index is lowered, so the node in the original expression
    /// keeps its index: index 7 with offset 5 becomes 2 on the copy only.
    /// </summary>
    public void ApplyOffset(int offset)
    {
      if (!this.offsetApplied)
      {
        this.offsetApplied = true;
        ISqlQueryNode column = base.GetValue();
        ISqlQueryNode copy = column.CloneCurrent();
        copy.SetColumnIndex(copy.GetColumnIndex() - offset);
        this.SetValue(copy);
      }
    }

    /// <summary>
    /// Hides the base GetValue and returns the alias string; code needing the column node casts to
    /// ValueHolder&lt;ISqlQueryNode&gt; first, as the comparer does.
    /// </summary>
    public new string GetValue()
    {
      return base.GetValue().GetTable2().GetAlias();
    }

    public bool IsFlagged()
    {
      return base.GetValue().IsResolvable();
    }

    public int CompareTo(TableAliasKey other)
    {
      return Comparer.Compare(this, other);
    }

    /// <summary>
    /// Hashes alias plus column name lower-cased, so keys differing only in case hash alike; the
    /// value is cached after the first computation.
    /// </summary>
    public override int GetHashCode()
    {
      if (hashCode == -1 && !IsFlagged())
      {
        hashCode = (base.GetValue().GetTable2().GetAlias() + base.GetValue().GetName2()).ToLower().GetHashCode();
      }
      return hashCode;
    }

    /// <summary>
    /// Two keys are equal when they are the same object or their hash codes match, which for
    /// unresolvable columns means the same lower-cased alias and name.
    /// </summary>
    public override bool Equals(object other)
    {
      return (object)this == other || GetHashCode() == other.GetHashCode();
    }

    /// <summary>
    /// Shared comparer that orders the keys of every ConditionPlan.
    /// </summary>
    public static TableAliasComparer Comparer = new TableAliasComparer();

    public sealed class TableAliasComparer : IComparer<TableAliasKey>
    {
      /// <summary>
      /// Resolvable nodes on both sides use the node's own ordering; otherwise keys order by column
      /// name, then by table alias, both ignoring case. Example: a.Id and B.id tie on name, then
      /// alias a sorts before B.
      /// </summary>
      public int Compare(TableAliasKey x, TableAliasKey y)
      {
        if ((object)x == (object)y)
        {
          return 0;
        }
        ISqlQueryNode left = ((ValueHolder<ISqlQueryNode>)x).GetValue();
        ISqlQueryNode right = ((ValueHolder<ISqlQueryNode>)y).GetValue();
        if (left.IsResolvable() && right.IsResolvable())
        {
          return left.CompareTo(right);
        }
        int result = TextUtil.CompareIgnoreCase(left.GetName2(), right.GetName2());
        if (result != 0)
        {
          return result;
        }
        return TextUtil.CompareIgnoreCase(left.GetTable2().GetAlias(), right.GetTable2().GetAlias());
      }

      public TableAliasComparer()
      {
      }
    }
  }
}
