/*
 * Visits a request context, compiles into a CodeBuilder and reports a name.
 */
namespace SqlFunctions
{
    internal interface IDocumentVisitor
    {
        void Visit(RequestContext context);
        void Compile(CodeBuilder builder);
        string GetName();
    }
}
