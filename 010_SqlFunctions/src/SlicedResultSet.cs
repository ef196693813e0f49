/*
 * Unites the rows of several pushed queries into one forward-only result. Queries are grouped into
 * a linked chain of slice nodes, each holding at most BatchSize queries. A node runs all its
 * queries and buffers their rows when it becomes current, and moving past it clears its buffer and
 * loads the next node. When the first node finds that the result's key columns match the table's
 * keys, rows are deduplicated across all slices by a hash of their key values, kept in a shared
 * set. RestartSlices must run before reading, since Next does nothing while no node is current.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class SlicedResultSet : IResultSet {
	  
    private SliceNode firstExecutor;
    
		private SliceNode currentExecutor;
      
    /// <summary>
    /// Static, so a change affects every instance built afterwards; -1 removes the limit.
    /// </summary>
    public static int BatchSize = 10; 
    
    /// <summary>
    /// When set, queries against another source run through the context's chain instead of the
    /// constructor's connection.
    /// </summary>
    public static bool UseSingleBatchExecution = false; 

		private ColumnInfo[] metaData;

    private HashSet<int> seenKeys;
		
    /// <summary>
    /// Example: 25 queries with BatchSize 10 build three nodes of 10, 10 and 5 queries. Only the
    /// first node is asked to detect key grouping.
    /// </summary>
    public SlicedResultSet(RecordList<SqlQueryStatement> queries, IDataAccess pushConnection, ExecutionContext owner, QueryParameterCollection pushParams, int pageSize, IJoinPlan info, bool sameSource) {
			seenKeys = new HashSet<int>();
      SliceNode current = new SliceNode(pushConnection, owner, pushParams, pageSize, info, sameSource, true);
      firstExecutor = current;
      
      using (ItemEnumerator<SqlQueryStatement> e = queries.CreateEnumerator()) {
        while (e.MoveNext()) {
          SqlQueryStatement q = e.Current;
          if(current.TryAddQuery(q)) {
            continue;
          }
          current = current.LinkNode(new SliceNode(pushConnection, owner, pushParams, pageSize, info, sameSource, false));
          current.TryAddQuery(q);
        }
      }
		}
		
		public bool Previous() {
			return false;
		}
		
		/// <summary>
		/// Reads the next buffered row of the current node. When that node runs out, it advances to
		/// the next node, so empty nodes are skipped until one yields a row or the chain ends.
		/// </summary>
		public bool Next() {
			while (currentExecutor != null){
				if(currentExecutor.MoveNextRow()) return true;        
        if (!AdvanceSlice()) return false;   
      }
			return false; 
		}

		/// <summary>
		/// Only -1 restarts the slices; any other index returns false without moving.
		/// </summary>
		public bool Absolute(int index) {
			if (index == -1) {//only support moveBeforeFirst method
				return RestartSlices();
			}
			return false;
		}
		
		/// <summary>
		/// Also empties every node's buffer, so the next load runs that node's queries again.
		/// </summary>
		public void Close() {
      seenKeys.Clear();
			SliceNode currExec = firstExecutor;
      while (currExec != null) {
        currExec.ResetSlice();
        currExec = currExec.GetNextNode();
      }    
    }

		/// <summary>
		/// Taken from the first node once it has loaded, then cached. Until then GetColumnCount
		/// reports 0.
		/// </summary>
		public ColumnInfo[] GetMetadata() {
      if (metaData == null) {
        metaData = firstExecutor.GetColumnInfos();
      }
			return metaData;
		}

		public object GetValue(int column) {
      return currentExecutor.GetCellValue(column);
		}
		
		public object GetValue(int row, int column) {
			return currentExecutor.GetCellValueAt(row, column);
		}

		public int GetColumnCount() {
			
			return metaData == null ? 0 : metaData.Length;
			
		}
		
		/// <summary>
		/// Counts only the rows currently buffered, so nodes already passed or closed add nothing.
		/// </summary>
		public int GetRowsAffected() {
			
			int rowsAffected = 0;
      SliceNode currExec = firstExecutor;
      while (currExec != null) {
				
        rowsAffected += currExec.GetRowCount();
        currExec = currExec.GetNextNode();
      }
      
			return rowsAffected;
		}
		
		public void AddNextPageWatcher(INextPageWatcher nextPageWatcher){
      SliceNode currExec = firstExecutor;
      while (currExec != null) {
        currExec.AddPageWatcher(nextPageWatcher);
        currExec = currExec.GetNextNode();
      }   
		}
    
    public bool RestartSlices() {
      // Once a slice was left, cleared slices reload, so every slice and the seen keys start over.
      if (currentExecutor != firstExecutor) {
        Close();
      }
      currentExecutor = firstExecutor;
      return firstExecutor != null && firstExecutor.LoadAndReset(seenKeys);
    }
    
    /// <summary>
    /// Clears the current node's rows before moving on and hands its grouping flag to the next
    /// node, which then loads against the same seen-key set.
    /// </summary>
    public bool AdvanceSlice(){
	    currentExecutor.ClearRows();
			currentExecutor = currentExecutor.ForwardKeyFlagAndGetNext();
      return currentExecutor != null && currentExecutor.LoadAndReset(seenKeys);
    }
    
    /// <summary>
    /// Buffers the rows of one batch of queries; exhausted marks a load that produced no rows, so
    /// that load is not retried.
    /// </summary>
    private sealed class SliceNode {
      private ExecutionContext context;
      private IDataAccess dataAccess;
      private QueryParameterCollection parameters;
      private int pageSize;
      private IJoinPlan joinPlan;
      private ColumnInfo[] columns;
      private SliceNode next;
      private bool sameSource;
      private RecordList<SqlQueryStatement> queries = new RecordList<SqlQueryStatement>();
      private RecordList<object[]> rows = new RecordList<object[]>();
      private bool exhausted = false;
      private bool groupByKey = false;
      private bool detectKeys = false;
      private int rowIndex = -1;

      public SliceNode(IDataAccess dataAccess, ExecutionContext context, QueryParameterCollection parameters, int pageSize, IJoinPlan joinPlan, bool sameSource, bool first) {
        this.context = context;
        this.dataAccess = dataAccess;
        this.parameters = parameters;
        this.pageSize = pageSize;
        this.joinPlan = joinPlan;
        this.sameSource = sameSource;
        this.detectKeys = first;
        this.next = null;
      }

      /// <summary>
      /// Grouping holds only when the number of key columns in the result equals the key count of
      /// the last table in the query's join chain, read from the data source. A result with no key
      /// columns turns grouping off. Detection runs once, on the first node.
      /// </summary>
      private void DetectKeyGrouping(SqlQueryStatement query) {
        if (!detectKeys) {
          return;
        }
        int keyCount = 0;
        for (int i = 0; i < columns.Length; i++) {
          if (columns[i].GetIsKey()) {
            keyCount++;
          }
        }
        if (keyCount > 0) {
          int tableKeyCount = 0;
          SqlTable table = query.GetTable();
          while (table != null) {
            if (!table.HasJoin()) {
              ColumnInfo[] tableColumns = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
              foreach (ColumnInfo column in tableColumns) {
                if (column.GetIsKey()) {
                  tableKeyCount++;
                }
              }
            }
            // Tables with a join are not counted themselves; the walk moves on to their joined
            // table, so only the table that ends the chain is counted.
            table = table.HasJoin() ? table.GetJoin().GetTable() : null;
          }
          groupByKey = keyCount == tableKeyCount;
        } else {
          groupByKey = false;
        }
        detectKeys = false;
      }

      /// <summary>
      /// Does nothing when rows are already buffered or a previous load found none. Each query is
      /// wrapped and executed, through the context for the same source and otherwise according to
      /// the single-batch switch. The first result's metadata fixes the columns for all later
      /// queries.
      /// </summary>
      private void LoadRows(HashSet<int> seenKeys) {
        if (rows.CountItems() > 0 || exhausted) {
          return;
        }
        int sliceIndex = 0;
        using (ItemEnumerator<SqlQueryStatement> e = queries.CreateEnumerator()) {
          while (e.MoveNext()) {
            SqlQueryStatement query = e.Current;
            IDataStatement statement = context.WrapStatement(joinPlan.kE().Hw(), new SqlParser((SqlStatement)query));
            IResultSet result;
            if (sameSource) {
              result = context.ExecuteQuery(statement, parameters, pageSize);
            } else {
              result = UseSingleBatchExecution ? context.ExecuteWithChain(statement, parameters, pageSize, false, joinPlan.kV(), null) : ExecuteSlice(statement, sliceIndex++);
            }
            try {
              if (columns == null) {
                columns = result.GetMetadata();
                DetectKeyGrouping(query);
                if (ExecutionModel.TracingEnabled) {
                  if (groupByKey) {
                    SqlTextBuilder keys = new SqlTextBuilder();
                    for (int i = 0; i < columns.Length; i++) {
                      if (columns[i].GetIsKey()) {
                        if (keys.U() > 0) {
                          keys.Ym("|");
                        }
                        keys.Ym(columns[i].GetColumnName());
                      }
                    }
                    Console.Out.WriteLine("*** Sliced resultset will be grouped by key value: " + keys + " ***");
                  } else {
                    Console.Out.WriteLine("*** Sliced resultset will be fully united [unknown key value to group by] ***");
                  }
                }
              }
              // Key values are mixed as hash = 31 * hash + value hash, with null counted as 0; an
              // int key 7 gives 31 * 1 + 7 = 38. Without grouping the hash stays 1 and every row
              // is kept. With grouping, a row is kept only if its hash has not been seen in any
              // slice.
              while (result.Next()) {
                object[] row = new object[columns.Length];
                int hash = 1;
                for (int i = 0; i < columns.Length; i++) {
                  object value = result.GetValue(i);
                  row[i] = value;
                  if (groupByKey && columns[i].GetIsKey()) {
                    hash = 31 * hash + (value == null ? 0 : value.GetHashCode());
                  }
                }
                if (hash == 1) {
                  rows.Add(row);
                } else if (!seenKeys.Contains(hash)) {
                  rows.Add(row);
                  seenKeys.Add(hash);
                }
              }
            } finally {
              result.Close();
            }
          }
        }
        exhausted = rows.CountItems() == 0;
      }

      private IResultSet ExecuteSlice(IDataStatement statement, int sliceIndex) {
        if (ExecutionModel.TracingEnabled) {
          ExecutionModel.TraceMessage("*** Pushed query slice (" + sliceIndex + ") *** " + statement.GetQuery().GetQuery().GetStatement());
        }
        return dataAccess.ExecuteQuery(statement, parameters, pageSize);
      }

      public void ClearRows() {
        rows.Clear();
      }

      public SliceNode LinkNode(SliceNode node) {
        next = node;
        return next;
      }

      public SliceNode GetNextNode() {
        return next;
      }

      public bool TryAddQuery(SqlQueryStatement query) {
        if (BatchSize != -1 && queries.CountItems() >= BatchSize) {
          return false;
        }
        queries.Add(query);
        return true;
      }

      /// <summary>
      /// Always returns true, even when the batch produced no rows; callers detect an empty node
      /// through MoveNextRow instead.
      /// </summary>
      public bool LoadAndReset(HashSet<int> seenKeys) {
        LoadRows(seenKeys);
        rowIndex = -1;
        return true;
      }

      /// <summary>
      /// The index starts at -1 after a load, so the first call moves to row 0.
      /// </summary>
      public bool MoveNextRow() {
        if (rowIndex + 1 >= rows.CountItems()) {
          return false;
        }
        rowIndex++;
        return true;
      }

      public void ResetSlice() {
        ClearRows();
      }

      public ColumnInfo[] GetColumnInfos() {
        return columns;
      }

      public void AddPageWatcher(INextPageWatcher nextPageWatcher) {
      }

      /// <summary>
      /// Returns null once the index is past the buffered rows.
      /// </summary>
      public object GetCellValue(int column) {
        if (rowIndex >= rows.CountItems()) {
          return null;
        }
        return rows.GetAt(rowIndex)[column];
      }

      public object GetCellValueAt(int row, int column) {
        return GetCellValue(row);
      }

      public int GetRowCount() {
        return rows.CountItems();
      }

      /// <summary>
      /// Copies grouping to the next node before that node loads, since only the first node detects
      /// it.
      /// </summary>
      public SliceNode ForwardKeyFlagAndGetNext() {
        if (next != null) {
          next.groupByKey = groupByKey;
        }
        return next;
      }
    }
	}
}
