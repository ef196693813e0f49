using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Builds writable rows backed by MirorelItem bags, the shape FileStorage and BatchExecutor fill
    /// with fields.
    /// </summary>
    internal class RecordFactory
    {
        public static ResultRow CreateEmpty()
        {
            MirorelItem mdk = new MirorelItem();
            RssItem mBA = new RssItem(mdk);
            mBA.SetWritable(true);
            return mBA;
        }

        public static ResultRow CreateFromBag(ResultRow oMap)
        {
            MirorelItem mdk = new MirorelItem();
            MirorelItem mdk2 = ((RssItem)oMap).GetItem();
            // Copies the source bag into a fresh one, so edits to the result do not reach the row
            // passed in.
            mdk.CopyFrom(mdk2, true);
            RssItem mBA = new RssItem(mdk);
            mBA.SetWritable(true);
            return mBA;
        }
    }
}
