/*
 * Cache of SqlValue results keyed by node table alias and display name, with Lookup and Store
 * guarded by one static lock that every instance shares.
 */
using System;
using System.Threading;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal class ValueCache : TypedHashtable<string, EvdeFen.Sql.SqlValue> {
    private static object lockObject = new object();
    
    /// <summary>
    /// The key is the table alias, '-&gt;' and the display name, lower-cased: alias T1 and name
    /// Amount give t1-&gt;amount, and a null alias gives -&gt;amount.
    /// </summary>
    private static string BuildKey(ITreeNode node) {
        string key = node.GetTableAlias() + "->" + node.GetDisplayName();
        key = key.ToLower();
        
        return key;
      }
      
    public SqlValue Lookup(ITreeNode node) {
			if (node == null) {
				return null;
      }
				
			string key = BuildKey(node);
			
			bool lockTaken = false;
	    try {
	      // Passing lockTaken to Monitor.Enter lets the finally block release the lock only when
	      // it was actually acquired.
	      Monitor.Enter(lockObject, ref lockTaken);
				// A null node and a missing key both yield null.
				return ContainsKey(key)? (SqlValue)GetItem(key):null; 
			}
			finally {
	      if (lockTaken) {
					Monitor.Exit(lockObject);
				}
	    }
		}

		public void Store(ITreeNode node, SqlValue value) {
			if (node == null) {
			  return;
      }
      
			string key = BuildKey(node);

			bool lockTaken = false;
	    try {
	      Monitor.Enter(lockObject, ref lockTaken);
				// Storing under an existing key overwrites the earlier value.
				SetItem(key, value);
			}
			finally {
	      if (lockTaken) {
					Monitor.Exit(lockObject);
				}
	    }
  	}
  	
		public bool HasEntries() {
			return GetCount2() > 0;
		}
	}
}
