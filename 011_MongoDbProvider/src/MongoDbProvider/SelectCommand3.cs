/*
 * Prepares and runs a SELECT-style command against the data access chain. ApplyRewrites normalizes
 * the parsed statement, can expand asterisk columns, and folds a constant WHERE clause.
 * InitializeStatement enriches the columns with schema details from the first SchemaColumnReader
 * in the chain. ExecuteUnderlying runs the query and reuses the existing statement while the query
 * text is unchanged. WrapResultSet registers the final result with the context's state tracker.
 */
using System;
using EvdeFen.Sql;
using EvdeFen;


namespace MongoDbProvider
{
	class SelectCommand3 : SelectCommandBase
	{

		
		
		protected internal override void  InitializeStatement()
		{
			base.InitializeStatement();
			if (!Context.IsPassthroughEnabled())
			{
                // Column rewriting runs only when the parser holds at least one of these statement
                // kinds.
                if (!(Parser.GetSelect() == null && Parser.GetInsert() == null && Parser.GetUpdate() == null && Parser.GetDelete() == null && Parser.GetUpsert() == null && Parser.GetGetDeleted() == null))
                {
					ModificationChecker columnVisitor = new ModificationChecker(Context);
					columnVisitor.Modify(Parser);
					EvdeFen.Sql.IDataAccess access = GetDataAccess();
					EvdeFen.Sql.ColumnInfo[] cis = null;
					// The loop follows GetNext and stops at the first SchemaColumnReader. Any
					// failure while reading its columns is swallowed, which leaves cis null for
					// ColumnModifier.
					while(access != null)
                    {
                        if (((object)access) is SchemaColumnReader)
                        {
                            try
                            {
                                SchemaColumnReader md = new SchemaColumnReader(Context, null);
                                EvdeFen.Sql.SqlTable table = Parser.GetStatement().GetTable();
                                if (table != null)
                                {
                                    cis = md.GetColumns(table.GetCatalog(),
                                        table.GetSchema(), table.GetName());
                                }
                            }
                            catch (System.Exception)
                            {
                                //skip
                            }
                            break;
                        }
                        access = access.GetNext();
                    }
					ColumnModifier enricher = new ColumnModifier(cis);
					enricher.Modify(Parser);
				}
			}
		}
		
		protected internal override EvdeFen.Sql.IResultSet WrapResultSet(EvdeFen.Sql.IResultSet def)
		{
			def = base.WrapResultSet(def);
            ResultSetState log = Context.GetStateTracker();
            // The tracker receives the result after the base class has wrapped it.
            log.Initialize(ResolvedTable, Parser, def);
			return def;
		}
		
		protected internal override EvdeFen.Sql.IResultSet ExecuteUnderlying()
		{
			int fetchSize = GetMode();
			EvdeFen.Sql.IDataAccess resource = GetDataAccess();
			// Reuse needs an existing statement, a PreparedResult and identical original query
			// text. Otherwise a new statement is created and kept in Statement for the next call.
			if (this.Statement != null && PreparedResult != null 
                && StringUtil.eq(this.Statement.GetQuery().GetQuery().GetOriginal(), Parser.GetOriginal()))
			{
				return resource.ExecuteQuery(this.Statement, Parameters, fetchSize);
			}
			else
			{
				SQLQuery qr = new SQLQuery(Parser, GetVariant(), (string)null, (string)null);
				this.Statement = resource.CreateStatement(qr);
				return resource.ExecuteQuery(this.Statement, Parameters, fetchSize);
			}
		}
		
		public override bool ApplyRewrites()
		{
			bool changed = false;
			if (Parser.GetSelect() != null)
			{
				EvdeFen.Sql.SqlUtilities.CheckQuerySemantic(Parser.GetSelect());
			}
			// The previous statement object is kept so the method can later detect whether
			// normalization or any rewrite replaced it.
			EvdeFen.Sql.SqlStatement previous = Parser.GetStatement();
			NormalizeParser(Parser);
			// Asterisk expansion applies only outside passthrough, when ExpandAsteriskColumn is on
			// and the resolved table has a name. Equals decides whether the expansion changed
			// anything.
			if (!Context.IsPassthroughEnabled() && Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.ExpandAsteriskColumn, false) && ResolvedTable != null && !StringUtil.IsEmpty(ResolvedTable.GetName()))
			{
				EvdeFen.Sql.SqlParser replacer = SelectExpander.n(Parser, this);
				//if not identical, then
				if (!replacer.Equals(Parser))
				{
					changed = true;
					ReplaceParser(replacer);
				}
			}
			if (Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.AllowEvaluateCriteria, true))
			{
                // A criteria that evaluates to boolean false sets Mode to 2. One equal to true is
                // dropped by rebuilding the SELECT without a criteria and re-parsing it.
                if (Parser.GetSelect() != null && Parser.GetSelect().GetCriteria() != null && Parser.GetSelect().GetCriteria().IsEvaluatable())
				{
					EvdeFen.Sql.SqlValue evaluated = Parser.GetSelect().GetCriteria().Evaluate();
					if (evaluated.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN && !evaluated.GetValueAsBool(true))
					{
						Mode = 2;
					}
					else if (evaluated.Equals((object)true))
					{
						EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
						builder.SetStatement(Parser.GetSelect());
						builder.SetCriteria(null);
						ReplaceParser(EvdeFen.Sql.SqlParser.Parse(builder.Build()));
						changed = true;
					}
				}
			}
			// Any replacement of the statement object triggers FormatDates.
			if (previous != Parser.GetStatement())
			{
                changed = true;
				FormatDates();
			}
			// The non-short-circuit | makes base.ApplyRewrites run even when this class already
			// changed something.
			changed = changed | base.ApplyRewrites();
			return changed;
		}
	}
}
