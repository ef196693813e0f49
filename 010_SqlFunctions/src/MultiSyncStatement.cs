/*
 * Runs the change blocks parsed from an XML statement and returns a result that carries the total
 * rows affected. A block with one change is turned into SQL with the dialect's builder and run at
 * once through DoStatement. A block with several changes is checked in full and then added to a
 * batch manager, which is created once from the first batched statement and shared by all later
 * blocks. Each block's failure is collected under its number instead of stopping the loop. All
 * failures are thrown together as one exception after every block has run.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MultiSyncStatement : DataQueryBase
	{
		protected internal override void PrepareExecution()
		{
		}

		protected internal override IResultSet WrapResult(IResultSet rs)
		{
			IResultSet resultSet = rs;
			return resultSet;
		}

		protected internal override IResultSet ReadResult()
		{
			// Created from the first multi-change block's first statement and reused for all later
			// blocks.
			IBatchOperationMgr batchedStmt = null;
			SqlXmlStatement xmlStmt = this.parser.GetXml();
			ChangeSetParser updategram = new ChangeSetParser(xmlStmt.GetXmlString());
			StringBuilder errors = new StringBuilder();
			// One-based block number used in error messages.
			int n = 1;
			ChangeBlock[] syncGrams = updategram.GetResults();
			// More than one block is refused only when IsMultipleSynchsAllowed returns false, and
			// it returns true when the property is not set.
			if ((syncGrams.Length > 1) && !IsMultipleSynchsAllowed())
			{
				throw ErrorFactory.o("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new Object[0]);
			}
			int rowAffects = 0;
			DataValueConverter timeUtil = context.GetResultTypeMap();
			foreach (ChangeBlock syncGram in syncGrams)
			{
                try
                {
                    if (syncGram.GetChangeCount() == 1)
                    {
                        ChangeStatement template = syncGram.GetChange(0);
                        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(GetContext().GetDialect());
                        string sBefore = template.BuildSql(sqlBuilder);
                        RecordList<ColumnBinding> ps = template.parameters;
                        // parameters is the inherited collection, cleared and refilled for each
                        // change. Each value is converted from its string form using the type code
                        // of its column type.
                        parameters.Clear();
                        ItemEnumerator<ColumnBinding> items = ps.CreateEnumerator();
                        try
                        {
                            while (items.MoveNext())
                            {
                                ColumnBinding p = items.Current;
                                int type = SqlSchemaHelper.GetDataTypeCode(p.ColumnType);
                                object v = timeUtil.ConvertString(p.ColumnValue, type, 0);
                                parameters.Add(new QueryParameter(p.ColumnName, v));
                            }
                        }
                        finally
                        {
                            if (items != null)
                                ((IDisposable)items).Dispose();
                        }
                        IResultSet rsBefore = null;
                        try
                        {
                            rsBefore = DoStatement(sBefore, parameters);
                            // Only positive counts are added, so a zero or negative rows-affected
                            // value leaves the total unchanged.
                            if (rsBefore.GetRowsAffected() > 0)
                                rowAffects += rsBefore.GetRowsAffected();
                        }
                        finally
                        {
                            if (rsBefore != null)
                                rsBefore.Close();
                        }
                    }
                    else
                    {
                        // Every change is parsed and converted first, so a block is added to the
                        // batch only when all of its changes succeed.
                        for (int ti = 0; ti < syncGram.GetChangeCount(); ti++)
                        {
                            // The parse result is thrown away. This pass only makes a bad change
                            // throw before any change of the block reaches the batch.
                            SqlParser.Parse(syncGram.GetChange(ti).ToSql());
                            ItemEnumerator<ColumnBinding> check = syncGram.GetChange(ti).parameters.CreateEnumerator();
                            try
                            {
                                while (check.MoveNext())
                                    timeUtil.ConvertString(check.Current.ColumnValue, SqlSchemaHelper.GetDataTypeCode(check.Current.ColumnType), 0);
                            }
                            finally
                            {
                                if (check != null)
                                    ((IDisposable)check).Dispose();
                            }
                        }

                        for (int ti = 0; ti < syncGram.GetChangeCount(); ti++)
                        {
                            string s = syncGram.GetChange(ti).ToSql();
                            SqlParser parser = SqlParser.Parse(s);
                            if (batchedStmt == null)
                            {
                                batchedStmt = context.CreateBatchOperationManager(parser.GetStatement());
                            }
                            RecordList<ColumnBinding> ps = syncGram.GetChange(ti).parameters;
                            parameters.Clear();
                            ItemEnumerator<ColumnBinding> items = ps.CreateEnumerator();
                            try
                            {
                                while (items.MoveNext())
                                {
                                    ColumnBinding p = items.Current;
                                    int type = SqlSchemaHelper.GetDataTypeCode(p.ColumnType);
                                    object v = timeUtil.ConvertString(p.ColumnValue, type, 0);
                                    parameters.Add(new QueryParameter(p.ColumnName, v));
                                }
                            }
                            finally
                            {
                                if (items != null)
                                    ((IDisposable)items).Dispose();
                            }
                            // Each change is added with its own parser and the shared parameters
                            // collection, just refilled for it.
                            batchedStmt.AddBatch(parser, parameters);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (errors.Length > 0) errors.Append(Environment.NewLine);
                    errors.Append("Sync[")
                            .Append(n)
                            .Append("]: ")
                            .Append(StringUtil.qD(ex));
                }

				// The batch runs after every block whenever a manager exists, including after
				// single-change blocks and blocks that failed. Errors for batch items are reported
				// under the current block number n.
				if (batchedStmt != null) {
					int[] result = batchedStmt.ExecuteBatch();
					if (result != null) {
						for (int i = 0; i < result.Length; i++) {
							Exception e = batchedStmt.GetBatchError(i);
							if (e == null) {//success
								rowAffects+= result[i];
							} else {
								if (errors.Length > 0) errors.Append(Environment.NewLine);
								errors.Append("Sync[")
								        .Append(n)
								        .Append("]: ")
								        .Append(StringUtil.qD(e));
							}
						}
					}
				}
				
				n++;
			}

			// Thrown only after all blocks have run; rows already written by earlier blocks are
			// not undone here.
			if (errors.Length > 0)
			{
				throw ErrorFactory.o("ExecutionException", "Updategrams error: {0}", new Object[] { errors.ToString() });
			}

			// The total row count is passed as the limit of an otherwise empty result chain.
			IResultSet result2 = new ResultSetChain(context, null).WithLimit(rowAffects).GetResultSet();
			return result2;
		}
		
		private IResultSet DoStatement(string query, QueryParameterCollection parameters)
		{
			// Each single change runs as its own command, created by CommandFactory with the
			// shared context.
			DataQueryBase results = new CommandFactory().CreateCommand(context, 1, query);
			IResultSet result = results.ExecuteQuery2(parameters);
			return result;
		}		

		private bool IsMultipleSynchsAllowed()
		{
			// A missing or empty property means multiple blocks are allowed. Otherwise the answer
			// comes from StringUtil.su, with false as its second argument.
			string property = context.GetConnectionProperty( "enablemultiplesyncs");
			bool result = true;
			if (!(property == null || property.Length <= 0))
			{
				result = StringUtil.su(property, false);
			}
			return result;
		}
		
		public MultiSyncStatement()
		{
		}
	}
}
