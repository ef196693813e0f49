/*
 * Tree-node list with a lock flag set at construction; Unlock clears it, and nothing here sets it
 * again.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class FlaggedList : ItemList<ITreeNode>
	{
		private bool locked;
		
		public FlaggedList( bool locked )
		{
			this.locked = locked;
		}
		
		public bool IsLocked()
		{
			bool result = locked;
			
			return result;
		}
		
		public void Unlock()
		{
			locked = false;
		}
	}
}
