/*
 * Rewriter base that passes an optional table into the MockableQueryRunner built for the rewritten
 * statement. Subclasses set that table through SetTable during RewriteQuery; it stays null until
 * then.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    abstract class TableBoundRewriter : QueryRewriterBase
    {
        SqlTable table = null;
        protected TableBoundRewriter(SqlQueryStatement qs, IFunctionResolver resolver)
            : base(qs, resolver) { }

        protected void SetTable(SqlTable lt)
        {
            table = lt;
        }
        protected override MockableQueryRunner CreateResult(IDataSession session, SqlQueryStatement qs)
        {
            MockableQueryRunner view = new MockableQueryRunner(session, qs, table);
            return view;
        }
    }
}
