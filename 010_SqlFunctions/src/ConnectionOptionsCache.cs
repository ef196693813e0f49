using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Each option is read from the parent once and then kept for the life of this cache, so later
    /// changes to the parent are not seen.
    /// </summary>
    internal class ConnectionOptionsCache
    {
        private IDataSession _parent;

        /// <summary>
        /// Value of the "Verbosity" connection option.
        /// </summary>
        private Nullable<int> _verbosity;

        /// <summary>
        /// Value of the "QueryPassthrough" connection option.
        /// </summary>
        private Nullable<bool> _queryPassthrough;

        private Nullable<bool> _disableTelemetry;

        private Nullable<bool> _testConnection;
		
		private Nullable<bool> _upperCaseIdentifiers;

		private System.Globalization.CultureInfo _causlInfo;

        /// <summary>
        /// Initializes an instance of the class.
        /// </summary>
        /// <param name="parent">Parent connection.</param>
        public ConnectionOptionsCache(IDataSession parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Value of the "Verbosity" connection option.
        /// </summary>
        public int GetVerbosity()
        {
            if (!_verbosity.HasValue)
            {
                string verbosity = _parent.GetConnectionProperty("Verbosity");
                try
                {
                    // Defaults to 1 when the value is missing and also when parsing fails with a
                    // LogException.
                    _verbosity = StringUtil.sv(verbosity, 1);
                }
                catch (LogException)
                {
                    _verbosity = 1;
                }
            }
            return _verbosity.Value;
        }

        /// <summary>
        /// Value of the "QueryPassthrough" connection option.
        /// </summary>
        public bool GetQueryPassthrough()
        {
            if (!_queryPassthrough.HasValue)
            {
                // The option key itself can be renamed by a database option, and
                // "QueryPassthrough" is the fallback name.
                string queryPassthrough = _parent.GetConnectionProperty(_parent.GetStringOption(EvdeFen.Sql.DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
                try
                {
                    _queryPassthrough = StringUtil.su(queryPassthrough, false);
                }
                catch (LogException)
                {
                    _queryPassthrough = false;
                }
            }
            return _queryPassthrough.Value;
        }
        public bool IsTelemetryDisabled()
        {
            if (!_disableTelemetry.HasValue)
            {
                string disableTelemetry = _parent.GetConnectionProperty("DisableTelemetry");
                if (StringUtil.Xh(disableTelemetry))
                {
                    // When the connection leaves the setting empty, an environment variable of the
                    // same name is used instead.
                    disableTelemetry = System.Environment.GetEnvironmentVariable("DisableTelemetry");
                }
                try
                {
                    _disableTelemetry = StringUtil.su(disableTelemetry, false);
                }
                catch (LogException)
                {
                    _disableTelemetry = false;
                }
            }
            return _disableTelemetry.Value;
        }

        /// <summary>
        /// Value of the "RealDB" provider property.
        /// </summary>
        public bool IsRealDb()
        {
            if (!_testConnection.HasValue)
            {
                // Read from the provider configuration rather than from the connection, so the
                // result is shared by every connection.
                _testConnection = StringUtil.sx(ProviderConfig.GetProperty("RealDB"), "TRUE");
            }
            return _testConnection.Value;
        }
        /// <summary>
        /// Value of the "UpperCaseIdentifiers" connection option.
        /// </summary>
        public bool UseUpperCaseIdentifiers()
        {
            if (!_upperCaseIdentifiers.HasValue)
            {
                _upperCaseIdentifiers = _parent.GetBoolProperty("UpperCaseIdentifiers", false);
            }

            return _upperCaseIdentifiers.Value;
        }
		public System.Globalization.CultureInfo GetCulture()
		{
			if (this._causlInfo == null)
			{
				string propValue = _parent.GetConnectionProperty("culture");
				if (StringUtil.Xh(propValue))
				{
					// An empty "culture" property falls back to the culture name set in the
					// database options.
					propValue = _parent.GetStringOption(EvdeFen.Sql.DbOptions.CultureName, null);
				}
                this._causlInfo = DataValueConverter.GetInvariantCulture(propValue);
			}

			return this._causlInfo;
		}
    }
}
