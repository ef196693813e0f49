/*
 * Prepares SELECT-family queries before they run. ApplyRewrites runs the base rewrites and then,
 * unless the session is pass-through, applies UpdateGuard, collects column metadata for the source
 * tables and hands that cache to PseudoColumnModifier. ApplyQueryRewrites checks semantics,
 * normalizes, can expand asterisk columns and fold constant criteria, and reports whether the
 * parser changed. OpenBaseResultSet either reuses the stored statement or creates a new one from
 * the current parser.
 */
using System;

namespace SqlFunctions
{
using DbOptions = EvdeFen.Sql.DbOptions;

internal class SelectQueryRewriter : CachedQueryExecutor
{
	internal static byte[] SharedBuffer;

	/// <summary>
	/// Analyzes the query and the schema, specifying missing and resolvable
	/// columns that will be modified.
	/// </summary>
	protected internal override void ApplyRewrites()
	{
		base.ApplyRewrites();

		if(!sessionOptions.IsPassThrough())
		{
			if(parser.GetSelect() != null || parser.GetInsert() != null || parser.GetUpdate() != null || parser.GetDelete() != null || parser.GetUpsert() != null || parser.GetGetDeleted() != null)
			{
				(new UpdateGuard(host)).Modify(parser);

				EvdeFen.Sql.IDataAccess access = this.GetDataAccess();
				TypedHashtable<string, ColumnInfoCollection> cache = new TypedHashtable<string, ColumnInfoCollection>();

				// Walks the access chain through GetNext and stops at the first
				// MetadataDataAccess; if there is none, the cache stays empty and the modifier
				// still runs.
				while(access != null)
				{
					if(access is MetadataDataAccess)
					{
						try
						{
							MetadataDataAccess dat = new MetadataDataAccess(host, null);

							// all source tables are included in the query, so we can simply
							// query the metadata using the source tables

							EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = EvdeFen.Sql.SqlUtilities.GetSourceTables(this.parser.GetStatement());
							if(tables != null)
							{
								foreach(EvdeFen.Sql.SqlTable tt in tables)
								{
									EvdeFen.Sql.ColumnInfo[] columns = dat.GetColumns(tt.GetCatalog(), tt.GetSchema(), tt.GetName());

									// Entries are keyed by the bare table name, without catalog or
									// schema, and tables with no returned columns are left out.
									if(columns != null)
										cache.Put(tt.GetName(), new ColumnInfoCollection(columns));
								}
							}
						}
						catch
						{
							// do nothing
						}

						break;
					}

					access = access.GetNext();
				}

				new PseudoColumnModifier(host, cache).Modify(parser);
			}
		}
	}

	protected internal override EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet data)
	{
		data = base.WrapResult(data);

		QueryResultState ctl = host.GetSqlDialect();
		ctl.SetSources(tableInfo, parser, data);

		return data;
	}

	protected internal override EvdeFen.Sql.IResultSet OpenBaseResultSet()
	{

		// The mode is passed as the row-count argument of ExecuteQuery; ApplyQueryRewrites sets it
		// to 2 when the criteria are always false.
		int count = this.GetMode();
		EvdeFen.Sql.IDataAccess access = this.GetDataAccess();

		// CHECK FOR ACCESS CACHE FIRST
		if(statement != null && preparedResult != null && StringUtil.AreEqual(statement.GetQuery().GetQuery().GetOriginal(), parser.GetOriginal()))
		{
			return access.ExecuteQuery(statement, parameters, count);
		}
		else
		{
			EvdeFen.Sql.SQLQuery _sql = new EvdeFen.Sql.SQLQuery(this.parser, this.GetFetchSize(), null, null);

			statement = access.CreateStatement(_sql);
			return access.ExecuteQuery(statement, parameters, count);
		}
	}

	public override bool ApplyQueryRewrites()
	{
		bool flag = false;

		if(parser.GetSelect() != null)
		{
			// CHECK SEMANTICS OF QUERY:
			//    THESE WILL THROW EXCEPTIONS OR WARNING MESSAGES
			EvdeFen.Sql.SqlUtilities.CheckQuerySemantic(parser.GetSelect());
		}

		EvdeFen.Sql.SqlStatement stmt = parser.GetStatement();

		this.Normalize(parser);

		// EXPAND '*' COLUMNS
		if(!sessionOptions.IsPassThrough()
			&& host.GetBoolOption(DbOptions.ExpandAsteriskColumn, false)
			&& tableInfo != null && !StringUtil.IsNullOrEmpty(tableInfo.GetName()))
		{
			EvdeFen.Sql.SqlParser expanded = QueryCompiler.ExpandAsterisk(parser, this);

			if(!expanded.Equals(parser))
			{
				flag = true;
				this.ReplaceParser(expanded);
			}
		}

		// CONDITION EXPRESSION EVALUATION
		if(host.GetBoolOption(DbOptions.AllowEvaluateCriteria, true)
			&& parser.GetSelect() != null && parser.GetSelect().GetCriteria() != null && parser.GetSelect().GetCriteria().IsEvaluatable())
		{
			EvdeFen.Sql.SqlValue val = parser.GetSelect().GetCriteria().Evaluate();

			if(val.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN && !val.GetValueAsBool(true))
			{
				// NO ROWS: THE CONDITION EXPRESSION IS ALWAYS FALSE

				mode = 2;

			}
			else if(val.Equals(true))
			{
				// CONDITION IS TRUE
				// WE CAN TAKE THE COMPLETE TABLE RESULT

				EvdeFen.Sql.SqlBuilder build = EvdeFen.Sql.SqlBuilder.CreateBuilder();

				build.SetStatement(parser.GetSelect());
				build.SetCriteria(null);

				this.ReplaceParser(EvdeFen.Sql.SqlParser.Parse(build.Build()));

				flag = true;
			}


		}

		// CHECK IF STATEMENT IS CHANGED
		if(stmt != parser.GetStatement())
		{
			flag = true;
			// CHANGED
			this.BindParameters();
		}

		// Base rewrites always run, even when this level already changed the query.
		flag |= base.ApplyQueryRewrites();

		return flag;
	}

	public override bool UsesNormalization()
	{
		bool supportNoTableQuery = host.GetBoolOption(DbOptions.SupportNoTableQuery, false);

		// Outside pass-through, a SELECT with an empty table name does not use normalization
		// unless SupportNoTableQuery is set.
		if(!sessionOptions.IsPassThrough()
			&& !supportNoTableQuery
			&& parser.GetSelect() != null && parser.GetSelect().GetTableName().Equals(""))
		{
			return false;
		}

		return true;
	}
}

}
