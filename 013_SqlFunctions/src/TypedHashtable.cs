/*
 * Generic view over the non-generic Hashtable: each accessor casts the stored objects back to TKey
 * or TValue while the base table holds the entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions {	
	public class TypedHashtable<TKey, TValue> : Hashtable {
		public TypedHashtable () {
		}

		public TValue GetItem (TKey key)
		{
			return (TValue)this[key];
		}

		/// <summary>
		/// Indexer assignment adds or overwrites, so a duplicate key does not throw; the replaced
		/// value is returned, or default(TValue) when the key was absent or held null.
		/// </summary>
		public TValue SetItem (TKey key, TValue value) {
			object previous = this[key];

      this[key] = value;
      
			return previous == null ? default(TValue) : (TValue)previous;
		}

		public TValue RemoveItem (TKey key)
		{
			// The value is read before removal and then returned; Remove does nothing for a
			// missing key.
			TValue value = (TValue)this[key];
			this.Remove (key);
			return value;
		}

		public int GetCount2() {
			return this.Count;
		}


    public IObjectHolder GetKeyList() {							
			// The keys are copied into a new ArrayList, so later changes to the table do not
			// change that list.
			return new ListIterator(new ArrayList(Keys));
    }

		public ICollection<TKey> GetKeys() {
			List<TKey> keys = new List<TKey>();
			
			foreach(Object o in Keys) {
				keys.Add((TKey)o);
			}
			
			return keys;
		}
		
		public ICollection<TValue> GetValues() {
			List<TValue> values = new List<TValue>();
			
			foreach(Object o in Values) {
				values.Add((TValue)o);
			}
			
			return values;
		}
		
		public override Object Clone() {
			// Returns a TypedHashtable rather than a plain Hashtable; the keys and values are the
			// same object references, not copies.
			TypedHashtable<TKey, TValue> dictionary = new TypedHashtable<TKey, TValue>();
			IDictionaryEnumerator enumerator = this.GetEnumerator();
			while (enumerator.MoveNext()) {
				dictionary.Add(enumerator.Key, enumerator.Value);
			}
			return dictionary;
		}
	}
}
