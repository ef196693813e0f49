/*
 * Visitor callbacks for the tables, statements, columns and condition nodes of a parsed query.
 */
namespace EvdeFen.Sql
{
    public interface ISqlQueryVisitor
    {
        void Visit(SqlTable table);
        void Visit(SqlStatement stmt);
        void Visit(SqlColumn column);
        void Visit(SqlConditionNode criteria);
    }
}
