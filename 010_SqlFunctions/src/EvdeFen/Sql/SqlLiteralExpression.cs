/*
 * Wraps a raw literal string as an expression, keeping the text exactly as given. It is never
 * evaluated here: Evaluate yields the null value instance.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
    public class SqlLiteralExpression : SqlExpression
    {
        private readonly string _literalValue;

        public SqlLiteralExpression(string literalValue)
        {
            _literalValue = literalValue;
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
            // Clone builds a new instance from the same string, which is why the empty Copy is not
            // needed.
            object newLit = new SqlLiteralExpression(_literalValue);
            return newLit;
        }

        protected override void Copy(SqlExpression obj)
        {
        }

        public string GetLiteralValue()
        {
            string retVal = _literalValue;
            return retVal;
        }
    }
}
