/*
 * Pairs SQL WHERE text with a three-valued truth (true, false or unknown) and an exactness flag,
 * so parts of a condition tree can be folded with AND, OR and NOT while the text grows alongside.
 * Combine returns a new instance or one of its operands; Negate changes the instance it is called
 * on.
 */
using System;

namespace RedshiftProvider
{
    /// <summary>
    /// Helper class for tracking filtering status of each part of the WHERE clause while 
    /// walking the tree and Analyzing things.
    /// </summary>
    internal class TriStateCriteria
    {
        private bool _isExact;
        private string _whereClause;
        private System.Nullable<bool> _value;
        public TriStateCriteria(bool isExact, string whereClause, System.Nullable<bool> value)
        {
            _isExact = isExact;
            _whereClause = whereClause;
            // When the check on the given clause passes, the clause is replaced by 1=1, which
            // every row satisfies.
            if (StringHelper3.v(_whereClause))
            {
                _whereClause = "1=1";
            }
            _value = value;
        }
        public string GetWhereClause()
        {
            return _whereClause;
        }
        public bool IsExact()
        {
            return _isExact;
        }
        public bool IsUnknown()
        {
            return !_value.HasValue;
        }
        public bool IsFalse()
        {
            return _value.HasValue && _value.Equals(false);
        }
        public bool IsTrue()
        {
            return _value.HasValue && _value.Equals(true);
        }
        /// <summary>
        /// For AND, true with x gives x, false with anything gives false, and the remaining cases
        /// stay unknown; OR mirrors this, with false as the identity and true absorbing. Example:
        /// true AND false gives false with the text (a AND b), while true AND unknown returns the
        /// unknown operand itself, so only its text is kept.
        /// </summary>
        public TriStateCriteria Combine(TriStateCriteria other, EvdeFen.Sql.SqlLogicalOperator op)
        {
            System.Nullable<bool> value = default(System.Nullable<bool>);
            if (op == EvdeFen.Sql.SqlLogicalOperator.And)
            {
                if (IsTrue())
                {
                    if (other.IsUnknown())
                        return other;
                    value = other._value;
                }
                else if (other.IsTrue())
                {
                    if (IsUnknown())
                        return this;
                    value = _value;
                }
                else if (IsFalse() || other.IsFalse())
                {
                    value = new System.Nullable<bool>(false);
                }
            }
            else
            {
                if (IsFalse())
                {
                    if (other.IsUnknown())
                        return other;
                    value = other._value;
                }
                else if (other.IsFalse())
                {
                    if (IsUnknown())
                        return this;
                    value = _value;
                }
                else if (IsTrue() || other.IsTrue())
                {
                    value = new System.Nullable<bool>(true);
                }
            }
            // The result is exact only when both sides are.
            bool isExact = _isExact && other._isExact;
            string opText = op == EvdeFen.Sql.SqlLogicalOperator.Or ? "OR" : "AND";
            return new TriStateCriteria(isExact, "(" + _whereClause + " " + opText + " " + other._whereClause + ")", value);
        }
        /// <summary>
        /// Mutates this instance; unknown stays unknown and exactness is unchanged, so 1=1 becomes
        /// NOT (1=1). An operand that Combine returned unchanged is the same object, so negating it
        /// affects every holder.
        /// </summary>
        public TriStateCriteria Negate()
        {
            _whereClause = _whereClause != null ? "NOT (" + _whereClause + ")" : null;
            if (IsTrue())
            {
                _value = new System.Nullable<bool>(false);
            }
            else if (IsFalse())
            {
                _value = new System.Nullable<bool>(true);
            }
            return this;
        }
    }
}
