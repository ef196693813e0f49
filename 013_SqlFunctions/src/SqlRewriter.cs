/*
 * Rewrites parsed SQL statement trees. Statement processors form a chain through their parent:
 * each Traverse runs its own pass, records any exception in a shared list, then hands the same
 * statement to its parent. The union rewriter walks union branches and rewrites every select
 * column through SqlRewriter.RewriteExpression with the concat analyzer, turning chains of CONCAT
 * operations into one CONCAT formula column. The SqlModifier subclasses put constants on the right
 * of comparisons, fold conditions with constant operands, and push NOT inward. Static helpers
 * combine conditions with AND and append or replace joins, rebuilding the tables along the way.
 */
using EvdeFen.Sql;
using System;
using System.Collections;
using System.Collections.Generic;


namespace SqlFunctions {
  /// <summary>
  /// Base of a processor chain: each instance runs its own pass and then delegates to its parent,
  /// with all of them sharing one error list.
  /// </summary>
  internal abstract class StatementProcessor : IMetadataSetter {
    /// <summary>
    /// Next processor to run after this one; null ends the chain.
    /// </summary>
    protected internal readonly StatementProcessor parent;
    /// <summary>
    /// Shared sink for exceptions from any processor in the chain; when it is null, failures are
    /// swallowed without a record.
    /// </summary>
    protected internal readonly IList<Exception> errors;

    protected internal StatementProcessor(StatementProcessor parent, IList<Exception> errors) {
      this.parent = parent;
      this.errors = errors;
    }

    public abstract void ProcessStatement(SqlStatement stmt, IDataMetadata provider);

    /// <summary>
    /// Runs this processor and then its parent on the same statement, so in a chain built as new
    /// A(new B(null, e), e), A runs before B. The finally block makes the parent run even when this
    /// processor throws; the exception is recorded, not rethrown.
    /// </summary>
    public void Traverse(SqlQueryStatement queryStatement, IDataMetadata provider) {
      try {
        this.ProcessStatement(queryStatement, provider);
      } catch (Exception ex) {
        if (errors != null) {
          errors.Add(ex);
        }
      } finally {
        if (null != parent) {
          parent.Traverse(queryStatement, provider);
        }
      }
    }
  }

  internal sealed class UnionStatementRewriter : StatementProcessor {
    private readonly ConcatAnalyzer _modifier = new ConcatAnalyzer();

    public UnionStatementRewriter(StatementProcessor parent, IList<Exception> errors) : base(parent, errors) {
    }

    public override void ProcessStatement(SqlStatement stmt, IDataMetadata provider) {
      // Only query statements carry columns to rewrite; any other statement passes through
      // untouched.
      if (!(stmt is SqlQueryStatement)) {
        return;
      }

      // Union branches are handled first and recursively, so every branch of nested unions is
      // rewritten before this statement's own column list.
      if (stmt is SqlSelectUnionStatement) {
        this.ProcessStatement(((SqlSelectUnionStatement)stmt).GetLeft(),  provider);
        this.ProcessStatement(((SqlSelectUnionStatement)stmt).GetRight(), provider);
      }

      SqlCollection<SqlColumn> columns = stmt.GetColumns();
      for (Int32 i = 0; i < columns.Size(); i++) {
        SqlColumn    left     = stmt.GetColumns().Get(i);
        // A null parent and the concat analyzer turn a column such as a CONCAT b CONCAT c into the
        // formula column CONCAT(a, b, c); columns the analyzer rejects have their operands
        // rewritten instead.
        SqlColumn simplified = (SqlColumn)SqlRewriter.RewriteExpression(left, null, this._modifier);

        // Reference comparison: a column is replaced only when the rewrite produced a new object.
        if (left != simplified) {
          columns.Set(i, simplified);
        }
      }
      stmt.SetColumns(columns);
    }
  }

  /// <summary>
  /// Merger that recognizes chains of CONCAT operations and flattens them into one CONCAT formula
  /// column; the second argument is ignored in both the test and the merge.
  /// </summary>
  internal sealed class ConcatAnalyzer : IExpressionMerger {
    /// <summary>
    /// True only for a CONCAT operation whose nested operation operands are all CONCAT as well; no
    /// operands are collected here.
    /// </summary>
    public Boolean CanMerge(SqlExpression a, SqlExpression b) {
      Boolean result = Evaluate(a, null);
      return result;
    }

