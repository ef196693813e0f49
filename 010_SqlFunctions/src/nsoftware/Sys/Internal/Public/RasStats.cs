/*
 * Declares native interop structures named after Windows API structures for RAS statistics, SSPI
 * security buffers and channel bindings, ICMP echo replies and service entries, plus an RSA key
 * holder, then a CSV data provider and its SQL dialect. CsvProvider answers metadata, query and
 * connect calls by forwarding each one to the inherited connection object, and maps bulk-insert
 * rows through a writer it creates on first use. CsvSqlDialect adjusts the base ODBC rebuild
 * options so generated SQL uses question-mark parameters, backtick-quoted identifiers and no LIMIT
 * or OFFSET clauses.
 */
namespace nsoftware.Sys.Internal.Public {
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct RasStats {
		public int dwSize;
		public int dwBytesXmited;
		public int dwBytesRcved;
		public int dwFramesXmited;
		public int dwFramesRcved;
		public int dwCrcErr;
		public int dwTimeoutErr;
		public int dwAlignmentErr;
		public int dwHardwareOverrunErr;
		public int dwFramingErr;
		public int dwBufferOverrunErr;
		public int dwCompressionRatioIn;
		public int dwCompressionRatioOut;
		public int dwBps;
		public int dwConnectDuration;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct RsaKey {
		public uint publicExponent;
		public byte[] modulus;
		public byte[] prime1;
		public byte[] prime2;
		public byte[] exponent1;
		public byte[] exponent2;
		public byte[] coefficient;
		public byte[] privateExponent;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct SCHANNEL_ALERT_TOKEN {
		public uint dwTokenType;
		public uint dwAlertType;
		public uint dwAlertNumber;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct SEC_CHANNEL_BINDINGS {
		public uint dwInitiatorAddrType;
		public uint cbInitiatorLength;
		public uint dwInitiatorOffset;
		public uint dwAcceptorAddrType;
		public uint cbAcceptorLength;
		public uint dwAcceptorOffset;
		public uint cbApplicationDataLength;
		public uint dwApplicationDataOffset;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct SYSTEMTIME {
		public short wYear;
		public short wMonth;
		public short wDayOfWeek;
		public short wDay;
		public short wHour;
		public short wMinute;
		public short wSecond;
		public short wMilliseconds;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	unsafe internal struct SecBuffer {
		public int cbBuffer;
		public uint BufferType;
		public byte* pvBuffer;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	unsafe internal struct SecBufferDesc {
		public uint ulVersion;
		public uint cBuffers;
		public SecBuffer* pBuffers;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	unsafe internal struct SecPkgContext_Bindings {
		public uint BindingsLength;
		public SEC_CHANNEL_BINDINGS* Bindings;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct SecPkgContext_ConnectionInfo {
		public uint dwProtocol;
		public ushort aiCipher;
		public uint dwCipherStrength;
		public ushort aiHash;
		public uint dwHashStrength;
		public ushort aiExch;
		public uint dwExchStrength;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct SecPkgContext_StreamSizes {
		public int cbHeader;
		public int cbTrailer;
		public int cbMaximumMessage;
		public int cBuffers;
		public int cbBlockSize;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct icmp_echo_reply {
		public int Address;
		public int Status;
		public int RoundTripTime;
		public short DataSize;
		public short Reserved;
		public System.IntPtr Data;
		public ip_option_information Options;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct ip_option_information {
		public byte Ttl;
		public byte Tos;
		public byte Flags;
		public byte OptionsSize;
		public System.IntPtr OptionsData;
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal struct servent {
		public System.String name;
		public int aliases;
		public short port;
		public System.String protocol;
	}


}

namespace SqlFunctions {

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using EvdeFen.Sql;

	internal class CsvProvider : DataAccessBase2 {
		/// <summary>
		/// Builds a new ResultOptions on every call and sets its filters to five statement
		/// keywords; since the array is new each time, a caller that edits it does not affect later
		/// calls.
		/// </summary>
		public override ResultOptions GetTable3() {
			ResultOptions options = new ResultOptions();
			ResultOptions target = options;
			ResultOptions result;
			String[] statements = new String[5];
			statements[0] = "CREATE";
			statements[1] = "DROP";
			statements[2] = "ALTER";
			statements[3] = "INSERT";
			statements[4] = "BULKINSERT";
			target.filters = statements;
			result = options;
			return result;
		}

		/// <summary>
		/// Each metadata method from here down passes its arguments unchanged to the inherited
		/// connection and returns its array as is, so null or empty results come straight from that
		/// object.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			CatalogInfo[] catalogs = connection.GetCatalogs();
			return catalogs;
		}

		public override SchemaInfo[] GetSchemas(String catalog) {
			SchemaInfo[] schemas = connection.GetSchemas(catalog);
			return schemas;
		}

		public override TableInfo[] GetTables(String catalog, String schema, String table, String[] tableTypes) {
			TableInfo[] tables = connection.GetTables(catalog, schema, table, tableTypes);
			return tables;
		}

		public override ColumnInfo[] GetColumns(String catalog, String schema, String table) {
			ColumnInfo[] columns = connection.GetColumns(catalog, schema, table);
			return columns;
		}

		public override IndexInfo[] GetIndexes(String catalog, String schema, String table) {
			IndexInfo[] indexes = connection.GetIndexes(catalog, schema, table);
			return indexes;
		}

		public override SpInfo[] GetProcedures(String catalog, String schema, String procedure) {
			SpInfo[] procedures = connection.GetProcedures(catalog, schema, procedure);
			return procedures;
		}

		public override SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure) {
			SpParameterInfo[] parameters = connection.GetProcedureParameters(catalog, schema, procedure);
			return parameters;
		}

		public override PreparedResult PrepareQuery(IDataStatement statement) {
			PreparedResult prepared = connection.PrepareQuery(statement);
			return prepared;
		}

		/// <summary>
		/// maxRows is handed on unchanged, so any limit or meaning of zero is decided by the
		/// connection.
		/// </summary>
		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows) {
			IResultSet results = connection.ExecuteQuery(statement, parameters, maxRows);
			return results;
		}

		protected internal override String GetProviderName() {
			// This fixed name is what the base class gets for every instance of this provider.
			String name = "CSV";
			return name;
		}

		protected internal override String BuildConnectionString(TypedHashtable<String, String> properties) {
			String connectionString = null;
			return connectionString;
		}

		protected internal override DialectSupport CreateQueryProcessor(String catalog, String schema, TypedHashtable<String, String> properties) {
			DialectSupport processor = null;
			return processor;
		}

		protected internal override QueryFormatter CreateSqlModifier() {
			QueryFormatter modifier = null;
			return modifier;
		}

		protected internal override Object ConvertParameterValue(Object value, int type, int index) {
			Object converted = null;
			return converted;
		}

		public override void Connect() {
			// Connect and Disconnect only forward to the connection; the provider keeps no
			// connected state of its own.
			connection.Connect();
		}

		public override void Disconnect() {
			connection.Disconnect();
		}

		public override AggregateAccumulator MapRow(IResultSet results, SqlTable table, ImportOptions options) {
			AggregateAccumulator mapped;
			// The writer is created on the first MapRow call and reused for every later row, so
			// one provider owns exactly one writer.
			if (bulkInsertWriter == null) {
				bulkInsertWriter = new BulkInsertWriter(this);
			}
			mapped = bulkInsertWriter.MapRow(results, table, options);
			return mapped;
		}
		/// <summary>
		/// Stays null until MapRow first runs.
		/// </summary>
		private BulkInsertWriter bulkInsertWriter;
		private static String fileNameKey = "filename";
		private static String connectionKey = "_connection";
		private static String delimiterKey = "delimiter";
		private static String preferredDateFormatsKey = "preferreddateformats";
		private static String outputBomKey = "outputbom";
	}
}

namespace SqlFunctions {

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using EvdeFen.Sql;

	/// <summary>
	/// Reuses the ODBC dialect and changes only how queries are rebuilt.
	/// </summary>
	internal class CsvSqlDialect : OdbcDialect {
		protected internal override RebuildOptions CreateRebuildOptions() {
			// Starting from the base options keeps every setting not overridden below.
			RebuildOptions y = base.CreateRebuildOptions();
			y.SetParaNamePattern("?");
			y.SetUseLimit(false);
			y.SetUseOffset(false);
			// The pattern fills {0} with the identifier, so a table named Orders is written as
			// `Orders`.
			y.SetIdentifierQuotePattern("`{0}`");
			RebuildOptions aa = y;
			return aa;
		}
	}
}
