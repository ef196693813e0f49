/*
 * Base for handlers that send requests to Snowflake through the host's operation calls. Initialize
 * fills Parameters from the context and connection and must run first. Authenticate then adds
 * session fields: it reuses them from the per-user session cache, refreshes them through a login
 * request, or gets them from a full login. Executors then bind statement parameters. Each value is
 * typed, by the target column's declared type when one can be found, converted to text, and
 * written as indexed parametertype and parametervalue entries. Further helpers publish
 * affected-row counts and delete the cached session before a retry.
 */
using System;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal class SnowflakeRequestHandler {
		protected internal static readonly long MillisPerDay = 24 * 60 * 60 * 1000L;
		protected internal static readonly long NanosPerMillisecond = 1000L * 1000;
		/// <summary>
		/// 1,000,000,000; FormatTemporal multiplies whole seconds of a time value by it.
		/// </summary>
		protected internal static readonly long NanosPerSecond = 1000L * NanosPerMillisecond;
		/// <summary>
		/// The Unix epoch expressed in .NET ticks of 100 ns; subtracting it turns a tick count into
		/// an epoch offset.
		/// </summary>
		protected internal static readonly long UnixEpochTicks = 621355968000000000L;

		/// <summary>
		/// Request row sent with each call; Initialize, Authenticate and parameter binding all
		/// write into it.
		/// </summary>
		protected internal ResultRow Parameters = null;
		protected internal ISchemaEditor Context = null;
		protected internal EvdeFen.Sql.SqlParser Parser = null;
		protected internal String LogFile = null;
		protected internal String QueryId = null;
		/// <summary>
		/// Holds the connection id, which only serves as the SequenceCounter key; the sequenceid
		/// sent is the counter value.
		/// </summary>
		protected internal String SequenceId = null;
		protected internal String PendingToken = null;
		protected internal bool QueryPassthrough = false;
		protected internal SessionConnection SessionCache = null;
		protected internal ConnectionBase Connection = null;

		protected internal void Initialize(ISchemaEditor a) {
			Context = a;
			this.Parameters = a.CreateReadOnlyItem();
			Connection = (ConnectionBase) a.GetContextObject("connection");

			// The session cache is created per handler over the connection and is keyed later by
			// user name.
			SessionCache = new SessionConnection(Connection);
			SequenceId = Connection.GetConnectionId();

			// iterator@key and rows@next are forwarded only when the context metadata has a
			// non-empty value for them.
			if (!Utilities.IsNullOrEmpty(Context.GetMetadataValue("iterator@key"))) {
				Parameters.Tn("iterator@key", Context.GetMetadataValue("iterator@key"));
			}

			if (!Utilities.IsNullOrEmpty(Context.GetMetadataValue("rows@next"))) {
				Parameters.Tn("rows@next", Context.GetMetadataValue("rows@next"));
			}

			Parser = (EvdeFen.Sql.SqlParser) a.GetContextObject("query");

			QueryId = (string) a.GetContextObject("queryId");

			LogFile = Connection.GetConnectionProperty("Logfile");

			// Each Initialize draws the next counter value for this connection id and sends it as
			// a decimal string.
			Parameters.Tn("sequenceid", ("" + SequenceCounter.NextSequenceId(SequenceId)));

			// false is passed as the fallback for QueryPassthrough, which decides whether
			// ExecuteDelete rebuilds the statement or takes the passthrough path.
			QueryPassthrough = Utilities.ParseBoolStrict(Connection.GetConnectionProperty("QueryPassthrough"), false);

			Utilities.ApplyErrorSettings(Parameters, RestRequestHandler.messagePaths, RestRequestHandler.codePaths);

			this.CopyConnectionProperties();
		}

		protected internal void Authenticate() {
			ResultRow s = null;

			ResultCallback s2 = new ResultCallback();

			String str = Connection.GetConnectionProperty("user");
			// The user name is required because it is the key for reading and storing the cached
			// session.
			if (Utilities.IsNullOrEmpty(str)) {
				throw new DetailedException("CoreException", Utilities.FormatWithArgs("The parameter '{0}' is missing from connection string.", new string[] {
						"user"
				}));
			}

			s = SessionCache.FetchResponse(str);

			// With no cached session or no session token, a full login runs through
			// AuthenticationHandler, and its parsed response is stored.
			if (s == null || Utilities.IsNullOrEmpty(s.uT("_sessiontoken"))) {
				((OperationCall) Context).CallWithOptions(new AuthenticationHandler(), this.Parameters, s2);
				s = SessionConnection.ParseLoginResponse(s2.Result);
				StoreSession(str, s);
			}
			else if (this.IsMasterTokenExpired(s)) {
				((OperationCall) Context).CallWithOptions(new AuthenticationHandler(), this.Parameters, s2);
				s = SessionConnection.ParseLoginResponse(s2.Result);
				StoreSession(str, s);
			}
			else if (this.IsSessionTokenExpired(s)) {
				// Only the session token has lapsed: every cached field is copied into Parameters
				// for LoginRequest, and ApplyLoginResponse then updates the cached row with the
				// new tokens.
				string[] keys = s.dl();

				for (int i = 0; i < keys.Length; i++) {
					this.Parameters.Tn(keys[i], s.uT(keys[i]));
				}

				((OperationCall) Context).CallWithOptions(new LoginRequest(), Parameters, s2);
				this.ApplyLoginResponse(str, s, s2.Result);
			}
			else {
				// Both tokens are still within their windows, so the cached session fields are
				// reused and no request is sent.
				this.Parameters.Tn("_sessiontoken", s.uT("_sessiontoken"));
				this.Parameters.Tn("_mastertoken", s.uT("_mastertoken"));
				this.Parameters.Tn("_validityinseconds", s.uT("_validityinseconds"));
				this.Parameters.Tn("_mastervalidityinseconds", s.uT("_mastervalidityinseconds"));
				this.Parameters.Tn("_sessionlogintime", s.uT("_sessionlogintime"));
				this.Parameters.Tn("_jdbc_treat_decimal_as_int", s.uT("_jdbc_treat_decimal_as_int"));
				this.Parameters.Tn("_client_timestamp_mapping", s.uT("_client_timestamp_mapping"));
				this.Parameters.Tn("_client_binding_threshold", s.uT("_client_binding_threshold"));
				this.Parameters.Tn("_sessionwarehouse", s.uT("_sessionwarehouse"));
				this.Parameters.Tn("_sessiondatabase", s.uT("_sessiondatabase"));
				this.Parameters.Tn("_sessionschema", s.uT("_sessionschema"));
			}
		}

		/// <summary>
		/// Counts the master token as expired once 90% of its lifetime has passed. For a login at
		/// 1,000,000 ms with the default 14400 s, o = 14,400,000 and the cutoff is 1,000,000 +
		/// 14,400,000 - 1,440,000 = 13,960,000 ms. A missing login time parses as 0, which puts the
		/// cutoff far in the past.
		/// </summary>
		private bool IsMasterTokenExpired(ResultRow a) {
			long n = Utilities.ParseLongOrDefault(a.uT("_sessionlogintime"), 0);
			int o = Utilities.ParseIntOrDefault(a.uT("_mastervalidityinseconds"), (14400)) * 1000;
			long m = n + o - o / 10;
			long l = SystemUtil.GetUnixTimeMilliseconds();
			
			return (l > m);
		}

		/// <summary>
		/// Uses the same 90% rule as the master token, with a default validity of 3600 s. A login
		/// at time T therefore stays valid until T + 3,240,000 ms, which is 54 minutes.
		/// </summary>
		private bool IsSessionTokenExpired(ResultRow a) {
			long lastLoginTime = Utilities.ParseLongOrDefault(a.uT("_sessionlogintime"), 0);
			int validityMs = Utilities.ParseIntOrDefault(a.uT("_validityinseconds"), (1 * 60 * 60)) * 1000;

			long sessionExpirationTime = lastLoginTime + validityMs - (validityMs / 10);

			long now = SystemUtil.GetUnixTimeMilliseconds();

			return now > sessionExpirationTime;
		}

		/// <summary>
		/// First looks for a statement column whose value is the named parameter, compared
		/// case-insensitively, and then searches the criteria tree. A null result makes
		/// BindParameters fall back to the value's own type.
		/// </summary>
		protected internal EvdeFen.Sql.SqlColumn FindMatchingColumn(EvdeFen.Sql.SqlStatement a, String f, TypedHashtable<String, ColumnInfoCollection> l) {
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> n = a.GetColumns();

			for (int i = 0; i < n.Size(); i++) {
				EvdeFen.Sql.SqlColumn o = n.Get(i);
				EvdeFen.Sql.SqlExpression p = o.GetValueExpr();

				if (p != null && p is EvdeFen.Sql.SqlValueExpression) {
					String q = ((EvdeFen.Sql.SqlValueExpression) p).GetParameterName();
					if (Utilities.EqualsIgnoreCase(q, f)) {
						return o;
					}
				}
			}

			return this.FindCriteriaColumn(f, a.GetCriteria());
		}

		/// <summary>
		/// Walks the criteria tree recursively and returns the first column tied to parameter a.
		/// Expression kinds not handled below give null.
		/// </summary>
		private EvdeFen.Sql.SqlColumn FindCriteriaColumn(String a, EvdeFen.Sql.SqlExpression f) {
			if (f is EvdeFen.Sql.SqlCriteria) {
				EvdeFen.Sql.SqlCriteria l = (EvdeFen.Sql.SqlCriteria) f;

				EvdeFen.Sql.SqlExpression left = l.GetLeft();
				EvdeFen.Sql.SqlExpression right = l.GetRight();

				bool found = false;
				// Only the form column = @param is recognised: for name = @p the column name is
				// returned, but @p = name yields null.
				if (right != null && right is EvdeFen.Sql.SqlValueExpression) {
					EvdeFen.Sql.SqlValueExpression valueExpr = (EvdeFen.Sql.SqlValueExpression) right;
					if (valueExpr != null && Utilities.EqualsIgnoreCase(a, valueExpr.GetParameterName())) {
						found = true;
					}
				}

				if (found) {
					if (left is EvdeFen.Sql.SqlColumn) {
						return (EvdeFen.Sql.SqlColumn) left;
					}
				}
			}
			else if (f is EvdeFen.Sql.SqlCondition) {
				EvdeFen.Sql.SqlCondition l = (EvdeFen.Sql.SqlCondition) f;
				// The left branch is searched first, so when the same parameter appears on both
				// sides, the left column wins.
				EvdeFen.Sql.SqlColumn c = this.FindCriteriaColumn(a, l.GetLeft());
				if (c != null) {
					return c;
				}
				else {
					return this.FindCriteriaColumn(a, l.GetRight());
				}
			}
			else if (f is EvdeFen.Sql.SqlConditionExists) {
				EvdeFen.Sql.SqlConditionExists l = (EvdeFen.Sql.SqlConditionExists) f;

				EvdeFen.Sql.SqlQueryStatement sqlQuery = l.GetSubQuery();
				// An EXISTS subquery is searched like a top-level statement: its own columns
				// first, then its criteria.
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlQuery.GetColumns();

				for (int i = 0; i < columns.Size(); i++) {
					EvdeFen.Sql.SqlColumn column = columns.Get(i);
					EvdeFen.Sql.SqlExpression e = column.GetValueExpr();

					if (e != null && e is EvdeFen.Sql.SqlValueExpression) {
						if (Utilities.EqualsIgnoreCase(a, ((EvdeFen.Sql.SqlValueExpression) e).GetParameterName())) {
							return column;
						}
					}
				}

				return this.FindCriteriaColumn(a, sqlQuery.GetCriteria());
			}
			else if (f is EvdeFen.Sql.SqlConditionInSelect) {
				EvdeFen.Sql.SqlConditionInSelect l = (EvdeFen.Sql.SqlConditionInSelect) f;

				// Only the right-hand subquery of IN (SELECT ...) is searched, first its columns
				// and then its criteria. The left operand isn't examined.
				EvdeFen.Sql.SqlQueryStatement sqlQuery = l.GetRightQuery();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlQuery.GetColumns();

				for (int i = 0; i < columns.Size(); i++) {
					EvdeFen.Sql.SqlColumn column = columns.Get(i);
					EvdeFen.Sql.SqlExpression e = column.GetValueExpr();

					if (e != null && e is EvdeFen.Sql.SqlValueExpression) {
						if (Utilities.EqualsIgnoreCase(a, ((EvdeFen.Sql.SqlValueExpression) e).GetParameterName())) {
							return column;
						}
					}
				}

				return this.FindCriteriaColumn(a, sqlQuery.GetCriteria());
			}
			else if (f is EvdeFen.Sql.SqlConditionNot) {
				EvdeFen.Sql.SqlConditionNot l = (EvdeFen.Sql.SqlConditionNot) f;
				return this.FindCriteriaColumn(a, l.GetCondition());
			}

			return null;
		}

		/// <summary>
		/// Swaps an aliased column for the column it resolves to, then takes its table, using the
		/// statement's table when the column names none. It reads internaltype from that table's
		/// metadata in l. A table missing from l throws a CoreException.
		/// </summary>
		protected internal String ResolveColumnType(EvdeFen.Sql.SqlColumn a, EvdeFen.Sql.SqlStatement f, TypedHashtable<String, ColumnInfoCollection> l) {
			// Check if the column is aliased
			EvdeFen.Sql.SqlColumn resolvedColumn = f.GetResolvedColumn(a.GetTableName(), a.GetAlias());
			if (resolvedColumn != null) {
				a = resolvedColumn;
			}

			EvdeFen.Sql.SqlTable table = a.GetTable();
			if (table == null) {
				table = f.GetTable();
			}

			// Lookups use the lower-cased table name, so l must be keyed by lower-case names.
			String n = table.GetName().ToLower();
			if (!l.ContainsKey(n)) {
				throw new DetailedException("CoreException", Utilities.FormatWithArgs("The table '{0}' doesn't exist.", new string[] {
						n
				}));
			}

			ColumnInfoCollection o = l.GetItem(n);
			String p = o.GetExtraInfo2(a.GetColumnName(), "internaltype");
			// timestamp_tz is replaced by the session's _client_timestamp_mapping, so binding
			// follows the session's timestamp setting.
			if (Utilities.EqualsIgnoreCase(p, "timestamp_tz")) {
				p = (String) this.Parameters.uT("_client_timestamp_mapping");
			}

			return p;
		}

		/// <summary>
		/// Reads rows for a from the connection's query cache; any failure is rethrown as a
		/// CoreException carrying its message.
		/// </summary>
		protected internal ResultRow[] ExecuteStatements(String a) {
			BulkRowsTable s = Connection.GetQueryCache();

			try {
				return s.ReadRows(a);
			}
			catch (Exception q) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(q));
			}
		}

		protected internal void SetResultInfo(int a, String f) {
			BulkRowsTable l = Connection.GetQueryCache();

			// Dropping the table first stops rows from an earlier call from adding to this count.
			l.DropNamedTable("LastResultInfo");

			EvdeFen.Sql.ColumnInfo[] n = new EvdeFen.Sql.ColumnInfo[0];
			l.RecreateResultsTable(n);

			int o = 0;

			// For a = 3, three rows with Success=True are inserted; a of zero or less inserts
			// none.
			while (o < a) {
				ResultRow p = Context.CreateReadOnlyItem();
				p.Tn("Success", "True");

				l.InsertRow("LastResultInfo", p);

				o++;
			}
		}

		/// <summary>
		/// Produces the text sent for one bound value. A null original value becomes the text null,
		/// temporal types become epoch-based numbers through FormatTemporal, and binary becomes
		/// hex. Everything else uses the value's string form with "" as the fallback.
		/// </summary>
		protected internal String ConvertValue(EvdeFen.Sql.SqlValue a, String f) {
			object o = a.GetOriginalValue();

			if (o == null) {
				return "null";
			}

			// Type names are compared case-insensitively, so DATE from GetSqlTypeName and date
			// from column metadata take the same path.
			if (Utilities.EqualsIgnoreCase(f, "time") || Utilities.EqualsIgnoreCase(f, "date") || Utilities.EqualsIgnoreCase(f, "timestamp") || Utilities.EqualsIgnoreCase(f, "timestamp_ltz") || Utilities.EqualsIgnoreCase(f, "timestamp_ntz")) {
				if (o is FlexibleDateTime) {
					return this.FormatTemporal((FlexibleDateTime) o, f);
				}
				else if (o is String) {
					// A string is parsed into a FlexibleDateTime first and then formatted like a
					// native date value.
					o = FlexibleDateTime.Parse((String) o);
					return this.FormatTemporal((FlexibleDateTime) o, f);
				}
				else {
					throw new DetailedException("CoreException", Utilities.FormatWithArgs("Couldn't convert '{0}' to type '{1}'", new String[] {
							o.ToString(), f
					}));
				}
			}
			else if (Utilities.EqualsIgnoreCase(f, "binary")) {
				// Byte arrays are hex-encoded; any other value for a binary column throws.
				if (o is byte[]) {
					byte[] n = (byte[]) o;
					return Utilities.GetEncodedString(Utilities.EncodeHex(n, false), "ISO8859-1");
				}
				else {
					throw new DetailedException("CoreException", Utilities.FormatWithArgs("Couldn't convert '{0}' to type '{1}'", new String[] {
							o.ToString(), f
					}));
				}
			}

			return a.GetValueAsString("");
		}

		protected internal void AddParameterTypes(ResultRow a, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> f) {
			try {
				int l = 0;

				for (int i = 0; i < f.Size(); i++) {
					EvdeFen.Sql.SqlValueExpression exp = f.Get(i);

					Object o = exp.Evaluate();
					if (o == null || !(o is EvdeFen.Sql.SqlValue))
						continue;

					EvdeFen.Sql.SqlValue value = (EvdeFen.Sql.SqlValue) o;

					String vt = this.GetSqlTypeName(value.GetDataType());
					String n = Utilities.EscapeJson(this.ConvertValue(value, vt), false);

					a.Xl("parametertype", vt, l);
					a.Xl("parametervalue", n, l);

					l++;
				}
			}
			catch (Exception ex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
			}
		}

		/// <summary>
		/// A null collection adds nothing. Otherwise each parameter that evaluates to an SqlValue
		/// is written at the next dense index, as in AddParameterTypes. Any failure, including a
		/// missing table, is rethrown as a CoreException with its message.
		/// </summary>
		protected internal void BindParameters(ResultRow a, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> f, TypedHashtable<String, ColumnInfoCollection> l) {
			if (f == null)
				return;

			try {
				int len = 0;

				for (int i = 0; i < f.Size(); i++) {
					EvdeFen.Sql.SqlValueExpression exp = f.Get(i);

					Object o = exp.Evaluate();
					if (o == null || !(o is EvdeFen.Sql.SqlValue))
						continue;

					EvdeFen.Sql.SqlValue value = (EvdeFen.Sql.SqlValue) o;

					String param = exp.GetParameterName();
					EvdeFen.Sql.SqlColumn col = this.FindMatchingColumn(this.Parser.GetStatement(), param, l);
					// A parameter matched to a column gets the column's declared type, with the
					// value's own type as fallback when the metadata has none. Unmatched
					// parameters use the value's type directly.
					if (col != null) {
						// table holds the resolved type name, such as timestamp_ntz or the
						// session's timestamp mapping.
						String table = this.ResolveColumnType(col, this.Parser.GetStatement(), l);

						if (Utilities.IsNullOrEmpty(table)) {
							table = this.GetSqlTypeName(value.GetDataType());
						}

						String n = Utilities.EscapeJson(this.ConvertValue(value, table), false);

						a.Xl("parametertype", table, len);
						a.Xl("parametervalue", n, len);
						len++;
					}
					else {
						String vt = this.GetSqlTypeName(value.GetDataType());
						String n = Utilities.EscapeJson(this.ConvertValue(value, vt), false);

						a.Xl("parametertype", vt, len);
						a.Xl("parametervalue", n, len);
						len++;
					}
				}
			}
			catch (Exception ex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
			}
		}

		/// <summary>
		/// Forwards each listed connection property into Parameters only when it is non-empty, so
		/// an absent property adds no entry. It then sets the fixed client fields and lets
		/// DataHelper add the rest.
		/// </summary>
		private void CopyConnectionProperties() {
			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("user"))) {
				this.Parameters.Tn("user", Connection.GetConnectionProperty("user"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("password"))) {
				this.Parameters.Tn("password", Connection.GetConnectionProperty("password"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("rolename"))) {
				this.Parameters.Tn("rolename", Connection.GetConnectionProperty("rolename"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("authscheme"))) {
				this.Parameters.Tn("authscheme", Connection.GetConnectionProperty("authscheme"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("url"))) {
				this.Parameters.Tn("url", Connection.GetConnectionProperty("url"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("account"))) {
				this.Parameters.Tn("account", Connection.GetConnectionProperty("account"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("region"))) {
				this.Parameters.Tn("region", Connection.GetConnectionProperty("region"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("warehouse"))) {
				this.Parameters.Tn("warehouse", Connection.GetConnectionProperty("warehouse"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("database"))) {
				this.Parameters.Tn("database", Connection.GetConnectionProperty("database"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("schema"))) {
				this.Parameters.Tn("schema", Connection.GetConnectionProperty("schema"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("mfapasscode"))) {
				this.Parameters.Tn("mfapasscode", Connection.GetConnectionProperty("mfapasscode"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("authenticator"))) {
				this.Parameters.Tn("authenticator", Connection.GetConnectionProperty("authenticator"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("privatekey"))) {
				this.Parameters.Tn("privatekey", Connection.GetConnectionProperty("privatekey"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("privatekeytype"))) {
				this.Parameters.Tn("privatekeytype", Connection.GetConnectionProperty("privatekeytype"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("privatekeypassword"))) {
				this.Parameters.Tn("privatekeypassword", Connection.GetConnectionProperty("privatekeypassword"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("ignorecase"))) {
				this.Parameters.Tn("ignorecase", Connection.GetConnectionProperty("ignorecase"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("ssoidp"))) {
				this.Parameters.Tn("ssoidp", Connection.GetConnectionProperty("ssoidp"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("authenticator"))) {
				this.Parameters.Tn("authenticator", Connection.GetConnectionProperty("authenticator"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("asyncquerytimeout"))) {
				this.Parameters.Tn("asyncquerytimeout", Connection.GetConnectionProperty("asyncquerytimeout"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("PageBufferSize"))) {
				this.Parameters.Tn("PageBufferSize", Connection.GetConnectionProperty("PageBufferSize"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("PageSize"))) {
				this.Parameters.Tn("PageSize", Connection.GetConnectionProperty("PageSize"));
			}

			this.Parameters.Tn("snowflakeversion", "3.5.1");
			this.Parameters.Tn("appname", "ADO .Net");

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("ReplaceInvalidUTF8Chars"))) {
				this.Parameters.Tn("ReplaceInvalidUTF8Chars", Connection.GetConnectionProperty("ReplaceInvalidUTF8Chars"));
			}

			if (!Utilities.IsNullOrEmpty(Connection.GetConnectionProperty("parallellevel"))) {
				this.Parameters.Tn("parallellevel", Connection.GetConnectionProperty("parallellevel"));
			}

			DataHelper.ApplyConnectionProperties(this.Parameters, Connection);
		}

		/// <summary>
		/// Copies the session fields into Parameters and writes the row back to the session cache
		/// under the user key. When f is null, the row already cached for that user is used.
		/// </summary>
		private void StoreSession(String a, ResultRow f) {
			if (f == null) {
				f = SessionCache.FetchResponse(a);
			}

			this.Parameters.Tn("_sessiontoken", f.uT("_sessiontoken"));
			this.Parameters.Tn("_mastertoken", f.uT("_mastertoken"));
			this.Parameters.Tn("_validityinseconds", f.uT("_validityinseconds"));
			this.Parameters.Tn("_mastervalidityinseconds", f.uT("_mastervalidityinseconds"));
			this.Parameters.Tn("_sessionlogintime", f.uT("_sessionlogintime"));
			this.Parameters.Tn("_jdbc_treat_decimal_as_int", f.uT("_jdbc_treat_decimal_as_int"));
			this.Parameters.Tn("_client_timestamp_mapping", f.uT("_client_timestamp_mapping"));
			this.Parameters.Tn("_client_binding_threshold", f.uT("_client_binding_threshold"));
			this.Parameters.Tn("_sessionid", f.uT("_sessionid"));
			this.Parameters.Tn("_sessionwarehouse", f.uT("_sessionwarehouse"));
			this.Parameters.Tn("_sessiondatabase", f.uT("_sessiondatabase"));
			this.Parameters.Tn("_sessionschema", f.uT("_sessionschema"));

			SessionCache.SendRequest(a, f);
		}

		private void ApplyLoginResponse(String a, ResultRow f, ResultRow l) {
			// On success the current local time becomes _sessionlogintime, so both expiry checks
			// measure from this refresh. The tokens and validities are replaced from the
			// response's data fields before the row is stored.
			if (Utilities.ParseBoolStrict(l.uT("success"), false)) {
				long n = SystemUtil.GetUnixTimeMilliseconds();

				f.Tn("_sessionlogintime", n + "");
				f.Tn("_sessiontoken", l.uT("data.sessionToken"));
				f.Tn("_validityinseconds", l.uT("data.validityInSecondsST"));
				f.Tn("_mastertoken", l.uT("data.masterToken"));
				f.Tn("_mastervalidityinseconds", l.uT("data.validityInSecondsMT"));
				f.Tn("_sessionid", l.uT("_sessionid"));
				StoreSession(a, f);
			}
			else {
				// A failed refresh throws with the response's own code and message.
				throw new DetailedException(l.uT("code"), l.uT("message"));
			}
		}

		protected internal void SetAffectedRows(String a, ObjectList f, PropertyMap l) {
			int n = (int) l.GetValue(a);
			Context.SetAlias("@affectedrows", (string) f.GetItem(n));
			Context.CountRows();
		}

		protected internal void SumAffectedRows(String[] a, ObjectList f, PropertyMap l) {
			int tr = 0;
			int i = 0;

			while (i < a.Length) {
				if (l.ContainsKey(a[i])) {
					int n = (int) l.GetValue(a[i]);

					int m = Utilities.ParseIntOrDefault(f.GetItem(n).ToString(), 0);
					tr += m;
				}

				i++;
			}

			Context.SetAlias("@affectedrows", ("" + tr));
			Context.CountRows();
		}

		/// <summary>
		/// Turns CR and LF into spaces and JSON-escapes the rest (quotes, backslashes, control
		/// characters), so raw SQL can sit inside a JSON string on a single line.
		/// </summary>
		protected internal static String EscapeString(String a) {
			return Utilities.EscapeJson(a.Replace('\r', ' ').Replace('\n', ' '), false);
		}

		/// <summary>
		/// Turns a date or time into the numeric text used for binding: nanoseconds since midnight
		/// for time, UTC milliseconds since the epoch for date, and UTC nanoseconds since the epoch
		/// for the timestamp types.
		/// </summary>
		protected internal String FormatTemporal(FlexibleDateTime a, String f) {
			String n = null;

			if (Utilities.EqualsIgnoreCase(f, "time")) {
				// Only hour, minute and second are read, so fractions are dropped. For example,
				// 01:02:03 gives 3723 s, which is 3,723,000,000,000 ns.
				long h = a.Hour() * (60 * 60) + a.Minute() * 60 + a.Second();

				/* Convert seconds to nanoseconds... */
				long tn = h * SnowflakeRequestHandler.NanosPerSecond;

				n = Utilities.LongToString(tn);
			}
			else if (Utilities.EqualsIgnoreCase(f, "date")) {
				long d = a.ToUniversal().ToUnixMilliseconds();

				n = Utilities.LongToString(d);
			}
			else {
				/* Convert ticks to nanoseconds... */
				long tn = (a.ToUniversal().Ticks() - SnowflakeRequestHandler.UnixEpochTicks) * 100;

				n = Utilities.LongToString(tn);
			}

			return n;
		}


		/// <summary>
		/// True only for a numeric code string equal to one of the six listed codes. Build answers
		/// such a code by deleting the cached session and logging in again.
		/// </summary>
		protected internal bool IsRetryableError(String a) {
			if (!Utilities.IsNullOrEmpty(a) && Utilities.IsDouble(a)) {
				int n = Utilities.ParseIntOrDefault(a, 0);

				if (n == 390110 || n == 390111 || n == 390113 || n == 390114 || n == 390115 || n == 390112) {
					return true;
				}
			}

			return false;
		}

		protected internal bool IsTemporalType(String a) {
			if (Utilities.EqualsIgnoreCase(a, "date") || Utilities.EqualsIgnoreCase(a, "timestamp_ntz") || Utilities.EqualsIgnoreCase(a, "timestamp_ltz") || Utilities.EqualsIgnoreCase(a, "timestamp_tz") || Utilities.EqualsIgnoreCase(a, "time")) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Deletes the file at the session cache's key; Build calls this before re-authenticating
		/// after a retryable error.
		/// </summary>
		protected internal void ClearSession() {
			Utilities.DeleteFile(this.SessionCache.GetSessionKey());
		}

		/// <summary>
		/// Maps the parser's numeric data-type codes to binding type names, for example 7 to FIXED
		/// and 8 to REAL. Any code not listed becomes TEXT.
		/// </summary>
		protected internal String GetSqlTypeName(int a) {
			String vt = null;
			switch (a) {
			case 16: {
				vt = "TEXT";
				break;
			}
			case 2:
			case 7:
			case 10:
			case 11:
			case 12: {
				vt = "FIXED";
				break;
			}
			case 8:
			case 15: {
				vt = "REAL";
				break;
			}
			case 3: {
				vt = "BOOLEAN";
				break;
			}
			case 5: {
				vt = "DATE";
				break;
			}
			case 17: {
				vt = "TIME";
				break;
			}
			case 6: {
				vt = "TIMESTAMP";
				break;
			}
			case 1: {
				vt = "BINARY";
				break;
			}
			default: {
				vt = "TEXT";
				break;
			}
			}

			return vt;
		}
	}
}
