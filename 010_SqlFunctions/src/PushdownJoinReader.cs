/*
 * Opens the result set for one side of a join by pushing queries to a data source, then feeds its
 * rows page by page to the paged join cursor. OpenResult chooses between executing a prepared
 * statement and executing the table's generated query parts. Several parts become a sliced result
 * that unites them, one part runs directly, and a side expected to be empty yields a result with
 * metadata only. The positioned flag links ResetResult, FetchRow and ReadPageEnd: rows are fetched
 * only after a reset or a page change, and reaching the end clears it.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	class PushdownJoinReader : PagedJoinCursor<IResultSet> {

    /// <summary>
    /// Set for a LEFT_SEMI join; it is passed when query parts are generated and picks the access
    /// provider that runs a single part from another source.
    /// </summary>
    private bool isSemiJoin;

    private bool positioned = false;

		private IDataAccess dataAccess;
	
		private ExecutionContext context;
	
		internal PushdownJoinReader(IDataAccess connection, ExecutionContext pushConnection, SqlTable table, JoinType joinType, InterruptFlag interrupt) : base(table, joinType, interrupt) {
			this.dataAccess = connection;
			this.context = pushConnection;
      isSemiJoin = joinType == JoinType.LEFT_SEMI;
		}
	
		protected override ColumnInfo[] ReadColumns(IResultSet result, IJoinPlan joinTableInfo) {
			ColumnInfo[] columns = result.GetMetadata();
			return columns; 
		}
	
		protected override void ReleaseResult(IResultSet result) {
			if (result != null) {
				result.Close();
      }
		}
	
		/// <summary>
		/// Nested tables whose name has the reserved prefix leave query null and go through
		/// ExecuteTable. Other nested tables take the first generated part as their statement, and
		/// plain tables use their own query if they have one. The trace context is entered before
		/// execution, and the result or exception is traced in finally, with the exception
		/// rethrown.
		/// </summary>
		protected override IResultSet OpenResult(IJoinPlan joinTableInfo, SqlTable lhs, ColumnInfo[] ci, int pageSize) {
			String message = ExecutionModel.TracingEnabled ? "Composing query to push into "+this.dataAccess : "";
			bool pushingJoin = false;
			SqlQueryStatement query = null;
			
			//native subquery or native join?
			if(lhs.GetNestedJoin() != null){
				String tableName = lhs.GetName();
				if(!TextUtil.IsNullOrEmpty(tableName) && tableName.StartsWith("mj1234567890")){
					//we are pushing a native join
					pushingJoin = true;
				}else{
					query = joinTableInfo.AV(isSemiJoin, lhs, context.GetConnectionHandle())[0].GetSelect();
				}
				if (ExecutionModel.TracingEnabled) {message = pushingJoin?"*** Pushing join ***":"*** Executing nested join ***";}
			}else{
				query = lhs.GetQuery();
				if(query != null && ExecutionModel.TracingEnabled) {message = "*** Executing sub-query ***";}
      }
			
			IResultSet result = null;
			Exception ex = null; 
			try {
        ExecutionModel.EnterTraceContext(message);

				// Only select, union and compound statements go through ExecuteStatement; any
				// other statement type, or a null query, falls back to ExecuteTable.
				result = (query != null && (query is SqlSelectStatement || query is SqlSelectUnionStatement || query is CompoundQueryStatement)) ? ExecuteStatement(query, pageSize, joinTableInfo) : ExecuteTable(lhs, joinTableInfo, pageSize);

			} catch (Exception x) {
				ex = x;
				throw;
			} finally {
				ExecutionModel.TraceResult(ex, result);
			}
			return result;
		}
  
    /// <summary>
    /// Example: three generated parts are added to one compound statement and returned as a sliced
    /// result, while a single part is wrapped and executed, through the context when the table is
    /// in the same source.
    /// </summary>
    private IResultSet ExecuteTable(SqlTable lhs, IJoinPlan joinTableInfo, int pageSize){
      
			IDataSession metadataSource = context.GetConnectionHandle();
			SqlParser[] parsers = joinTableInfo.AV(isSemiJoin, lhs, metadataSource);
			
			// When the plan expects no rows, no query is run; only the table's column metadata is
			// fetched and converted into a rowless result.
			if(joinTableInfo.kw(lhs)){
        ColumnInfo[] metacolumns = metadataSource.GetColumns(lhs.GetCatalog(), lhs.GetSchema(), lhs.GetName()); 
				if(ExecutionModel.TracingEnabled) {
          string traceText = parsers.Length > 1 ? "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!" : "!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t"+parsers[0].GetSelect();
          ExecutionModel.TraceMessage(traceText);
        }
				return CreateMetadataOnlyResult((ColumnInfo[])InfoUtilities.ConvertToMetaInfos(metacolumns));
				
			}
			
			QueryParameterCollection parameters = joinTableInfo.OZ(lhs);
			bool sameSource = joinTableInfo.kB(lhs);
			
			//execute!
			if (parsers.Length > 1) {//joining islands (not pushable) - all processing is done inside generic dataset
				CompoundQueryStatement _set2Execute = new CompoundQueryStatement();
				if (ExecutionModel.TracingEnabled) 
          ExecutionModel.TraceMessage("*** Sliced! Composing united resultset with ");
				for (int i = 0; i < parsers.Length; i++) {
					SqlParser currStmt = parsers[i];
					if (ExecutionModel.TracingEnabled) Console.Out.WriteLine("\t\tslice ("+i+") >>> " + currStmt.GetStatement());
					_set2Execute.AddQuery(currStmt.GetSelect());
				}
				
				return CreateSlicedResult(_set2Execute, parameters, pageSize, joinTableInfo, sameSource);
				
			}else{//execute a plain query
				if(ExecutionModel.TracingEnabled) ExecutionModel.TraceMessage("*** Pushed query "+(pageSize == 2? "(metadata only)":"")+"*** -> \n\t" + parsers[0].GetSelect());
				
				IDataStatement stmt = context.WrapStatement(joinTableInfo.kE().Hw(), parsers[0]);
				context.LogExecutingQuery(stmt);
				
				if(sameSource) {
					//push into the target datasource we are sure connected to via native connector
					return context.ExecuteQuery(stmt, parameters, pageSize);
				}
				// Semi-joins run through the context's access provider, and other joins through
				// the connection given to the constructor.
				IDataAccess executor = (isSemiJoin ? context.GetAccessProvider() : dataAccess);
				return executor.ExecuteQuery(stmt, parameters, pageSize);
			}
    }
    
    private IResultSet CreateMetadataOnlyResult(ColumnInfo[] ci){
			IResultSet executor = new MetadataOnlyResultSet(ci);
			return (executor);
		}
    
		/// <summary>
		/// The slices are restarted before returning, so the first batch is already loaded when
		/// ReadColumns asks for metadata.
		/// </summary>
		private IResultSet CreateSlicedResult(CompoundQueryStatement pushStatement,QueryParameterCollection pushParams,int pageSize, IJoinPlan joinTableInfo, bool lhsRemoteInSameDataSource){
			SlicedResultSet resultSet = new SlicedResultSet(pushStatement.GetQueries(), dataAccess, context, pushParams, pageSize, joinTableInfo, lhsRemoteInSameDataSource);
			resultSet.RestartSlices();
			return resultSet;
    }
    
		/// <summary>
		/// Copies each parameter expression's name, type and value into a fresh parameter
		/// collection.
		/// </summary>
		protected IResultSet ExecuteStatement(SqlQueryStatement stmt, int pageSize, IJoinPlan joinTableInfo) {
			
			QueryParameterCollection parameterList = new QueryParameterCollection();
			foreach(SqlValueExpression currParam in stmt.GetParameterList()) {
				QueryParameter currQueryParam = new QueryParameter(currParam.GetParameterName(), currParam.GetParameterDataType(), currParam.GetParameterValue());
				parameterList.Add(currQueryParam);
			}
			
			//execute
			IDataStatement stmt2 = context.WrapStatement(joinTableInfo.kE().Hw(), new SqlParser((SqlStatement)stmt));
      
			//check where to execute
			bool pusher = false;
			// An unflattened column select runs on the constructor's connection with page size 0.
			// A flattened one goes through the context's chain with the pusher flag set, and every
			// other statement goes through the chain without it.
			if (stmt is ColumnSelectStatement) {
				if (!((ColumnSelectStatement)stmt).IsFlattened()) {
					return dataAccess.ExecuteQuery(stmt2, parameterList, 0); 
				}
				pusher = true;
      }
					
			return context.ExecuteWithChain(stmt2, parameterList, pageSize, pusher, joinTableInfo.kV(), null);
    }
   
		protected override void ResetResult(IResultSet result) {
			result.Absolute(CursorResultSet.BeforeFirst);
			positioned = true;
		}

		/// <summary>
		/// Returns null at the end of the result, or when no reset or page change has positioned
		/// the cursor. It also clears the flag, so later calls return null until the cursor is
		/// repositioned. Each column is copied into the row with the data type from the result's
		/// metadata.
		/// </summary>
		protected override IMapper FetchRow(IResultSet result, IMapper newRow) {
			if (result == null || !positioned || !result.Next()) {
				positioned = false;
				return null;//End of set
			}
				
			ColumnInfo[] metadata = result.GetMetadata();
			for (int columnIndex = 0; columnIndex < metadata.Length; columnIndex++){
				newRow.AddFlattened(new ValueWrapper(result.GetValue(columnIndex), metadata[columnIndex].GetDataType()));
			}
			return newRow;
		}
    
    /// <summary>
    /// The result must implement IPageResult. Returns the current page's row count after moving
    /// before its first row, or -1 if that move fails.
    /// </summary>
    protected override int ReadPageStart(IResultSet result){
      if (((IPageResult)result).SetIndexWithinPage(-1)) {
        return ((IPageResult)result).GetRowsInPage();
      }
      return -1;
    }

    /// <summary>
    /// On success the cursor is marked positioned, so FetchRow reads the new page.
    /// </summary>
    protected override int ReadPageEnd(IResultSet result){
      if (((IPageResult)result).NextPage() && ((IPageResult)result).SetIndexWithinPage(-1)) {
        positioned = true;
        return ((IPageResult)result).GetRowsInPage();
      }
      return -1;
    }
    
    protected override void BindPageWatcher(IResultSet result, INextPageWatcher nextPageWatcher){
      result.AddNextPageWatcher(nextPageWatcher);
    }
    
		/// <summary>
		/// Result with column metadata and no rows: navigation returns false, values are null, and
		/// closing does nothing.
		/// </summary>
		private sealed class MetadataOnlyResultSet : IResultSet {
		
			private ColumnInfo[] metadata;
			
			/// <summary>
			/// Null metadata becomes an empty array. Columns whose IsPseudoColumn extra info is
			/// "true", in any letter case, are dropped, and a new array is made only when at least
			/// one column was dropped.
			/// </summary>
			public MetadataOnlyResultSet(ColumnInfo[] metadata) {
				this.metadata = metadata;
				if (metadata == null) {
					this.metadata = new ColumnInfo[0];
				} else {
          RecordList<ColumnInfo> list = new RecordList<ColumnInfo>();  
          foreach (ColumnInfo col in metadata) {
            if(TextUtil.EqualsIgnoreCase(col.GetExtraInfo("IsPseudoColumn"), "true")) {//don't report as a real schema column, but internal only column
              continue;
            }
            list.Add(col);
          }
          
          if (list.CountItems() < this.metadata.Length) {
            this.metadata = list.ToTypedArray(typeof(ColumnInfo));
          }
          
        }
			}
							
			/// <summary>
			/// Steps to the previous row, this must always 
			/// be supported.
			/// </summary>
			public bool Previous() {
				return false;
			}
			
			/// <summary>
			/// Steps to the next row, this must always be
			/// supported.
			/// </summary>
			public bool Next() {
				return false;
			}
	
			public bool Absolute(int index) {
				return false;
			}
						
      /**
			 * Do whatever is needed to close out the result set
			 */
			public void Close() {
			}
						
			public ColumnInfo[] GetMetadata() {
				return this.metadata;
			}
			
			/**
			 * Gets the value of the selected row for the
			 * indicated column; the column index is zero based.
			 */
			public object GetValue(int index) {
				return null;
			}
			
			public object GetValue(int rowIndex, int columnIndex) {
				return null;
			}
			
			public int GetColumnCount() {
				return this.metadata.Length;
			}
			
			public int GetRowsAffected() {
				return 0;
			} 
      
      public void AddNextPageWatcher(INextPageWatcher nextPageWatcher) {
      }
      
	}
	}
}
