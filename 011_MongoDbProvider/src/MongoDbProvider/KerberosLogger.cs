/*
 * Forwards Kerberos client log callbacks to the connection's logger under a "[Kerberos Log] "
 * prefix. Errors are written at level 0 and messages at level 4, and the connection's Verbosity
 * property supplies the configured level. Every method does nothing when the connection or its
 * logger is null.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal class KerberosLogger: KerberosLoggerBase {
		private IDataConnection connection;

        public KerberosLogger(IDataConnection connection) {
            this.connection = connection;
        }

		public virtual void LogError(int errorCode, string error) {
            if (connection != null && connection.GetLogger() != null) { 
		        connection.GetLogger().Log(0, "[Kerberos Log] ", " Error code: " + errorCode + "Error message: " + error);
            }
		}

		/// <summary>
		/// Writes only the message, at the configured verbosity itself; code and detail are not
		/// logged.
		/// </summary>
		public virtual void LogWithConfiguredVerbosity(int code, string message, string detail) {
             this.LogAtLevel(message, this.GetVerbosity());
		}

		public virtual void LogMessage(int code, string message) {
            if (connection != null && connection.GetLogger() != null) { 
		        connection.GetLogger().Log(4, "[Kerberos Log] ", "Kerberos Message: " + message);
            }
		}

		public void LogAtLevel(string message, int logLevel) {
            if (connection != null && connection.GetLogger() != null) { 
                connection.GetLogger().Log(logLevel, "[Kerberos Log] ", message);
            }
        }

        /// <summary>
        /// ToInt is given 0 as its fallback for the property. Any exception is logged at level 0
        /// and also yields 0.
        /// </summary>
        public int GetVerbosity() {
            try {
                if (connection != null) { 
                    return StringUtil.ToInt(connection.GetConnectionProperty("Verbosity"), 0);
                } else {
                    return 0;
                }
            } catch (System.Exception e) {
                this.LogAtLevel(StringUtil.GetMessage(e), 0);
                return 0;
            }
        }
	}
}
