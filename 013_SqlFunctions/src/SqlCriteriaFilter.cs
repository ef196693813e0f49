/*
 * Wraps one SqlCriteria as a computed tree node that evaluates its comparison with a three-valued
 * TriState result. The constructor picks a comparison strategy from the criteria's operator, with
 * IN-subquery criteria taking precedence. Resolve prepares that strategy once the operands are
 * resolved, and CombineOperands and CombineAggregates later hand each operand pair to it. Every
 * strategy shares one Evaluate path: when its HasNullOperand check fires the result is Unknown,
 * and otherwise its Compare decides. BuildCondition separately renders the criteria as a WHERE
 * condition, and it can expand an IN-subquery on the requested table into a literal IN list.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class SqlCriteriaFilter : ComputedColumnBase, ITreeNode, IValueHolder {

    private SqlCriteria criteria;
    private ComparisonStrategy strategy;
    /// <summary>
    /// Alias of the origin join's table; it is null when there is no origin or that join has no
    /// table, and any non-null value makes IsDerived return true.
    /// </summary>
    private String tableAlias;
    /// <summary>
    /// When set, IsCorrelated reports true whatever the base class decides, which also blocks the
    /// forced True in Resolve.
    /// </summary>
    private bool forcePositive;

    /// <summary>
    /// The base node is named after the operator's string form, and the criteria itself becomes the
    /// initial value until Resolve or BuildCondition overwrite it.
    /// </summary>
    public SqlCriteriaFilter(SqlCriteria criteria, ITreeNode parent, SqlJoin origin,
        bool forcePositive) : base(criteria.GetOperatorAsString(), parent) {
        this.criteria = criteria;
        SetValue(criteria);

        SqlTable main = origin == null ? null : origin.GetTable();
        this.tableAlias = main == null ? null : main.GetAlias();
        this.forcePositive = forcePositive;

        if (IsInSelect()) {
            strategy = new InSelectStrategy();
        } else {
            ComparisonType opr = criteria.GetOperator();
            // EQUAL and CONTAINS share EqualStrategy, so CONTAINS is evaluated as an exact
            // CompareValue match of zero.
            if (opr.Equals(ComparisonType.EQUAL) ||
                opr.Equals(ComparisonType.CONTAINS)) {
                strategy = new EqualStrategy();
            } else if (opr.Equals(ComparisonType.BIGGER)) {
                strategy = new GreaterThanStrategy();
            } else if (opr.Equals(ComparisonType.BIGGER_EQUAL)) {
                strategy = new GreaterOrEqualStrategy();
            } else if (opr.Equals(ComparisonType.SMALLER)) {
                strategy = new LessThanStrategy();
            } else if (opr.Equals(ComparisonType.SMALLER_EQUAL)) {
                strategy = new LessOrEqualStrategy();
            } else if (opr.Equals(ComparisonType.NOT_EQUAL)) {
                strategy = new NotEqualStrategy();
            } else if (opr.Equals(ComparisonType.IS)) {
                strategy = new IsNullStrategy();
            } else if (opr.Equals(ComparisonType.IS_NOT)) {
                strategy = new IsNotNullStrategy();
            } else if (opr.Equals(ComparisonType.LIKE)) {
                strategy = new LikeStrategy();
            } else if (opr.Equals(ComparisonType.IN)) {
                strategy = new InStrategy();
            } else if (opr.Equals(ComparisonType.NOT_IN)) {
                strategy = new NotInStrategy();
            } else {
                strategy = new AlwaysTrueStrategy();
            }
        }
    }

    public ComparisonType GetOperator() {
        ComparisonType r = criteria.GetOperator();
        return r;
    }
    public bool IsInSelect() {
        bool r = criteria is SqlConditionInSelect;
        return r;
    }
    public override void Resolve(IQueryExecutor executor) {
        // The base resolve must run first so that GetLeft and GetRight are resolved before the
        // strategy inspects them; LikeStrategy throws here if the right side is not a non-empty
        // constant.
        base.Resolve(executor);
        strategy.Prepare(executor.GetResolver(), GetLeft(), GetRight());

        // Example: a pseudo left operand, no table alias and forcePositive false give IsDerived
        // and IsCorrelated both false, so the value is pinned to True.
        bool nn = (GetLeft().IsPseudo() || GetRight().IsPseudo()) && (!IsDerived() && !IsCorrelated());
        if (nn) {
            SetValue(TriState.True);
        }
    }
    public override bool IsFlattened() {
        bool r = true;
        return r;
    }
    public override bool IsCorrelated() {
        bool r = base.IsCorrelated() || forcePositive;
        return r;
    }
    public override bool IsDerived() {
        bool r = tableAlias != null || base.IsDerived();
        return r;
    }
    public override string GetTableAlias() {
        string r = tableAlias;
        return r;
    }
    internal WhereCondition BuildCondition(PushdownAnalyzer analyzer, bool complete, SqlTable table) {
        // Ye starts as true for an incomplete condition and as null for a complete one.
        bool? Ye = !complete ? (bool?)true : null;
        if (IsInSelect()) {
            ISegment ou = GetLeft();
            ISegment vr = GetRight();
            if (ou is IColumnNode && vr is InSubqueryExpression) {
                // The filter is only expanded when its left column belongs to the requested table,
                // with aliases compared case-insensitively.
                if (StringHelper.EqualsIgnoreCase(((IColumnNode)ou).GetTable().GetAlias(), table.GetAlias())) {
                    // With a complete pushdown and unsupported operations, the value is pinned to
                    // True and the generic criteria text is built below.
                    if (complete && analyzer.HasUnsupportedOperations()) {
                        SetValue(TriState.True);
                    } else if (!ReferencesAny(analyzer.GetRankItems(OperationRank.Where))) {
                        complete = true;
                        Ye = null;
                        String Ys = ((InSubqueryExpression)vr).BuildInList();
                        // When no IN list comes back, the text becomes IN (NULL) and Ye is set to
                        // false.
                        if (Ys == null) {
                            Ye = false;
                            Ys = "IN (NULL)";
                        }
                        TextBuilder u = new TextBuilder();
                        // The left side is rendered from the criteria's own left expression,
                        // followed by a space and the IN list.
                        u.uS(SqlBuilder.CreateBuilder().BuildExpr(criteria.GetLeft()));
                        u.uS(" ").uS(Ys);
                        return new WhereCondition(complete, u.ToString(), Ye);
                    }
                }
            }
        }

        // Fallback for every other case, with complete and Ye as computed above.
        return new WhereCondition(complete,
            SqlBuilder.CreateBuilder().BuildCriteria(criteria),
            Ye);
    }
    protected override IComparableItem CombineOperands(IComparableItem left, IComparableItem right) {
        IComparableItem r = this.strategy.Evaluate(left, right);
        return r;
    }
    /// <summary>
    /// Aggregates are compared exactly like plain operands.
    /// </summary>
    protected override IComparableItem CombineAggregates(IComparableItem left, IComparableItem right) {
        IComparableItem r = CombineOperands(left, right);
        return r;
    }

    private static char EscapeChar = '\\';

    /// <summary>
    /// Matches the regex metacharacters { } ( ) [ ] . + * ? ^ $ |, which LikeStrategy escapes
    /// before turning SQL wildcards into regex.
    /// </summary>
    private static System.Text.RegularExpressions.Regex SpecialCharsRegex
            = new System.Text.RegularExpressions.Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

    private abstract class ComparisonStrategy {

        protected abstract TriState Compare(IComparableItem left, IComparableItem right);
        /// <summary>
        /// Default rule: an empty operand on either side makes Evaluate return Unknown without
        /// calling Compare.
        /// </summary>
        protected virtual bool HasNullOperand(IComparableItem left, IComparableItem right) {
            bool r = left.IsEmpty() || right.IsEmpty();
            return r;
        }

        public ConstantOperand Evaluate(IComparableItem left, IComparableItem right) {
            ConstantOperand r;
            if (HasNullOperand(left, right)) {
                r = TriState.Unknown;
            } else {
                r = Compare(left, right);
            }
            return r;
        }
        public void Prepare(IQueryContext context, ISegment left, ISegment right) {
            OnPrepare(context, left, right);
        }
        /// <summary>
        /// No-op by default; only LikeStrategy needs preparation.
        /// </summary>
        public virtual void OnPrepare(IQueryContext context, ISegment left, ISegment right) {
        }
    }

    private sealed class GreaterThanStrategy : SqlCriteriaFilter.ComparisonStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            // The sign of CompareValue decides; for example, a result of 0 gives False here but
            // True in GreaterOrEqualStrategy.
            TriState r = left.CompareValue(right) > 0 ? TriState.True : TriState.False;
            return r;
        }
    }

    private sealed class GreaterOrEqualStrategy : SqlCriteriaFilter.ComparisonStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            TriState r = left.CompareValue(right) >= 0 ? TriState.True : TriState.False;
            return r;
        }
    }

    private class EqualStrategy
            : SqlCriteriaFilter.ComparisonStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            TriState r = left.CompareValue(right) == 0 ? TriState.True : TriState.False;
            return r;
        }
    }

    private class NotEqualStrategy
            : SqlCriteriaFilter.ComparisonStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            // The exact inverse of EqualStrategy for non-empty operands.
            TriState r = left.CompareValue(right) == 0 ? TriState.False : TriState.True;
            return r;
        }
    }

    private sealed class LessThanStrategy
            : SqlCriteriaFilter.ComparisonStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            TriState r = left.CompareValue(right) < 0 ? TriState.True : TriState.False;
            return r;
        }
    }

    private sealed class LessOrEqualStrategy
            : SqlCriteriaFilter.ComparisonStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            // Negative or zero counts as True; for example, CompareValue returning 1 gives False.
            TriState r = left.CompareValue(right) <= 0 ? TriState.True : TriState.False;
            return r;
        }
    }

    /// <summary>
    /// Reuses equality but disables the null short-circuit, so empty operands reach CompareValue
    /// instead of producing Unknown.
    /// </summary>
    private sealed class IsNullStrategy : SqlCriteriaFilter.EqualStrategy {
        protected override bool HasNullOperand(IComparableItem left, IComparableItem right) {
            bool r = false;
            return r;
        }
    }

    /// <summary>
    /// Same as IsNullStrategy but with inequality, so empty operands are compared rather than
    /// yielding Unknown.
    /// </summary>
    private sealed class IsNotNullStrategy : SqlCriteriaFilter.NotEqualStrategy {
        protected override bool HasNullOperand(IComparableItem left, IComparableItem right) {
            bool r = false;
            return r;
        }
    }

    private sealed class LikeStrategy : SqlCriteriaFilter.ComparisonStrategy {

        /// <summary>
        /// Built in OnPrepare; Compare depends on it, so Prepare must run before any evaluation.
        /// </summary>
        private System.Text.RegularExpressions.Regex regex;
        private string EscapeSpecialChars(string text) {
            // $0 is the whole match, so each metacharacter gets a backslash in front of it.
            string r = SqlCriteriaFilter.SpecialCharsRegex.Replace(text, "\\$0");
            return r;
        }
        /// <summary>
        /// Replaces each bare target with s, but an occurrence written with a backslash before it
        /// is kept literally: the parts around it are joined with a bare target, and the remainder
        /// is handled by recursion.
        /// </summary>
        private string ReplaceWildcard(string text, string target, string s) {
            int i = text.IndexOf("\\" + target);
            string r;
            if (i >= 0) {
                string up = StringSlicer.g(text, 0, i).Replace(target, s);
                string down = ReplaceWildcard(StringSlicer.c(text, i + 2), target, s);
                r = up + target + down;
            } else {
                r = text.Replace(target, s);
            }
            return r;
        }
        private string ToRegexPattern(string text) {
            // Escaping must come first so that the .* and . inserted next stay regex
            // metacharacters instead of being escaped.
            text = EscapeSpecialChars(text);
            text = ReplaceWildcard(text, "%", ".*");
            text = ReplaceWildcard(text, "_", ".");
            // These undo the escaping of [ ] and ^, so bracket classes and negation in a LIKE
            // pattern act as regex character classes.
            text = text.Replace(SqlCriteriaFilter.EscapeChar + "[", "[");
            text = text.Replace(SqlCriteriaFilter.EscapeChar + "]", "]");
            text = text.Replace(SqlCriteriaFilter.EscapeChar + "^", "^");
            // Anchored so the whole value must match; for example, ab% becomes ^ab.*$.
            string r = "^" + text + "$";
            return r;
        }

        public override void OnPrepare(IQueryContext m, ISegment parent, ISegment parameter) {
            // The pattern must be a present, non-empty constant, because it is compiled once here
            // and not per row.
            bool isConstant = parameter.HasExpression() && !((IComparableItem)parameter).IsEmpty();
            if (!isConstant) {
                throw new Exception("Absent LIKE pattern");
            }
            string pattern = ((IComparableItem)parameter).GetItem().ToString();
            string regx = ToRegexPattern(pattern);
            // Matching ignores case, and Singleline lets . and .* span newlines inside values.
            this.regex = new System.Text.RegularExpressions.Regex(regx,
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                    System.Text.RegularExpressions.RegexOptions.Singleline);
        }
        protected override bool HasNullOperand(IComparableItem left, IComparableItem right) {
            // Only an empty left value yields Unknown, since the pattern was already checked in
            // OnPrepare.
            bool r = left.IsEmpty();
            return r;
        }
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            TriState r = this.regex.IsMatch(left.GetItem().ToString()) ? TriState.True : TriState.False;
            return r;
        }
    }

    private class InStrategy : SqlCriteriaFilter.ComparisonStrategy {
        /// <summary>
        /// Never short-circuits to Unknown; Compare handles an empty left value itself.
        /// </summary>
        protected override bool HasNullOperand(IComparableItem left, IComparableItem right) {
            bool r = false;
            return r;
        }
        protected virtual bool Contains(IComparableItem left, IComparableItem right) {
            bool r = false;
            // A right operand that is not a ColumnSet never contains anything.
            if (right is ColumnSet == false) {
                r = false;
            } else {
                // The scan stops at the first item whose CompareValue against left is zero, and
                // the using block disposes the enumerator.
                using (SourceEnumerator<IComparableItem> i = ((ColumnSet)right).A()) {
                    while (i.MoveNext()) {
                        IComparableItem yq = i.Current;
                        if (yq.CompareValue(left) == 0) {
                            r = true;
                            break;
                        }
                    }
                }
            }
            return r;
        }
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            // Example: an empty left value gives False here, not Unknown.
            TriState r = left.IsEmpty() || !Contains(left, right) ? TriState.False : TriState.True;
            return r;
        }
    }

    private sealed class InSelectStrategy : SqlCriteriaFilter.InStrategy {
        protected override bool HasNullOperand(IComparableItem left, IComparableItem right) {
            // Only an empty subquery result yields Unknown; membership is then tested through the
            // distinct set's converting lookup.
            bool r = right.IsEmpty();
            return r;
        }
        protected override bool Contains(IComparableItem left, IComparableItem right) {
            bool r = ((DistinctValueSet)right).ContainsConverted(left);
            return r;
        }
    }

    private sealed class NotInStrategy : SqlCriteriaFilter.InStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            // Empty left or a found match gives False, and every other case gives True.
            TriState r = left.IsEmpty() || Contains(left, right) ? TriState.False : TriState.True;
            return r;
        }
    }

    private sealed class AlwaysTrueStrategy : SqlCriteriaFilter.ComparisonStrategy {
        protected override TriState Compare(IComparableItem left, IComparableItem right) {
            // Combined with the default null check, every input yields Unknown.
            TriState r = TriState.Unknown;
            return r;
        }
    }

}
}
