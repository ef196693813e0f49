/*
 * Produces column metadata enriched with foreign-key references and primary-key names by running
 * three metadata queries, in a fixed order, through one visitor. The phase field tells Visit which
 * query its rows belong to. Imported keys are grouped by referencing column and primary keys are
 * indexed by column. Column rows are then emitted with References and PrimaryKeyName filled from
 * those two maps. All three id builders produce the same catalog.schema.table.column form, which
 * lets the column phase find matches.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO.Compression;

namespace SqlFunctions {
	internal class ForeignKeysHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
		public string GetName() {
			string name = null;
			return name;
		}

		/// <summary>
		/// Initialize runs first. A retryable DetailedException clears the session, signs in again
		/// and reruns all three queries once.
		/// </summary>
		public void Build(ISchemaEditor editor) {
			this.Initialize(editor);
			try {
				this.Authenticate();

				this.RunQueries();
			} catch (FilterRule ex) {
				throw ex;
			} catch (DetailedException rothrow) {
				string errorCode = rothrow.GetContext();
				if (base.IsRetryableError(errorCode)) {
					this.ClearSession();
					this.Authenticate();
					this.RunQueries();
				} else {
					throw rothrow;
				}
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}

		public void Visit(ResultRow row) {

			if (this.phase == 1) {

				// A column that references several keys collects one row per reference under the
				// same id.
				string key = this.BuildForeignKeyId(row);
				if (this.foreignKeys.ContainsKey(key)) {

					ObjectList rows = (ObjectList)this.foreignKeys.GetValue(key);
					rows.Add(row);
				} else {
					ObjectList rows = new ObjectList();
					rows.Add(row);
					this.foreignKeys.ReplaceValue(key, rows);
				}

			} else if (this.phase == 2) {

				string key = this.BuildPrimaryKeyId(row);
				// Only the first primary-key row seen for a column is kept.
				if (!this.primaryKeys.ContainsKey(key)) {
					this.primaryKeys.ReplaceValue(key, row);
				}
			} else {
				this.EmitColumnRow(row);
			}
		}

		private void RunQueries() {

			// The maps are cleared so a retried run does not collect rows twice. The column phase
			// runs last because it reads both maps.
			this.foreignKeys.Clear();
			this.phase = 1;
			this.Parameters.AddPair("objecttype", "importedkeys");
			this.RunMetadataQuery(this.Context);

			this.primaryKeys.Clear();
			this.phase = 2;
			this.Parameters.AddPair("objecttype", "primarykeys");
			this.RunMetadataQuery(this.Context);

			this.phase = 3;
			this.Parameters.AddPair("objecttype", "column");
			this.RunMetadataQuery(this.Context);
		}

		private string BuildForeignKeyId(ResultRow row) {
			string database = row.GetValueByName("fk_database_name");
			string schema = row.GetValueByName("fk_schema_name");
			string table = row.GetValueByName("fk_table_name");
			string column = row.GetValueByName("fk_column_name");
			// For example DB.PUBLIC.ORDERS.CUSTOMER_ID. BuildPrimaryKeyId and BuildColumnId build
			// the same shape from their own fields.
			string key = Utilities.FormatWithArgs("{0}.{1}.{2}.{3}", new string[] { database, schema, table, column });
			return key;
		}

		private string BuildPrimaryKeyId(ResultRow row) {
			string database = row.GetValueByName("database_name");
			string schema = row.GetValueByName("schema_name");
			string table = row.GetValueByName("table_name");
			string column = row.GetValueByName("column_name");
			return Utilities.FormatWithArgs("{0}.{1}.{2}.{3}", new string[] { database, schema, table, column });

		}

		private string BuildColumnId(ResultRow row) {
			string catalog = row.GetValueByName("BaseCatalogName");
			string schema = row.GetValueByName("BaseSchemaName");
			string table = row.GetValueByName("TableName");
			string column = row.GetValueByName("ColumnName");
			return Utilities.FormatWithArgs("{0}.{1}.{2}.{3}", new string[] { catalog, schema, table, column });
		}

		private string BuildReference(ResultRow row) {

			string foreignKeyName = row.GetValueByName("fk_name");
			string database = row.GetValueByName("pk_database_name");
			string schema = row.GetValueByName("pk_schema_name");
			string table = row.GetValueByName("pk_table_name");
			string column = row.GetValueByName("pk_column_name");
			// For example [FK_CUST]=[DB].[PUBLIC].[CUSTOMERS].[ID].
			return Utilities.FormatWithArgs("[{0}]=[{1}].[{2}].[{3}].[{4}]", new string[] { foreignKeyName, database, schema, table, column });

		}

		private void EmitColumnRow(ResultRow row) {

			ResultRow item = Context.GetInputItem();
			item.SetReadOnly(true);
			item.SetTable(row.GetTable());

			string columnId = this.BuildColumnId(row);

			// Columns found in neither map are emitted as a plain copy.
			if (!(this.foreignKeys.ContainsKey(columnId) || this.primaryKeys.ContainsKey(columnId))) {
				item.SetList((ObjectList)row.GetList().Clone());
				Context.CountRows();
				return;
			}

			if (this.foreignKeys.ContainsKey(columnId)) {
				StringBuilder references = new StringBuilder();
				ObjectList keyRows = (ObjectList)this.foreignKeys.GetValue(columnId);

				for (int i = 0; i < keyRows.GetCount(); i++) {
					ResultRow keyRow = (ResultRow)keyRows.GetItem(i);
					references.Append(this.BuildReference(keyRow)).Append(",");
				}

				// Drops the trailing comma. Each list holds at least one row, so there is always
				// one to drop.
				references.Remove(references.Length - 1, 1);
				if (references.Length > 0) {
					int referencesIndex = (int)row.GetTable()["References"];
					ObjectList values = (ObjectList)row.GetList().Clone();
					values.SetAt(referencesIndex, references.ToString());
					item.SetList(values);
				}
			}

			if (this.primaryKeys.ContainsKey(columnId)) {
				ResultRow keyRow = (ResultRow)this.primaryKeys.GetValue(columnId);
				string constraintName = keyRow.GetValueByName("constraint_name");

				if (!Utilities.IsNullOrEmpty(constraintName)) {
					int primaryKeyIndex = (int)row.GetTable()["PrimaryKeyName"];
					// When references were already written, the list already on the item is reused
					// so both values end up in one list.
					ObjectList values = this.foreignKeys.ContainsKey(columnId) ? (ObjectList)item.GetList() : (ObjectList)row.GetList().Clone();
					values.SetAt(primaryKeyIndex, constraintName);
					item.SetList(values);
				}
			}
			Context.CountRows();
		}

		private void RunMetadataQuery(ISchemaEditor editor) {

			try {

				// Catalog and schema fall back from metadata to the database or schema parameter,
				// then to the session value. Empty ones are not sent, while TableName is always
				// taken from metadata.
				string catalog = editor.GetMetadataValue("CatalogName");
				if (Utilities.IsNullOrEmpty(catalog)) {
					catalog = this.Parameters.GetValueByName("database");
					if (Utilities.IsNullOrEmpty(catalog)) {
						catalog = this.Parameters.GetValueByName("_sessiondatabase");
					}
				}
				string schema = editor.GetMetadataValue("SchemaName");
				if (Utilities.IsNullOrEmpty(schema)) {
					schema = this.Parameters.GetValueByName("schema");
					if (Utilities.IsNullOrEmpty(schema)) {
						schema = this.Parameters.GetValueByName("_sessionschema");
					}
				}

				if (!Utilities.IsNullOrEmpty(catalog)) {
					this.Parameters.AddPair("CatalogName", catalog);
				}
				if (!Utilities.IsNullOrEmpty(schema)) {
					this.Parameters.AddPair("SchemaName", schema);
				}
				this.Parameters.AddPair("TableName", editor.GetMetadataValue("TableName"));
				editor.CallWithOptions(new MetadataQueryCommand(), this.Parameters, this);
			} catch (FilterRule ex) {
				throw ex;
			} catch (System.Exception nex) {
				// A DetailedException lands in this generic clause and is rethrown unwrapped;
				// anything else becomes a CoreException.
				if (nex is DetailedException) {
					throw (DetailedException)nex;
				}
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}
		/// <summary>
		/// Set by RunQueries before each query: 1 for imported keys, 2 for primary keys, any other
		/// value for column rows.
		/// </summary>
		private int phase;
		private PropertyMap foreignKeys = new PropertyMap();
		private PropertyMap primaryKeys = new PropertyMap();
	}
}
