/*
 * Receives the ElementNode to use as the else branch.
 */
namespace SqlFunctions
{
    internal interface IExpressionVisitor
    {
        void SetElseBranch(ElementNode node);
    }
}
