/*
 * Keeps one client session to a Redshift server. The constructor reads every property of an
 * IDataConnection into fields. ResetSession then opens a ServerSocket (through an optional
 * firewall, with optional SSL), runs the startup exchange and sends time-zone and float-digit SQL
 * through ExecuteQuery. Result sets passed to RegisterStatement are kept in a locked list, which
 * ReleaseStatements drains before MarkSessionOk frees the socket's packet writer. Metadata lookups
 * build reader objects around this instance and cache catalogs and columns per instance.
 * Background and key-column lookups use a lazily opened second instance with index 1, and query
 * cancellation opens a third with index 2.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using EvdeFen.Sql;

namespace RedshiftProvider {

	internal class RedshiftConnection2 : IStreamWriter {
		
		/// <summary>
		/// Null until openSocketIfNecessary first runs, then reused for the life of this instance.
		/// </summary>
		private ServerSocket socket;
		
		/// <summary>
		/// Writer attached to the socket by AcquireKeepAlive; while it is non-null another caller
		/// of AcquireKeepAlive waits, and ReleaseKeepAlive detaches and clears it.
		/// </summary>
		private BufferedPacketWriter packetWriter;
		
		private string userConnection;
		
		/// <summary>
		/// 0 for a main session, 1 for the auxiliary metadata session and 2 for the cancel session
		/// as created in this class; only index 0 passes itself to socket.o, and any index above 0
		/// is added to log prefixes.
		/// </summary>
		private int connectionIndex;
		
		private string user;
		
		private string database;
		
		private string password;
		
		private string serverVersion;
		
		private string serverTimeZone;
		
		private bool useSsl;
		
		private int serverMajorVersion;
		
		/// <summary>
		/// Set from the startup request after the handshake, together with backendSecretKey, and
		/// sent by CancelQueryOnNewConnection to identify this session's query.
		/// </summary>
		private int backendProcessId;
		
		private int backendSecretKey;
		
		private string firewallType;
		
		private string firewallHost;
		
		private int firewallPort;
		
		private string firewallUser;
		
		private string firewallPassword;
		
		private string sslClientCert;
		
		private string sslClientCertPassword;
		
		private string sslClientCertSubject;
		
		private int sslClientCertType;
		
		private string sslServerCert;
		
		/// <summary>
		/// Built once by setConversionOptions; FormatValue uses it to turn parameter values into
		/// SQL text.
		/// </summary>
		private ConnectionHelper conversionOptions;
		
		/// <summary>
		/// Obtained from conversionOptions and then changed by setConversionOptions; callers reach
		/// it through GetRowConversionOptions.
		/// </summary>
		private ConnectionHelper rowConversionOptions;
		
		/// <summary>
		/// Static, so a type map loaded by any instance is returned to every later instance of this
		/// class.
		/// </summary>
		private static AliasDictionary<int, string> oidTypeNames;
				
		public static RebuildOptions quotedNamedOptions = new RebuildOptions("\"{0}\"", "@{0}", true, false, true, false, false);

		public static RebuildOptions quotedDollarOptions = new RebuildOptions("\"{0}\"", "${0}", true, false, true, false, false);

		public static RebuildOptions unquotedDollarOptions = new RebuildOptions("{0}", "${0}", true, false, true, false, true);

		private ILogger logger;

		private IDataConnection connection;

		/// <summary>
		/// Second session opened on first need by createAnyConnWithSessionPlusMeta and dropped by
		/// CloseAuxConnection.
		/// </summary>
		private RedshiftConnection2 auxConnection;

		/// <summary>
		/// Null until a check is recorded: MarkSessionOk stores "OK" and OnDisconnected stores an
		/// error text, which ValidateSession then throws.
		/// </summary>
		private string sessionError;

		private string idpUrl;

		private string idpUser;

		private string idpPassword;

		private ICipher cipher;

		/// <summary>
		/// Read once in the constructor; CreateQuery asks for direct execution only when this and
		/// the caller's flag are both true.
		/// </summary>
		private bool directExecutionEnabled;

		/// <summary>
		/// Names accepted by the Visibility property; setPrivilegeRestriction upper-cases each
		/// entry before looking it up here.
		/// </summary>
		private static AliasDictionary<string, string> supportedPrivileges;
		
		/// <summary>
		/// Fills the privilege table once per process, before any instance parses a Visibility
		/// value.
		/// </summary>
		static RedshiftConnection2() {
			supportedPrivileges = new AliasDictionary<string, string>();
			supportedPrivileges.R("SELECT", "SELECT");
			supportedPrivileges.R("INSERT", "INSERT");
			supportedPrivileges.R("UPDATE", "UPDATE");
			supportedPrivileges.R("DELETE", "DELETE");
			supportedPrivileges.R("REFERENCES", "REFERENCES");
		}

		/// <summary>
		/// No key in setConnectionPropertyInternal assigns this field ("characterset" is accepted
		/// and ignored), so the constructor's check runs on this value.
		/// </summary>
		private string clientEncoding = "UTF-8";
		
		/// <summary>
		/// When empty, setTimeZoneAndOffset may replace it with the local UTC offset before sending
		/// SET TIME ZONE.
		/// </summary>
		private string timeZone = null;
		
		/// <summary>
		/// AcquireKeepAlive waits up to this value times ten one-second sleeps; the default 10
		/// allows up to 100 seconds.
		/// </summary>
		private int timeout = 10;
		
		private string host = "localhost";

		// 5439 is a port used by Amazon Redshift
		private int port = 5439;
		
		private int serverMinorVersion = 0;
		
		private ProtocolMode protocolMode = ProtocolMode.Auto;

		/// <summary>
		/// Guarded by Monitor on the list itself in every method that touches it, since result sets
		/// may register and unregister from other threads.
		/// </summary>
		private ItemList<ResultSetBase> openResultSets = new ItemList<ResultSetBase>();
		
		private int verbosity = 0;
		
		private string logFile = null;
		
		/// <summary>
		/// True only while LoadOidTypeNames runs its query, during which GetColumns returns null
		/// instead of reading metadata.
		/// </summary>
		private bool loadingTypeNames = false;

		/// <summary>
		/// Filled by GetColumns with one entry per table, keyed by each column's "table OID" extra
		/// info.
		/// </summary>
		private AliasDictionary<string, ColumnInfo[]> columnCache = new AliasDictionary<string, ColumnInfo[]>();

		/// <summary>
		/// Computed on the first GetCatalogNames call and returned unchanged afterwards.
		/// </summary>
		private string[] catalogNames = null;
		
		private int idpType = 2;
		
		/// <summary>
		/// Built once by setupIDP from the IDP fields as they stand at that moment.
		/// </summary>
		private IdentityProvider identityProvider = null;
		
		/// <summary>
		/// Stays null unless a Visibility property is applied, so GetPrivilegeRestrictions can
		/// return null.
		/// </summary>
		private string[] privilegeRestrictions = null;
		
		private string[] ignoredSchemas = null;

		/// <summary>
		/// setConnectionInternal must run before validateClientEncoding, because LogMessage reads
		/// the verbosity and logFile it sets. applyConnectionProperties then passes every property
		/// through setConnectionPropertyInternal. The session is not opened here; ResetSession does
		/// that. directExecutionEnabled is true only when the registry entry compares equal to
		/// ConfigRegistry.SyncRoot.
		/// </summary>
		public RedshiftConnection2(ILogger p_logger, IDataConnection p_conn,
			int p_connIndex) {
			connectionIndex = p_connIndex;
			connection = p_conn;
			setConnectionInternal(p_conn);
			userConnection = p_conn.GetConnectionProperty("_userconnection");
			setConversionOptions(p_conn);
			applyConnectionProperties(p_conn);
			validateClientEncoding();
			logger = p_logger;
			directExecutionEnabled = ConfigRegistry.Instance.Get(ConfigRegistry.RegistryKey.DirectExecution) == ConfigRegistry.SyncRoot;
		}

		/// <summary>
		/// Returns at once if options already exist. A DataConnection supplies its secondary
		/// helper; any other connection starts from ConnectionHelper.axj, gets the current culture
		/// and the replaceinvaliddateswithnull flag. rowConversionOptions is obtained only after
		/// that branch. The convertdatetimetogmt value then goes to K on both objects and to j on
		/// the row options only, while conversionOptions was given false through j.
		/// </summary>
		private void setConversionOptions(IDataConnection p_conn)
		{
			if (conversionOptions != null) {
				return;
			}
			if (p_conn is DataConnection) {
				conversionOptions = ((DataConnection)p_conn).GetSecondaryConnectionHelper().P();
				conversionOptions.j(false);
				conversionOptions.o(string.Empty);
			} else {
				conversionOptions = ConnectionHelper.axj.P();
				conversionOptions.j(false);
				conversionOptions.o(string.Empty);
				CultureInfo clientCultureInfo = CultureInfo.CurrentCulture;
				conversionOptions.lh(clientCultureInfo);
				conversionOptions.y(GetBoolProperty(p_conn, "replaceinvaliddateswithnull"));
			}
			rowConversionOptions = conversionOptions.P();
			rowConversionOptions.o(string.Empty);		
			
			bool convertDateTimeToGMT = GetBoolProperty(p_conn, "convertdatetimetogmt");
			
			rowConversionOptions.K(convertDateTimeToGMT);
			conversionOptions.K(convertDateTimeToGMT);
			rowConversionOptions.j(convertDateTimeToGMT);
		}

		/// <summary>
		/// Encoding.GetEncoding throws ArgumentException for an unknown name, which becomes the
		/// "Unsupported client encoding" error; any other exception is swallowed. The success
		/// message is written only when verbosity exceeds 4.
		/// </summary>
		private void validateClientEncoding() {
			try {
				Encoding.GetEncoding(clientEncoding);
				LogMessage("Client encoding: " + clientEncoding, 4, new object[] {});
			} catch(Exception e) {
				if (e is ArgumentException) {
					throw new Exception("Unsupported client encoding: " + clientEncoding);
				}
			}
		}

		/// <summary>
		/// Example: verbosity "3" with logfile "a.log" enables log levels 0 to 2. With verbosity
		/// "0", a missing value or text that cannot be parsed, logFile stays null and nothing is
		/// logged.
		/// </summary>
		private void setConnectionInternal(IDataConnection p_conn) {
			userConnection	= p_conn.GetConnectionProperty("_userconnection");
			verbosity		= parseInt(p_conn.GetConnectionProperty("verbosity"), 0);
			
			string tmp	= p_conn.GetConnectionProperty("logfile");
			tmp			= string.IsNullOrEmpty(tmp) ? null : tmp;
			logFile = verbosity >= 1 ? tmp : null;
		}
		
		/// <summary>
		/// Properties are applied in enumeration order, so which of user and username wins can
		/// depend on that order. The finally block disposes the enumerator even when a setter
		/// throws, for example on a bad Visibility value.
		/// </summary>
		private void applyConnectionProperties(IDataConnection p_conn) {
			ListEnumerator<string> iter = p_conn.ListConnectionPropertyNames().K();
			try {
				while (iter.MoveNext()) {
					string propertyName = iter.Current;
					setConnectionPropertyInternal(propertyName,
						p_conn.GetConnectionProperty(propertyName));
				}
			} finally {
				if (iter != null) {
					((IDisposable)iter).Dispose();
				}
			}
		}

		/// <summary>
		/// Any parse failure, including "abc" or an out-of-range number such as "99999999999"
		/// (OverflowException), returns the default instead of throwing.
		/// </summary>
		private static int parseInt(string i_string, int i_defaultValue) {
			try {
				if (StringHelper.Ro(i_string)) {
					return i_defaultValue;
				} else {
					return int.Parse(i_string);
				}
			} catch (Exception) {
				return i_defaultValue;
			}
		}

		/// <summary>
		/// Only DataConnectionException is turned into false; other exceptions from the property
		/// lookup propagate to the caller.
		/// </summary>
		public static bool GetBoolProperty(IDataConnection p_conn, string property)
		{
			try
			{
				return StringHelper.uE(p_conn.GetConnectionProperty(property), false);
			}
			catch (DataConnectionException)
			{
				return false;
			}
		}
		
		public static bool IsSimpleType(object val)
		{
			bool ret = val is string ||
				val is char ||
				val is DateConverter ||
				val is System.Guid;
			return ret;
		}
		
		/// <summary>
		/// Each output pair from the startup request, as name and value, goes through the same
		/// setter as client properties, so keys such as server_version and servertimezone fill the
		/// version and server time-zone fields. The SET statements run only after that exchange, on
		/// the now-open socket, and logSession reports the server values it collected.
		/// </summary>
		private void openInternal() {
			openSocketIfNecessary();
			
			QueryRequest ec = new QueryRequest(this, useSsl);
			ProtocolRunner.Start(ec);
			
			string[] line;
			ListEnumerator<string[]> iter = ec.GetOutput().K();
			try {
				while (iter.MoveNext()) {
					line = iter.Current;
					setConnectionPropertyInternal(line[0], line[1]);
				}
			} finally {
				if (iter != null) {
					((IDisposable)iter).Dispose();
				}
			}
			
			backendProcessId = ec.GetEncodingName();
			backendSecretKey = ec.GetEncoding();
			
			setTimeZoneAndOffset();
			
			logSession();
		}

		/// <summary>
		/// The new instance rebuilds its settings from the same IDataConnection and opens its own
		/// socket. It does not call ResetSession, so no handshake or SET statements are sent before
		/// the cancel request.
		/// </summary>
		public void CancelQueryOnNewConnection() {
			RedshiftConnection2 newConnection = new RedshiftConnection2(logger, connection, 2);
			newConnection.cancelStuckQueryServerside(backendProcessId, backendSecretKey, useSsl);
		}

		private void cancelStuckQueryServerside(int procID, int secretKey,
			bool p_useSsl) {
			// Passing false to handleReadyForQueryOn skips the barrier request; only the packet
			// writer is released.
			openSocketIfNecessary();
			ProtocolRunner.LogLine(3, this, "Sending request to cancel stuck query.");
			
			SizedQueryRequest tmp = new SizedQueryRequest(this, procID, secretKey, p_useSsl);
			ProtocolRunner.Start(tmp);
			handleReadyForQueryOn(false);
		}
		
		private string joinMessageStrings(string prefix, string suffix) {
			string message = string.Format("{0}{1}", prefix, suffix);

			return message;
		}

		/// <summary>
		/// When ConfigSource.C holds and StringHelper.Ro holds for timeZone, the local offset
		/// becomes the time zone. Example: an offset of -5 hours -30 minutes takes the sign from
		/// the hours and gives "-05:30"; +2 hours gives "+02:00". Single quotes are doubled before
		/// the value is put inside the SQL literal. extra_float_digits=2 is sent in every case.
		/// Both statements go through ExecuteQuery, so the socket must already be open.
		/// </summary>
		private void setTimeZoneAndOffset() {
			if (ConfigSource.C && StringHelper.Ro(timeZone)) {
				TimeZone tz = TimeZone.CurrentTimeZone;
				TimeSpan utcOffset = tz.GetUtcOffset(DateTime.Now);
				String offsetSign = "+";
				Int32 offsetMinutes = utcOffset.Minutes;
				Int32 offsetHours = utcOffset.Hours;
				if (offsetMinutes < 0) {
					offsetMinutes = -offsetMinutes;
				}
				if (offsetHours < 0) {
					offsetHours = -offsetHours;
					offsetSign = "-";
				}
				string offsetStr = string.Format("{0}{1}:{2}", offsetSign,
					offsetHours.ToString("D2"), offsetMinutes.ToString("D2"));

				timeZone = offsetStr;
			}
			bool timeZoneWasSet = StringHelper.Ro(timeZone) == false;
			
			if (IsLogLevelEnabled(1)) {
				if (timeZoneWasSet) {
					string clientTimeZoneMessage = 
						joinMessageStrings("Client time zone (including DST): ", timeZone);
					
					LogMessage(clientTimeZoneMessage, 1, new object[0]);
				} else {
					LogMessage(
						"Sending client time zone suppressed",
						2, 
						new object[0]);
				}
			}
			
			if (timeZoneWasSet) {
				ExecuteQuery("SET TIME ZONE '" + timeZone.Replace("'", "''") + "'");
			}
			ExecuteQuery("SET extra_float_digits=2");
		}
		
		/// <summary>
		/// Builds text shaped like "Successfully connected to server [server version 'V'; server
		/// timezone 'Z']" and writes it only when level 1 logging is on.
		/// </summary>
		private void logSession() {
			if (!IsLogLevelEnabled(1)) {
				return;
			}

			string backendVersionMessage = joinMessageStrings(
				"server version '", serverVersion + "'");

			string serverTimeZoneMessage = joinMessageStrings(
				"; server timezone '", this.serverTimeZone + "'");

			string baseMessage = joinMessageStrings(
				"Successfully connected to server [", backendVersionMessage
					+ serverTimeZoneMessage + "]");

			LogMessage(baseMessage, 1, new object[0]);
		}

		/// <summary>
		/// The codes go unchanged to socket.a in createManagedSocket. Null, or a name matching none
		/// of the checks, yields 2, the same code as "PFXFILE".
		/// </summary>
		private static int SSLCertType(string i_value)
		{
			if (i_value != null)
			{
				if (StringUtil3.x(i_value, "USER"))
				{
					return 0;
				}
				if (StringUtil3.x(i_value, "MACHINE"))
				{
					return 1;
				}				
				if (StringUtil3.x(i_value, "PFXFILE"))
				{
					return 2;
				}
				if (StringUtil3.x(i_value, "PFXBLOB"))
				{
					return 3;
				}
				if (StringUtil3.x(i_value, "JKSFILE"))
				{
					return 4;
				}
				if (StringUtil3.x(i_value, "JKSBLOB"))
				{
					return 5;
				}
				if (StringUtil3.x(i_value, "PEMKEY_FILE"))
				{
					return 6;
				}
				if (StringUtil3.x(i_value, "PEMKEY_BLOB"))
				{
					return 7;
				}
				if (StringUtil3.x(i_value, "PUBLIC_KEY_FILE"))
				{
					return 8;
				}
				if (StringUtil3.x(i_value, "PUBLIC_KEY_BLOB"))
				{
					return 9;
				}
				if (StringUtil3.x(i_value, "SSHPUBLIC_KEY_FILE"))
				{
					return 13;
				}
				if (StringUtil3.x(i_value, "SSHPUBLIC_KEY_BLOB"))
				{
					return 10;
				}
				if (StringUtil3.x(i_value, "P7BFILE"))
				{
					return 11;
				}
			}
			return 2;
		}

		/// <summary>
		/// If the split returns null, any earlier restriction is kept. An unsupported name throws
		/// and aborts constructor property processing. Duplicates differing only in case keep the
		/// first spelling: "select,Insert,SELECT" keeps "select" under SELECT and "Insert" under
		/// INSERT, giving two entries.
		/// </summary>
		private void setPrivilegeRestriction(string value)
		{
			string[] privilegeStrings = 
				StringHelper.uk(value, ",");

			if (privilegeStrings == null)
			{
				return;
			}
			
			AliasDictionary<string, string> nameMap = new AliasDictionary<string, string>();

			foreach (string ps in privilegeStrings)
			{
				if (StringHelper.Ro(ps))
				{
					continue;
				}
				
				string tmp = ps.ToUpper();
				if (!supportedPrivileges.ContainsKey(tmp))
					throw new Exception("Not supported privilege restriction: " + tmp);
				if (!nameMap.ContainsKey(tmp))
					nameMap.R(tmp, ps);
			}

			privilegeRestrictions = new string[nameMap.u()];
			int i = 0;
			foreach (string n in nameMap.C())
			{
				privilegeRestrictions[i++] = n;
			}
		}

		/// <summary>
		/// Entries are stored as split, without case changes or checks against known schemas; a
		/// null split keeps the previous value.
		/// </summary>
		private void SetIgnoredSchemas(string value) {
			string[] schemas = StringHelper.uk(value, ",");

			if (schemas == null)
			{
				return;
			}

			ignoredSchemas = schemas;
		}

		/// <summary>
		/// Only the first matching branch runs and unknown keys are ignored; "characterset" and
		/// "allowZeroDateTime" are accepted but change nothing. Defaults on empty or bad input:
		/// host becomes "localhost", port 5439, timeout 10, firewall port 0.
		/// </summary>
		private void setConnectionPropertyInternal(string key,
			string value) {

			if(StringUtil3.x(key,"user")){
				this.user = value;
			}else if(StringUtil3.x(key,"username")){
				if(StringHelper.Ro(this.user)) {
					this.user = value;
				}
			}else if(StringUtil3.x(key,"password")){
				password = value;
			}else if(StringUtil3.x(key,"database")){
				database = value;
			}else if(StringUtil3.x(key,"server") || StringUtil3.x(key,"host") ) {
				host = ((value == null) || (value.Length == 0)) ?
					"localhost" : value;
			} else if(StringUtil3.x(key,"port")){
				port = parseInt(value, 5439);
			} else if(StringUtil3.x(key,"characterset")) {
			} else if(StringUtil3.x(key,"allowZeroDateTime")) {
			} else if(StringUtil3.x(key,"SSLClientCert"))
			{
				sslClientCert = value;
			}
			else if(StringUtil3.x(key,"SSLClientCertPassword"))
			{
				sslClientCertPassword = value;
			}
			else if(StringUtil3.x(key,"SSLClientCertSubject"))
			{
				sslClientCertSubject = value;
			}
			else if(StringUtil3.x(key,"SSLClientCertType"))
			{
				sslClientCertType	= SSLCertType(value);
			}
			else if(StringUtil3.x(key,"SSLServerCert"))
			{
				sslServerCert = value;
			}
			else if(StringUtil3.x(key,"firewallhost"))
			{
				this.firewallHost		= value;
			}
			else if(StringUtil3.x(key,"firewalluser"))
			{
				firewallUser	= value;
			}
			else if(StringUtil3.x(key,"firewallpassword"))
			{
				firewallPassword	= value;
			}
			else if(StringUtil3.x(key,"firewallport"))
			{
				firewallPort	= parseInt(value, 0);
			}
			else if(StringUtil3.x(key,"firewalltype"))
			{
				firewallType		= value;
			}
			else if(StringUtil3.x(key,"timeout"))
			{
				timeout	= parseInt(value, 10);
			} else if (StringUtil3.x(key, "server_version")) {
				serverVersion = value;
				String[] versionInfo = StringHelper.uk(value, ".");
				if (versionInfo != null) {
					if (versionInfo.Length > 0) {
						serverMajorVersion = parseInt(versionInfo[0], 7);
					}
					serverMinorVersion = 1;
					if ((serverMajorVersion == 8) && (versionInfo.Length > 1)) {
						string minorVersion = versionInfo[1];
						if (!StringHelper.Ro(minorVersion) && minorVersion.StartsWith("0")) {
							serverMinorVersion = 0;
						}
					}
				}
			} else if(StringUtil3.x(key,"TimeZone"))
			{
				timeZone		= value;
			}
			else if(StringUtil3.x(key,"servertimezone"))
			{
				this.serverTimeZone		= value;
			}
			else if(StringUtil3.x(key,"UseSSL"))
			{
				useSsl = StringHelper.uE(value, false);
			}
			else if(StringUtil3.x(key,"IDPUser"))
			{
				idpUser		= value;
			}
			else if(StringUtil3.x(key,"IDPPassword"))
			{
				idpPassword		= value;
			}
			else if(StringUtil3.x(key,"IDPUrl"))
			{
				this.idpUrl = value;
			}
			else if(StringUtil3.x(key,"IDPtype"))
			{
				idpType		= ConfigSource.y(value, 2);
			}
			else if (StringUtil3.x(key, "Visibility")) {
				setPrivilegeRestriction(value);
			}
			else if (StringUtil3.x(key, "IgnoredSchemas"))
			{
				SetIgnoredSchemas(value);
			}
		}

		/// <summary>
		/// A null result from the conversion options becomes the literal text null, so the value
		/// can be embedded in SQL as a NULL.
		/// </summary>
		public string FormatValue(object i_key) {
			string s = GetConversionOptions().lj(i_key);
			string outString = (s == null)? "null" : s;
			return outString;
		}

		public string GetIdentifierQuote() {
			string delimStart = "\"";
			return delimStart;
		}

		public string GetEmptyQuotedString() {
			string emptyQuoted = "\"\"";
			return emptyQuoted;
		}

		public char GetSeparator() {
			char columnDelimiter = ',';
			return columnDelimiter;
		}
			
		/// <summary>
		/// The comparison is strict: verbosity 1 enables only level 0, so a level 1 message needs
		/// verbosity 2 or more.
		/// </summary>
		public bool IsLogLevelEnabled(int i_level) {
			return ((logFile != null ) && (i_level < verbosity));
		}
		
		/// <summary>
		/// message is used as a composite format string even when args is empty. Example:
		/// userConnection "main" and index 1 give "[Connection: main.1] text"; index 0 drops the
		/// ".0" part.
		/// </summary>
		public void LogMessage(string message, int i_level, params object[] args) {
			if (!IsLogLevelEnabled(i_level)) return;
			
			message = string.Format(message, args);

			string logMessage;
			if (connectionIndex > 0) {
				logMessage = string.Format("[Connection: {0}.{1}] {2}",
					userConnection,
					connectionIndex.ToString(),
					message);
			} else {
				logMessage = string.Format("[Connection: {0}] {1}",
					userConnection,
					message);
			}
						
			LogFactory.d(logFile).v(i_level, logMessage);
		}
		
		public ConnectionHelper GetConversionOptions() {
			return conversionOptions;
		}

		public ConnectionHelper GetRowConversionOptions() {
			return rowConversionOptions;
		}

		/// <summary>
		/// Takes the same lock as the register methods so the count is not read while another
		/// thread changes the list.
		/// </summary>
		private bool isAnyRecordSetNotClosed() {
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(openResultSets, ref lockTaken);
				return openResultSets.j() > 0;
			} finally {
				if(lockTaken) System.Threading.Monitor.Exit(openResultSets);
			}
		}

		/// <summary>
		/// Items are copied to toClose before draining, so the loop that calls DrainRows does not
		/// iterate openResultSets itself, and Monitor is re-entrant for this thread. The inner
		/// finally clears the list on every path, including the early return and a swallowed
		/// DrainRows exception.
		/// </summary>
		private void closeAllIntermediateQueryResultSets() {
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(openResultSets, ref lockTaken);

				try {
					if (!this.GetSocket().d() || openResultSets.j() == 0) {
						return;
					}

					ItemList<ResultSetBase> toClose = new ItemList<ResultSetBase>();
					{
						ListEnumerator<ResultSetBase> iter = openResultSets.K();
						try
						{
							while (iter.MoveNext())
							{
								ResultSetBase cachedRSet = iter.Current;
								toClose.Add(cachedRSet);
							}
						}
						finally
						{
							if (iter != null) { ((IDisposable)iter).Dispose(); }
						}
					}

					{
						ListEnumerator<ResultSetBase> iter = toClose.K();
						try
						{
							while (iter.MoveNext())
							{
								ResultSetBase cachedRSet = iter.Current;
								cachedRSet.DrainRows();
							}
						}
						finally
						{
							if (iter != null) { ((IDisposable)iter).Dispose(); }
						}

					}

					openResultSets.Clear();
				} catch (Exception) {
				} finally {
					openResultSets.Clear();
				}
			} finally {
				if(lockTaken) System.Threading.Monitor.Exit(openResultSets);
			}
		}

		public void RegisterStatement(ResultSetBase q) {
			if (q == null) {
				// Some callers may pass in null, but we don't want to track it
				// because there's nothing to close.
				return;
			}
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(openResultSets, ref lockTaken);
				openResultSets.Add(q);
			} finally {
				if(lockTaken) System.Threading.Monitor.Exit(openResultSets);
			}
		}
		
		/// <summary>
		/// Walking backwards keeps RemoveAt from shifting items not yet visited, so every entry
		/// that is this exact object is removed.
		/// </summary>
		public void UnregisterStatement(ResultSetBase q) {
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(openResultSets, ref lockTaken);
				for (int i = (openResultSets.j() - 1); i >= 0; i--) {
					ResultSetBase cachedRSet = openResultSets.cY(i);
					if (cachedRSet == q) {//We intentionally use reference equality
						openResultSets.RemoveAt(i);
					}
				}
			} finally {
				if(lockTaken) System.Threading.Monitor.Exit(openResultSets);
			}
		}

		/// <summary>
		/// Works on a fresh instance or again on an open one, since the existing socket is reused.
		/// The three SQL builders are registered with SqlBuilderRegistry on every call, and
		/// clearing sessionError lets ValidateSession pass again.
		/// </summary>
		public void ResetSession() {
			openInternal();
			SqlBuilderRegistry.Q(new PgSqlBuilder());
			SqlBuilderRegistry.Q(new PgSqlIntBuilder());
			SqlBuilderRegistry.Q(new PgSqlSysIntBuilder());
			sessionError = null;
		}
		
		/// <summary>
		/// An error already recorded is kept, so a disconnect reported earlier still makes
		/// ValidateSession throw. Statements are drained before handleReadyForQueryOn so the socket
		/// is released with no tracked result sets.
		/// </summary>
		public void MarkSessionOk() {
			if (sessionError == null) {
				sessionError = "OK";
			}
			ReleaseStatements();
			handleReadyForQueryOn(true);
		}
		
		public void FlushStatements() {
			ReleaseStatements();
		}

		public void ReleaseStatements() {
			closeAllIntermediateQueryResultSets();
		}
		
		/// <summary>
		/// A type map from ConfigSource.P takes priority over the static cache. With should_load
		/// false and nothing loaded yet, the result is null. The query reads at most 150 pg_type
		/// rows plus the void type; each oid is parsed from its text form. The flag is cleared in
		/// finally so GetColumns works again even if the query throws.
		/// </summary>
		public AliasDictionary<int, string> LoadOidTypeNames(bool should_load)
		{
			if (ConfigSource.P != null)
				return ConfigSource.P;

			if (oidTypeNames != null || !should_load)
				return oidTypeNames;
			
			oidTypeNames = new AliasDictionary<int, string>();
			
			loadingTypeNames = true;
			IResultSet r;
			try {
				r = ExecuteQuery("(SELECT oid, typname from pg_type LIMIT 150) UNION (SELECT oid, typname from pg_type WHERE typname='void')");

				while (r.Next()) {
					object oid = ((ResultSetBase)r).GetRawValue(0);
					object typname = ((ResultSetBase)r).GetRawValue(1);
					int oid_i = int.Parse(oid.ToString());
					oidTypeNames.R(oid_i, typname.ToString());
				}
				
				r.Close();
			} finally {
				loadingTypeNames = false;
			}

			return oidTypeNames;
		}

		protected internal int GetMaxPacketSize() {
			int toReturn = 16777000;

			return toReturn;
		}

		/// <summary>
		/// Created once; later changes to the IDP or user fields do not rebuild the provider.
		/// </summary>
		private void setupIDP()
		{
			if (identityProvider == null)
			{
				identityProvider = ConfigSource.j(idpUrl, idpType, idpUser, idpPassword, host, user, database);
			}
		}

		/// <summary>
		/// When ConfigSource.T holds and idpUrl is set, the name comes from the identity provider
		/// instead of the user property; GetPasswordForAuth uses the same test.
		/// </summary>
		public string GetUserNameForAuth() {
			string userName;

			if (ConfigSource.T && !StringHelper.Ro(this.idpUrl)) {
				setupIDP();
				userName = identityProvider.w();
			} else {
				userName = this.user;
			}

			return userName;
		}

		public string GetPasswordForAuth() {
			string authPassword;

			if (ConfigSource.T && !StringHelper.Ro(this.idpUrl)) {
				setupIDP();
				authPassword = identityProvider.h();
			} else {
				authPassword = this.password;
			}

			return authPassword;
		}

		public string GetDatabaseName() {
			string databaseName;
			databaseName = this.database;
			return databaseName;
		}
		
		public string GetClientEncoding() {
			return clientEncoding;
		}
		
		public ServerSocket GetSocket() {
			return socket;
		}

		public int GetTimeout() {
			return timeout;
		}

		/// <summary>
		/// Only the first call creates the socket, so later handshakes and cancel requests on this
		/// instance reuse it.
		/// </summary>
		private void openSocketIfNecessary() {
			if (socket != null) {
				return;
			}
			
			createManagedSocket();
		}

		/// <summary>
		/// Firewall settings apply only when a firewall host is given; types "none", "tunnel",
		/// "socks4" and "socks5" map to 0 to 3, and any other type leaves socket.i uncalled. With
		/// SSL, a client certificate is passed only when one is named. socket.L(true) runs before
		/// socket.d() is checked, and when that check fails the method throws
		/// ProtocolVersionException.
		/// </summary>
		private void createManagedSocket()
		{
			socket = new ServerSocket(host, port);
			socket.C("ReduceMemoryAllocation=true");

			if (connectionIndex == 0)
				{socket.o(this);}
			if (!StringHelper.Ro(firewallHost))
			{
				socket.a(firewallHost);
				socket.N(firewallPort);
				if(!StringHelper.Ro(firewallUser))
				{
					socket.x(firewallUser);
					socket.v(firewallPassword);
				}
				string type = firewallType;
				if(StringUtil3.x(type, "none")) 
				{
					socket.i(0);
				}
				else if(StringUtil3.x(type, "tunnel"))
				{
		   			socket.i(1);
				}
				else if(StringUtil3.x(type, "socks4"))
				{
					socket.i(2);
				}
				else if(StringUtil3.x(type, "socks5"))
				{
					socket.i(3);
				}
			}

			if (useSsl) {
				if (!StringHelper.Ro(sslClientCert)) {
					socket.a(sslClientCertType, sslClientCert, sslClientCertPassword, sslClientCertSubject);
				}
				socket.t(sslServerCert);
				socket.w("EXPLICIT");
			} else {
				socket.w("NONE");
			}
			
			socket.h(userConnection);
			socket.m(logger);
			
			socket.L(true);

			if (!socket.d())
				throw new ProtocolVersionException("The connection fails.");
		}

		/// <summary>
		/// With the flag true and socket.d() holding, a SimpleRequest barrier is sent only while
		/// result sets are still registered, and its failures are ignored. The packet writer is
		/// always released afterwards.
		/// </summary>
		private void handleReadyForQueryOn(bool should_return_odbc_error)
		{
			if (should_return_odbc_error && socket.d()) {
				try {
					if (isAnyRecordSetNotClosed()) {
						SimpleRequest barrier = new SimpleRequest(this);
						ProtocolRunner.Start(barrier);
					}
				} catch (Exception) {
				}
			}

			ReleaseKeepAlive();
			socket.L(false);
		}

		/// <summary>
		/// Runs with no parameters, synchronously, using the statement as given, without asking for
		/// direct execution.
		/// </summary>
		public IResultSet ExecuteQuery(string p_sql)
		{
			return CreateQuery(p_sql, null, 0, false, false, false);
		}

		/// <summary>
		/// The returned CursorResultSet receives the async and force-original flags through K
		/// before it is handed back.
		/// </summary>
		public IResultSet CreateQuery(string p_sql, QueryParameterCollection parameters, int parameterArrayLength,
			bool p_async, bool p_force_original_sql, bool try_execution_direct)
		{
			CursorResultSet result = new CursorResultSet(p_sql, this, parameters, parameterArrayLength, try_execution_direct && directExecutionEnabled);
			result.K(p_async, p_force_original_sql);
			return result;
		}

		public void BeginTransaction()
		{
			ExecuteQuery("BEGIN TRANSACTION");
		}

		public void CommitTransaction()
		{
			ExecuteQuery("COMMIT TRANSACTION");
		}

		public void RollbackTransaction()
		{
			ExecuteQuery("ROLLBACK TRANSACTION");
		}

		public void OnAutoCommitChanged(bool autoCommit) {
		}

		/// <summary>
		/// Reports on protocolMode, set through SetProtocolMode, not on the UseSSL property; with
		/// the default Auto it returns true.
		/// </summary>
		public bool IsSslEnabled() {
			bool enabled =
				(protocolMode != ProtocolMode.None);
			return enabled;
		}

		internal void SetProtocolMode(ProtocolMode value) {
			protocolMode = value;
		}

		/// <summary>
		/// Names are de-duplicated through a dictionary keyed by name: schemas in catalogs "dev",
		/// "dev" and "prod" give two names. The array is cached, so schemas added later do not
		/// appear.
		/// </summary>
		public string[] GetCatalogNames()
		{
			if (catalogNames != null)
				return catalogNames;

			var schemas = this.GetSchemas();
			var catalogs = new AliasDictionary<string, string>();
			foreach (var item in schemas)
			{
				string catalogName = item.GetCatalogName();
				catalogs.R(catalogName,catalogName);
			}
			string[] r = new string[catalogs.u()];
			int i = 0;
			foreach (string item in catalogs.Values)
			{
				r[i++] = item;
			}
			catalogNames = r;
			return catalogNames;
		}
		
		public SchemaInfo[] GetSchemas()
		{
			PgSchemaReader command = new PgSchemaReader(this);
			SchemaInfo[] ret = command.DrainRows();
			SchemaInfo[] rets = ret;
			return rets;
		}

		public TableInfo[] GetTables(string p_catalogName,
			string p_schema, bool table_per_schema)
		{
			PgTableReader command = new PgTableReader(p_catalogName, p_schema, this, table_per_schema);
			TableInfo[] ret = command.GetTables();
			TableInfo[] rets = ret;
			return rets;
		}

		/// <summary>
		/// With a table name, a cache entry under that name is returned, and a miss with
		/// base_entity false returns null without a query. Otherwise the columns are read, grouped
		/// by "table OID" and each group is passed to columnCache.R under that OID. Example: five
		/// columns, three with OID "100" and two with "200", give two groups of 3 and 2, and all
		/// five are returned.
		/// </summary>
		public ColumnInfo[] GetColumns(string p_catalogName,
			string p_schema, string p_table,
			bool base_entity,
			bool p_background) {

			if (p_table != null) {
				if (columnCache.ContainsKey(p_table))
				{
					return columnCache.R(p_table);
				}
				if (!base_entity)
				{
					return null;
				}
			}

			if (loadingTypeNames) {
				return null;
			}

			// The connection that should be used for extra queries giving information about data types of the columns.
			RedshiftConnection2 query_connection = this;

			// Background reads go through the auxiliary session so they do not share this
			// session's socket and packet writer.
			if (p_background) {
				query_connection = query_connection.createAnyConnWithSessionPlusMeta();
			}
			
			PgColumnReader command = new PgColumnReader(
				p_catalogName, p_schema, p_table, false, query_connection);
			ColumnInfo[] ret = command.GetColumns();

			if (ret.Length > 0)
			{
				var cols_by_tables = new AliasDictionary<string, ItemList<ColumnInfo>>();
				foreach (var col_info in ret)
				{
					string table_oid = col_info.GetExtraInfo("table OID");
					ItemList<ColumnInfo> to_add;
					if (cols_by_tables.ContainsKey(table_oid))
					{
						to_add = cols_by_tables.R(table_oid);
					}
					else
					{
						to_add = new ItemList<ColumnInfo>();
						cols_by_tables.R(table_oid, to_add);
					}
					to_add.Add(col_info);
				}
				
				foreach (string table_oid in cols_by_tables.C()) {
					ItemList<ColumnInfo> ret_for_table = cols_by_tables.R(table_oid);
					columnCache.R(table_oid, ret_for_table.L());
				}
			}

			ColumnInfo[] rets = ret;
			return rets;
		}

		/// <summary>
		/// Always uses the auxiliary session and skips the column cache; the reader is asked for
		/// key columns only.
		/// </summary>
		public ColumnInfo[] GetColumnsOfTable(string p_catalogName, string p_table) {
			PgColumnReader command = new PgColumnReader(
				p_catalogName, null, p_table,
				true, // pkOnly
				createAnyConnWithSessionPlusMeta());
			ColumnInfo[] ret = command.GetColumns();
			ColumnInfo[] rets = ret;
			return rets;
		}

		public SpInfo[] GetStoredProcedures(string p_catalog, string p_schema,
			AliasDictionary<SpInfo, SpParameterInfo[]> params2ret) {
			PgProcedureReader command = new PgProcedureReader(p_catalog, p_schema, this);
			SpInfo[] ret = command.ReadProcedures(params2ret);
			SpInfo[] rets = ret;
			return rets;
		}

		/// <summary>
		/// The dictionary is filled by GetStoredProcedures, then every procedure's parameters are
		/// flattened into one array in dictionary enumeration order.
		/// </summary>
		public SpParameterInfo[] GetProcedureParameters(string p_catalog, string p_schema) {
			AliasDictionary<SpInfo, SpParameterInfo[]> params2ret =
				new AliasDictionary<SpInfo, SpParameterInfo[]>();
			GetStoredProcedures(p_catalog, p_schema, params2ret);

			ItemList<SpParameterInfo> all_params = new ItemList<SpParameterInfo>();
			foreach (SpParameterInfo[] value in params2ret.d())
			{
				foreach (SpParameterInfo info in value)
				{
					all_params.Add(info);
				}
			}
			SpParameterInfo[] rets = all_params.L();
			return rets;
		}

		public static bool IsSystemSchema(string i_schema_name)
		{
			bool ret = !StringHelper.Ro(i_schema_name) &&
				(StringUtil3.x(i_schema_name, "information_schema") ||
				StringUtil3.x(i_schema_name, "pg_catalog"));
			return ret;
		}

		#region Custom methods

		/// <summary>
		/// With reuse_existing, a held writer is returned as is. Otherwise the loop waits in
		/// one-second steps while another writer is held, up to timeout*10 steps (100 with the
		/// default). ValidateSession(true) returns true unless it throws on a recorded session
		/// error. The old writer is then released whatever the outcome, remaining goes to
		/// CheckTimeout, and a new writer is attached to the socket.
		/// </summary>
		public BufferedPacketWriter AcquireKeepAlive(bool reuse_existing)
		{
			if (reuse_existing && packetWriter != null)
			{
				return packetWriter;
			}

			int remaining = this.GetTimeout() * 10;
			while (packetWriter != null && remaining > 0 && ValidateSession(true)) {
				Thread.Sleep(1000);
				remaining--;
			}

			ReleaseKeepAlive();
			ProtocolHandler<ProtocolRequest>.CheckTimeout(remaining);

			packetWriter = new BufferedPacketWriter(this);
			
			socket.S(packetWriter);

			return packetWriter;
		}

		/// <summary>
		/// The socket is detached first, then the writer's limit is reset and the field cleared, so
		/// a later AcquireKeepAlive does not wait on it.
		/// </summary>
		public void ReleaseKeepAlive()
		{
			socket.S(null);

			if (packetWriter != null) {
				packetWriter.ResetLimit();
			}
			packetWriter = null;
		}

		/// <summary>
		/// Index 1 keeps its log lines apart from the main session's. The session is fully reset
		/// once and reused until CloseAuxConnection clears it.
		/// </summary>
		private RedshiftConnection2 createAnyConnWithSessionPlusMeta()
		{
			if (auxConnection == null) {
				RedshiftConnection2 newCon = new RedshiftConnection2(logger, connection, 1);
				newCon.ResetSession();
				auxConnection = newCon;
			}
			
			return auxConnection;
		}

		/// <summary>
		/// MarkSessionOk drains the auxiliary session's statements and frees its packet writer;
		/// clearing the field makes the next metadata call open a new one.
		/// </summary>
		public void CloseAuxConnection()
		{
			if (auxConnection != null)
			{
				auxConnection.MarkSessionOk();
				auxConnection = null;
			}
		}

		/// <summary>
		/// A null sessionError passes; any other text is compared with "OK" through StringHelper.uf
		/// and, when that comparison fails, thrown as an Exception. The argument is returned
		/// unchanged.
		/// </summary>
		public bool ValidateSession(bool should_throw)
        {
			if (sessionError != null && !StringHelper.uf(sessionError, "OK"))
			{
				throw new Exception(sessionError);
			}

			return should_throw;
		}
		#endregion

		#region IStreamWriter
		public void OnNotice(int p_code, string p_value) {
		}

		public void OnProgress(string p_connProp, int p_code, string p_value) {
		}

		public void OnBinaryData(byte[] p_blob, bool p_pemFormat) {
		}

		/// <summary>
		/// Only the first recorded error is kept, so later ValidateSession calls throw this
		/// message. The log line is written only when notifying the DisconnectableConnection
		/// throws.
		/// </summary>
		public void OnDisconnected(int pid, string lserver)
		{
			try {
				if (sessionError == null) {
					sessionError = "Connection was forcibly closed";
				}
				if (connection is DisconnectableConnection) {
					((DisconnectableConnection)connection).YU();
				}
			} catch (Exception) {
				LogMessage("Connection Disconnected : " + sessionError, 2, new object[0]);
			}
		}

		public void OnWarning(int pid, string lserver) {
		}
		
		public void OnReady() {
		}
		
		public void OnRowWithNulls(byte[] ceekey, string rootcert, string devcert, string devkey, bool[] certOrder) {
		}

		public void OnMessage(string p_logfile)
		{
		}
		#endregion
		#region Additional methods

		/// <summary>
		/// Both version numbers stay at their initial values until server_version is received
		/// during the handshake.
		/// </summary>
		public int GetServerMajorVersion() {
			int majorVersion = this.serverMajorVersion;
			return majorVersion;
		}

		public int GetServerMinorVersion() {
			int minorVersion = this.serverMinorVersion;
			return minorVersion;
		}

        /// <summary>
        /// Resolved once: the registry's PasswordHasher entry is used when present, otherwise an
        /// Md5PasswordHasher; an entry of another type makes the cast throw InvalidCastException.
        /// </summary>
        public ICipher GetTypeResolver()
        {
            if (cipher == null) {
                cipher = (ICipher) ConfigRegistry.Instance.Get(ConfigRegistry.RegistryKey.PasswordHasher);
                if (cipher == null) {
                    cipher = new Md5PasswordHasher();
                }
            }
            return cipher;
        }

        public string[] GetPrivilegeRestrictions()
        {
            string[] retVals = this.privilegeRestrictions;
            return retVals;
        }

		public string[] GetIgnoredSchemas()
		{
			var retVals = this.ignoredSchemas;
			return retVals;
		}

		#endregion
	}
}
