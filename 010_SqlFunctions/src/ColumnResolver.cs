/*
 * Finds the metadata of a query column, caching columns under lowercased keys built from table,
 * column, schema and catalog names. FindColumn builds the lookup key with GetTableKey. On a miss
 * it fetches every column of the table from the session once, caches each under a key from
 * GetColumnKey, and returns the single match, or null when there is none or more than one.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ColumnResolver
	{
		private IDataSession session;
		private TypedHashtable<string, ColumnInfo> columnCache = new TypedHashtable<string, ColumnInfo>();

		public ColumnResolver(IDataSession dataSession)
		{
			session = dataSession;
		}
		
		/// <summary>
		/// For table Orders, column Id and schema dbo with no catalog the key is orders.id@dbo; a
		/// catalog is appended only after a schema.
		/// </summary>
		private String GetTableKey(ISqlQueryNode column)
		{
			SqlTable sq = column.GetTable2();
			SqlTextBuilder s = new SqlTextBuilder(sq.GetName()).Ym(".").Ym(column.GetName2());
			string schema = sq.GetSchema();

			if (TextUtil.IsNullOrEmpty(schema)) {
				string result = s.ToString().ToLower();
				return result;
			} else {
				s.Ym("@").Ym(schema);
				string ct = sq.GetCatalog();

				if (TextUtil.IsNullOrEmpty(ct)) {
					string result = s.ToString().ToLower();
					return result;
				} else {
					s.Ym("@").Ym(ct);
					string result = s.ToString().ToLower();

					return result;
				}
			}
		}

		/// <summary>
		/// The arguments only decide which parts are appended; the appended text comes from the
		/// metadata, so keys line up with GetTableKey for the same table.
		/// </summary>
		private string GetColumnKey(ColumnInfo info, string ct, string schema)
		{
			SqlTextBuilder s = new SqlTextBuilder(info.GetTableName()).Ym(".").Ym(info.GetColumnName());

			if (TextUtil.IsNullOrEmpty(schema)) {
				string result = s.ToString().ToLower();
				return result;
			} else {
				s.Ym("@").Ym(info.GetSchemaName());

				if (TextUtil.IsNullOrEmpty(ct)) {
					string result = s.ToString().ToLower();
					return result;
				} else {
					s.Ym("@").Ym(info.GetCatalogName());
					string result = s.ToString().ToLower();

					return result;
				}
			}
		}

		public ColumnInfo FindColumn(ISqlQueryNode column)
		{
			SqlTable t = column.GetTable2();
			ColumnInfo ret, candidate;

			if (t == null) {
				return null;			
			}

			string key = GetTableKey(column);

			candidate = null;

			if (columnCache.ContainsKey(key)) {
				candidate = columnCache.GetItem(key);
			} else {
				if (ExecutionModel.TracingEnabled) {
					ExecutionModel.TraceMessage("[*] Querying meta-data of table '" + t.GetName() + "'");
				}

				ColumnInfo[] cols = session.GetColumns(t.GetCatalog(), t.GetSchema(), t.GetName());
				bool multiple = false;

				foreach (ColumnInfo ci in cols) {
					string columnKey = this.GetColumnKey(ci, t.GetCatalog(), t.GetSchema());
				
					columnCache.Put(columnKey, ci);

					if ((!TextUtil.EqualsIgnoreCase(columnKey, key))) {
						continue;					
					}

					// A second match makes the key ambiguous, so null is returned.
					if (multiple) {
						return null;
					}

					candidate = ci;
					multiple = true;
				}
			}

			ret = candidate;

			return ret;
		}
	}
}
