/*
 * Wraps each changed item in a writable RssItem and passes it to the visitor given at
 * construction. With a null visitor, changes are ignored.
 */
namespace SqlFunctions
{
	internal sealed class CacheTagRenderer : IEventListener
	{
		private IRowVisitor visitor = null;

		public CacheTagRenderer(IRowVisitor visitor)
		{
			this.visitor = visitor;
		}

		public void HandleChange(RequestContext context, MirorelItem item)
		{
			bool hasVisitor = visitor != null;
			if (hasVisitor)
			{
				RssItem rssItem = new RssItem(item);
				rssItem.SetWritable(true);
				visitor.Visit(rssItem);
			}
		}
	}
}
