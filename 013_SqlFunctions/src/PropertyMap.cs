/*
 * Hashtable subclass whose helpers return the previous value when a key is replaced or removed,
 * expose the keys through an IObjectHolder iterator, and clone into a new PropertyMap rather than
 * a plain Hashtable.
 */
using System;
using System.Collections;


namespace SqlFunctions
{
	/// <summary> This sets up a map between keys to their values.</summary>
	/// <seealso cref="Hashtable">
	/// 
	/// </seealso>
	public class PropertyMap : System.Collections.Hashtable
	{
		/// <summary>
		/// </summary>
		public PropertyMap() : base()
		{
		}
		public PropertyMap(System.Collections.Hashtable o) : base(o)
		{
		}

		public PropertyMap(System.Int32 o) : base(o)
		{
		}

		public System.Object GetValue(System.Object o)
		{
            return this[o];
		}

        /// <summary>
        /// Returns what was stored under the key before the assignment, or null when the key was
        /// absent; the indexer then adds or overwrites the entry.
        /// </summary>
        public virtual System.Object ReplaceValue(System.Object key, System.Object value)
		{
			System.Object oldVal = this[key];
			this[key] = value;
			return oldVal;
		}
		
		/// <summary>
		/// The value is read before removal so it can be returned; a missing key yields null and
		/// the removal changes nothing.
		/// </summary>
		public virtual System.Object Remove(System.Object o)
		{
			System.Object oldObj = this[o];
			base.Remove(o);
			return oldObj;
		}
		
		public System.Int32 GetCount()
		{
            int x = this.Count;
			return x;
		}
		
		public IObjectHolder GetKeys()
		{
			// Keys are copied into a new ArrayList, so the iterator walks a snapshot taken at this
			// call.
			IObjectHolder x = new ListIterator(new System.Collections.ArrayList(this.Keys));
			IObjectHolder rx = x;
			return rx;
		}
		
		/// <summary>
		/// Each pair is added to a fresh PropertyMap so the clone keeps the derived type; the key
		/// and value objects themselves are shared.
		/// </summary>
		public override System.Object Clone()
		{
			PropertyMap tempV = new PropertyMap();
			System.Collections.IDictionaryEnumerator tempE = this.GetEnumerator();
			
			while (tempE.MoveNext())
			{
				tempV.Add(tempE.Key, tempE.Value);
			}
			
			return tempV;
		}
	}
}
