/*
 * Holds the SyncTable items of one sync element in order of creation; CurrentItem is the item the
 * parser currently fills.
 */
namespace MongoDbProvider
{
	internal class SyncBlock
	{
		public int GetCount()
		{
			int a = items.MW();
			return a;
		}
		public SyncTable GetItem(int a)
		{
			SyncTable b = items.sV(a);
			return b;
		}
		private ItemList<SyncTable> items = new ItemList<SyncTable>();
		public SyncTable CurrentItem = null;
		public SyncTable AddItem()
		{
			SyncTable a = new SyncTable();
			items.Add(a);
			SyncTable b = a;
			return b;
		}
	}
}
