/*
 * Maps a system table name to a new instance of the matching SysTableBase subclass. Names are
 * compared case-insensitively in a fixed order, and only the table name decides; the catalog and
 * schema arguments are not used. Every call builds a fresh object, and reuse is left to callers
 * such as MetadataDataAccess, which caches the result. An unknown name ends in a
 * ResolverException.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// This class builds an instance of the system table based on the table name.
	/// </summary>
	internal sealed class SysTableFactory
	{

		public SysTableBase CreateSysTable(string cat, string schem, string table)
		{
			bool flag = StringUtil.EqualsIgnoreCase("sys_catalogs", table);
			if (flag)
			{
				return new SysCatalogsTable();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_schemas", table);
			if (flag)
			{
				return new SchemaCatalogsSchema();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_tables", table);
			if (flag)
			{
				return new TablesSchema();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_procedures", table);
			if (flag)
			{
				return new ProceduresSchema();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_tablecolumns", table);
			if (flag)
			{
				return new ColumnsSchema();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_keycolumns", table);
			if (flag)
			{
				return new KeyColumnsSchema();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_foreignkeys", table);
			if (flag)
			{
				return new ForeignKeysSchema();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_procedureparameters", table);
			if (flag)
			{
				return new ProcedureParametersSchema();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_indexes", table);
			if (flag)
			{
				return new IndexesMetadata();
			}
			// Two names map to the same connection properties table.
			flag = StringUtil.EqualsIgnoreCase("sys_connection_properties", table) || StringUtil.EqualsIgnoreCase("sys_connection_props", table);
			if (flag)
			{
				return new ConnectionPropertiesMetadata();
			}
			// The mixed case does not matter, because the comparison ignores case.
			flag = StringUtil.EqualsIgnoreCase("sys_tableTypes", table);
			if (flag)
			{
				return new TableTypesMetadata();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_sqlinfo", table);
			if (flag)
			{
				return new SqlInfoMetadata();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_querystats", table);
			if (flag)
			{
				return new QueryStatsMetadata();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_syncstatus", table);
			if (flag)
			{
				return new SyncStatusMetadata();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_identity", table);
			if (flag)
			{
				return new IdentityTable();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_options", table);
			if (flag)
			{
				return new OptionsTable();
			}
			flag = StringUtil.EqualsIgnoreCase("sys_information", table);
			if (flag)
			{
				return new InformationTable();
			}
			string cat2 = "";
			string message = "The table [{0}] does not exist.";
			object[] messageArgs = new object[1] { table };
			// An unknown name throws with an empty first argument and a message naming the
			// requested table, so no object is ever returned for it.
			throw new ResolverException(cat2, MessageFormatter.Format(message, messageArgs));
		}
	}



}
