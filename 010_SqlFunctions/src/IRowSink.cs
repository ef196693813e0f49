/*
 * IRowWriter that can also be configured, flushed and failed with a LogException per request
 * context.
 */
namespace SqlFunctions
{
    internal interface IRowSink : IRowWriter
    {
        void Flush(RequestContext context);
        void Fail(RequestContext context, LogException error);
        void Configure(RequestContext context);
    }
}
