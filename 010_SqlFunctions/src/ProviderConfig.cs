/*
 * Holds the data provider's fixed identity and capability settings as static state, which the
 * static constructor fills once before any member is used. Callers read identity strings through
 * the public fields or through GetProperty. GetProperty maps a key name to a literal, a field, or
 * a value from the license and runtime helpers. The feature list and the operator list are built
 * on first request and then cached in static fields. Provider lookup is handed to
 * ProviderRegistry, which turns a name into a ValueCursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SqlFunctions
{
    internal sealed class ProviderConfig
    {
        public static string BuildNumber;
        public static string DataSourceName;
        public static string EditionCode;
        public static string ProviderNamespace;
        public static string EditionName;
        public static string ProviderVersion;
        public static string ProductName;
        /// <summary>
        /// Names of connection properties grouped by kind. The static constructor sets them and the
        /// getters hand out these same arrays.
        /// </summary>
        private static string[] passwordProperties;
        private static string[] secretProperties;
        /// <summary>
        /// Both start as empty arrays, not null, so callers can loop over them without a null
        /// check.
        /// </summary>
        private static string[] extraKeys;
        private static string[] extraValues;
        private static string[] sqlOperators;
        /// <summary>
        /// Guards the supportedFeatures cache. The static constructor creates it, and that runs
        /// before GetSupportedFeatures can be entered, so the lock is never taken on null.
        /// </summary>
        private static object syncRoot;
        private static string supportedFeatures;
        /// <summary>
        /// Set true as the static constructor's last step, after every other field has been
        /// assigned.
        /// </summary>
        public static bool IsInitialized;

        public static string GetSupportedFeatures()
        {
            lock (syncRoot)
            {
                // The first caller fills the cache under the lock, and later calls return the same
                // string. The list is comma-separated and ends with a comma, so splitting it
                // yields an empty last item unless empty entries are dropped.
                if (supportedFeatures == null)
                {
                    supportedFeatures = "transactions,assignedid,distinct,limit,like,aggs,count,countdistinct,groupby,orderby,offset,select,insert,update,upsert,delete,bulkinsert,bulkupdate,bulkupsert,bulkdelete,multipleschemas,";
                }
                return supportedFeatures;
            }
        }

        public static string[] GetSqlOperators()
        {
            // Built on the first call and cached, so every later call returns the same array
            // instance. Multi-word operators such as NOT LIKE and IS NOT NULL are single entries,
            // so a caller matching against this list must compare whole phrases, not single words.
            if (sqlOperators == null)
            {
                List<string> lst = new List<string>();
                lst.Add("=");
                lst.Add(">");
                lst.Add("<");
                lst.Add(">=");
                lst.Add("<=");
                lst.Add("<>");
                lst.Add("!=");
                lst.Add("LIKE");
                lst.Add("NOT LIKE");
                lst.Add("IS NULL");
                lst.Add("IS NOT NULL");
                lst.Add("IN");
                lst.Add("NOT IN");
                lst.Add("AND");
                lst.Add("OR");
                lst.Add("BETWEEN");
                lst.Add("CONTAINS");
                lst.Add("NOT CONTAINS");
                sqlOperators = lst.ToArray();
            }
            return sqlOperators;
        }

        public static ValueCursor GetProvider(string s)
        {
            // Returns null when the name is not registered, so callers must check the result
            // before using it.
            ValueCursor r = ProviderRegistry.Lookup(s);
            return r;
        }

        public static string[] GetSecretProperties()
        {
            return secretProperties;
        }

        public static string[] GetPasswordProperties()
        {
            return passwordProperties;
        }

        public static string[] GetExtraKeys()
        {
            return extraKeys;
        }

        public static string[] GetExtraValues()
        {
            return extraValues;
        }

        public static string GetProperty(string s)
        {
            // Keys are tested in order and the first match wins. A key that matches no branch
            // falls through to the null at the end. Most answers are literals or static fields,
            // while NodeId, License and SNO are taken from the license helpers on each call.
            if (StringUtil.EqualsIgnoreCase("Product", s))
            {
                return ProductName;
            }
            else if (StringUtil.EqualsIgnoreCase("Edition", s))
            {
                return EditionName;
            }
            else if (StringUtil.EqualsIgnoreCase("Version", s))
            {
                return "20.0.7696.0";
            }
            else if (StringUtil.EqualsIgnoreCase("Datasource", s))
            {
                return DataSourceName;
            }
            else if (StringUtil.EqualsIgnoreCase("NodeId", s))
            {
                return LicenseKeyCodec.GetNodeId();
            }
            else if (StringUtil.EqualsIgnoreCase("HelpURL", s))
            {
                return "https://help.example/EEF/ado/default.htm";
            }
            else if (StringUtil.EqualsIgnoreCase("SKU", s))
            {
                return "EEF";
            }
            else if (StringUtil.EqualsIgnoreCase("License", s))
            {
                return LicenseValidator.GetLicenseStatus();
            }
            else if (StringUtil.EqualsIgnoreCase("Location", s))
            {
                // File path of the assembly this code is loaded from.
                return System.Reflection.Assembly.GetExecutingAssembly().Location;
            }
            else if (StringUtil.EqualsIgnoreCase("Environment", s))
            {
                // Version of the runtime the process is running on, not the provider's own
                // version.
                return System.Environment.Version.ToString();
            }
            else if (StringUtil.EqualsIgnoreCase("DataSyncVersion", s))
            {
                return "Standard";
            }
            else if (StringUtil.EqualsIgnoreCase("DataSyncCategory", s))
            {
                return "Source";
            }
            else if (StringUtil.EqualsIgnoreCase("AppCfg", s))
            {
                return "";
            }
            else if (StringUtil.EqualsIgnoreCase("DefaultLocation", s))
            {
                // The returned path keeps its %APPDATA% token unexpanded, so whoever uses it must
                // expand the environment variable first.
                return GetDefaultSchemaLocation();
            }
            else if (StringUtil.EqualsIgnoreCase("RealDB", s))
            {
                return "false";
            }
            else if (StringUtil.EqualsIgnoreCase("MarketingCategory", s))
            {
                return "database";
            }
            else if (StringUtil.EqualsIgnoreCase("SNO", s))
            {
                // Any exception from the serial-number lookup becomes null. That is the same
                // result as an unknown key, so callers cannot tell the two cases apart.
                try
                {
                    return LicenseValidator.GetSerialNumber((bool[])null, (bool[])null, (int[])null);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        public static TelemetryReporter GetProviderInfo()
        {
            TelemetryReporter r = LicenseValidator.GetLicense();
            return r;
        }

        private static string GetDefaultSchemaLocation()
        {
            return "%APPDATA%\\CData\\Elasticsearch Data Provider\\Schema";
        }

        /// <summary>
        /// Runs once, before the first use of any static member of this class, so every getter and
        /// field reader sees these values. The public fields can still be reassigned afterwards.
        /// </summary>
        static ProviderConfig()
        {
            BuildNumber = "7696";
            DataSourceName = "Elasticsearch";
            EditionCode = "EERFA";
            ProviderNamespace = "System.Data.CData.Elasticsearch";
            EditionName = "ADO.NET Provider .NET 3.5";
            ProviderVersion = "20.0.7696.0";
            ProductName = "CData ADO.NET Provider for Elasticsearch 2020";
            // GetPasswordProperties returns this array itself, not a copy, so any change a caller
            // makes to it is seen by every later caller.
            passwordProperties = new string[] {
                    "FirewallPassword",
                    "OdaPassword",
                    "Password",
                    "ProxyPassword",
                    "PWD",
                    "SSLClientCertPassword"
                };
            secretProperties = new string[] {
                    "AccessKey",
                    "AWSAccessKey",
                    "AWSSecretKey",
                    "AWSSessionToken",
                    "OAuthEncryptKey",
                    "OEMKey",
                    "SecretKey"
                };
            extraKeys = new string[0];
            extraValues = new string[0];
            syncRoot = new object();
            IsInitialized = true;
        }

    }
}
