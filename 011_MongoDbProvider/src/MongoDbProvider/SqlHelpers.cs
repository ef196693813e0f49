/*
 * Shared static helpers for query handling. They check a SELECT's column list for name prefixes
 * and aggregate formulas, resolve schemas, look up source views, copy ColumnInfo into MetaInfo,
 * find integer path segments, reorder GUID bytes, and build 12-byte hex identifiers. The only
 * shared mutable state is the identifier counter, which is seeded at random and updated under
 * syncRoot.
 */
using System;
using System.Data;
using System.Globalization;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/*
		This class provides utility methods.
	*/
	internal sealed class SqlHelpers
	{
		private static readonly decimal Zero = new decimal(0);
		public static CultureInfo Culture = CultureInfo.InvariantCulture;
		public static readonly string[] AggregateNames = new String[] { "AVG", "SUM", "MIN", "MAX", "COUNT", "COUNT_DISTINCT" };
		public static readonly string[] TextualTypeNames = new String[] { "DOCUMENT", "TEXT" };
		public static readonly long MinDateMillis = -62135596800000L;
		private static Object syncRoot = new Object();
		/// <summary>
		/// A random seed keeps each process from starting its sequence bytes at the same value.
		/// </summary>
		private static int counter = new Random().Next();
		private SqlHelpers()
		{
		}
		/// <summary>
		/// Returns false as soon as any column name starts with another column's name. For example,
		/// "addr" and "addr.city" give false. Duplicate names also give false, because a string
		/// starts with itself. An empty or single-column list gives true.
		/// </summary>
		public static bool HasCommonColumnPrefix(SqlQueryStatement select)
		{
			bool result = true;
			for (int i = 0; i < select.GetColumns().Size(); ++i) {
				SqlColumn column = select.GetColumns().Get(i);
				bool prefixed = false;
				for (int j = 0; j < select.GetColumns().Size(); ++j) {
					if (j == i) continue;
					SqlColumn other = select.GetColumns().Get(j);
					if (column.GetColumnName().StartsWith(other.GetColumnName())) {
						prefixed = true;
						break;
					}
				}
				if (prefixed) {
					result = false;
					break;
				}
			}
			return result;
		}
		public static string NewSequentialId()
		{
			long epochTicks = 621355968000000000L;
			byte[] id = new byte[12];
			DateTimeValue now = DateTimeValue.Now();
			// The tick difference is masked to its low 32 bits, and bytes 0–3 store it lowest byte
			// first.
			int time = (int)(4294967295L & (now.GetTicks() - epochTicks));
			id[0] = (byte)(time & 255);
			id[1] = (byte)((time >> 8) & 255);
			id[2] = (byte)((time >> 16) & 255);
			id[3] = (byte)((time >> 24) & 255);
			// Bytes 4–6 are the first three bytes of the MD5 digest of the host name, so every id
			// from one host shares them.
			byte[] machine = HashString(GetHostName());
			id[4] = machine[0];
			id[5] = machine[1];
			id[6] = machine[2];
			// Only the low 16 bits of the process id are kept, in bytes 7–8.
			int process = GetProcessId();
			id[7] = (byte)(process & 255);
			id[8] = (byte)((process >> 8) & 255);
			// Only the low 24 bits of the counter reach bytes 9–11.
			int sequence = NextCounter();
			id[9] = (byte)(sequence & 255);
			id[10] = (byte)((sequence >> 8) & 255);
			id[11] = (byte)((sequence >> 16) & 255);
			// The 12 bytes are hex-encoded, and the ASCII bytes of that encoding become the
			// returned string.
			byte[] hex = StringUtil.EncodeHex(id, false);
			return System.Text.Encoding.ASCII.GetString(hex);
		}
		static int NextCounter()
		{
			int result;
			lock (syncRoot) {
				counter += 1;
				// The read happens under the same lock as the increment, so each caller gets its own
				// value.
				result = counter;
			}
			return result;
		}
		static string GetHostName()
		{
			string hstr = System.Net.Dns.GetHostName();
			return hstr;
		}
		static int GetProcessId()
		{
			int proc = 0;
			proc = System.Diagnostics.Process.GetCurrentProcess().Id;
			return proc;
		}
		/// <summary>
		/// Exceptions from hashing are swallowed, and the method then returns an empty array.
		/// </summary>
		static byte[] HashString(string s)
		{
			System.Security.Cryptography.MD5CryptoServiceProvider provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
			provider.Initialize();
			byte[] digest = new byte[0];
			try {
				digest = provider.ComputeHash(StringUtil.GetBytes(s));
			} catch (Exception) {}
			return digest;
		}
		/// <summary>
		/// Reverses the given range in place by swapping from both ends. For example, (data, 4, 2)
		/// swaps bytes 4 and 5, and a length of 0 or 1 changes nothing.
		/// </summary>
		static void ReverseBytes(byte[] array, int startIndex, int length)
		{
			for (int i = startIndex, j = (startIndex + length - 1); i < j; ++i, --j) {
				byte temp = array[i];
				array[i] = array[j];
				array[j] = temp;
			}
		}
		/// <summary>
		/// Only SqlFormulaColumn instances are tested, and names compare without regard to case, so
		/// "count" matches "COUNT".
		/// </summary>
		public static bool HasFormulaColumnNamed(SqlQueryStatement select, string[] functions)
		{
			foreach (SqlColumn column in select.GetColumns()) {
				if (column is SqlFormulaColumn) {
					bool matched = false;
					for(int i = 0; i < functions.Length; ++i) {
						if (StringUtil.EqualsIgnoreCase(functions[i], column.GetColumnName())){
							matched = true;
							break;
						}
					}
					if (matched) return true;
				}
			}
			return false;
		}
		public static string ResolveSchema(SqlTable table, MongoConnectionSettings schemaInfo)
		{
			string schemaName = (table.GetSchema() != null) ? table.GetSchema() : schemaInfo.Database;
			return schemaName;
		}
		/// <summary>
		/// With isView set, only entries whose "____INTERNAL_TYPE" extra info equals
		/// "____SOURCE_VIEW" are considered, and names compare without regard to case.
		/// </summary>
		public static bool TableOrViewExists(IDataConnection connection, bool isView, string schemaName, string tableName)
		{
			bool exists = false;
			TableInfo[] tables = new TableInfo[0];
			if (isView) tables = connection.GetViews(null, schemaName, null);
			else tables = connection.GetTables(null, schemaName, null);
			foreach (TableInfo table in tables) {
				if (isView && !"____SOURCE_VIEW".Equals(table.GetExtraInfo("____INTERNAL_TYPE"))) continue;
				if (StringUtil.EqualsIgnoreCase(table.GetTableName(), tableName)) {
					exists = true;
					break;
				}
			}
			bool result = exists;
			return result;
		}
		public static MetaInfo ToMetaInfo(int ord, ColumnInfo column)
		{
			MetaInfo mi = new MetaInfo(ord, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), InfoUtilities.CloneExtraInfo(column));
			return mi;
		}
		/// <summary>
		/// Same as the overload above, except that the given alias replaces the column's own alias.
		/// </summary>
		public static MetaInfo ToMetaInfo(int ord, ColumnInfo column, string alias)
		{
			MetaInfo mi = new MetaInfo(ord, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), alias, column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), InfoUtilities.CloneExtraInfo(column));
			return mi;
		}
		/// <summary>
		/// Returns true when any node in the tree that PathNode.ParseDelimited builds from s has an
		/// integer name, found by a depth-first search that stops at the first hit.
		/// </summary>
		public static bool ContainsSplitValue(string s, char delimiter)
		{
			PathNode t = PathNode.ParseDelimited(s, s, ",", delimiter);
			bool result = ContainsIndexNode(t);
			return result;
		}
		private static bool ContainsIndexNode(PathNode t)
		{
			if (PathNode.IsInteger(t.Name)) {
				return true;
			} else {
				if (t.Children != null) {
					using (ItemEnumerator<PathNode> iter = t.Children.GetEnumerator()) {
						while (iter.MoveNext()) {
							PathNode node = iter.Current;
							if (ContainsIndexNode(node)) {
								return true;
							}
						}
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Reorders bytes in place and returns the same array. HOST_ORDER and DB_ORDER return it
		/// untouched. INT16 reverses ranges 0–3, 4–5 and 6–7. INT32 reverses 0–7 and 8–15, which
		/// needs at least 16 bytes. Any other order returns the array unchanged.
		/// </summary>
		public static byte[] SwapGuidBytes(byte[] data, GuidByteOrder Order)
		{
			if (Order == GuidByteOrder.HOST_ORDER || Order == GuidByteOrder.DB_ORDER)
				return data;
			if (Order == GuidByteOrder.INT16) {
				ReverseBytes(data, 0, 4);
				ReverseBytes(data, 4, 2);
				ReverseBytes(data, 6, 2);
			} else if (Order == GuidByteOrder.INT32) {
				ReverseBytes(data, 0, 8);
				ReverseBytes(data, 8, 8);
			}
			return data;
		}
	}
}
