/*
 * Exposes the catalog list as the sys_catalogs metadata table. The layout is one fixed CatalogName
 * column followed by any custom columns read from the CustomizedSysCatalogs option. BuildRows
 * emits one row per catalog the connection reports and does not read the query's criteria.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class CatalogsTable : SystemTable
	{
		public CatalogsTable() : base("sys_catalogs")
		{
			this.fixedColumnCount = 1;
			this.customColumns = this.LoadCustomColumns(DbOptions.CustomizedSysCatalogs);
			// The array holds the fixed count plus the custom count. With two configured custom
			// columns it has three slots, and BindColumns fills slots 1 and 2 after slot 0 is set
			// below.
			this.columns = new ColumnInfo[this.fixedColumnCount + this.customColumns.Length];
			this.columns[CatalogsTable.CatalogNameIndex] = this.CreateNameColumn(CatalogsTable.CatalogNameIndex, "CatalogName", 255);
			this.BindColumns();
		}

		public override RecordList<IValueNode> BuildRows(IDataAccess con, SqlQueryStatement stmt, QueryParameterCollection par)
		{
			CatalogInfo[] catalogs;
			try
			{
				DataConnection conn = (DataConnection)((MetadataDataAccess2)con).GetConnection();
				catalogs = conn.GetCatalogs();
			}
			catch (Exception q)
			{
				// Any failure while fetching catalogs is rethrown as a LogException tagged with
				// this table's name, with the original kept as the inner exception.
				throw new LogException(this.SystemName, StringUtil.qD(q), q);
			}
			RecordList<IValueNode> data = new RecordList<IValueNode>();
			// A null catalog array yields an empty row list rather than an error.
			if (catalogs != null)
			{
				foreach (CatalogInfo catalog in catalogs)
				{
					ValueList row = new ValueList(this.columns.Length);
					row.y(this.columns.Length);
					row.Ow(CatalogsTable.CatalogNameIndex, catalog.GetCatalogName());
					this.WriteExtraInfo(row, catalog);
					IValueNode irow = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
					data.Add(irow);
				}
			}
			return data;
		}

		public static readonly int CatalogNameIndex = 0;
	}
}
