/*
 * Builds the sys_schemas metadata table with CatalogName and SchemaName columns and no custom
 * ones. BuildRows reads an optional catalog value from the query's criteria and asks the
 * connection for that catalog's schemas. It then emits one row per schema returned.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SchemasTable : SystemTable
	{
		public SchemasTable() : base("sys_schemas")
		{
			this.fixedColumnCount = 2;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[this.fixedColumnCount + this.customColumns.Length];
			this.columns[SchemasTable.CatalogNameIndex] = this.CreateNameColumn(SchemasTable.CatalogNameIndex, "CatalogName", 255);
			this.columns[SchemasTable.SchemaNameIndex] = this.CreateNameColumn(SchemasTable.SchemaNameIndex, "SchemaName", 255);
			this.BindColumns();
		}

		public override RecordList<IValueNode> BuildRows(IDataAccess con, SqlQueryStatement stmt, QueryParameterCollection par)
		{
			SchemaInfo[] schemas;
			try
			{
				// The filter lookup sits inside the try, so a missing query parameter is also
				// rewrapped as a LogException tagged with the table name.
				string catalog = this.GetFilterValue(stmt, "CatalogName", par);
				DataConnection conn = (DataConnection)((MetadataDataAccess2)con).GetConnection();
				schemas = conn.GetSchemas(catalog);
			}
			catch (Exception q)
			{
				throw new LogException(this.SystemName, StringUtil.qD(q), q);
			}
			RecordList<IValueNode> data = new RecordList<IValueNode>();
			// A null schema array gives an empty result.
			if (schemas != null)
			{
				foreach (SchemaInfo schema in schemas)
				{
					ValueList row = new ValueList(this.columns.Length);
					row.y(this.columns.Length);
					row.Ow(SchemasTable.CatalogNameIndex, schema.GetCatalogName());
					row.Ow(SchemasTable.SchemaNameIndex, schema.GetSchemaName());
					this.WriteExtraInfo(row, schema);
					IValueNode irow = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
					data.Add(irow);
				}
			}
			return data;
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;
	}
}
