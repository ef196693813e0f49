/*
 * Creates a writable RssItem over a fresh AttributeItem and returns it as an IValueNode.
 */
namespace SqlFunctions
{
    internal class OptionsFactory
    {
        public static IValueNode Create()
        {
            AttributeItem attributes = new AttributeItem();
            RssItem item = new RssItem(attributes);
            item.SetWritable(true);
            return item;
        }
    }
}
