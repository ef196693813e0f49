/*
 * Holds connection options as public fields with initial values and builds them from an
 * IDataConnection's named properties. FromConnection reads each property by name. Numeric and
 * boolean options go through StringUtil helpers inside try blocks whose empty catch keeps the
 * initializer value. String options are assigned directly or through StringUtil.eo with a
 * fallback. Some reads depend on earlier ones: ColumnSizeDetect and TypeDetection both use
 * RowScanDepth. Building the settings also sets the static StreamBuffer.DefaultWaitMs from
 * Timeout.
 */
namespace MongoDbProvider
{
	using System;

	using DataConnectionProperties = EvdeFen.Sql.IDataConnectionProperties;
	using SqlConstants = EvdeFen.Sql.SqlConstants;

	internal sealed class MongoConnectionSettings
	{
		/// <summary>
		/// ----------------------------------------------------------------------------
		/// Connection
		/// ----------------------------------------------------------------------------
		/// 
		/// </summary>
		public string Server;
		/// <summary>
		/// 27017 is the standard MongoDB port. FromConnection also passes it as the fallback
		/// argument.
		/// </summary>
		public int Port = 27017;
		public bool UseSsl = false;
		internal int SslClientCertType = 0;
		internal string SslClientCert;
		internal string SslClientCertPassword;
		internal string SslClientCertSubject;
		public string KerberosKdc;
		public string KerberosRealm;
		public string KerberosSpn;
		internal string SslServerCert;
		public string FirewallServer;
		/// <summary>
		/// FromConnection passes -1 to StringUtil.eD as well, so this value remains when the read
		/// throws.
		/// </summary>
		public int FirewallPort = -1;
		public string FirewallUser;
		public string FirewallPassword;
		public string FirewallType;
		public string User;
		public string Password;
		/// <summary>
		/// Seconds for StreamBuffer.DefaultWaitMs: FromConnection multiplies it by 1000, so 30
		/// gives 30000.
		/// </summary>
		public int Timeout = 30;
		public int PageSize = 4096;
		public string LogFile;
		public int Verbosity = 0;
		public string MaxLogFileSize;
		public string AuthDatabase;
		public string AuthMechanism;
		public string Database;
		public bool SlaveOk = false;
		public bool NoCursorTimeout = false;
		public string ReadPreference;
		public bool StrictMode = true;
		public bool GenerateId = false;
		public bool FlattenObjects = false;
		/// <summary>
		/// FromConnection passes "0", not this "-1", as the fallback to StringUtil.eo.
		/// </summary>
		public string FlattenArrays = "-1";
		/// <summary>
		/// Readers such as DocumentFindFactory and PushdownEvaluator use only the first character
		/// of this string.
		/// </summary>
		public string PeriodsSeparator = ".";
		public bool ContinueOnError = true;
		public bool SingleRemove = false;
		/// <summary>
		/// FromConnection passes true, not this false, as the fallback for "multiupdate".
		/// </summary>
		public bool MultiUpdate = false;
		public bool Upsert = false;
		/// <summary>
		/// Read before ColumnSizeDetect and TypeDetection, whose values are derived from it.
		/// </summary>
		public int RowScanDepth = 100;
		public bool ColumnSizeDetect = false;
		public QueryOptions TypeDetection;
		public string AttrNameDelimiter = "_";
		/// <summary>
		/// Neither ApiVersion nor UseDefaults is assigned in FromConnection, so both keep these
		/// initial values.
		/// </summary>
		public ServerVersion ApiVersion = ServerVersion.Version3;
		public bool UseCount = true;
		public bool UseFindApi = false;
		public bool AllowDiskUse = false;
		public string DataModel = "Document";
		public string GenerateSchemaFiles = "Never";
		public bool SerializeDateTimeAsUnixTs = false;
		public ObjectIdFormat ObjectIdFormat = ObjectIdFormat.Subdocument;
		public bool ConvertDateTimeToGmt = false;
		public GuidByteOrder LegacyGuidMode = GuidByteOrder.Standard;
		public bool UseDefaults = true;

		/// <summary>
		/// ----------------------------------------------------------------------------
		/// Initializers
		/// ----------------------------------------------------------------------------
		/// 
		/// </summary>
		private MongoConnectionSettings()
		{
		}

