/*
 * A select statement that keeps its own column collection beside the base select state. Copy gives
 * it a private clone of the source's collection when the source is also a ColumnSelectStatement,
 * and an empty collection otherwise.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ColumnSelectStatement : SqlSelectStatement
    {
        private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();

        public ColumnSelectStatement(SqlSelectStatement s) : base(s.GetDialectProcessor())
        {
            Copy(s);
        }

        /// <summary>
        /// Hides the base GetColumns and hands out the live collection held here, so a caller's
        /// edits change this statement.
        /// </summary>
        public new SqlCollection<SqlColumn> GetColumns()
        {
            SqlCollection<SqlColumn> ret = columns;
            return ret;
        }

        public override object Clone()
        {
            ColumnSelectStatement s = new ColumnSelectStatement(this);
            object ret = s;
            return ret;
        }

        protected override void Copy(SqlStatement s)
        {
            base.Copy(s);
            if (s is ColumnSelectStatement)
            {
                columns = (SqlCollection<SqlColumn>)((ColumnSelectStatement)s).columns.Clone();
            }
            else
            {
                columns = new SqlCollection<SqlColumn>();
            }
        }

        public bool IsFlattened()
        {
            bool ret = false;
            return ret;
        }
    }
}
