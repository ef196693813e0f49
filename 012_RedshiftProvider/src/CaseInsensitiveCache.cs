using System;

using RedshiftProvider;
namespace RedshiftProvider
{
    /// <summary>
    /// Cache keyed by case-insensitive strings.
    /// </summary>
    internal class CaseInsensitiveCache<TValue> : LruCache<String, TValue>
    {
        #region Instance methods
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="capacity">Cache size</param>
        public CaseInsensitiveCache(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Lower-case the key.
        /// </summary>
        /// <param name="key">Original key</param>
        /// <returns>Key</returns>
        protected internal override String NormalizeKey(String key)
        {
            // ToLower follows the current culture, so the same key can match differently when the
            // culture changes.
            return (key != null) ? key.ToLower() : null;
        }

        /// <summary>
        /// The key length must greater than 0.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>True if not empty</returns>
        protected internal override bool IsValidKey(String key)
        {
            // Empty strings are rejected as well as null, so "" is never cached and always misses.
            return key != null && key.Length > 0;
        }
        #endregion
    }
}