    /// <summary>
    /// Checks that expr is a CONCAT chain and, when expressions is not null, appends its
    /// non-operation leaves from left to right. Example: (a CONCAT b) CONCAT c gives true and
    /// collects a, b, c in that order, while a CONCAT (b + c) gives false because the nested
    /// operator is not CONCAT.
    /// </summary>
    private Boolean Evaluate(SqlExpression expr, SqlCollection<SqlExpression> expressions) {
      SqlOperationExpression opExpr = null;

      // An operation column is unwrapped to its inner expression; the cast throws if that
      // expression is not an operation expression.
      if (expr is SqlOperationColumn) {
        opExpr = (SqlOperationExpression)((SqlOperationColumn)expr).GetExpr();
      } else if (expr is SqlOperationExpression) {
        opExpr = (SqlOperationExpression)expr;
      } else {
        return false;
      }

      if (opExpr.GetOperator() != SqlOperationType.CONCAT) {
        return false;
      }

      // Operands that are not operation expressions are leaves: they count as valid and are
      // collected when a list is given.
      Boolean left = true;
      if (opExpr.GetLeft() is SqlOperationExpression) {
        left = Evaluate(opExpr.GetLeft(), expressions);
      } else if (null != expressions) {
        expressions.Add(opExpr.GetLeft());
      }

      Boolean right = true;
      if (opExpr.GetRight() is SqlOperationExpression) {
        right = Evaluate((SqlOperationExpression)opExpr.GetRight(), expressions);
      } else if (null != expressions) {
        expressions.Add(opExpr.GetRight());
      }

      Boolean result = left && right;
      return result;
    }
    
    /// <summary>
    /// Builds the flattened form. An operation column is merged through its inner expression, a
    /// bare CONCAT chain becomes CONCAT(leaves), and anything else is returned as is.
    /// </summary>
    public SqlExpression Merge(SqlExpression a, SqlExpression b) {
      SqlCollection<SqlExpression> concatenated = new SqlCollection<SqlExpression>();
      SqlExpression result;

      if (a is SqlOperationColumn) {
        SqlColumn simplified = (SqlColumn)a;
        SqlOperationExpression expr = (SqlOperationExpression)simplified.GetExpr();
        // This recursive call takes the Evaluate branch with the inner expression, so clone is
        // either a new CONCAT formula or expr itself when the chain is not all CONCAT.
        SqlExpression clone = Merge(expr, simplified);
        // When nothing was flattened, the original column is returned, so callers comparing
        // references see no change.
        if (clone == expr) {
          result = simplified;
        } else {
          // The new formula carries the column's alias, so a CONCAT b AS ab becomes CONCAT(a, b)
          // AS ab and keeps its output name.
          if (simplified.HasAlias() && clone is SqlFormulaColumn) {
            result = new SqlFormulaColumn(((SqlFormulaColumn)clone).GetColumnName(), simplified.GetAlias(), ((SqlFormulaColumn)clone).GetParameters());
          } else {
            result = clone;
          }
        }
      } else if (Evaluate(a, concatenated)) {
        result = new SqlFormulaColumn("CONCAT", concatenated);
      } else {
        result = a;
      }

      return result;
    }
  }

  /// <summary>
  /// Rebuilds condition trees so that a comparison between a constant and a column is written
  /// column first, mirroring the operator so that its meaning is kept.
  /// </summary>
  internal sealed class CriteriaNormalizer : SqlModifier {
    protected override SqlConditionNode Visit(SqlConditionNode toVisit) {
      SqlConditionNode result = Normalize(toVisit);
      return result;
    }