		/// <summary>
		/// Each call returns a new instance, but the StreamBuffer.DefaultWaitMs it sets is static
		/// and shared by every connection.
		/// </summary>
		internal static MongoConnectionSettings FromConnection(EvdeFen.Sql.IDataConnection connection)
		{
			MongoConnectionSettings settings = new MongoConnectionSettings();
			settings.Server = connection.GetConnectionProperty("server");
			// Each guarded read that throws leaves the field at its initializer and moves on to
			// the next property.
			try
			{
				settings.Port = StringUtil.eD(connection.GetConnectionProperty("port"), 27017);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.Timeout = StringUtil.eD(connection.GetConnectionProperty("Timeout"), 30);
			}
			catch (Exception)
			{
			}

			try
			{
				// The fallback comes from ConfigAccess.R.GetConfigAsBoolean for DbOptions.UseSSL.
				// If either call throws, UseSsl stays false.
				settings.UseSsl = StringUtil.ev(connection.GetConnectionProperty("UseSSL"), ConfigAccess.R.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseSSL));
			}
			catch (Exception)
			{
			}
			try
			{
				// No fallback argument is given here; an exception keeps the type at 0.
				settings.SslClientCertType = StringUtil.Pj(connection.GetConnectionProperty("SSLClientCertType"));
			}
			catch (Exception)
			{
			}
			// Unguarded string reads store whatever GetConnectionProperty returns for the name.
			settings.SslClientCert = connection.GetConnectionProperty("SSLClientCert");
			settings.SslClientCertPassword = connection.GetConnectionProperty("SSLClientCertPassword");
			settings.SslClientCertSubject = connection.GetConnectionProperty("SSLClientCertSubject");
			settings.KerberosKdc = StringUtil.eo(connection.GetConnectionProperty("KerberosKDC"), "");
			settings.KerberosRealm = StringUtil.eo(connection.GetConnectionProperty("KerberosRealm"), "");
			settings.KerberosSpn = StringUtil.eo(connection.GetConnectionProperty("kerberosspn"), "");
			settings.SslServerCert = connection.GetConnectionProperty("SSLServerCert");
			settings.FirewallServer = connection.GetConnectionProperty("FirewallServer");
			try
			{
				settings.FirewallPort = StringUtil.eD(connection.GetConnectionProperty("FirewallPort"), -1);
			}
			catch (Exception)
			{
			}
			settings.FirewallUser = connection.GetConnectionProperty("FirewallUser");
			settings.FirewallPassword = connection.GetConnectionProperty("FirewallPassword");
			settings.FirewallType = connection.GetConnectionProperty("FirewallType");
			settings.User = connection.GetConnectionProperty("user");
			settings.Password = connection.GetConnectionProperty("password");
			try
			{
				settings.PageSize = StringUtil.eD(connection.GetConnectionProperty("PageSize"), 4096);
			}
			catch (Exception)
			{
			}
			settings.LogFile = connection.GetConnectionProperty("Logfile");
			try
			{
				settings.Verbosity = StringUtil.eD(connection.GetConnectionProperty("Verbosity"), 0);
			}
			catch (Exception)
			{
			}
			settings.MaxLogFileSize = connection.GetConnectionProperty("maxlogfilesize");
			settings.AuthDatabase = connection.GetConnectionProperty("authdatabase");
			settings.AuthMechanism = connection.GetConnectionProperty("authmechanism");
			settings.Database = connection.GetConnectionProperty("database");
			try
			{
				settings.SlaveOk = StringUtil.ev(connection.GetConnectionProperty("slaveok"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.NoCursorTimeout = StringUtil.ev(connection.GetConnectionProperty("NoCursorTimeout"), false);
			}
			catch (Exception)
			{
			}
			settings.ReadPreference = connection.GetConnectionProperty("readpreference");
			try
			{
				settings.StrictMode = StringUtil.ev(connection.GetConnectionProperty("strictmode"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.GenerateId = StringUtil.ev(connection.GetConnectionProperty("generateid"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.FlattenObjects = StringUtil.ev(connection.GetConnectionProperty("FlattenObjects"), false);
			}
			catch (Exception)
			{
			}
			settings.FlattenArrays = StringUtil.eo(connection.GetConnectionProperty("FlattenArrays"), "0");
			settings.PeriodsSeparator = StringUtil.eo(connection.GetConnectionProperty("PeriodsSeparator"), ".");
			try
			{
				settings.ContinueOnError = StringUtil.ev(connection.GetConnectionProperty("continueonerror"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.SingleRemove = StringUtil.ev(connection.GetConnectionProperty("singleremove"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.MultiUpdate = StringUtil.ev(connection.GetConnectionProperty("multiupdate"), true);
			}
			catch (Exception)
			{
			}

			try
			{
				settings.Upsert = StringUtil.ev(connection.GetConnectionProperty("upsert"), false);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.RowScanDepth = StringUtil.eD(connection.GetConnectionProperty("RowScanDepth"), 100);
			}
			catch (Exception)
			{
			}
			try
			{
				// The fallback is true only when RowScanDepth is -1. With the default depth of 100
				// it is false.
				settings.ColumnSizeDetect = StringUtil.ev(connection.GetConnectionProperty("ColumnSizeDetect"), (settings.RowScanDepth == -1 ? 1 : 0) != 0);
			}
			catch (Exception)
			{
			}
			string scheme = connection.GetConnectionProperty("TypeDetectionScheme");
			// Not wrapped in a try, so an exception from ParseOptions leaves FromConnection.
			settings.TypeDetection = QueryOptions.ParseOptions(scheme, settings.RowScanDepth);
			try
			{
				settings.UseCount = StringUtil.ev(connection.GetConnectionProperty("UseCount"), true);
			}
			catch (Exception)
			{
			}
			try
			{
				settings.UseFindApi = StringUtil.ev(connection.GetConnectionProperty("UseFindAPI"), false);
			}
			catch (Exception)
			{
			}

			// Only "EXPLICIT" changes the format. Any other value keeps Subdocument.
			if (StringUtil.eq("EXPLICIT", connection.GetConnectionProperty("ObjectIDFormat")))
			{
				settings.ObjectIdFormat = ObjectIdFormat.ExplicitIDColumn;
			}
			// The property is fetched again for each test, and the first of the four names for
			// which StringUtil.eq holds selects the mode. No match keeps Standard.
			if (StringUtil.eq("Standard", connection.GetConnectionProperty("LegacyGuidRepresentation")))
			{
				settings.LegacyGuidMode = GuidByteOrder.Standard;
			}
			else if (StringUtil.eq("CSharpLegacy", connection.GetConnectionProperty("LegacyGuidRepresentation")))
			{
				settings.LegacyGuidMode = GuidByteOrder.CSharpLegacy;
			}
			else if (StringUtil.eq("JavaLegacy", connection.GetConnectionProperty("LegacyGuidRepresentation")))
			{
				settings.LegacyGuidMode = GuidByteOrder.JavaLegacy;
			}
			else if (StringUtil.eq("PythonLegacy", connection.GetConnectionProperty("LegacyGuidRepresentation")))
			{
				settings.LegacyGuidMode = GuidByteOrder.PythonLegacy;
			}

			try
			{
				settings.SerializeDateTimeAsUnixTs = StringUtil.ev(connection.GetConnectionProperty("serializedatetimeasunixts"), false);
			}
			catch (Exception)
			{
			}
			// The last connection built sets this for everyone. A Timeout above 2147483 makes the
			// int product exceed int.MaxValue.
			StreamBuffer.DefaultWaitMs = settings.Timeout * 1000;
			settings.AttrNameDelimiter = StringUtil.eo(connection.GetConnectionProperty("AttrNameDelimiter"), "_");
			try
			{
				settings.AllowDiskUse = StringUtil.ev(connection.GetConnectionProperty("AllowDiskUse"), false);
			}
			catch (Exception)
			{
			}
			settings.DataModel = StringUtil.eo(connection.GetConnectionProperty("DataModel"), "Document");
			settings.GenerateSchemaFiles = StringUtil.eo(connection.GetConnectionProperty("GenerateSchemaFiles"), "Never");
			try
			{
				// Unlike the other guarded reads, only ResolverException is caught here, so any
				// other exception leaves FromConnection.
				settings.ConvertDateTimeToGmt = StringUtil.ev(connection.GetConnectionProperty("convertdatetimetogmt"), false);
			}
			catch (ResolverException)
			{
			}
			return settings;
		}
	}
}
