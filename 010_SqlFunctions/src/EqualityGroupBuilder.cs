/*
 * Groups columns that ON criteria make equal and finds, for a given column, an equal column on
 * another table. JoinConditionPropagator takes the keys from each table's plan and puts every key
 * into the builder. It then merges the groups of keys linked by EQUAL criteria and calls the
 * builder's CreateEnumerator to drop groups with fewer than two members. The builder is kept only
 * if some group survives, and FindMatchingColumn later reads those groups. ExpressionColumnBase
 * holds the operands and cached metadata of a computed column and leaves building and evaluation
 * to subclasses.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
    class EqualityGroupBuilder : RecordList<HashSet<TableAliasKey>>
    {
        /// <summary>
        /// Finds the set holding equalKey, then the set holding key, and joins them. Example: with
        /// sets {A,B} and {C}, MergeEquivalence(C, A) moves C into {A,B} and removes {C}, while
        /// MergeEquivalence(A, A) finds {A,B} twice and adds nothing.
        /// </summary>
        public void MergeEquivalence(TableAliasKey key, TableAliasKey equalKey)
        {
            HashSet<TableAliasKey> target = null;
            using (ItemEnumerator<HashSet<TableAliasKey>> groups = base.CreateEnumerator())
            {
                while (groups.MoveNext())
                {
                    HashSet<TableAliasKey> group = groups.Current;
                    if (group.Contains(equalKey))
                    {
                        target = group;
                        break;
                    }
                }
            }

            if (target != null)
            {
                HashSet<TableAliasKey> other = null;
                using (ItemEnumerator<HashSet<TableAliasKey>> groups = base.CreateEnumerator())
                {
                    while (groups.MoveNext())
                    {
                        HashSet<TableAliasKey> group = groups.Current;
                        if (group.Contains(key))
                        {
                            other = group;
                            break;
                        }
                    }
                }

                // When key is already in target, or in no set, it is simply added to target below.
                if (other != null && other != target)
                {
                    foreach (TableAliasKey item in other)
                    {
                        target.Add(item);
                    }

                    Remove(other);
                    return;
                }

                target.Add(key);
            }
            else
            {
                // Reached only when no set holds equalKey, and the new set holds key alone.
                // JoinConditionPropagator always calls MergeEquivalence(key, key) before
                // MergeEquivalence(other, key), so in that use only the first call can land here.
                HashSet<TableAliasKey> group = new HashSet<TableAliasKey>();
                group.Add(key);
                Add(group);
            }
        }

        /// <summary>
        /// Finds the set with a member whose column name and table alias match column, both
        /// compared ignoring case. From that set it returns another member whose table alias
        /// matches table. Returns null when there is no such set or member.
        /// </summary>
        public ISqlQueryNode FindMatchingColumn(ISqlQueryNode column, EvdeFen.Sql.SqlTable table)
        {
            HashSet<TableAliasKey> matchedGroup = null;
            ISqlQueryNode matchedColumn = null;
            using (ItemEnumerator<HashSet<TableAliasKey>> groups = base.CreateEnumerator())
            {
                while (groups.MoveNext())
                {
                    HashSet<TableAliasKey> group = groups.Current;
                    foreach (TableAliasKey key in group)
                    {
                        ISqlQueryNode candidate = ((ValueHolder<ISqlQueryNode>)key).GetValue();
                        if (TextUtil.EqualsIgnoreCase(candidate.GetName2(), column.GetName2()) && TextUtil.EqualsIgnoreCase(candidate.GetTable2().GetAlias(), column.GetTable2().GetAlias()))
                        {
                            matchedGroup = group;
                            matchedColumn = candidate;
                            // This break leaves only the inner foreach, so the outer loop keeps
                            // scanning and a later matching set replaces an earlier one.
                            break;
                        }
                    }
                }
            }

            if (matchedGroup == null)
            {
                return null;
            }

            foreach (TableAliasKey key in matchedGroup)
            {
                ISqlQueryNode candidate = ((ValueHolder<ISqlQueryNode>)key).GetValue();
                // Skips the matched member by reference so the column itself is never returned.
                if (candidate == matchedColumn)
                {
                    continue;
                }

                if (TextUtil.EqualsIgnoreCase(candidate.GetTable2().GetAlias(), table.GetAlias()))
                {
                    return candidate;
                }
            }

            return null;
        }

        /// <summary>
        /// Despite its name, this enumerates nothing: it removes every set with fewer than two
        /// members, since such a set pairs no key with another. Small sets are collected first and
        /// removed afterwards, so the list is not changed while its enumerator is open.
        /// </summary>
        public new void CreateEnumerator()
        {
            RecordList<HashSet<TableAliasKey>> smallGroups = null;
            using (ItemEnumerator<HashSet<TableAliasKey>> groups = base.CreateEnumerator())
            {
                while (groups.MoveNext())
                {
                    HashSet<TableAliasKey> group = groups.Current;
                    if (group.Count < 2)
                    {
                        if (smallGroups == null)
                        {
                            smallGroups = new RecordList<HashSet<TableAliasKey>>();
                        }

                        smallGroups.Add(group);
                    }
                }
            }

            if (smallGroups != null)
            {
                using (ItemEnumerator<HashSet<TableAliasKey>> groups = smallGroups.CreateEnumerator())
                {
                    while (groups.MoveNext())
                    {
                        Remove(groups.Current);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the equality groups for the given tables during construction and exposes them through
    /// GetEqualityGroups.
    /// </summary>
    class JoinConditionPropagator : RecordList<ConditionPlan>
    {
        EqualityGroupBuilder equalityGroups;
        public JoinConditionPropagator(RecordList<EvdeFen.Sql.SqlTable> tables, JoinPlanMap plans, ColumnResolver resolver)
        {
            BuildEqualityGroups(tables, plans, resolver);
        }

        void BuildEqualityGroups(RecordList<EvdeFen.Sql.SqlTable> tables, JoinPlanMap plans, ColumnResolver resolver)
        {
            // With DebugFlag set, no groups are built and GetEqualityGroups returns null.
            if (ExecutionModel.DebugFlag)
            {
                return;
            }

            EqualityGroupBuilder groups = null;
            using (ItemEnumerator<EvdeFen.Sql.SqlTable> tableEnumerator = tables.CreateEnumerator())
            {
                while (tableEnumerator.MoveNext())
                {
                    EvdeFen.Sql.SqlTable table = tableEnumerator.Current;
                    ConditionPlan plan = plans.PrepareTablePlan(table, -1, PlanMode.Optimize, resolver);
                    if (plan == null)
                    {
                        continue;
                    }

                    foreach (TableAliasKey key in plan.Keys)
                    {
                        if (groups == null)
                        {
                            groups = new EqualityGroupBuilder();
                        }

                        // Registers key on its own first, so the MergeEquivalence(other, key)
                        // calls below find key's set as target.
                        groups.MergeEquivalence(key, key);
                        CriterionGroup criteria = plan.GetValue22(key);
                        using (ItemEnumerator<CriterionSet> sets = criteria.CreateEnumerator())
                        {
                            while (sets.MoveNext())
                            {
                                CriterionSet set = sets.Current;
                                using (ItemEnumerator<Criterion> criterionEnumerator = set.CreateEnumerator())
                                {
                                    while (criterionEnumerator.MoveNext())
                                    {
                                        Criterion criterion = criterionEnumerator.Current;
                                        TableAliasKey other = criterion.GetTable();
                                        // Criteria whose table key is flagged take no part in
                                        // propagation.
                                        if (other.IsFlagged())
                                        {
                                            continue;
                                        }

                                        // Only an EQUAL criterion between keys that do not compare
                                        // equal links two sets.
                                        if (criterion.GetComparisonType().Equals(EvdeFen.Sql.ComparisonType.EQUAL) && key.CompareTo(other) != 0)
                                        {
                                            groups.MergeEquivalence(other, key);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (groups != null)
            {
                // Calls the hiding CreateEnumerator above, which prunes sets of fewer than two
                // members.
                groups.CreateEnumerator();
                if (ExecutionModel.TracingEnabled)
                {
                    if (groups.CountItems() > 0)
                    {
                        System.Console.Out.WriteLine("ON criteria propagation (equal source columns) -->>");
                    }

                    // The cast reaches the base enumerator, because EqualityGroupBuilder hides
                    // CreateEnumerator with a void method.
                    using (ItemEnumerator<HashSet<TableAliasKey>> groupEnumerator = ((RecordList<HashSet<TableAliasKey>>)groups).CreateEnumerator())
                    {
                        while (groupEnumerator.MoveNext())
                        {
                            HashSet<TableAliasKey> group = groupEnumerator.Current;
                            SqlTextBuilder builder = new SqlTextBuilder();
                            foreach (TableAliasKey item in group)
                            {
                                // Prints each member as its key value, a dot and the column name,
                                // separated by colons.
                                builder.Append(item.GetValue()).Append(".").Append(((ValueHolder<ISqlQueryNode>)item).GetValue().GetName2()).Append(" : ");
                            }

                            System.Console.Out.WriteLine(builder);
                        }
                    }
                }
            }

            // Null rather than an empty builder when nothing survived pruning, so callers only
            // need a null test.
            this.equalityGroups = ((groups == null) || (groups.CountItems() == 0)) ? null : groups;
        }

        public EqualityGroupBuilder GetEqualityGroups()
        {
            return this.equalityGroups;
        }
    }

    /// <summary>
    /// Keeps the operand list and the metadata from the last WriteSql. Subclasses supply the
    /// metadata and the two value computations.
    /// </summary>
    abstract class ExpressionColumnBase : UnboundExpressionBase
    {
        RecordList<IChildNode> operands;
        EvdeFen.Sql.ColumnInfo columnInfo;
        protected abstract EvdeFen.Sql.ColumnInfo CreateColumnInfo(IJoinPlan plan);
        protected abstract ColumnDescriptor CreateEvaluatedValue(IMapper mapper);
        protected abstract ColumnDescriptor CreateNullableValue(IMapper mapper);
        internal ExpressionColumnBase(EvdeFen.Sql.SqlFormulaColumn column, string name, INode parent) : base(name, parent)
        {
            AddDependent(column);
        }

        /// <summary>
        /// Reuses the metadata cached by WriteSql when present and otherwise falls back to
        /// CreateMetaInfo(cluster). The ordinal is not used.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo(int cluster, int ordinal)
        {
            EvdeFen.Sql.ColumnInfo info = (columnInfo != null) ? columnInfo : CreateMetaInfo(cluster);
            return info;
        }

        /// <summary>
        /// A null oldOperand appends newOperand. Otherwise the first operand equal by reference is
        /// replaced, and nothing changes when none matches.
        /// </summary>
        public override void ReplaceOperand(IChildNode oldOperand, IChildNode newOperand)
        {
            RecordList<IChildNode> list = this.GetOperands();
            if (oldOperand == null)
            {
                list.Add(newOperand);
                return;
            }

            for (int index = 0; index < list.CountItems(); index++)
            {
                if (list.GetAt(index) == oldOperand)
                {
                    list.SetAt(index, newOperand);
                    break;
                }
            }
        }

        public override RecordList<IChildNode> GetOperands()
        {
            if (operands == null)
            {
                operands = new RecordList<IChildNode>();
            }

            return operands;
        }

        /// <summary>
        /// True only when every operand is resolvable, so a node with no operands counts as
        /// resolvable.
        /// </summary>
        public override bool IsResolvable()
        {
            using (ItemEnumerator<IChildNode> enumerator = this.GetOperands().CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    INode operand = enumerator.Current;
                    if (!operand.IsResolvable())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override void WriteSql(IJoinPlan plan)
        {
            // Caches the subclass's metadata so later CreateColumnInfo(cluster, ordinal) calls
            // return it.
            columnInfo = CreateColumnInfo(plan);
        }

        protected override ColumnDescriptor ResolveSelf(IMapper mapper)
        {
            ColumnDescriptor value = CreateEvaluatedValue(mapper);
            return value;
        }

        /// <summary>
        /// Aggregate resolution uses the subclass's nullable variant, while ResolveSelf uses the
        /// evaluated one.
        /// </summary>
        public override ColumnDescriptor ResolveAggregate(IMapper mapper)
        {
            ColumnDescriptor value = CreateNullableValue(mapper);
            return value;
        }
    }
}
