using System;

using RedshiftProvider;
namespace RedshiftProvider
{
    /// <summary>
    /// Registry of shared implementations by key.
    /// </summary>
    internal partial class ConfigRegistry
    {
        #region Instance fields

        /// <summary>
        /// Registered implementations by key.
        /// </summary>
        private AliasDictionary<ConfigRegistry.RegistryKey, Object> entries;

        #endregion

        #region Static fields
        /// <summary>
        /// Instance of this class.
        /// </summary>
        public static ConfigRegistry Instance;

        /// <summary>
        /// Object for lock.
        /// </summary>
        public static Object SyncRoot;
        #endregion

        #region Static methods
        /// <summary>
        /// Constructor.
        /// </summary>
        static ConfigRegistry()
        {
            // The instance is built before SyncRoot, so a caller must not rely on SyncRoot while
            // the static constructor is still running.
            Instance = new ConfigRegistry();
            SyncRoot = new Object();
            // The MD5 hasher is registered under the Normal key once per process; setting that key
            // to null later removes it and leaves no default hasher.
            Instance.Set(ConfigRegistry.RegistryKey.Normal, new Md5PasswordHasher());
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigRegistry()
        {
            // The key type is RegistryKey, and each key holds at most one implementation, so a
            // later Set replaces the earlier one.
            this.entries = new AliasDictionary<RegistryKey, Object>();
        }
        /// <summary>
        /// Register an implementation. A null implementation removes the key.
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Implementation</param>
        public void Set(ConfigRegistry.RegistryKey key, Object value)
        {
            // Passing null means removal, so null is never stored as a value and Get cannot tell a
            // removed key from one that was never set.
            if (value == null)
            {
                this.entries.C(key);
            }
            else
            {
                this.entries.R(key, value);
            }
        }
        /// <summary>
        /// Get the implementation registered for a key.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Implementation or null.</returns>
        public Object Get(ConfigRegistry.RegistryKey key)
        {
            // A key that is missing returns null instead of throwing. This method takes no lock,
            // so callers that need consistency must lock SyncRoot themselves.
            return (!this.entries.ContainsKey(key)) ? null : this.entries.R(key);
        }
        #endregion
    }
}
