/*
 * Three hooks around a document visit: before, after and on a LogException error. Each hook
 * receives the request context and the visitor.
 */
namespace SqlFunctions
{
    internal interface IColumnMapper
    {
        void BeforeVisit(RequestContext context, IDocumentVisitor visitor);

        void AfterVisit(RequestContext context, IDocumentVisitor visitor);

        void OnVisitError(RequestContext context, IDocumentVisitor visitor, LogException error);
    }
}
