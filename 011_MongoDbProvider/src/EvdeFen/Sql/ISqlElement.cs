/*
 * Lets a query element accept a visitor, following the visitor pattern.
 */
namespace EvdeFen.Sql
{
    public interface ISqlElement
    {
        void Accept(ISqlQueryVisitor visitor);
    }
}
