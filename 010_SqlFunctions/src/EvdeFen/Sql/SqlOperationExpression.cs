/*
 * Represents a binary arithmetic or string operation over two child expressions and can fold it to
 * a constant. Evaluate checks IsEvaluatable, evaluates both children, and hands their values to
 * the static Evaluate. That method returns a STRING for concatenation and a DOUBLE for everything
 * else. A SQL NULL in either operand comes back as the null value. GetOperatorAsString supplies
 * the symbol for each operator it knows.
 */
using System;

namespace EvdeFen.Sql
{
    /// <summary>An expression that is a combinations of an operation
    /// and values.
    ///
    /// There can be composition of expressions so that
    /// a + b - c is represented as ( a + b ) - c.
    /// </summary>
    public sealed class SqlOperationExpression
        : SqlExpression
    {
        private readonly SqlOperationType type;
        private readonly SqlExpression left;
        private readonly SqlExpression right;

        /// <summary>Initialize with a SqlOperationType and a left and right SqlExpression.
        ///
        /// If the operation was unary or postfix, then
        /// the operand is considered as 'right'.</summary>
        public SqlOperationExpression(SqlOperationType t, SqlExpression l, SqlExpression r)
        {
            type = t;
            left = l;
            right = r;
        }

        public SqlOperationType GetOperator()
        {
            return (type);
        }

        public string GetOperatorAsString()
        {
            // Returns null for any operator type without a branch here, so callers turning the
            // expression into text need to handle that.
            if (SqlOperationType.PLUS == type)
            {
                return ("+");
            }
            else if (SqlOperationType.MINUS == type)
            {
                return ("-");
            }
            else if (SqlOperationType.MULTIPLY == type)
            {
                return ("*");
            }
            else if (SqlOperationType.DIVIDE == type)
            {
                return ("/");
            }
            else if (SqlOperationType.MODULUS == type)
            {
                return ("%");
            }
            else if (SqlOperationType.CONCAT == type)
            {
                return ("||");
            }
            else if (SqlOperationType.BitwiseAND == type)
            {
               return ("&");
            }
            return null;
        }

        #region ISqlCEXpressionEvaluation

        public override bool IsEvaluatable()
        {
            // Both operands must be present. An expression built with a null left, such as a unary
            // one with only a right operand, is never evaluatable, and Evaluate then yields the
            // null value.
            return ((left != null && right != null) ? (left.IsEvaluatable() && right.IsEvaluatable()) : false);
        }

        public static SqlValue Evaluate(SqlOperationType type, SqlValue lv, SqlValue rv)
        {
            // A C# null or a SQL NULL on either side returns the null value before any conversion.
            if (lv == null || SqlValueType.NULL == lv.GetValueType())
            {
                return (SqlValue.GetNullValueInstance());
            }

            if (rv == null || SqlValueType.NULL == rv.GetValueType())
            {
                return (SqlValue.GetNullValueInstance());
            }

            String sl = lv.GetValueAsString(null);
            String sr = rv.GetValueAsString(null);

            if (SqlOperationType.CONCAT == type)
            {
                return (new SqlValue(SqlValueType.STRING, sl + sr));
            }
            else if (SqlOperationType.PLUS == type)
            {
                // PLUS concatenates only when both sides are STRING. For example, 'ab' + 'cd'
                // gives 'abcd', while '3' as STRING plus 4 as DOUBLE falls through to numeric
                // addition and gives 7.
                if (lv.GetValueType() == SqlValueType.STRING && rv.GetValueType() == SqlValueType.STRING)
                {
                    return (new SqlValue(SqlValueType.STRING, sl + sr));
                }
            }

            double dl = 0;
            // Any exception from the conversion is swallowed and the operand stays 0.
            try
            {
                dl = SqlFunctions.StringUtil.ToDouble(sl, 0);
            }
            catch (System.Exception)
            {
            }

            double dr = 0;
            try
            {
                dr = SqlFunctions.StringUtil.ToDouble(sr, 0);
            }
            catch (System.Exception)
            {
            }

            // An operator type with no branch below leaves the result at 0.
            double result = 0;
            if (SqlOperationType.PLUS == type)
            {
                result = (dl + dr);
            }
            else if (SqlOperationType.MINUS == type)
            {
                result = (dl - dr);
            }
            else if (SqlOperationType.MODULUS == type)
            {
                result = (dl % dr);
            }
            else if (SqlOperationType.MULTIPLY == type)
            {
                result = (dl * dr);
            }
            else if (SqlOperationType.DIVIDE == type)
            {
                // Division and modulus follow double rules: 5 / 0 gives positive infinity and 5 %
                // 0 gives NaN, without throwing.
                result = (dl / dr);
            }
            else if (SqlOperationType.BitwiseAND == type)
            {
                // Each operand is truncated toward zero to a long before the AND, so 6.9 & 3
                // becomes 6 & 3 = 2.
                result = (double)((long)dl & (long)dr);
            }

            return (new SqlValue(SqlValueType.DOUBLE, (object)result, null));
        }

        /// <summary>Evaluate.
        ///
        /// If all mappings are present, then the result is evaluated.</summary>
        public override SqlValue Evaluate()
        {
            if (IsEvaluatable())
            {
                return (Evaluate(type, left.Evaluate(), right.Evaluate()));
            }

            return (SqlValue.GetNullValueInstance());
        }

        public SqlExpression GetLeft()
        {
            return (left);
        }

        public SqlExpression GetRight()
        {
            return (right);
        }

        #endregion

        public override object Clone()
        {
            // The clone reuses the same left and right operand objects instead of cloning them.
            object obj = new SqlOperationExpression(type, left, right);
            return obj;
        }

        protected override void Copy(SqlExpression obj)
        {
        }
    }
}
