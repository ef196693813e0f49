namespace SqlFunctions {
    using System.Collections;


    /// <summary>
    /// Hashtable with typed accessors.
    /// </summary>
    public class TypedHashtable<TKey, TValue> : System.Collections.Hashtable {
        /// <summary>
        /// The synchronized view used for writes.
        /// </summary>
        private readonly System.Collections.Hashtable synchronizedView;

        /// <summary>
        /// Initializes a new instance of the TypedHashtable class.
        /// </summary>
        public TypedHashtable() {
            // Writes go through the synchronized wrapper of this same table, so reads through this
            // instance see them; reads themselves are not wrapped.
            synchronizedView = System.Collections.Hashtable.Synchronized(this);
        }

        /// <summary>
        /// Gets the value of the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value.</returns>
        public TValue GetItem(TKey key) {
            TValue ret = (TValue) this[key];
            return ret;
        }

        /// <summary>
        /// Sets the value of the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>The previous value.</returns>
        public TValue Put(TKey key, TValue value) {
            // The old value is read before the write so it can be returned; a missing key and a
            // stored null both return default(TValue).
            object ret2 = this[key];
            synchronizedView[key] = value;
            TValue ret1 = (ret2 == null) ? default(TValue) : (TValue) ret2;
            TValue ret = ret1;
            return ret;
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The removed value.</returns>
        public TValue Remove(TKey key) {
            // A missing key is not an error; the result is then default(TValue).
            object ret2 = this[key];
            synchronizedView.Remove(key);
            TValue ret1 = (ret2 == null) ? default(TValue) : (TValue) ret2;
            TValue ret = ret1;
            return ret;
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>The size.</value>
        public int GetCount() {
            int ret = this.Count;
            return ret;
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <value>The keys.</value>
        public IValueSource GetKeyList() {
            IValueSource ret = new ArrayListKeyCollection(new ArrayList(this.Keys));
            return ret;
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <value>The keys.</value>
        public System.Collections.Generic.ICollection<TKey> GetKeys() {
            System.Collections.Generic.List<TKey> res = new System.Collections.Generic.List<TKey>();
            foreach (var key in this.Keys) {
                res.Add((TKey) key);
            }
            System.Collections.Generic.ICollection<TKey> ret = res;
            return ret;
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>The values.</value>
        public System.Collections.Generic.ICollection<TValue> GetValues() {
            System.Collections.Generic.List<TValue> res = new System.Collections.Generic.List<TValue>();
            foreach (var value in this.Values) {
                res.Add((TValue) value);
            }
            System.Collections.Generic.ICollection<TValue> ret = res;
            return ret;
        }

        /// <summary>
        /// Copies entries one by one into a new instance so the copy gets its own synchronized
        /// view.
        /// </summary>
        public override object Clone() {
            TypedHashtable<TKey, TValue> res = new TypedHashtable<TKey, TValue>();
            System.Collections.IDictionaryEnumerator iterator = GetEnumerator();
            while (iterator.MoveNext()) {
                res.Add(iterator.Key, iterator.Value);
            }
            object ret = res;
            return ret;
        }
    }
}
