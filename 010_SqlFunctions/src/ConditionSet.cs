/*
 * Holds a list of FilterCondition alternatives and rebuilds it with AND, OR and NOT from
 * FilterCondition. CrossCombine ANDs every pair across two sets, MergeWith ORs every pair, and
 * AndAllConditions negates each element and ANDs the results into a one-element set.
 * OrAllConditions folds the list into the combined field, which IsUnknown and IsFalse read, so it
 * must run before either of them.
 */
namespace SqlFunctions
{
    class ConditionSet
    {
        RecordList<FilterCondition> conditions;
        /// <summary>
        /// Set only by OrAllConditions and null until then.
        /// </summary>
        FilterCondition combined;
        public ConditionSet(RecordList<FilterCondition> conditions)
        {
            this.conditions = conditions;
        }

        /// <summary>
        /// Wraps a single condition whose keepSeparate flag is false, so MergeWith may later OR it
        /// with other conditions.
        /// </summary>
        public ConditionSet(bool hasSqlText, string sqlText, bool? logicalValue, CriterionGroup criteria) : this(new FilterCondition(hasSqlText, sqlText, logicalValue, false, criteria))
        {
        }

        private ConditionSet(FilterCondition condition)
        {
            conditions = new RecordList<FilterCondition>();
            conditions.Add(condition);
        }

        /// <summary>
        /// Builds one AND per pair, so 2 conditions here and 3 in other yield 6. An empty list on
        /// either side yields an empty set.
        /// </summary>
        public ConditionSet CrossCombine(ConditionSet other, ISqlStatementState state)
        {
            RecordList<FilterCondition> result = new RecordList<FilterCondition>();
            using (ItemEnumerator<FilterCondition> left = conditions.CreateEnumerator())
            {
                while (left.MoveNext())
                {
                    FilterCondition leftCondition = left.Current;
                    using (ItemEnumerator<FilterCondition> right = other.conditions.CreateEnumerator())
                    {
                        while (right.MoveNext())
                        {
                            result.Add(leftCondition.And(right.Current, state));
                        }
                    }
                }
            }

            return new ConditionSet(result);
        }

        /// <summary>
        /// FilterCondition.Or returns null when either side is marked keepSeparate, and then both
        /// originals are kept. The HashSet drops repeated references, since FilterCondition does
        /// not override equality, and its enumeration order decides the order of the result.
        /// </summary>
        public ConditionSet MergeWith(ConditionSet other)
        {
            System.Collections.Generic.HashSet<FilterCondition> merged = new System.Collections.Generic.HashSet<FilterCondition>();
            using (ItemEnumerator<FilterCondition> left = conditions.CreateEnumerator())
            {
                while (left.MoveNext())
                {
                    FilterCondition leftCondition = left.Current;
                    using (ItemEnumerator<FilterCondition> right = other.conditions.CreateEnumerator())
                    {
                        while (right.MoveNext())
                        {
                            FilterCondition rightCondition = right.Current;
                            FilterCondition combinedCondition = leftCondition.Or(rightCondition, false);
                            if (combinedCondition == null)
                            {
                                merged.Add(leftCondition);
                                merged.Add(rightCondition);
                            }
                            else
                            {
                                merged.Add(combinedCondition);
                            }
                        }
                    }
                }
            }

            RecordList<FilterCondition> result = new RecordList<FilterCondition>();
            foreach (FilterCondition condition in merged)
            {
                result.Add(condition);
            }

            return new ConditionSet(result);
        }

        /// <summary>
        /// Not changes each stored condition in place, so the elements of this set are left
        /// negated. ANDing the negations gives, by De Morgan's law, the negation of the OR of the
        /// list. Needs at least one condition.
        /// </summary>
        public ConditionSet AndAllConditions(ISqlStatementState state)
        {
            FilterCondition result = conditions.GetAt(0).Not();
            for (int index = 1; index < conditions.CountItems(); index++)
            {
                result = result.And(conditions.GetAt(index).Not(), state);
            }

            return new ConditionSet(result);
        }

        public void OrAllConditions()
        {
            FilterCondition result = conditions.GetAt(0);
            for (int index = 1; index < conditions.CountItems(); index++)
            {
                // force is true, so keepSeparate conditions are still ORed here and the fold never
                // gets null back from Or. Needs at least one condition.
                result = result.Or(conditions.GetAt(index), true);
            }

            combined = result;
        }

        public bool IsUnknown()
        {
            return combined.IsUnknown();
        }

        public bool IsFalse()
        {
            return combined.IsFalse();
        }

        public bool HasMultipleConditions()
        {
            return conditions.CountItems() > 1;
        }

        public RecordList<FilterCondition> GetConditions()
        {
            return conditions;
        }
    }
}
