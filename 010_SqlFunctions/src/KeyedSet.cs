using System;
using System.Collections.Generic;


namespace SqlFunctions {
	/// <summary>
	/// A list of objects that keeps only the first object added for each identifier.
	/// </summary>
	/// <typeparam name="T">The object type.</typeparam>
	internal class KeyedSet<T> {

		/// <summary>
		/// Adds the object unless an object with the same identifier was already added.
		/// </summary>
		/// <param name="idStr">The identifier, compared case-insensitively.</param>
		/// <param name="obj">The new object.</param>
		public void AddIfAbsent(string idStr, T obj) {
			// Identifiers compare case-insensitively, so "ID" and "id" count as duplicates and the
			// later object is dropped.
			if (!this.identifiers.ContainsKey(idStr)) {
				// Only the key is used; every entry shares one placeholder value.
				this.identifiers.Add(idStr, lockObj);
				this.list.Add(obj);
			}
		}

		/// <summary>
		/// Returns the list of all added objects.
		/// </summary>
		/// <returns>The list of added objects.</returns>
		public RecordList<T> GetItems() {
			return this.list;
		}

		private Dictionary<string, object> identifiers = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private RecordList<T> list = new RecordList<T>();
		private static object lockObj = new object();
	}
}
