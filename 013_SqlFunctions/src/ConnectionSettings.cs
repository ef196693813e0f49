using EvdeFen.Sql;
using System.Data.SqlTypes;

namespace SqlFunctions
{
    /// <summary>
    /// Connection settings of a data source.
    /// </summary>
    internal class ConnectionSettings
    {
        /// <summary>
        /// Both flags start false in the constructor.
        /// </summary>
        public bool IsEnabled;

        public bool IsPooled;

        /// <summary>
        /// The connection property keys.
        /// </summary>
        public string[] ExcludedProperties;

        /// <summary>
        /// Create new connection settings.
        /// </summary>
        public ConnectionSettings()
        {
            // Starts empty rather than null, so callers can loop over it without a null check.
            ExcludedProperties = new string[] { };
            this.IsEnabled = false;
            this.IsPooled = false;
        }
    }
}
