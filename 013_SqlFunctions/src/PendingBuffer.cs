/*
 * Holds an AttributeList of pending items that only Clear touches.
 */
namespace SqlFunctions
{
    internal sealed class PendingBuffer
    {
        private AttributeList items = new AttributeList();

        public void Clear()
        {
            items.Clear();
        }

        public PendingBuffer()
        {
        }
    }
}
