/*
 * Takes every key of the given hashtable as an item and orders the items by the integer each key
 * maps to in that table, so the table's values act as sort positions.
 */
using System.Collections;

namespace SqlFunctions
{
	internal sealed class OrderedKeyCollection : ItemCollection<string>
	{
       private Hashtable htIndices = null;
        public OrderedKeyCollection(Hashtable indices) : base(new string[0])
        {
            foreach (object o in indices.Keys)
            {
                Items.Add((string)o);
            }
            this.htIndices = indices;
        }
        public override int Compare(string first, string second)
        {
            // Both strings must be keys with int values; a missing key gives null from the
            // indexer, and the unboxing cast then throws.
            int i1 = (int)htIndices[first];
            int i2 = (int)htIndices[second];
            return ((i1 > i2) ? 1 : ((i1 < i2) ? -1 : 0));
        }
        protected internal override string GetKey(string item)
        {
            string toReturn = null;
            return toReturn;
        }
    }
}
