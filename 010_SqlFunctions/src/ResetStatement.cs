/*
 * Runs a parsed reset statement by refreshing metadata caches and, for the CREDENTIALS option,
 * resetting each OAuthRetryDataAccess in the data-access chain. It then returns a result set with
 * a zero limit.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ResetStatement : DataQueryBase
	{
		protected internal override IResultSet ReadResult()
		{
			SqlResetStatement reset = parser.GetReset();
			// With UseNewMetadataCache on, only the root info is reloaded, and the schema-cache
			// and cachemetadata steps below are skipped.
			if (host.GetBoolProperty("UseNewMetadataCache", false))
			{
				ISchemaListener cache = ((DataConnection)host).GetMetadataCacheWriter();
				cache.LoadRootInfo();
			}
			else
			{
				if (reset.GetResetSchemaCache())
				{
					CachingDataAccess2.ResetCache();
					SchemaMetadataProvider.ResetSessions();
				}
				if (context.GetBoolProperty("cachemetadata", false))
				{
					CachingDataAccess table__cache = new CachingDataAccess(context, null);
					table__cache.DropMetaTables();
				}
			}
			if (StringUtil.sx(reset.GetResetOption(), "CREDENTIALS"))
			{
				IDataAccess db = GetDataAccess();
				// Follows the whole chain through GetNext, so every OAuthRetryDataAccess link is
				// reset. A failure is logged, and the walk continues with the next link.
				while (db != null)
				{
					if (db is OAuthRetryDataAccess)
					{
						try
						{
							((OAuthRetryDataAccess)db).b(); // ResetOAuth()
						}
						catch (Exception ex)
						{
							DataConnection mt = context;
							string str = "Parameter: {0}";
							object[] objArray = new object[] { "ResetOAuth failed. Error:" + StringUtil.qD(ex) };
							mt.WriteLog(LogMessages.Format(str, objArray), 2, "EXEC", "Orignl");
						}
					}
					db = db.GetNext();
				}
			}
			IResultSet result = new ResultSetChain(context, null).WithLimit(0).GetResultSet();
			return result;
		}
		
		public ResetStatement()
		{
		}
	}
}
