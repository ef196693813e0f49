using System;


using EvdeFen.Sql;


namespace RedshiftProvider
{
	internal class QueryCommand : CommandBase
	{
		protected internal override void PrepareQuery()
		{
			base.PrepareQuery();
			if (Connection.IsQueryPassthrough() == false)
			{
				if (Parser.GetSelect() != null || 
				Parser.GetInsert() != null || 
				Parser.GetUpdate() != null ||
				Parser.GetDelete() != null ||
				Parser.GetUpsert() != null ||
				Parser.GetGetDeleted() != null)
 				{
					new GetterDirect(Connection).Modify(Parser);
					IDataAccess conn = Connection.GetDataAccess();
					EvdeFen.Sql.ColumnInfo[] ict = null;
					// The data access chain is walked up to the first ResourceLoader; a failure to
					// read columns leaves them null.
					while (conn != null)
					{
						if (conn is ResourceLoader)
						{
							try
							{
								ResourceLoader con = new ResourceLoader(Connection, null);
								SqlTable table = Parser.GetStatement().GetTable();
								if (table != null)
								{
									ict = con.GetColumns(table.GetCatalog(),
									table.GetSchema(),
									table.GetName());
								}
							}
							catch (Exception e)
							{

							}
							break;
						}
						conn = conn.GetNext();
					}
					new Setter(ict).Modify(Parser);
				}
			}
		}

		protected internal override IResultSet ApplyResultSetHooks(IResultSet rslt)
		{
			rslt = base.ApplyResultSetHooks(rslt);
			
			SessionCache cm = Connection.GetSessionCache();
			// Each result set is stored in the session cache under the table and the parser.
			cm.Put(Table, Parser, rslt);
			
			return rslt;
		}

		protected internal override IResultSet OpenResultSet()
		{
			int qm = GetBehavior();
			IDataAccess con = Connection.GetDataAccess();

			IResultSet rs;
			
			//cache the original query
			//we need to do this because the parser squishes the original query
			//and in some cases we must pass the exact original query back to the source
			if (CachedQuery != null && CachedQuery.GetQuery().GetOriginal() == Parser.GetOriginal()){
				rs = con.ExecuteQuery(CachedQuery, Parameters, qm);
			}else{
				SQLQuery sq = new SQLQuery(Parser, GetCommandType(), null, null);
				rs = con.ExecuteQuery(sq, Parameters, qm);
			}
			
			return rs;
		}

		public override bool ExecuteQueryPlan()
		{
			bool updated = false;
			if (Parser.GetSelect() != null)
				SqlUtilities.CheckQuerySemantic(Parser.GetSelect());
			SqlStatement stmt = Parser.GetStatement();
			BindStatement(Parser);
			//before we did any other update, lets see if there
			//are some asterisks we can expand

            if (Connection.IsQueryPassthrough() == false
            && Connection.GetOptionBool(DbOptions.ExpandAsteriskColumn, false) //by default, set false
            && Table != null 
            && !StringHelper.IsNullOrEmpty(Table.GetName()))
            {
                SqlParser expasw = AsteriskExpander.Expand(Parser, this);
                if (!expasw.Equals(Parser))
                {
                    updated = true;
                    ReplaceParser(expasw);
                }
            }
            //before any other updates, lets see if we can evaluate the criteria!
            if (Connection.GetOptionBool(DbOptions.AllowEvaluateCriteria, true)
    	&& Parser.GetSelect() != null 
        && Parser.GetSelect().GetCriteria() != null 
        && Parser.GetSelect().GetCriteria().IsEvaluatable())
	    {
		    SqlValue value = Parser.GetSelect().GetCriteria().Evaluate();
		    // A criteria that is always false sets query mode 2; one that is always true is
		    // dropped from the select.
		    if (value.GetValueType() == SqlValueType.BOOLEAN && !value.GetValueAsBool(true))
		    {
			    QueryMode = 2;
		    }
		    else if (value.Equals(true))
		    {
			    //remove the selectStatement.

			    SqlBuilder builder = SqlBuilder.CreateBuilder();
			    builder.SetStatement(Parser.GetSelect());
			    builder.SetCriteria(null);
			    ReplaceParser(SqlParser.Parse(builder.Build()));
			    updated =true;
		    }
	    }

            // A changed statement means expansion or criteria removal replaced the parser, so
            // identifiers need their aliases again.
            if (stmt != Parser.GetStatement())
            {
                //if the statement changed, replace identifiers such as tableName
                //and columnNames with their aliases if one is present
                ReplaceIdentifiers();
                updated = true;
            }
            
            // A non-short-circuit or, so the base plan always runs even after an update.
            bool success = updated | base.ExecuteQueryPlan();

            return success;
		}
	}
}
