/*
 * Holds fixed descriptive values for the data provider (identifiers, version text, names of secret
 * and certificate connection properties, supported SQL keywords and filter operators) and answers
 * name-based property lookups through GetProperty. The keyword string and the operator array are
 * built on the first request and then reused. Only the keyword string is guarded by syncRoot.
 * Requests for provider handles and license data are passed on to ProviderLocator and
 * LicenseChecker.
 */
using MongoDbProvider;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows.Forms;
namespace MongoDbProvider
{
	internal sealed class ProviderDefaults
	{
		public static string BuildNumber = "7524";

		public static string DataSourceName = "MongoDB";

		public static string ProductCode = "DGRFA";

		public static string ProviderInvariantName = "System.Data.CData.MongoDB";

		public static string FrameworkDescription = "ADO.NET Provider .NET 4.0";

		public static string VersionString = "20.0.7524.0";

		public static string ProductName = "CData ADO.NET Provider for MongoDB 2020";

		/// <summary>
		/// These are the connection property names whose values are treated as secrets.
		/// GetSensitiveProperties returns this same array object, so a caller that edits its
		/// elements changes them for every later caller.
		/// </summary>
		private static string[] sensitiveProperties = new string[4]
		{
			"FirewallPassword",
			"Password",
			"PWD",
			"SSLClientCertPassword"
		};

		private static string[] certificateProperties = new string[1]
		{
			"SSLClientCert"
		};

		private static string[] operators;

		private static object syncRoot = new object();

		private static string supportedKeywords;

		public static bool IsInitialized = true;

		/// <summary>
		/// Builds the comma-separated keyword list once while holding syncRoot, so concurrent first
		/// calls all get the same string. The finally block releases the lock only if Monitor.Enter
		/// actually took it. The list ends with a trailing comma, which callers splitting on commas
		/// will see as an empty last entry.
		/// </summary>
		public static string GetSupportedKeywords()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				if (supportedKeywords == null)
				{
					supportedKeywords = "bulkupdate,bulkdelete,bulkinsert,innerjoins,aggs,count,distinct,countdistinct,orderby,offset,limit,like,groupby,having,jsonextract,xmlextract,select,insert,update,delete,drop,create,";
				}
				return supportedKeywords;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Fills the operator array on the first call, with multi-word operators such as "NOT IN"
		/// kept as single entries. Later calls return that same array instance.
		/// </summary>
		public static string[] GetOperators()
		{
			if (operators == null)
			{
				List<string> list = new List<string>();
				list.Add("=");
				list.Add(">");
				list.Add("<");
				list.Add(">=");
				list.Add("<=");
				list.Add("<>");
				list.Add("!=");
				list.Add("LIKE");
				list.Add("IN");
				list.Add("NOT IN");
				list.Add("AND");
				list.Add("OR");
				operators = list.ToArray();
			}
			return operators;
		}

		public static ProviderHandle GetProviderHandle(string errname)
		{
			return ProviderLocator.FindProvider(errname);
		}

		public static string[] GetCertificateProperties()
		{
			return certificateProperties;
		}

		public static string[] GetSensitiveProperties()
		{
			return sensitiveProperties;
		}

		/// <summary>
		/// Compares f against each fixed key in turn with StringUtil.eq and returns the value for
		/// the first match. A key with no branch falls through to null.
		/// </summary>
		public static string GetProperty(string f)
		{
			if (StringUtil.eq("Product", f))
			{
				return ProductName;
			}
			if (StringUtil.eq("Version", f))
			{
				// This version text is a literal that does not read VersionString, so changing one
				// does not change the other.
				return "20.0.7524.0";
			}
			if (StringUtil.eq("Datasource", f))
			{
				return DataSourceName;
			}
			if (StringUtil.eq("NodeId", f))
			{
				return Helpers.L();
			}
			if (StringUtil.eq("HelpURL", f))
			{
				return "https://help.example/DGF/ado/default.htm";
			}
			if (StringUtil.eq("SKU", f))
			{
				return "DGF";
			}
			if (StringUtil.eq("License", f))
			{
				return LicenseChecker.GetLicenseStatus();
			}
			if (StringUtil.eq("Location", f))
			{
				return Assembly.GetExecutingAssembly().Location;
			}
			if (StringUtil.eq("Environment", f))
			{
				return Environment.Version.ToString();
			}
			if (StringUtil.eq("DataSyncVersion", f))
			{
				return "Standard";
			}
			if (StringUtil.eq("DataSyncCategory", f))
			{
				return "Source,Destination";
			}
			if (StringUtil.eq("AppCfg", f))
			{
				return "";
			}
			if (StringUtil.eq("DefaultLocation", f))
			{
				return GetDefaultLocation();
			}
			if (StringUtil.eq("RealDB", f))
			{
				return "false";
			}
			if (StringUtil.eq("SNO", f))
			{
				// Any exception while building the license string is caught and reported as null,
				// the same result an unrecognised key gives.
				try
				{
					return LicenseChecker.GetLicenseString(null, null, null);
				}
				catch (Exception)
				{
					return null;
				}
			}
			return null;
		}

		public static LicenseResult GetLicense()
		{
			return LicenseChecker.GetCurrentLicense();
		}

		private static string GetDefaultLocation()
		{
			// The environment variable is returned unexpanded, as literal text.
			return "%APPDATA%\\CData\\MongoDB Data Provider\\Schema";
		}
	}
}