    private static SqlConditionNode Normalize(SqlConditionNode cond) {
      SqlConditionNode result = cond;

      // AND/OR nodes are rebuilt around their normalized children even when nothing changed.
      if (cond is SqlCondition) {
        SqlCondition    c     = (SqlCondition)cond;
        SqlExpression left  = c.GetLeft();
        SqlExpression right = c.GetRight();

        if (left is SqlConditionNode) {
          left = Normalize((SqlConditionNode)left);
        }

        if (right is SqlConditionNode) {
          right = Normalize((SqlConditionNode)right);
        }

        result = new SqlCondition(left, c.GetLogicOp(), right);
      } else if (cond is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)cond;

        // A constant on the left of a column comparison is moved to the right
        if (criteria.GetRight() is SqlGeneralColumn && criteria.GetLeft() is SqlValueExpression) {
          // Operators are mirrored, not negated: 5 > col becomes col < 5. EQUAL and NOT_EQUAL are
          // symmetric and keep their operator; any other operator, such as LIKE, leaves the
          // criteria as it was.
          switch (criteria.GetOperator()) {
            case ComparisonType.EQUAL:
              result = new SqlCriteria(criteria.GetRight(), ComparisonType.EQUAL, criteria.GetLeft());
              break;
            case ComparisonType.BIGGER_EQUAL:
              result = new SqlCriteria(criteria.GetRight(), ComparisonType.SMALLER_EQUAL, criteria.GetLeft());
              break;
            case ComparisonType.BIGGER:
              result = new SqlCriteria(criteria.GetRight(), ComparisonType.SMALLER, criteria.GetLeft());
              break;
            case ComparisonType.SMALLER_EQUAL:
              result = new SqlCriteria(criteria.GetRight(), ComparisonType.BIGGER_EQUAL, criteria.GetLeft());
              break;
            case ComparisonType.SMALLER:
              result = new SqlCriteria(criteria.GetRight(), ComparisonType.BIGGER, criteria.GetLeft());
              break;
            case ComparisonType.NOT_EQUAL:
              result = new SqlCriteria(criteria.GetRight(), ComparisonType.NOT_EQUAL, criteria.GetLeft());
              break;
            default:
              break;
          }
        }
      }

