/*
 * Lists schemas. Build signs in, retrying once after a fresh sign-in on a retryable error.
 * QuerySchemas then runs a metadata query for objecttype schema, scoped to a catalog when one is
 * known. Visit copies each returned row, with a cloned value list, into a read-only output item
 * and counts it.
 */
using EvdeFen.Sql;
using System;
using System.IO.Compression;

namespace SqlFunctions {
	internal class SchemasHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
		public string GetName() {
			string name = null;
			return name;
		}

		public void Build(ISchemaEditor editor) {
			this.Initialize(editor);
			try {
				this.Authenticate();

				this.QuerySchemas();
			} catch (FilterRule ex) {
				throw ex;
			} catch (DetailedException rothrow) {
				string errorCode = rothrow.GetContext();
				if (this.IsRetryableError(errorCode)) {
					this.ClearSession();
					this.Authenticate();
					this.QuerySchemas();
				} else {
					throw rothrow;
				}
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}

		public void Visit(ResultRow row) {
			ResultRow item = Context.GetInputItem();
			item.SetReadOnly(true);
			item.SetTable(row.GetTable());
			item.SetList((ObjectList)row.GetList().Clone());
			Context.CountRows();
		}

		private void QuerySchemas() {
			this.Parameters.AddPair("objecttype", "schema");

			// The catalog comes from the CatalogName metadata value, then the database parameter,
			// then _sessiondatabase. If all are empty, no CatalogName is sent.
			string catalog = this.Context.GetMetadataValue("CatalogName");
			if (Utilities.IsNullOrEmpty(catalog)) {
				catalog = this.Parameters.GetValueByName("database");
				if (Utilities.IsNullOrEmpty(catalog)) {
					catalog = this.Parameters.GetValueByName("_sessiondatabase");
				}
			}

			if (!Utilities.IsNullOrEmpty(catalog)) {
				this.Parameters.AddPair("CatalogName", catalog);
			}
			this.Context.CallWithOptions(new MetadataQueryCommand(), this.Parameters, this);
		}
	}
}
