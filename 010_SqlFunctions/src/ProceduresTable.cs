/*
 * Builds the sys_procedures metadata table from the connection's procedure list. It has five fixed
 * columns and no custom ones. BuildRows takes catalog, schema and procedure-name values from the
 * query's criteria and passes them to the connection. A ProcedureType value is applied here, row
 * by row.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ProceduresTable : SystemTable
	{
		public ProceduresTable() : base("sys_procedures")
		{
			this.fixedColumnCount = 5;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[this.fixedColumnCount + this.customColumns.Length];
			this.columns[ProceduresTable.CatalogNameIndex] = this.CreateNameColumn(ProceduresTable.CatalogNameIndex, "CatalogName", 255);
			this.columns[ProceduresTable.SchemaNameIndex] = this.CreateNameColumn(ProceduresTable.SchemaNameIndex, "SchemaName", 255);
			this.columns[ProceduresTable.ProcedureNameIndex] = this.CreateNameColumn(ProceduresTable.ProcedureNameIndex, "ProcedureName", 255);
			// Positions come from the static index fields so that the constructor and BuildRows
			// agree. The Description column sits at index 3 under RemarkIndex.
			this.columns[ProceduresTable.RemarkIndex] = this.CreateNameColumn(ProceduresTable.RemarkIndex, "Description", 512);
			this.columns[ProceduresTable.ProcedureTypeIndex] = this.CreateNameColumn(ProceduresTable.ProcedureTypeIndex, "ProcedureType", 512);
			this.BindColumns();
		}

		public override RecordList<IValueNode> BuildRows(IDataAccess con, SqlQueryStatement stmt, QueryParameterCollection par)
		{
			DataConnection conn = (DataConnection)((MetadataDataAccess2)con).GetConnection();
			// Each filter is null when the criteria hold no value for that column, which leaves
			// that restriction off.
			string catalog = this.GetFilterValue(stmt, "CatalogName", par);
			string schema = this.GetFilterValue(stmt, "SchemaName", par);
			string spName = this.GetFilterValue(stmt, "ProcedureName", par);
			string spTypeRestriction = this.GetFilterValue(stmt, "ProcedureType", par);
			FormatOptions xs = new FormatOptions();
			xs.UseInvariant = false;
			xs.PadValues = false;
			xs.Abbreviate = true;
			// Uppercase follows the SortProcedures option and defaults to true when the option is
			// unset.
			xs.Uppercase = ProviderSetup.OptionBuilder.GetConfigAsBoolean(DbOptions.SortProcedures, true);
			SpInfo[] pis;
			try
			{
				pis = conn.QueryProcedureInfos(catalog, schema, spName, xs);
			}
			catch (Exception q)
			{
				// Connection failures are rewrapped with an empty source tag, keeping the original
				// as the inner exception.
				throw new LogException("", StringUtil.qD(q), q);
			}
			bool flag = pis == null;
			RecordList<IValueNode> result;
			if (flag)
			{
				result = new RecordList<IValueNode>();
			}
			else
			{
				RecordList<IValueNode> data = new RecordList<IValueNode>();
				foreach (SpInfo sp in pis)
				{
					ValueList row = new ValueList(this.columns.Length);
					row.y(this.columns.Length);
					// With a type filter present, a procedure is skipped unless StringUtil.sx
					// holds for the filter value and the procedure's type. Without a filter, every
					// returned procedure becomes a row.
					if (spTypeRestriction != null && !StringUtil.sx(spTypeRestriction, sp.GetProcedureType()))
					{
						continue;
					}
					row.Ow(ProceduresTable.CatalogNameIndex, sp.GetCatalogName());
					row.Ow(ProceduresTable.SchemaNameIndex, sp.GetSchemaName());
					row.Ow(ProceduresTable.ProcedureNameIndex, sp.GetProcedureName());
					row.Ow(ProceduresTable.RemarkIndex, sp.GetDescription());
					row.Ow(ProceduresTable.ProcedureTypeIndex, sp.GetProcedureType());
					this.WriteExtraInfo(row, sp);
					IValueNode irow = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
					data.Add(irow);
				}
				result = data;
			}
			return result;
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int ProcedureNameIndex = 2;

		public static readonly int RemarkIndex = 3;

		public static readonly int ProcedureTypeIndex = 4;
	}
}
