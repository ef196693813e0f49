/*
 * A column reference that wraps a formula column, writes that formula as SQL text when emitted,
 * and always reports itself as scalar.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class FormulaColumnPushdown
    : ColumnReference
    , ISqlQueryNode
    , IChildNode
    , INode
    , IMatchable
    , ColumnDescriptor
    {
        public FormulaColumnPushdown(SqlFormulaColumn statement, INode outerObject, SqlTable sqlTable) : base(statement, outerObject, sqlTable)
        {
        }

        protected FormulaColumnPushdown(FormulaColumnPushdown other) : base((ISqlQueryNode)other)
        {
        }

        /// <summary>
        /// Copies go through the protected copy constructor, so clones keep this type.
        /// </summary>
        protected override ColumnExpression CreateInstance()
        {
            ColumnExpression ret = new FormulaColumnPushdown(this);
            return ret;
        }

        public override SqlTextBuilder AppendTo(SqlTextBuilder visitor)
        {
            // Builds a one-element column list holding the base expression, cast to
            // SqlFormulaColumn, and passes the builder's text to visitor.Ym.
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add((SqlFormulaColumn)GetBaseExpression());
            SqlTextBuilder ret = visitor.Ym(builder.BuildColumns(columns));
            return ret;
        }

        public override bool IsScalar()
        {
            bool ret = true;
            return ret;
        }
    }
}
