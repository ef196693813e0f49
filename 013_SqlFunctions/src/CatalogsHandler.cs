/*
 * Lists catalogs. Build signs in, retrying once after a fresh sign-in on a retryable error.
 * QueryCatalogs then runs a metadata query for objecttype catalog with this object as visitor.
 * Visit copies each returned row into a read-only output item and counts it.
 */
using EvdeFen.Sql;
using System;
using System.IO.Compression;

namespace SqlFunctions {
	internal class CatalogsHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
		public string GetName() {
			string name = null;
			return name;
		}

		public void Build(ISchemaEditor editor) {
			this.Initialize(editor);
			try {
				this.Authenticate();

				this.QueryCatalogs();
			} catch (FilterRule ex) {
				throw ex;
			} catch (DetailedException rothrow) {
				string errorCode = rothrow.GetContext();
				if (this.IsRetryableError(errorCode)) {
					this.ClearSession();
					this.Authenticate();
					this.QueryCatalogs();
				} else {
					throw rothrow;
				}
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}

		private void QueryCatalogs() {
			this.Parameters.AddPair("objecttype", "catalog");
			this.Context.CallWithOptions(new MetadataQueryCommand(), this.Parameters, this);
		}

		public void Visit(ResultRow row) {
			ResultRow item = Context.GetInputItem();
			item.SetReadOnly(true);
			item.SetTable(row.GetTable());
			// The list is cloned so the output item does not share its list object with the
			// incoming row.
			item.SetList((ObjectList)row.GetList().Clone());
			Context.CountRows();
		}
	}
}
