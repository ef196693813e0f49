/*
 * Builds the sys_tables metadata table, with six fixed columns plus custom ones from the
 * CustomizedSysTables option. BuildRows reads catalog, schema and table-name values and a list of
 * table types from the query's criteria, and the connection applies them in QueryTableInfos. Each
 * returned table becomes a row whose IsUpdateable cell is computed by GetUpdateableText.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class TablesTable : SystemTable
	{
		public TablesTable() : base("sys_tables")
		{
			this.fixedColumnCount = 6;
			this.customColumns = this.LoadCustomColumns(DbOptions.CustomizedSysTables);
			this.columns = new ColumnInfo[this.fixedColumnCount + this.customColumns.Length];
			this.columns[TablesTable.CatalogNameIndex] = this.CreateNameColumn(TablesTable.CatalogNameIndex, "CatalogName", 255);
			this.columns[TablesTable.SchemaNameIndex] = this.CreateNameColumn(TablesTable.SchemaNameIndex, "SchemaName", 255);
			this.columns[TablesTable.TableNameIndex] = this.CreateNameColumn(TablesTable.TableNameIndex, "TableName", 512);
			this.columns[TablesTable.TableTypeIndex] = this.CreateNameColumn(TablesTable.TableTypeIndex, "TableType", 512);
			this.columns[TablesTable.RemarkIndex] = this.CreateNameColumn(TablesTable.RemarkIndex, "Description", 512);
			// IsUpdateable is a text column, so it holds the strings true or false.
			this.columns[TablesTable.IsUpdateableIndex] = this.CreateTextColumn(TablesTable.IsUpdateableIndex, "IsUpdateable");
			this.BindColumns();
		}

		public override RecordList<IValueNode> BuildRows(IDataAccess con, SqlQueryStatement stmt, QueryParameterCollection par)
		{
			DataConnection conn = (DataConnection)((MetadataDataAccess2)con).GetConnection();
			string catalog = this.GetFilterValue(stmt, "CatalogName", par);
			string schema = this.GetFilterValue(stmt, "SchemaName", par);
			string table = this.GetFilterValue(stmt, "TableName", par);
			// Table types use the multi-value lookup, so every listed type is passed on. Null
			// means no type restriction.
			string[] tabletypes = this.GetFilterValues(stmt, "TableType", par);
			ParseOptions2 xs = new ParseOptions2();
			// TrimValues follows the connection's ExpandCatalogSchemas option and StrictMode
			// follows the SortTables setting. Both default to true.
			xs.TrimValues = conn.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
			xs.AllowEmpty = false;
			xs.IgnoreCase = true;
			xs.StrictMode = ProviderSetup.OptionBuilder.GetConfigAsBoolean(DbOptions.SortTables, true);
			TableInfo[] tables;
			try
			{
				tables = conn.QueryTableInfos(catalog, schema, table, tabletypes, xs);
			}
			catch (Exception q)
			{
				// Connection failures are rewrapped with an empty source tag, keeping the original
				// as the inner exception.
				throw new LogException("", StringUtil.qD(q), q);
			}
			bool flag = tables == null;
			RecordList<IValueNode> result;
			if (flag)
			{
				result = new RecordList<IValueNode>();
			}
			else
			{
				RecordList<IValueNode> data = new RecordList<IValueNode>();
				foreach (TableInfo t in tables)
				{
					ValueList row = new ValueList(this.columns.Length);
					row.y(this.columns.Length);
					row.Ow(TablesTable.CatalogNameIndex, t.GetCatalogName());
					row.Ow(TablesTable.SchemaNameIndex, t.GetSchemaName());
					row.Ow(TablesTable.TableNameIndex, t.GetTableName());
					row.Ow(TablesTable.TableTypeIndex, t.GetTableType());
					row.Ow(TablesTable.RemarkIndex, t.GetRemark());
					// The table's own type is passed here, so the empty-type fallback inside
					// GetUpdateableText rereads that same value.
					row.Ow(TablesTable.IsUpdateableIndex, TablesTable.GetUpdateableText(t, t.GetTableType()));
					this.WriteExtraInfo(row, t);
					IValueNode irow = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
					data.Add(irow);
				}
				result = data;
			}
			return result;
		}

		private static string GetUpdateableText(TableInfo info, string ty)
		{
			// An empty type argument falls back to the table's own type.
			if (StringUtil.Xh(ty))
			{
				ty = info.GetTableType();
			}
			// The default is false when StringUtil.sx holds for VIEW and the type, and true
			// otherwise. StringUtil.su then combines that default with the table's IsUpdateable
			// extra info, and its result is written out as the text true or false.
			bool flag2 = StringUtil.sx("VIEW", ty);
			bool value;
			if (flag2)
			{
				value = false;
			}
			else
			{
				value = true;
			}
			return StringUtil.su(info.GetExtraInfo("IsUpdateable"), value) ? "true" : "false";
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int TableNameIndex = 2;

		public static readonly int TableTypeIndex = 3;

		public static readonly int RemarkIndex = 4;

		public static readonly int IsUpdateableIndex = 5;
	}
}
