/*
 * Provides the sys_catalogs system table: one fixed CatalogName column followed by configured
 * extra columns, with one row per catalog read from the MongoDB connection. Each row holds the
 * catalog name at ordinal 0, and the configured columns are filled from that catalog's extra info.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// The sys_catalogs system table.
	/// </summary>
	internal sealed class SysCatalogsTable : SysTableBase
	{
		public static readonly int CatalogNameOrdinal = 0;

		public SysCatalogsTable(): base("sys_catalogs")
		{
			// One fixed column comes before the configured ones, and InitializeColumns places
			// those starting at this offset.
			columnOffset = 1;
            configColumns = ReadConfigColumns(DbOptions.CustomizedSysCatalogs);

			columns = new ColumnInfo[columnOffset + configColumns.Length];
			columns[CatalogNameOrdinal] = CreateVarcharColumn(CatalogNameOrdinal, "CatalogName", 255);

			InitializeColumns();
		}

		public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters)
		{
			CatalogInfo[] cats;
			try
			{
				// The casts sit inside the try, so a data access of another type is reported as a
				// ResolverException naming this table, just like a read failure.
				cats = ((MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection()).ReadCatalogs();
			}
			catch(Exception e)
			{
				throw new ResolverException(tableName, StringUtil.GetExceptionMessage(e), e);
			}

			ItemList<ResultRow> results = new ItemList<ResultRow>();
			// A null catalog array gives an empty row list.
			if (cats != null)
			{
				CatalogInfo[] x = cats;
				int j = 0;
				while (j < x.Length)
				{
					ResultRow id;
					CatalogInfo cat = x[j];
					RowValues v = new RowValues(columns.Length);
                    v.SetSize(columns.Length);
					v.Set(CatalogNameOrdinal, cat.GetCatalogName());
					SetExtraInfoValues(v, cat);
					
					id = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, v, null)), true);
					results.Add(id);
					j++;
				}
			}
			return results;
		}
	}
}
