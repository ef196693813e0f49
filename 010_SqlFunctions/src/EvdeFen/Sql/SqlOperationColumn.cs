namespace EvdeFen.Sql
{
    /// <summary>A column whose value is a combination of an operation
    /// and values.
    ///
    /// There can be composition of expressions so that
    /// a + b - c is represented as ( a + b ) - c.
    /// </summary>
    public sealed class SqlOperationColumn
        : SqlColumn, ISqlElement
    {
        readonly SqlOperationExpression expr;

        /// <summary>
        /// With no alias, both base names are null, so HasAlias returns false.
        /// </summary>
        public SqlOperationColumn(SqlOperationExpression val)
            : base(null, null)
        {
            expr = val;
        }

        /// <summary>
        /// The alias is passed as both base arguments.
        /// </summary>
        public SqlOperationColumn(string alias, SqlOperationExpression val)
            : base(alias, alias)
        {
            expr = val;
        }

        public override SqlExpression GetExpr()
        {
            return expr;
        }

        /// <summary>
        /// Always false, so a name lookup never matches an operation column.
        /// </summary>
        public override bool Equals(string name)
        {
            return (false);
        }

        #region ISqlCEXpressionEvaluation

        public override bool IsEvaluatable()
        {
            // A null expression makes the column not evaluatable.
            return (expr != null && expr.IsEvaluatable());
        }

        public override SqlValue Evaluate()
        {
            if (IsEvaluatable())
            {
                return (expr.Evaluate());
            }

            // Returns a SQL NULL value, not a null reference.
            return (SqlValue.GetNullValueInstance());
        }

        #endregion

        public override object Clone()
        {
            // The clone shares the same expression instance rather than a copy of it.
            SqlOperationColumn obj = new SqlOperationColumn(GetColumnName(), expr);
            obj.Copy(this);
            return obj;
        }

        public override bool HasAlias()
        {
            return GetAlias() != null ? true : false;
        }
    }
}
