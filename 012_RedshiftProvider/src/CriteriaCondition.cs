/*
 * Turns one comparison criterion into a terminal record node that can both emit SQL and evaluate
 * rows in memory. The constructor picks an evaluator object for the criterion's operator.
 * ApplyFilter then hands that evaluator the query context and both operands, which is where LIKE
 * compiles its pattern, so it must run before any evaluation. EvaluateValues and EvaluateRows both
 * route through the evaluator's Match, which yields UNKNOWN for operands the evaluator treats as
 * null and otherwise the evaluator's ComputeResult. GetSqlFragment renders the criterion as SQL
 * text, with a separate path for IN-select conditions on the given table.
 */
namespace RedshiftProvider {
using System;
using System.Data;
using EvdeFen.Sql;

internal class
CriteriaCondition : Part, IRecordNode, IFieldInspector { public
  // Construction. if pJoin is not null, the condition takes the alias of its table
  CriteriaCondition(SqlCriteria pCond, IRecordNode pParent, SqlJoin pJoin, bool bNegation) : base(pCond.GetOperatorAsString(), pParent)
  { Cond = pCond; SignalStartNewOperand(pCond); SqlTable pTable = pJoin == null ? null : pJoin.GetTable(); AliasName = pTable == null ? null : pTable.GetAlias(); Negation = bNegation;
    ComparisonType pOp = Cond.GetOperator();
    // The IN-select test comes first, so an in-select criterion gets InSelectEvaluator whatever
    // its operator. CONTAINS shares equality semantics, and any operator not listed falls to
    // UnknownEvaluator, whose result is UNKNOWN for every input.
    if (IsInSelectCondition()) { ComparisonExpr = new InSelectEvaluator(); }
    else if (pOp.Equals(ComparisonType.EQUAL) || pOp.Equals(ComparisonType.CONTAINS)) { ComparisonExpr = new EqualEvaluator(); }
    else if (pOp.Equals(ComparisonType.BIGGER)) { ComparisonExpr = new GreaterThanEvaluator(); }
    else if (pOp.Equals(ComparisonType.BIGGER_EQUAL)) { ComparisonExpr = new GreaterOrEqualEvaluator(); }
    else if (pOp.Equals(ComparisonType.SMALLER)) { ComparisonExpr = new LessThanEvaluator(); }
    else if (pOp.Equals(ComparisonType.SMALLER_EQUAL)) { ComparisonExpr = new LessOrEqualEvaluator(); }
    else if (pOp.Equals(ComparisonType.NOT_EQUAL)) { ComparisonExpr = new NotEqualEvaluator(); }
    else if (pOp.Equals(ComparisonType.IS)) { ComparisonExpr = new IsNullEvaluator(); }
    else if (pOp.Equals(ComparisonType.IS_NOT)) { ComparisonExpr = new IsNotNullEvaluator(); }
    else if (pOp.Equals(ComparisonType.LIKE)) { ComparisonExpr = new LikeEvaluator(); }
    else if (pOp.Equals(ComparisonType.IN)) { ComparisonExpr = new InEvaluator(); }
    else if (pOp.Equals(ComparisonType.NOT_IN)) { ComparisonExpr = new NotInEvaluator(); }
    else { ComparisonExpr = new UnknownEvaluator(); } }
  // Access
  public ComparisonType
  GetOperator() { return Cond.GetOperator(); }
  /// <summary>
  /// Decided by the runtime type of the criterion, not by its operator.
  /// </summary>
  public bool
  IsInSelectCondition() { return (Cond is SqlConditionInSelect); }
  // IRecordNode implementation
  public override void
  ApplyFilter(ISqlPlanner pPlanner) { base.ApplyFilter(pPlanner); ComparisonExpr.Initialize(pPlanner.GetQueryContext(), GetLeftExpr(), GetRightExpr()); bool bNoNeedForCheckForNull = (GetLeftExpr().IsNullLiteral() || GetRightExpr().IsNullLiteral()) && (!HasTableAlias()) && (!ShouldDefer()); if (bNoNeedForCheckForNull) { SetResultForCheckForNull(JoinMarker.TRUTH); } }
  public override bool
  IsTerminal() { return true; }
  /// <summary>
  /// A negated condition is deferred even when the base class would not defer it.
  /// </summary>
  public override bool
  ShouldDefer() { return base.ShouldDefer() || Negation; }
  public override bool
  HasTableAlias() { return (AliasName != null) || base.HasTableAlias(); }
  /// <summary>
  /// Returns only the join alias, so it can be null while HasTableAlias is true through the base
  /// class.
  /// </summary>
  public override string
  GetTableAlias() { return AliasName; }
  // Operate
  internal TriStateCriteria
  GetSqlFragment(PushdownAnalysis pAnalysis, bool useCriteria, SqlTable table)
  { bool? rightComparisonResult = useCriteria ? (bool?)null : true; IRecordRow pLeft, pRight; pLeft = GetLeftExpr(); pRight = GetRightExpr();
    // The special path needs a column on the left, an InSelectExpr on the right, and the column's
    // table alias equal to the given table's. The third TriStateCriteria value starts null when
    // criteria are used and true otherwise. If criteria are wanted but the analysis has
    // unsupported operations, only the check-for-null result is set to TRUTH, and the generic
    // fragment below is still returned. Otherwise, if the condition is not already among the WHERE
    // elements, criteria are forced on and the text is built as the left expression, a space, then
    // the subquery expression. A null expression yields "<left> IN (NULL)" with false as the third
    // value.
    if (this.IsInSelectCondition())
    { if ((pLeft is IColumnRef) && (pRight is InSelectExpr))
        if (AliasComparer.AreEqual(((IColumnRef)pLeft).GetTable().GetAlias(), table.GetAlias()))
        { if (useCriteria && pAnalysis.HasUnsupportedOperations()) { SetResultForCheckForNull(JoinMarker.TRUTH); }
          else if (!IsContainedIn(pAnalysis.GetElements(OperationRank.Where))) { useCriteria = true; rightComparisonResult = null; String pOperator = ((InSelectExpr)pRight).GetExpression(); if (pOperator == null) { rightComparisonResult = false; pOperator = "IN (NULL)"; } SqlTextBuilder pConditionExpr = new SqlTextBuilder(); SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(); pConditionExpr.Append(sqlBuilder.BuildExpr(Cond.GetLeft())); pConditionExpr.Append(" ").Append(pOperator); return new TriStateCriteria(useCriteria, pConditionExpr.ToString(), rightComparisonResult); } } }
    // Also reached when the in-select condition is already among the WHERE elements; the whole
    // criterion is rendered by BuildCriteria.
    return new TriStateCriteria(useCriteria, SqlBuilder.CreateBuilder().BuildCriteria(Cond), rightComparisonResult); }
  /*Perform the comparison between the two operand. For example when it is called on "LessOrEqualEvaluator" the method will return the truth-result of the comparison "leftPart" is less than or equal to "rightPart"*/
  protected override IRowComparable
  EvaluateValues(IRowComparable leftPart, IRowComparable rightPart)
  { IRowComparable pResult = ComparisonExpr.Match(leftPart, rightPart); return pResult; }
  /// <summary>
  /// Row comparison uses exactly the same semantics as value comparison.
  /// </summary>
  protected override IRowComparable
  EvaluateRows(IRowComparable leftPart, IRowComparable rightPart)
  { IRowComparable pResult = EvaluateValues(leftPart, rightPart); return pResult; }
  // Members
  private SqlCriteria Cond = null;
  /// <summary>
  /// Set once in the constructor and never reassigned in this class.
  /// </summary>
  private OperatorEvaluator ComparisonExpr = null;

  /// <summary>
  /// Alias of the join's table; null when there is no join or the join has no table.
  /// </summary>
  private string AliasName = null;
  private bool Negation = false;

  // Nested classes
  private abstract class
  OperatorEvaluator
  { // Construction
    /// <summary>
    /// Called by Match only when IsNullOperand returns false.
    /// </summary>
    protected abstract JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg);
    protected virtual bool
    IsNullOperand(IRowComparable leftArg, IRowComparable rightArg) { return ((leftArg.IsNull()) || (rightArg.IsNull())); } // result is unknown when either operand is null
    // Operate
    public RowSide
    Match(IRowComparable leftArg, IRowComparable rightArg)
    { RowSide pResult;
      // SQL three-valued logic: a null operand gives UNKNOWN unless the subclass overrides
      // IsNullOperand.
      if (IsNullOperand(leftArg, rightArg)) { pResult = JoinMarker.UNKNOWN; }
      else { pResult = ComputeResult(leftArg, rightArg); }
      return pResult; }
    /// <summary>
    /// Called from ApplyFilter with the node's left and right operands.
    /// </summary>
    public void
    Initialize(IQueryContext pContext, IRecordRow leftArg, IRecordRow rightArg) { Prepare(pContext, leftArg, rightArg); }
    /// <summary>
    /// No-op by default; LikeEvaluator is the only evaluator here that overrides it.
    /// </summary>
    public virtual void
    Prepare(IQueryContext pContext, IRecordRow leftArg, IRecordRow rightArg) { }
  }
  // Comparison of two variables
  private class 
  EqualEvaluator : OperatorEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker pResult = leftArg.CompareTo(rightArg) == 0 ? JoinMarker.TRUTH : JoinMarker.FALSITY; return pResult; } }
  /// <summary>
  /// Example: CompareTo returning 3 gives TRUTH, returning 0 gives FALSITY.
  /// </summary>
  private class
  NotEqualEvaluator : OperatorEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker pResult = leftArg.CompareTo(rightArg) == 0 ? JoinMarker.FALSITY : JoinMarker.TRUTH; return pResult; } }
  /// <summary>
  /// The ordering evaluators use only the sign of CompareTo. For a result of -1, LessThan and
  /// LessOrEqual give TRUTH, and GreaterThan and GreaterOrEqual give FALSITY.
  /// </summary>
  private sealed class
  GreaterThanEvaluator : OperatorEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker pResult = leftArg.CompareTo(rightArg) > 0 ? JoinMarker.TRUTH : JoinMarker.FALSITY; return pResult; } }
  private sealed class
  GreaterOrEqualEvaluator : OperatorEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker pResult = leftArg.CompareTo(rightArg) >= 0 ? JoinMarker.TRUTH : JoinMarker.FALSITY; return pResult; } }
  private sealed class
  LessThanEvaluator : OperatorEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker pResult = leftArg.CompareTo(rightArg) < 0 ? JoinMarker.TRUTH : JoinMarker.FALSITY; return pResult; } }
  private sealed class
  LessOrEqualEvaluator : OperatorEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker pResult = leftArg.CompareTo(rightArg) <= 0 ? JoinMarker.TRUTH : JoinMarker.FALSITY; return pResult; } }    
    
  /// <summary>
  /// Reuses equality with the null shortcut disabled, so IS NULL is TRUTH exactly when CompareTo
  /// reports 0 against the right operand.
  /// </summary>
  private sealed class
  IsNullEvaluator : EqualEvaluator
  { protected override bool
    IsNullOperand(IRowComparable leftArg, IRowComparable rightArg) { return false; } } // null operands are compared as values
  /// <summary>
  /// Inverse of IsNullEvaluator through NotEqualEvaluator: TRUTH when CompareTo is non-zero.
  /// </summary>
  private sealed class
  IsNotNullEvaluator : NotEqualEvaluator
  { protected override bool
    IsNullOperand(IRowComparable leftArg, IRowComparable rightArg) { return false; } } // null operands are compared as values
  // Comparison of variable with regular expression
  private sealed class
  LikeEvaluator : OperatorEvaluator
  { public override void
    Prepare(IQueryContext pContext, IRecordRow leftArg, IRecordRow rightArg)
    { if (!rightArg.Exists() || rightArg.IsNull()) { throw new Exception("Absent LIKE pattern"); }
      // Assumes the right operand is also an IRowComparable; a missing or null pattern has already
      // thrown above.
      string sPattern = ((IRowComparable)rightArg).GetValue().ToString();
      string sRegExp = Like2RegularExpression(sPattern);
      // IgnoreCase makes matching case-insensitive; Singleline lets "." and ".*" cross newlines,
      // so "%" also matches multi-line values.
      m_pException = new System.Text.RegularExpressions.Regex(sRegExp, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
    }
    /// <summary>
    /// Only a null left value gives UNKNOWN; a null pattern never gets this far because Prepare
    /// throws.
    /// </summary>
    protected override bool 
    IsNullOperand(IRowComparable leftArg, IRowComparable rightArg) { return (leftArg.IsNull()); }
    /// <summary>
    /// Depends on the regex built in Prepare, so Initialize must have run first.
    /// </summary>
    protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker result = m_pException.IsMatch(leftArg.GetValue().ToString()) ? JoinMarker.TRUTH : JoinMarker.FALSITY; return result; }
    // Members
    private System.Text.RegularExpressions.Regex m_pException;
    // Utilities
    private string
    Like2RegularExpression(string pattern)
    { string quotedPattern = QUOTER.Replace(pattern, "\\$0");

      // "%" matches any number of characters and "_" a single one, unless escaped; escaped brackets and caret are restored as regular expression syntax
      string result = Replace(quotedPattern, "%", ".*");
      // Example: "a.b%" is quoted to "a\.b%", then becomes "a\.b.*", and finally "^a\.b.*$".
      result = Replace(result, "_", ".");
      result = result.Replace("" + ESCAPE + "[", "[");
      result = result.Replace("" + ESCAPE + "]", "]");
      result = result.Replace("" + ESCAPE + "^", "^");
      // Anchoring forces the whole value to match, as LIKE does.
      String wrappedResult = "^" + result + "$";
      return wrappedResult; }

    /// <summary>
    /// Handles the first backslash-escaped occurrence of a one-character token. The token is
    /// replaced in the part before that occurrence, the method recurses on the part after it (the
    /// +2 skips the backslash and the token), and the bare token is put back between them. So "\%"
    /// becomes a literal "%" while other "%" become ".*".
    /// </summary>
    private string
    Replace(String quotedPattern, String stringToBeReplaced, String replacement)
    { int unavailable = quotedPattern.IndexOf("\\" + stringToBeReplaced);
      if (unavailable >= 0)
      { string pPrefix = StringUtil3.Mid(quotedPattern, 0, unavailable).Replace(stringToBeReplaced, replacement), pPostfix = Replace(StringUtil3.Mid(quotedPattern, unavailable + 2), stringToBeReplaced, replacement);
        return pPrefix + stringToBeReplaced + pPostfix; }
      // No escaped occurrence: every occurrence is replaced.
      return quotedPattern.Replace(stringToBeReplaced, replacement); }

    private static char ESCAPE = '\\';
    /// <summary>
    /// Character class of regex metacharacters; each match gets a backslash prepended through
    /// "\\$0". The backslash itself is not in the class.
    /// </summary>
    private static System.Text.RegularExpressions.Regex QUOTER = new System.Text.RegularExpressions.Regex("[" + "\\" + "{" + "\\" + "}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");
  }
  /// <summary>
  /// Nulls do not give UNKNOWN here: ComputeResult turns a null left value into FALSITY.
  /// </summary>
  private class
  InEvaluator : OperatorEvaluator
  { protected override bool
    IsNullOperand(IRowComparable leftArg, IRowComparable rightArg) { return false; }
    protected virtual bool
    ContainsValue(IRowComparable leftArg, IRowComparable rightArg)
    { if (!(rightArg is RowKey)) { return false; }
      // Only a RowKey right operand can contain values. This is a linear scan using CompareTo; for
      // values 1, 2, 3 and left 2 it stops at the second element. The enumerator is disposed in
      // the finally block even on an early return.
      ListEnumerator<IRowComparable> pValues = ((RowKey)rightArg).GetValues();
      try { while (pValues.MoveNext()) { if (pValues.Current.CompareTo(leftArg) == 0) return true; } }
      finally { if (pValues != null) { ((IDisposable)pValues).Dispose(); } }
      return false; }
    protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker pResult = (leftArg.IsNull()) || (!ContainsValue(leftArg, rightArg)) ? JoinMarker.FALSITY : JoinMarker.TRUTH; return pResult; }
  }
  /// <summary>
  /// A null subquery result gives UNKNOWN, and a null left value gives FALSITY through the
  /// inherited ComputeResult. Membership assumes the right operand is a SelectResult.
  /// </summary>
  private sealed class
  InSelectEvaluator : InEvaluator
  { protected override bool
    IsNullOperand(IRowComparable leftArg, IRowComparable rightArg) { return (rightArg.IsNull()); }
    protected override bool
    ContainsValue(IRowComparable leftArg, IRowComparable rightArg) { return ((SelectResult)rightArg).Contains(leftArg); }
  }
  /// <summary>
  /// A null left value gives FALSITY, not TRUTH, just as a contained value does.
  /// </summary>
  private sealed class
  NotInEvaluator : InEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg)
    { JoinMarker result; if ((leftArg.IsNull()) || ContainsValue(leftArg, rightArg)) { result = JoinMarker.FALSITY; } else { result = JoinMarker.TRUTH; } return result; }
  }
  /// <summary>
  /// Used for operators the constructor does not recognise.
  /// </summary>
  private sealed class
  UnknownEvaluator : OperatorEvaluator
  { protected override JoinMarker
    ComputeResult(IRowComparable leftArg, IRowComparable rightArg) { return JoinMarker.UNKNOWN; } }
}

}
