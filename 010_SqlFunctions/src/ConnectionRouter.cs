using EvdeFen.Sql;
using System.Data;

namespace SqlFunctions {
	/// <summary>
	/// An <see cref="IKeyValueStore"/> implementation that routes each key to a store created for its mapped location.
	/// </summary>
	internal sealed class ConnectionRouter : IKeyValueStore {

		private IDataConnection conn;
		private TypedHashtable<string, string> dirMappings;
		private TokenStoreSelector tokenStoreSelector = new TokenStoreSelector();
		/// <summary>
		/// Cached stores, indexed by key.
		/// </summary>
		private TypedHashtable<string, IKeyValueStore> uploadObjects = new TypedHashtable<string, IKeyValueStore>();

		/// <summary>
		/// Creates a new <see cref="ConnectionRouter"/> for a given <see cref="IDataConnection"/>.
		/// </summary>
		/// <param name="conn">The associated <see cref="IDataConnection"/> object.</param>
		/// <param name="dirMappings">The mapping of keys to storage locations.</param>
		internal ConnectionRouter(IDataConnection conn, TypedHashtable<string, string> dirMappings) {
			this.conn = conn;
			this.dirMappings = dirMappings;
		}

		/// <summary>
		/// Returns the cached store for a mapped key, creating it on first use; returns null when
		/// the key has no mapping.
		/// </summary>
		private IKeyValueStore GetUploadObject(string name) {
			// Unlocked fast path; a cached store is returned without taking the lock.
			if (uploadObjects.ContainsKey(name))
				return uploadObjects.GetItem(name);
			
			lock (syncLock) {
				// Checked again under the lock so two threads that both missed above do not create
				// two stores for one key.
				if (uploadObjects.ContainsKey(name))
					return uploadObjects.GetItem(name);

				// Unmapped keys are not cached, so every call for them repeats this lookup and
				// returns null.
				if (!this.dirMappings.ContainsKey(name))
					return null;

				IKeyValueStore obj = this.tokenStoreSelector.CreateTokenStore(this.conn, this.dirMappings.GetItem(name));
				uploadObjects.Put(name, obj);

				return obj;
			}
		}

		/// <summary>
		/// Determines if a key is mapped by this implementation.
		/// </summary>
		/// <param name="name">The key.</param>
		/// <returns><i>True</i> if the key is mapped; <i>False</i> otherwise.</returns>
		public bool HasSetting(string name) {
			return dirMappings.ContainsKey(name);
		}

		/// <summary>
		/// Retrieves the value stored for a key.
		/// </summary>
		/// <param name="source">The key.</param>
		/// <returns>The stored text, or null if the key is not mapped.</returns>
		public string GetValue(string source) {
			// Unmapped keys give null here, while a mapped key whose object does not exist gives
			// an empty string from the store.
			IKeyValueStore obj = GetUploadObject(source);
			if (obj != null)
				return obj.GetValue(source);

			return null;
		}
		
		/// <summary>
		/// Stores a value for a key.
		/// </summary>
		/// <param name="name">The key.</param>
		/// <param name="data">The text to store.</param>
		public void SetValue(string name, string data) {
			// Writes to unmapped keys are dropped without an error.
			IKeyValueStore obj = GetUploadObject(name);
			if (obj != null)
				obj.SetValue(name, data);
		}
		
		/// <summary>
		/// Stores a number for a key.
		/// </summary>
		/// <param name="name">The key.</param>
		/// <param name="value">The number to store.</param>
		public void SetNumber(string name, int value) {
			IKeyValueStore obj = GetUploadObject(name);
			if (obj != null)
				obj.SetNumber(name, value);
		}

		/// <summary>
		/// Deletes the value stored for a key.
		/// </summary>
		/// <param name="name">The key.</param>
		public void Delete(string name) {
			IKeyValueStore obj = GetUploadObject(name);
			if (obj != null)
				obj.Delete(name);
		}

		/// <summary>
		/// A generic object used for locking.
		/// </summary>
		private static object syncLock = new object();
	}
}
