/*
 * Runs an INSERT statement against the connection's data source and returns a result that carries
 * only the affected-row count. ApplyRewrites binds parameters, rewrites the parse, optionally
 * rejects read-only target columns, and picks ResultMode for VALUES inserts. ReadResult then uses
 * ResultMode to choose a path: a single prepared statement, a bulk load through the query cache, a
 * batch manager, or one execution per row. INSERT ... SELECT statements keep mode 0. Around them,
 * a cached copy of the SELECT's source table is dropped, and the cache's result-info table is
 * cleared before execution. ResolveTable, ApplyRewrites and OnPrepared must run before ReadResult,
 * because they set tableInfo, ResultMode and ReuseBatchParameters.
 */
using System;
using System.IO;
using System.Data;
using EvdeFen.Sql;
namespace SqlFunctions
{
/// <summary>
/// Command for INSERT statements. It shares the parser, context, tableInfo and statement fields
/// with DataQueryBase, and the other paths read the table description that its methods resolve.
/// </summary>
internal class TableInsertCommand : DataQueryBase
{
    /// <summary>
    /// Execution path chosen by ResolveBatchMode: 0 is a single statement, 1 is a bulk load, 3 is a
    /// batch, and 2 (or any other value) is row by row.
    /// </summary>
    protected internal int ResultMode;
    /// <summary>
    /// Column metadata for tableInfo. GetColumnMetadata loads it on the first call and keeps it for
    /// the life of the command.
    /// </summary>
    protected internal EvdeFen.Sql.ColumnInfo[] ColumnMetadata;
    /// <summary>
    /// Set in ResolveTable from the optimization option. ExecuteBatchInsert reads it after each row
    /// has been queued.
    /// </summary>
    protected internal bool ReuseBatchParameters=false;
    public TableInsertCommand()
    {
        // Mode 0 stays in effect for INSERT ... SELECT and for passthrough queries, because
        // ApplyRewrites only changes it for other inserts.
        ResultMode=0;
    }
    public override void ResolveTable()
    {
        base.ResolveTable();
        // A null default means the option may be missing, and StringUtil.sb is then given null.
        string[] optimizations=base.context.GetStringArrayOption(EvdeFen.Sql.DbOptions.OptimizationEtc,null);
        // ReuseBatchParameters becomes true only when the optimization list passes the
        // StringUtil.sb check for "PreBuildBatchParameters". Otherwise it keeps its false default.
        bool skip=!StringUtil.sb(optimizations,"PreBuildBatchParameters");
        if(!skip)
        {
            ReuseBatchParameters=true;
        }
    }
    public override void Reset()
    {
        BulkRowsManager cache;
        EvdeFen.Sql.SqlTable source;
        // Cleanup applies only to INSERT ... SELECT with caching allowed, and only when the cache
        // actually holds the SELECT's source table.
        bool skip=!this.HasInsertSelect();
        if(!skip)
        {
            skip=!allowCaching;
            if(!skip)
            {
                cache=base.context.GetQueryCache();
                source=this.GetSelectSourceTable();
                skip=source==null || !cache.TableExists(source);
                if(!skip)
                {
                    cache.DropTable(source);
                }
            }
        }
        // The cached source table is dropped before the base reset runs.
        base.Reset();
    }
    protected internal override EvdeFen.Sql.IResultSet ReadResult()
    {
        EvdeFen.Sql.IResultSet result;
        // Modes 0, 1 and 3 are tested explicitly. Any other value, which from ResolveBatchMode can
        // only be 2, falls through to ExecuteRowByRow.
        bool other=!(ResultMode==0);
        if(!other)
        {
            result=IsCancelled();
        }
        else
        {
            other=!(ResultMode==1);
            if(!other)
            {
                result=ExecuteBulkInsert();
            }
            else
            {
                other=!(ResultMode==3);
                if(!other)
                {
                    result=ExecuteBatchInsert();
                }
                else
                {
                    result=this.ExecuteRowByRow();
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Single-statement path. It reuses an existing statement when one is prepared, or else builds
    /// one from the command text. It then drops any cached INSERT ... SELECT source table and
    /// evicts the target table's schema cache entry.
    /// </summary>
    protected internal EvdeFen.Sql.IResultSet IsCancelled()
    {
        EvdeFen.Sql.IDataAccess access;
        EvdeFen.Sql.IResultSet result;
        EvdeFen.Sql.SQLQuery query;
        BulkRowsManager cache;
        EvdeFen.Sql.SqlTable source;
        EvdeFen.Sql.IResultSet returned;
        // The command is rejected only when the "readonly" property is true and the query is not
        // passthrough. Passthrough queries skip the check.
        bool flag=!base.context.GetBoolProperty("readonly",false) || base.context.IsQueryPassthrough();
        if(!flag)
        {
            throw ErrorFactory.o("ExecuteException","The read-only data source supports only SELECT queries.",new object[0]);
        }
        access=GetDataAccess();
        try
        {
            // A new statement is built when either the statement or the prepared result is
            // missing. In that case tableInfo is resolved again first, so the table name matches
            // the current parse.
            flag=statement==null || preparedResult==null;
            if(!flag)
            {
                result=access.ExecuteQuery(statement,parameters,base.mode);
            }
            else
            {
                tableInfo=this.ResolveTableInfo();
                query=new EvdeFen.Sql.SQLQuery(base.parser,fetchSize,null,GetText());
                statement=access.CreateStatement(query);
                result=access.ExecuteQuery(statement,parameters,base.mode);
            }
        }
        finally
        {
            // This runs in finally so the cached source table is dropped even if execution throws.
            flag=!allowCaching || !this.HasInsertSelect();
            if(!flag)
            {
                cache=base.context.GetQueryCache();
                source=this.GetSelectSourceTable();
                flag=source==null || !cache.TableExists(source);
                if(!flag)
                {
                    cache.DropTable(source);
                }
            }
        }
        try
        {
            // If eviction throws, the result already obtained is closed, and any error from that
            // close is swallowed so that the original exception is the one rethrown.
            InvalidateCache();
            returned=result;
        }
        catch(Exception)
        {
            flag=result==null;
            if(!flag)
            {
                try
                {
                    result.Close();
                }
                catch(Exception)
                {
                }
            }
            throw;
        }
        return returned;
    }
    protected internal override void PrepareExecution()
    {
        // For INSERT ... SELECT, the result-info table in the query cache is emptied or created
        // before base preparation runs.
        bool skip=!this.HasInsertSelect();
        if(!skip)
        {
            ClearStateFlag();
        }
        base.PrepareExecution();
    }
    protected internal override void ApplyRewrites()
    {
        // Passthrough queries go to the source as written: no binding, no rewrites, no column
        // validation and no mode selection.
        bool flag=base.context.IsQueryPassthrough();
        if(!flag)
        {
            BindParameters();
            // tableInfo is resolved again only when a rewrite took place, because the target table
            // may have changed.
            flag=!this.ApplyQueryRewrites();
            if(!flag)
            {
                tableInfo=this.ResolveTableInfo();
            }
            flag=!base.context.GetBoolOption(EvdeFen.Sql.DbOptions.ValidateInsertColumns,false);
            if(!flag)
            {
                // This check runs only when the ValidateInsertColumns option is on. It uses the
                // lazily cached metadata, so later calls reuse the same column list.
                ValidateInsertColumns(base.parser.GetInsert(),GetColumnMetadata(this.GetMetadata()));
            }
            flag=this.HasInsertSelect();
            if(!flag)
            {
                // INSERT ... SELECT statements skip this step and keep ResultMode at 0.
                ResultMode=this.ResolveBatchMode(this.GetMetadata(),base.parser.GetStatement());
            }
        }
    }
    protected internal override void OnPrepared()
    {
        base.OnPrepared();
        // The permission check happens only on the first run and only when the parse holds an
        // INSERT. Later runs and non-insert parses pass through.
        bool flag=!isFirstRun || base.context.HasProviderPermission(OperationFlags.InsertFlag) || base.parser.GetInsert()==null;
        if(!flag)
        {
            string code="InsertStatement";
            string message="The provider does not allow the \"{0}\" operation.";
            object[] args=new object[1];
            args[0]="INSERT";
            throw ErrorFactory.o(code,message,args);
        }
        flag=base.context.IsQueryPassthrough();
        if(!flag)
        {
            // A non-passthrough INSERT ... SELECT is accepted only when IsBulkInsertMode holds.
            // Otherwise it fails here, before any execution.
            flag=!this.HasInsertSelect() || this.IsBulkInsertMode();
            if(!flag)
            {
                throw ErrorFactory.o("",ErrorFactory.W("Batch operations are not supported.",new object[0]),new object[0]);
            }
        }
    }
    /// <summary>
    /// Records the table and parser as sources on the dialect state, reads the affected count, and
    /// closes the original result even if reading the count fails. It returns a new result set that
    /// holds only that count.
    /// </summary>
    protected internal override EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet result)
    {
        result=base.WrapResult(result);
        QueryResultState state=base.context.GetSqlDialect();
        state.SetSources(tableInfo,base.parser,result);
        int affected;
        try
        {
            affected=result.GetRowsAffected();
        }
        finally
        {
            result.Close();
        }
        EvdeFen.Sql.IResultSet wrapped=new ResultSetChain(base.context,null).WithLimit(affected).GetResultSet();
        return wrapped;
    }
    public override bool ApplyQueryRewrites()
    {
        bool rewritten;
        // The parser is replaced only when UpdateGuard reports that it modified the parse. The
        // base rewrites run in every case, and their result is returned.
        bool skip=base.context.IsQueryPassthrough() || !new UpdateGuard(base.context).Modify(base.parser);
        if(!skip)
        {
            this.ReplaceParser(base.parser);
        }
        rewritten=base.ApplyQueryRewrites();
        return rewritten;
    }
    protected internal virtual bool HasInsertSelect()
    {
        bool hasSelect=base.parser!=null && base.parser.GetInsert()!=null && base.parser.GetInsert().GetSelect()!=null;
        return hasSelect;
    }
    protected internal virtual EvdeFen.Sql.SqlTable GetSelectSourceTable()
    {
        EvdeFen.Sql.SqlQueryStatement select;
        EvdeFen.Sql.SqlTable table;
        // Returns null when there is no parser, no INSERT, or no SELECT, which callers treat as
        // "nothing to drop".
        bool missing=base.parser==null || base.parser.GetInsert()==null || base.parser.GetInsert().GetSelect()==null;
        if(!missing)
        {
            select=base.parser.GetInsert().GetSelect();
            table=select.GetTable();
        }
        else
        {
            table=null;
        }
        return table;
    }
    protected internal virtual bool IsBulkInsertMode()
    {
        // True when the BatchOperationMode option passes the StringUtil.sx check against
        // "General", or when the bulk targets for this statement pass the StringUtil.sb check for
        // "BULK_INSERT".
        bool bulk=StringUtil.sx("General",base.context.GetStringDbOption(EvdeFen.Sql.DbOptions.BatchOperationMode))
            || StringUtil.sb(base.context.GetBulkOperationTargets(base.parser.GetStatement()),"BULK_INSERT");
        return bulk;
    }
    /// <summary>
    /// Builds an INSERT ... SELECT that copies the listed columns from the temp-table form of
    /// tableInfo into tableInfo itself. The same column list text is used on both sides, so each
    /// column is copied into the column of the same name.
    /// </summary>
    protected internal virtual string BuildInsertSelectSql(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.ColumnInfo[] columnInfos)
    {
        EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
        string columnList=builder.BuildColumns(columns);
        SqlTextBuilder sql=new SqlTextBuilder();
        sql.Ym("INSERT INTO ").Ym(builder.BuildTable(tableInfo)).Ym(" (").Ym(columnList).Ym(") ")
            .Ym("SELECT ").Ym(columnList).Ym(" FROM "+builder.BuildTable(EvdeFen.Sql.SqlUtilities.BuildTempTable(tableInfo)));
        string text=sql.ToString();
        return text;
    }
    /// <summary>
    /// Picks the execution path for an INSERT ... VALUES. A non-insert statement, or one with a
    /// single row, gives 0. With more rows, the BatchOperationMode check gives 3, the bulk check
    /// gives 1, and anything else gives 2.
    /// </summary>
    protected internal virtual int ResolveBatchMode(EvdeFen.Sql.IDataMetadata metadata, EvdeFen.Sql.SqlStatement sqlStatement)
    {
        EvdeFen.Sql.SqlInsertStatement insert;
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression[]> rows;
        int mode;
        bool flag=!(sqlStatement is EvdeFen.Sql.SqlInsertStatement);
        if(!flag)
        {
            insert=(EvdeFen.Sql.SqlInsertStatement)sqlStatement;
            rows=insert.GetValues();
            flag=rows.Size()>1;
            if(!flag)
            {
                mode=0;
            }
            else
            {
                flag=!StringUtil.sx("General",base.context.GetStringDbOption(EvdeFen.Sql.DbOptions.BatchOperationMode));
                if(!flag)
                {
                    mode=3;
                }
                else
                {
                    // The first term of IsBulkInsertMode is the same option check that already led
                    // to mode 3, so mode 1 is reached here only through the BULK_INSERT target
                    // check.
                    flag=!this.IsBulkInsertMode();
                    if(!flag)
                    {
                        mode=1;
                    }
                    else
                    {
                        mode=2;
                    }
                }
            }
        }
        else
        {
            mode=0;
        }
        return mode;
    }
    protected internal EvdeFen.Sql.ColumnInfo[] GetColumnMetadata(EvdeFen.Sql.IDataMetadata metadata)
    {
        EvdeFen.Sql.ColumnInfo[] columns;
        // After the first load, the metadata argument is ignored, so every later caller gets the
        // columns of the table that was resolved first.
        bool loaded=!(ColumnMetadata==null);
        if(!loaded)
        {
            ColumnMetadata=metadata.GetTableMetadata(tableInfo.GetCatalog(),tableInfo.GetSchema(),tableInfo.GetName());
        }
        columns=ColumnMetadata;
        return columns;
    }
    protected internal EvdeFen.Sql.IResultSet ExecuteParsedQuery(EvdeFen.Sql.SqlParser sqlParser, EvdeFen.Sql.QueryParameterCollection queryParameters)
    {
        EvdeFen.Sql.SqlStatement parsed=sqlParser.GetStatement();
        // The statement is turned back into SQL text and parsed again, so the text that gets
        // executed matches the rebuilt parse. It is then normalized.
        sqlParser=EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(parsed));
        this.Normalize(sqlParser);
        EvdeFen.Sql.IDataAccess access=GetDataAccess();
        EvdeFen.Sql.SQLQuery query=new EvdeFen.Sql.SQLQuery(sqlParser,GetFetchSize(),null,null);
        // This overwrites the shared statement field, so the single-statement path in IsCancelled
        // would see this statement on a later run.
        statement=access.CreateStatement(query);
        EvdeFen.Sql.IResultSet result=access.ExecuteQuery(statement,queryParameters,GetMode());
        return result;
    }
    protected internal void ClearStateFlag()
    {
        BulkRowsManager cache=base.context.GetQueryCache();
        // An existing result-info table is truncated instead of recreated, which keeps its
        // structure and removes its rows.
        bool missing=!cache.TableExists(BulkRowsManager.ResultInfoTable);
        if(!missing)
        {
            cache.TruncateTable(BulkRowsManager.ResultInfoTable);
        }
        else
        {
            cache.CreateResultsTable();
        }
    }
    /// <summary>
    /// Queues one parameterized INSERT per VALUES row on a batch manager, runs the batch once, and
    /// returns the sum of the per-entry counts.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteBatchInsert()
    {
        EvdeFen.Sql.IBatchOperationMgr batch=base.context.CreateBatchOperationManager(base.parser.GetStatement());
        EvdeFen.Sql.SqlInsertStatement insert=base.parser.GetInsert();
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns=insert.GetColumns();
        EvdeFen.Sql.ColumnInfo[] columnInfos=MatchColumns(columns,GetColumnMetadata(this.GetMetadata()));
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression[]> rows=insert.GetValues();
        SqlTextBuilder sql=new SqlTextBuilder();
        EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
        sql.Ym("INSERT INTO ").Ym(tableInfo.GetFullName()).Ym(" (").Ym(builder.BuildColumns(columns)).Ym(") VALUES (");
        // Each column becomes a named parameter. For columns id and name, the text ends in "VALUES
        // (@id, @name)".
        for(int i=0;i<columns.Size();i++)
        {
            if(i!=0)
            {
                sql.Ym(", ");
            }
            sql.Ym("@"+columns.Get(i).GetColumnName());
        }
        sql.Ym(")");
        EvdeFen.Sql.SqlParser insertParser=EvdeFen.Sql.SqlParser.Parse(sql.ToString());
        int affected=0;
        int rowCount=rows.Size();
        for(int row=0;row<rowCount;row++)
        {
            // Parameters are matched by position: value col gets the name of insert column col and
            // the type of columnInfos[col], where columnInfos follows the order of the insert
            // column list.
            EvdeFen.Sql.QueryParameterCollection rowParameters=new EvdeFen.Sql.QueryParameterCollection(rowCount);
            EvdeFen.Sql.SqlExpression[] values=rows.Get(row);
            for(int col=0;col<values.Length;col++)
            {
                object value=values[col].Evaluate().GetOriginalValue();
                rowParameters.Add(new EvdeFen.Sql.QueryParameter(columns.Get(col).GetColumnName(),columnInfos[col].GetDataType(),value));
            }
            batch.AddBatch(insertParser,rowParameters);
            // Each row is released from the parsed statement once it has been queued, and the
            // collection is cleared after the loop, so the parse no longer holds the values.
            rows.Set(row,null);
            if(ReuseBatchParameters)
            {
                rowParameters=null;
            }
        }
        rows.Clear();
        try
        {
            int[] counts=batch.ExecuteBatch();
            if(counts!=null)
            {
                // Counts are summed in order, and the first entry that has a recorded error is
                // rethrown. For counts [1, 1, 1] with no errors, affected is 3.
                for(int i=0;i<counts.Length;i++)
                {
                    Exception error=batch.GetBatchError(i);
                    if(error!=null)
                    {
                        throw error;
                    }
                    affected+=counts[i];
                }
            }
        }
        finally
        {
            // The batch is cleared in finally, whether execution succeeded or threw.
            batch.ClearBatch();
        }
        EvdeFen.Sql.IResultSet result=new ResultSetChain(base.context,null).WithLimit(affected).GetResultSet();
        return result;
    }
    /// <summary>
    /// Stages the VALUES rows in the query cache under the target table's description. It then
    /// executes one INSERT ... SELECT from the temp-table form of that table. The cache table is
    /// dropped and the cache reset afterwards, whether or not the insert succeeds.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteBulkInsert()
    {
        EvdeFen.Sql.SqlInsertStatement insert=base.parser.GetInsert();
        EvdeFen.Sql.SqlTable table=tableInfo;
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns=insert.GetColumns();
        BulkRowsManager cache=base.context.GetQueryCache();
        DataValueConverter converter=base.context.GetResultTypeMap();
        EvdeFen.Sql.IResultSet result;
        try
        {
            cache.CreateTable(table,MatchColumns(insert.GetColumns(),GetColumnMetadata(this.GetMetadata())));
            ColumnCollection columnIndexes=new ColumnCollection();
            int index=0;
            foreach(EvdeFen.Sql.SqlColumn column in columns)
            {
                // The map goes from lower-cased column name to position. For columns (Id, Name),
                // it holds id -> 0 and name -> 1.
                columnIndexes.o(column.GetColumnName().ToLower(),(object)index++);
            }
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression[]> rows=insert.GetValues();
            for(int row=0;row<rows.Size();row++)
            {
                EvdeFen.Sql.SqlExpression[] values=rows.Get(row);
                ValueList rowValues=new ValueList();
                for(int col=0;col<values.Length;col++)
                {
                    if(values[col] is EvdeFen.Sql.SqlValueExpression)
                    {
                        // Each value is stored as the text that the result type map produces for
                        // its evaluated value, in the order of the insert columns.
                        string text=converter.FormatValue(((EvdeFen.Sql.SqlValueExpression)values[col]).Evaluate().GetOriginalValue());
                        rowValues.Add(text);
                    }
                    else
                    {
                        rowValues.Add(converter.FormatValue(values[col].Evaluate().GetOriginalValue()));
                    }
                }
                IValueNode node=OptionsFactory.Create();
                node.SetFlag(true);
                node.SetHashtable(columnIndexes);
                node.SetValueRows(rowValues);
                cache.InsertRows(table,node);
            }
            string sql=this.BuildInsertSelectSql(columns,null);
            // The result-info table is emptied or created just before the final INSERT ... SELECT
            // runs.
            ClearStateFlag();
            result=this.ExecuteParsedQuery(EvdeFen.Sql.SqlParser.Parse(sql),null);
        }
        finally
        {
            cache.DropTable(table);
            cache.Reset();
        }
        return result;
    }
    /// <summary>
    /// Executes the same parameterized INSERT once per VALUES row and adds up the affected counts.
    /// Each row's result is closed in finally, so a failing row closes what it opened and then
    /// stops the loop.
    /// </summary>
    private EvdeFen.Sql.IResultSet ExecuteRowByRow()
    {
        EvdeFen.Sql.SqlInsertStatement insert=base.parser.GetInsert();
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns=insert.GetColumns();
        EvdeFen.Sql.ColumnInfo[] columnInfos=MatchColumns(columns,GetColumnMetadata(this.GetMetadata()));
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression[]> rows=insert.GetValues();
        SqlTextBuilder sql=new SqlTextBuilder();
        EvdeFen.Sql.SqlBuilder builder=EvdeFen.Sql.SqlBuilder.CreateBuilder();
        sql.Ym("INSERT INTO ").Ym(tableInfo.GetFullName()).Ym(" (").Ym(builder.BuildColumns(columns)).Ym(") VALUES (");
        for(int i=0;i<columns.Size();i++)
        {
            if(i!=0)
            {
                sql.Ym(", ");
            }
            sql.Ym("@"+columns.Get(i).GetColumnName());
        }
        sql.Ym(")");
        int affected=0;
        for(int row=0;row<rows.Size();row++)
        {
            EvdeFen.Sql.SqlExpression[] values=rows.Get(row);
            EvdeFen.Sql.QueryParameterCollection rowParameters=new EvdeFen.Sql.QueryParameterCollection();
            for(int col=0;col<values.Length;col++)
            {
                object value=values[col].Evaluate().GetOriginalValue();
                rowParameters.Add(new EvdeFen.Sql.QueryParameter(columns.Get(col).GetColumnName(),columnInfos[col].GetDataType(),value));
            }
            EvdeFen.Sql.IResultSet rowResult=null;
            try
            {
                // The text is parsed for every row and parsed again inside ExecuteParsedQuery.
                // Rows that ran before a failure are not undone here.
                rowResult=this.ExecuteParsedQuery(EvdeFen.Sql.SqlParser.Parse(sql.ToString()),rowParameters);
                affected+=rowResult.GetRowsAffected();
            }
            finally
            {
                if(rowResult!=null)
                {
                    rowResult.Close();
                }
            }
        }
        EvdeFen.Sql.IResultSet result=new ResultSetChain(base.context,null).WithLimit(affected).GetResultSet();
        return result;
    }
    /// <summary>
    /// For each insert column, in order, collects every metadata entry whose name passes the
    /// StringUtil.sx check against it. A column with no match adds nothing to the result.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] MatchColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.ColumnInfo[] metadata)
    {
        ColumnInfoCollection matched=new ColumnInfoCollection();
        foreach(EvdeFen.Sql.SqlColumn column in columns)
        {
            foreach(EvdeFen.Sql.ColumnInfo info in metadata)
            {
                if(StringUtil.sx(column.GetColumnName(),info.GetColumnName()))
                {
                    matched.b(info);
                }
            }
        }
        EvdeFen.Sql.ColumnInfo[] result=matched.ToArray();
        return result;
    }
    /// <summary>
    /// Removes the target table's entry from the schema provider's cache registry, if there is a
    /// registry. Any failure is logged at level 4 under "META" and is not rethrown.
    /// </summary>
    private void InvalidateCache()
    {
        try
        {
            CacheRegistry registry=base.context.GetSchemaProvider().W(false);
            bool missing=registry==null;
            if(!missing)
            {
                registry.RemoveEntry(StringUtil.XT(tableInfo.GetName()));
            }
        }
        catch(Exception ex)
        {
            DataConnection connection=base.context;
            string format="Cache failed: {0}";
            object[] args=new object[1];
            args[0]=StringUtil.qD(ex);
            connection.WriteLog(LogMessages.Format(format,args),4,"META","Cache ");
        }
    }
    /// <summary>
    /// Throws on the first insert column that matches a read-only metadata column. A null statement
    /// or null metadata skips the check entirely.
    /// </summary>
    private static void ValidateInsertColumns(EvdeFen.Sql.SqlInsertStatement insert, EvdeFen.Sql.ColumnInfo[] metadata)
    {
        if(insert!=null && metadata!=null)
        {
            foreach(EvdeFen.Sql.SqlColumn column in insert.GetColumns())
            {
                foreach(EvdeFen.Sql.ColumnInfo info in metadata)
                {
                    if(StringUtil.sx(column.GetColumnName(),info.GetColumnName()) && info.GetIsReadonly())
                    {
                        string code="ReadOnlyException";
                        string message="Column [{0}] could not be inserted. This column is read-only.";
                        object[] args=new object[1];
                        args[0]=column.GetColumnName();
                        throw ErrorFactory.o(code,message,args);
                    }
                }
            }
        }
    }
}
}
