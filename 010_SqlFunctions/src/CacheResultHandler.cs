/*
 * Wraps each incoming row in an RssItem marked writable and registers it with the handler; when
 * the handler is null, rows are dropped.
 */
namespace SqlFunctions
{
    internal sealed class CacheResultHandler : IRowWriter
    {
        private IRowHandler handler = null;
        public CacheResultHandler(IRowHandler handler)
        {
            this.handler = handler;
        }

        public void Handle(RequestContext context, AttributeItem row)
        {
            bool isNull = handler == null;
            if (!isNull)
            {
                var item = new RssItem(row);
                item.SetWritable(true);
                handler.Register(item);
            }
        }
    }
}
