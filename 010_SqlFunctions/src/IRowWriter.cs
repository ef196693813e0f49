/*
 * Handles one AttributeItem within a request context.
 */
namespace SqlFunctions
{
    internal interface IRowWriter
    {
        void Handle(RequestContext context, AttributeItem item);
    }
}