      return result;
    }
  }

  /// <summary>
  /// Folds conditions with constant operands: true parts vanish, false ones become a FALSE
  /// criteria, and null stands for a condition that always holds.
  /// </summary>
  internal sealed class ConditionSimplifier : SqlModifier {
    /// <summary>
    /// Condition nodes reached as general expressions get the same folding; other expressions use
    /// the base traversal.
    /// </summary>
    protected override SqlExpression Visit(SqlExpression toVisit) {
      SqlExpression result;
      if (toVisit is SqlConditionNode) {
        result = SimplifyCondition(toVisit);
      } else {
        result = base.Visit(toVisit);
      }
      return result;
    }

    /// <summary>
    /// Maps the folded result back to a node. A remaining condition is returned; null or a constant
    /// that evaluates to true yields null, which removes the condition; a false constant yields the
    /// shared FALSE criteria.
    /// </summary>
    protected override SqlConditionNode Visit(SqlConditionNode toVisit) {
      SqlExpression simplified = SimplifyCondition(toVisit);
      if (simplified is SqlConditionNode) {
        return (SqlConditionNode)simplified;
      } else if (null == simplified || simplified.Evaluate().GetValueAsBool(true)) {
        return null;
      } else {
        return FalseCriteria;
      }
    }

    /// <summary>
    /// Operand-less criteria that Visit returns whenever a condition folds to false.
    /// </summary>
    private static readonly SqlConditionNode FalseCriteria = new SqlCriteria(null, ComparisonType.FALSE, null);

    /// <summary>
    /// Returns the expression unchanged, a simplified expression, a FALSE criteria, or null when
    /// the condition always holds.
    /// </summary>
    private SqlExpression SimplifyCondition(SqlExpression expr) {
      SqlExpression result = expr;

      if (expr is SqlCondition) {
        SqlCondition    cond  = (SqlCondition)expr;
        SqlExpression left  = cond.GetLeft();
        SqlExpression right = cond.GetRight();

        if (SqlLogicalOperator.And == cond.GetLogicOp()) {
          // An AND whose left side is constant is returned as it is, without evaluating either
          // side.
          if (left.IsEvaluatable()) {
            result = expr;
          } else if (right.IsEvaluatable()) {
            SqlValue rightValue = right.Evaluate();
            Boolean  rightBool  = rightValue.GetValueAsBool(true);

            // X AND TRUE reduces to X; X AND FALSE gives a FALSE criteria here.
            if (rightBool) {
              result = SimplifyCondition(left);
            } else {
              result = new SqlCriteria(null, ComparisonType.FALSE, null);
            }
          } else {
            // Neither side is constant: both are folded, and a side that folds to null drops out
            // of the AND; if both fold to null, null is returned.
            SqlExpression leftF  = SimplifyCondition(left);
            SqlExpression rightF = SimplifyCondition(right);
            if (leftF != null && rightF != null) {
              result = new SqlCondition(leftF, SqlLogicalOperator.And, rightF);
            } else if (leftF != null) {
              result = leftF;
            } else {
              result = rightF;
            }
          }
        } else if (SqlLogicalOperator.Or == cond.GetLogicOp()) {
          // An OR with a constant true side folds to null, while a false side drops out and the
          // other side is folded. For example, col = 1 OR TRUE gives null, and col = 1 OR FALSE
          // gives col = 1.
          if (left.IsEvaluatable()) {
            SqlValue leftValue = left.Evaluate();
            Boolean  leftBool  = leftValue.GetValueAsBool(false);
            if (leftBool) {
              result = null;
            } else {
              result = SimplifyCondition(right);
            }
          } else if (right.IsEvaluatable()) {
            SqlValue rightValue = right.Evaluate();
            Boolean  rightBool  = rightValue.GetValueAsBool(false);
            if (rightBool) {
              result = null;
            } else {
              result = SimplifyCondition(left);
            }
          } else {
            SqlExpression leftF  = SimplifyCondition(left);
            SqlExpression rightF = SimplifyCondition(right);
            if (leftF != null && rightF != null) {
              result = new SqlCondition(leftF, SqlLogicalOperator.Or, rightF);
            } else if (leftF != null) {
              result = leftF;
            } else if (rightF != null) {
              result = rightF;
            } else {
              result = null;
            }
          }
        }
      } else if (expr is SqlConditionNot) {
        SqlExpression value = ((SqlConditionNot)expr).GetCondition();
        // NOT of a constant flips it: NOT TRUE gives a FALSE criteria and NOT FALSE gives null,
        // the always-true marker.
        if (value.IsEvaluatable()) {
          SqlValue conditionValue = value.Evaluate();
          Boolean  conditionBool  = conditionValue.GetValueAsBool(true);
          if (conditionBool) {
            result = new SqlCriteria(null, ComparisonType.FALSE, null);
          } else {
            result = null;
          }
        } else {
          // The NOT is rebuilt only when folding its inner condition produced a different,
          // non-null expression.
          SqlExpression simplified = SimplifyCondition(value);
          if (simplified != value) {
            if (simplified != null) {
              result = new SqlConditionNot(simplified);
            }
          }
        }
      } else if (expr is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)expr;
        SqlExpression left  = criteria.GetLeft();
        SqlExpression right = criteria.GetRight();

        // Operands go through Visit, so condition nodes inside them are folded too and other
        // expressions get the base traversal.
        SqlExpression simplifiedLeft  = Visit(left);
        SqlExpression simplifiedRight = Visit(right);

        if (left != simplifiedLeft || right != simplifiedRight) {
          criteria = new SqlCriteria(simplifiedLeft, criteria.GetOperator(), simplifiedRight);
          result   = criteria;
        }

        // A comparison whose operands are all constant is replaced by its evaluated value; for
        // example, 1 = 1 becomes a value expression holding its result.
        if (criteria.IsEvaluatable()) {
          SqlValue value = criteria.Evaluate();
          result = new SqlValueExpression(value);
        }
      }

      return result;
    }
  }

  /// <summary>
  /// Static helpers that rebuild expressions and join chains; changed parts get new objects, and
  /// unchanged parts keep their references.
  /// </summary>
  internal sealed class SqlRewriter {
    /// <summary>
    /// Null stands for no condition: X AND null gives X, and two nulls give null.
    /// </summary>
    public static SqlExpression AndCombine(SqlExpression left, SqlExpression right) {
      SqlExpression result;
      if (null != left && null != right) {
        result = new SqlCondition(left, SqlLogicalOperator.And, right);
      } else if (null != left) {
        result = left;
      } else {
        result = right;
      }
      return result;
    }

    /// <summary>
    /// Walks to the last table of the join chain and attaches joined there, rebuilding each table
    /// on the way. Example: appending C to A JOIN B gives A JOIN (B JOIN C), with the other
    /// properties of A and B copied over.
    /// </summary>
    public static SqlTable AppendJoin(SqlTable original, SqlTable joined, JoinType type, Boolean outer, Boolean each, SqlConditionNode condition) {
      SqlTable orig = original;
      if (original.GetJoin() != null) {
        SqlJoin curJoin = original.GetJoin();
        // Recursion ends at the table with no join; each outer table is copied with a new SqlJoin
        // holding the rebuilt inner table.
        SqlTable joinedT = AppendJoin(curJoin.GetTable(), joined, type, outer, each, condition);
        SqlJoin newJoin = new SqlJoin(curJoin.GetJoinType(), joinedT,
            curJoin.GetCondition(), curJoin.IsEach(), curJoin.HasOuter());
        orig = new SqlTable(orig.GetCatalog(), orig.GetSchema(), orig.GetName(), orig.GetAlias(),
            newJoin, orig.GetNestedJoin(), orig.GetQuery(), orig.GetTableValueFunction(), orig.GetCrossApply());
      } else {
        SqlJoin join = new SqlJoin(type, joined, condition, each, outer);
        orig = new SqlTable(orig.GetCatalog(), orig.GetSchema(), orig.GetName(), orig.GetAlias(),
            join, orig.GetNestedJoin(), orig.GetQuery(), orig.GetTableValueFunction(), orig.GetCrossApply());
      }

      return orig;
    }

    /**
     * Replaces <code>originalJoin</code> with <code>joined</code>.
     *
     * @param original  original <code>SqlTable</code>
     * @param originalJoin  the original <code>SqlJoin</code>
     * @param joined  the joined <code>SqlTable</code>
     * @return a new <code>SqlTable</code>
     */
    public static SqlTable ReplaceJoin(SqlTable original, SqlJoin originalJoin, SqlJoin joined) {
      if (null == original) {
        return original;
      } else if (null == originalJoin) {
        return original;
      }

      // The match uses Equals on the join attached directly to this table; on a match, the table
      // is copied with joined in its place.
      if (originalJoin.Equals(original.GetJoin())) {
        return new SqlTable(original.GetCatalog(), original.GetSchema(),
            original.GetName(), original.GetAlias(), joined, original.GetNestedJoin(), original.GetQuery(), original.GetTableValueFunction(), original.GetCrossApply());
      } else if (original.GetJoin() != null) {
        SqlJoin join = original.GetJoin();
        SqlTable  nest = join.GetTable();

        // Otherwise the search goes down into the joined table. The reference comparison shows
        // whether anything below was replaced, and only then is this level rebuilt, so an
        // unmatched join returns the original table.
        SqlTable r = ReplaceJoin(nest, originalJoin, joined);
        if (r != nest) {
          return new SqlTable(original.GetCatalog(), original.GetSchema(),
            original.GetName(), original.GetAlias(), new SqlJoin(join.GetJoinType(), r,
                join.GetCondition(), join.IsEach(), join.HasOuter()), original.GetNestedJoin(), original.GetQuery(), original.GetTableValueFunction(), original.GetCrossApply());
        }
      }

      return original;
    }

    /// <summary>
    /// Rewrites an expression tree top-down: a node the merger accepts is replaced whole, and
    /// otherwise its children are rewritten with the node itself passed as b. A node is rebuilt
    /// only when a child changed by reference, so unchanged subtrees come back as the same object.
    /// </summary>
    public static SqlExpression RewriteExpression(SqlExpression a, SqlExpression b, IExpressionMerger merger) {
      SqlExpression result;

      if (merger.CanMerge(a, b)) {
        result = merger.Merge(a, b);
      } else if (a is SqlCondition) {
        SqlCondition    cond = ((SqlCondition)a);
        SqlExpression left = cond.GetLeft();
        SqlExpression right = cond.GetRight();

        // Only condition-node children of an AND/OR are entered; other operands are kept as they
        // are.
        if (left is SqlConditionNode) {
          left = RewriteExpression(left, a, merger);
        }

        if (right is SqlConditionNode) {
          right = RewriteExpression(right, a, merger);
        }

        if (left != cond.GetLeft() || right != cond.GetRight()) {
          result = new SqlCondition(left, cond.GetLogicOp(), right);
        } else {
          result = a;
        }
      } else if (a is SqlConditionExists || a is SqlConditionInSelect) {
        result = a;
      } else if (a is SqlConditionNot) {
        SqlConditionNot not = (SqlConditionNot)a;
        SqlExpression value = not.GetCondition();

        // The inner condition is rewritten, and a new NOT is built around it even if nothing
        // changed.
        if (value is SqlConditionNode) {
          SqlConditionNode inverted = (SqlConditionNode)RewriteExpression(value, a, merger);
          result = new SqlConditionNot(inverted);
        } else {
          result = a;
        }
      } else if (a is SqlCriteria) {
        SqlCriteria criteria = ((SqlCriteria)a);
        SqlExpression left = criteria.GetLeft();
        SqlExpression right = criteria.GetRight();

        // Both operands of a comparison are rewritten whatever their type, and the custom operator
        // is carried over when the comparison is rebuilt.
        left  = RewriteExpression(left, a, merger);
        right = RewriteExpression(right, a, merger);

        if (left != criteria.GetLeft() || right != criteria.GetRight()) {
          result = new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right);
        } else {
          result = a;
        }
      } else if (a is SqlFormulaColumn) {
        SqlFormulaColumn formula = (SqlFormulaColumn)a;
        SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
        Boolean updated = false;

        // Parameters are rewritten in order; with the concat analyzer, a parameter a CONCAT b
        // becomes the formula CONCAT(a, b).
        foreach (SqlExpression parameter in formula.GetParameters()) {
          SqlExpression simplified = RewriteExpression(parameter, formula, merger);
          parameters.Add(simplified);
          if (simplified != parameter) {
            updated = true;
          }
        }

        if (updated) {
          // The rebuilt formula keeps the original name, alias and OVER clause.
          result = new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters, formula.GetOverClause());
        } else {
          result = a;
        }
      } else if (a is SqlOperationColumn) {
        // Operation columns the merger rejected, such as a + b, still have their operands
        // rewritten, so a CONCAT chain nested inside them is flattened.
        SqlOperationColumn operation = (SqlOperationColumn)a;
        SqlOperationExpression expr = (SqlOperationExpression)operation.GetExpr();
        SqlExpression     left = expr.GetLeft();
        SqlExpression     right = expr.GetRight();

        SqlExpression updatedLeft = RewriteExpression(left, a, merger);
        SqlExpression updatedRight = RewriteExpression(right, a, merger);

        if (updatedLeft != left || updatedRight != right) {
          result = new SqlOperationColumn(operation.GetAlias(),
              new SqlOperationExpression(expr.GetOperator(), updatedLeft, updatedRight));
        } else {
          result = a;
        }
      } else if (a is SqlWildcardColumn || a is SqlConstantColumn || a is SqlSubQueryColumn) {
        result = a;
      } else {
        result = a;
      }
      return result;
    }
  }

  /// <summary>
  /// Pushes NOT inward through condition trees: AND/OR nodes are rebuilt around processed children,
  /// and each NOT node is replaced by the negated form of its operand.
  /// </summary>
  internal sealed class ConditionNegator : SqlModifier {
    protected override SqlConditionNode Visit(SqlConditionNode toVisit) {
      SqlConditionNode result = Invert(toVisit);
      return result;
    }

    private static SqlConditionNode Invert(SqlConditionNode cond) {
      SqlConditionNode result = cond;

      if (cond is SqlCondition) {
        SqlCondition    c    = (SqlCondition)cond;
        SqlExpression left  = c.GetLeft();
        SqlExpression right = c.GetRight();

        // Children that are not condition nodes are kept; the AND/OR node itself is rebuilt in
        // every case.
        if (left is SqlConditionNode) {
          left = Invert((SqlConditionNode)left);
        }

        if (right is SqlConditionNode) {
          right = Invert((SqlConditionNode)right);
        }

        result = new SqlCondition(left, c.GetLogicOp(), right);
      } else if (cond is SqlConditionNot) {
        SqlExpression value = ((SqlConditionNot)cond).GetCondition();
        // A NOT whose operand is not a condition node is left as it is.
        if (value is SqlConditionNode) {
          result = InvertNode((SqlConditionNode)value);
        }
      }

      return result;
    }

    /// <summary>
    /// Produces the logical negation of node, for use where a NOT wrapped it.
    /// </summary>
    private static SqlConditionNode InvertNode(SqlConditionNode node) {
      SqlConditionNode result = node;

      // Subquery conditions have no direct opposite and stay wrapped in NOT.
      if (node is SqlConditionInSelect) {
        result = new SqlConditionNot(node);
      } else if (node is SqlConditionExists) {
        result = new SqlConditionNot(node);
      } else if (node is SqlCondition) {
        SqlCondition    cond     = ((SqlCondition)node);
        SqlExpression left     = cond.GetLeft();
        SqlExpression right    = cond.GetRight();
        SqlLogicalOperator oper;

        // De Morgan: NOT (x AND y) becomes (NOT x) OR (NOT y), and Invert then pushes the new NOTs
        // further down. Example: NOT (a = 1 AND b < 2) ends as a <> 1 OR b >= 2.
        if (cond.GetLogicOp() == SqlLogicalOperator.And) {
          oper = SqlLogicalOperator.Or;
        } else {
          oper = SqlLogicalOperator.And;
        }

        result = Invert(new SqlCondition(new SqlConditionNot(left), oper, new SqlConditionNot(right)));
      } else if (node is SqlConditionNot) {
        // Double negation: NOT NOT x reduces to x, which is then processed by Invert; the cast
        // throws if x is not a condition node.
        result = Invert((SqlConditionNode)((SqlConditionNot)node).GetCondition());
      } else if (node is SqlCriteria) {
        SqlCriteria     c     = (SqlCriteria)node;
        SqlExpression   left  = c.GetLeft();
        SqlExpression   right = c.GetRight();

        // Comparisons flip to their complement, so col > 5 becomes col <= 5 and IS becomes IS NOT.
        switch (c.GetOperator()) {
          case ComparisonType.EQUAL:
            result = new SqlCriteria(left, ComparisonType.NOT_EQUAL, right);
            break;
          case ComparisonType.BIGGER_EQUAL:
            result = new SqlCriteria(left, ComparisonType.SMALLER, right);
            break;
          case ComparisonType.BIGGER:
            result = new SqlCriteria(left, ComparisonType.SMALLER_EQUAL, right);
            break;
          case ComparisonType.SMALLER_EQUAL:
            result = new SqlCriteria(left, ComparisonType.BIGGER, right);
            break;
          case ComparisonType.SMALLER:
            result = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, right);
            break;
          case ComparisonType.NOT_EQUAL:
            result = new SqlCriteria(left, ComparisonType.EQUAL, right);
            break;
          case ComparisonType.IS_NOT:
            result = new SqlCriteria(left, ComparisonType.IS, right);
            break;
          case ComparisonType.IS:
            result = new SqlCriteria(left, ComparisonType.IS_NOT, right);
            break;
          // A custom operator has no known opposite, so it stays wrapped in NOT.
          case ComparisonType.CUSTOM:
            result = new SqlConditionNot(c);
            break;
          // FALSE, LIKE and IN keep their criteria and are wrapped in NOT.
          case ComparisonType.FALSE:
          case ComparisonType.LIKE:
          case ComparisonType.IN:
            result = new SqlConditionNot(c);
            break;
          default:
            break;
        }
      }

      return result;
    }
  }
}
