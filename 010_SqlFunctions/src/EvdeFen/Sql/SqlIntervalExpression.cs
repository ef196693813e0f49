/*
 * Holds a parsed SQL interval expression: a sign flag, a value expression, a start field and an
 * optional end field. It is never evaluated here: IsEvaluatable reports false and Evaluate yields
 * the null value instance. All four fields are readonly and set only in the constructor, so Clone
 * builds a new instance from cloned parts instead of going through Copy, which does nothing.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
    public sealed class SqlIntervalExpression : SqlExpression
    {
        private readonly bool _sign;
        private readonly SqlIntervalField _startField;
        private readonly SqlIntervalField _endField;
        private readonly SqlExpression _iv_str;

        public SqlIntervalExpression(bool sign, SqlExpression iv_value,
            SqlIntervalField start, SqlIntervalField end)
        {
                _sign = sign;
                _iv_str = iv_value;
                _startField = start;
                _endField = end;
        }

        public override bool IsEvaluatable()
        {
            bool retVal = false;
            return retVal;
        }

        public override SqlValue Evaluate()
        {
            SqlValue retVal = SqlValue.GetNullValueInstance();
            return retVal;
        }

        public override System.Object Clone()
        {
            // The value expression and start field are cloned without a null check, so both must
            // be set; only the end field may be null, as in an interval with a single field.
            SqlIntervalExpression copy = new SqlIntervalExpression(_sign, (SqlExpression)_iv_str.Clone(), (SqlIntervalField)_startField.Clone(),
                    _endField != null ? (SqlIntervalField)_endField.Clone() : null);
            return copy;
        }

        protected override void Copy(SqlExpression obj)
        {
        }

        public bool GetSign()
        {
            bool retVal = _sign;
            return retVal;
        }

        public SqlIntervalField GetEndField()
        {
            SqlIntervalField retVal = _endField;
            return retVal;
        }

        public SqlIntervalField GetStartField()
        {
            SqlIntervalField retVal = _startField;
            return retVal;
        }

        public SqlExpression GetIvValue()
        {
            SqlExpression retVal = _iv_str;
            return retVal;
        }
    }
}
