/*
 * Column node for a formula column that renders its SQL through SqlBuilder and reports its value
 * as deferred.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
namespace SqlFunctions
{
    class FormulaColumnAdapter : ColumnNode, IColumnNode, ISegment, ITreeNode, IValueHolder, IComparableItem
    {
        public FormulaColumnAdapter(SqlFormulaColumn qfc, ITreeNode parentNode, SqlTable table)
        : base(qfc, parentNode, table) {}

        /// <summary>
        /// Copy constructor used by CloneShell, so clones keep this subclass and its SQL rendering.
        /// </summary>
        protected FormulaColumnAdapter(FormulaColumnAdapter source) : base(source)
        {}
        protected override ExpressionNodeBase CloneShell()
        {
            ExpressionNodeBase clone = new FormulaColumnAdapter(this);
            return clone;
        }
        /// <summary>
        /// Wraps the formula column from GetRightExpression in a one-item collection so
        /// SqlBuilder's column renderer can emit it, then appends that text to mcw.
        /// </summary>
        public override TextBuilder AppendSql(TextBuilder mcw)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add((SqlFormulaColumn)GetRightExpression());
            TextBuilder result = mcw.uS(builder.BuildColumns(columns));
            return result;
        }
        public override bool HasDeferredValue()
        {
            bool compatible = true;
            return compatible;
        }
    }
}
