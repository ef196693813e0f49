/*
 * Plans how the column expressions of a query split into SELECT statements sent to the server and
 * trees evaluated locally. Configure supplies the column sets. GetFirstBatch runs its work once:
 * it walks every segment to its root and sets aside a correlated root and, when outer joins are
 * split, an ordered remote root as the left and right outer-join lists. It then sorts the
 * remaining unique roots by output index and caches them as terminals. ResolveAllColumns binds the
 * column nodes in those trees to server ColumnInfo, expanding '*' into one clone per column, and
 * rebuilds the visible set. GetResultItemsFor and BuildSelect read that set per table alias to
 * write SELECT text, and SetContext, SetTables(0, …) and InitJoinResolver must run before
 * BuildSelect asks the join resolver for the WHERE clause.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal class QueryPlanner : IQueryExecutor {
	  /// <summary>
	  /// Shared dummy value for the uniqueRoots dictionary, which GetFirstBatch uses as a set.
	  /// </summary>
	  private static readonly object Present = new object();
		private ComparableSortedMap<string, IColumnSet> columnSets;
		/// <summary>
		/// Null until GetFirstBatch first runs; after that it holds the cached, sorted root list
		/// that later calls return and that ResolveAllColumns edits in place.
		/// </summary>
		private ItemList<ITreeNode> terminals = null;
		/// <summary>
		/// Replaced by GetFirstBatch with the correlated root followed by its flattened
		/// descendants; stays empty when there is none.
		/// </summary>
		private ItemList<ITreeNode> leftNodes = new ItemList<ITreeNode>();
		/// <summary>
		/// Replaced by GetFirstBatch with the outer-join root followed by its flattened
		/// descendants; stays empty when there is none.
		/// </summary>
		private ItemList<ITreeNode> rightNodes = new ItemList<ITreeNode>();
		private bool splitOuterJoin = false;

		//One per result set (1 for PrepareStatement, 1 for each subquery)
		private TypedHashtable<int, ItemList<EvdeFen.Sql.SqlTable>> tablesBySet = new TypedHashtable<int, ItemList<EvdeFen.Sql.SqlTable>>();

		//Our query engine
		private IQueryContext queryContext = null;

		//Utility
		private QueryPlanner2 joinResolver = null;

		private ValueCache valueCache;

		//Result info
		private int localTreeCount = 0;
		private int limit = 0;
		private int offset = 0;
	
		private bool batching = false;
		
		//Flattened visible set
		private ItemList<IColumnNode> visibleSet;

		public QueryPlanner() : base() {}
		
		//Compute visibleSet as the flattened set of projectible expressions
		private void ComputeVisibleSet() {
			// Order matters: terminal columns come first, then left outer-join columns, then right
			// ones, so GetResultItemsFor keeps the earliest column for each key.
			visibleSet = new ItemList<IColumnNode>();
			
			foreach(ITreeNode node in terminals) {
				visibleSet.AddRange(CollectColumnNodes(node)); //All nodes anywhere in the tree
			}
			
			//Children of outer join nodes are added after all other nodes, and hence visited later
			
			ItemList<IColumnNode> outerJoinNodes = new ItemList<IColumnNode>();
			foreach(ITreeNode node in leftNodes) { //Left OJs
				outerJoinNodes.AddRange(CollectColumnNodes(node));
			}
			foreach(ITreeNode node in rightNodes) { //Right OJs
				outerJoinNodes.AddRange(CollectColumnNodes(node));
			}
								
			foreach(IColumnNode node in outerJoinNodes) {
				visibleSet.Add(node);
			}
		}


		//Compute the subtree of logical relations as a flattened list
		private ItemList<ITreeNode> FlattenRelations(ItemList<ISegment> segments) {
			// Post-order: each segment's descendants are listed before the segment itself, so a
			// join J with children A and B gives A's subtree, A, B's subtree, B, J. A null list
			// yields an empty result.
			ItemList<ITreeNode> nodes = new ItemList<ITreeNode>();
			
			if (segments == null) {
				return nodes;
			}
			
			foreach(ISegment segment in segments) {
		    ITreeNode node = null;
				if (segment is IJoinNode) {
					node = (IJoinNode)segment;
				} else {
					node = (ITreeNode)segment;
		    }
				
				if (node.GetChildren() != null && node.GetChildren().CountItems() > 0) {
			    ItemList<ISegment> children = node.GetChildren();
					nodes.AddRange(FlattenRelations(children));
				}
			    
				//Add self
				nodes.Add(node);
			}

			return nodes;
		}
		
		private bool IsInScalarSubQuery(ITreeNode node) {
			// Walks up to the outermost parent; only the root's type decides, so a node at any
			// depth under a ScalarSubQueryNode counts.
			while (node.GetParent() != null) {
				node = node.GetParent();
			}
			
			return node is ScalarSubQueryNode;
		}
		
		//Expand column expressions in the terminal node
		private ItemList<IColumnNode> ExpandColumns(bool cloneColumns, bool qualified, TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> joinColumns, EvdeFen.Sql.ColumnInfo[] columns, ITreeNode node, EvdeFen.Sql.SqlTable table, int ordinalBase) {	     
			// Depth-first: children are expanded before the node itself, and a child that expands
			// is swapped through ReplaceChild for the nodes it returns. The method returns null
			// when the node is not a column, belongs to another table or was bound in place; only
			// a '*' returns a clone list, which may be empty.
			ItemList<ISegment> children = node.GetChildren();
			ItemList<IColumnNode> expanded = null;
			
			if (children != null) {
				foreach(ISegment child in children) {
					expanded = ExpandColumns(cloneColumns, qualified, joinColumns, columns, child, table, ordinalBase);
					if (expanded != null) {
						foreach(IColumnNode replacement in expanded) {
							node.ReplaceChild(child, replacement);
						}
						
						expanded = null;
					}
			    }
			}	

			if (node is IColumnNode) {
				IColumnNode column = (IColumnNode)node;
				
				//Figure out if the node accesses the table
				bool inScalarSubQuery = IsInScalarSubQuery(node);
				// Inside a scalar subquery, tables are matched by name; elsewhere they are matched
				// by alias, in both cases ignoring case. A column of another table is left for
				// that table's pass.
				string nodeTableName = inScalarSubQuery ? column.GetTable().GetName() : column.GetTable().GetAlias();
				string tableName = inScalarSubQuery ? table.GetName() : table.GetAlias();
      	if (!StringHelper.EqualsIgnoreCase(nodeTableName, tableName)) {
       		return null;
      	}

				bool resolved = false;
				
				if (StringHelper.EqualsIgnoreCase(column.GetText(), "*")) {
					expanded = new ItemList<IColumnNode>();
					
					resolved = true;
					
					foreach(EvdeFen.Sql.ColumnInfo info in columns) {
						//If asterisk is table.* skip if qualified by another table
						if (qualified && !StringHelper.EqualsIgnoreCase(info.GetTableAlias(), table.GetAlias())) {
		          continue; 
						}
	
						//Create clone (for each db column) 
						IColumnNode clone = column.CloneWithSlot(column.GetDepth(), column.GetOperator());
			      
						// Each clone is added to the list before it is bound; with ordinalBase 10
						// and a server ordinal of 2, the clone binds to ordinal 12.
						expanded.Add(clone);
						
						//Must use server ordinals to make ResultSet consistent
						int ordinal = ordinalBase + info.GetOrdinal();
						
						//Expand
						clone.BindColumn(ordinal, CloneColumnInfo(cloneColumns, info, table.GetAlias()));
					}
				} else {
					//Find out if it's a local pseudo-column and if so replace it
					EvdeFen.Sql.ColumnInfo match = null;
					// A column with a deferred value is first matched by display name against the
					// server column aliases, and the first match wins.
					if (column.HasDeferredValue()) {
						foreach(EvdeFen.Sql.ColumnInfo info in columns) {
							if (StringHelper.EqualsIgnoreCase(info.GetColumnAlias(), column.GetDisplayName())) {
								match = info;
								break;
							}
						}
					}
					
					//Otherwise it may be a join-column or a system column
					if (match == null) {
						// Join-column keys are lower-cased and, when qualified, carry the table
						// alias, so column Id of table T becomes 'id::t'.
						string key = qualified ? column.GetText() + "::" + column.GetTable().GetAlias() : column.GetText();
						key = key.ToLower();
					
						if (joinColumns.ContainsKey(key)) {
							ItemList<EvdeFen.Sql.ColumnInfo> candidates = joinColumns.GetItem(key);
							
							// More than one server column under one key is reported through
							// SelectTranslator.ThrowAmbiguousColumn; otherwise the first candidate
							// is bound.
							if (candidates.CountItems() > 1) {
								SelectTranslator.ThrowAmbiguousColumn(candidates.GetItem(0).GetColumnAlias(), null);
							}
							
							match = candidates.GetItem(0);
						}
					}
					
					if (match != null) {
						resolved = true;
						
						int ordinal = ordinalBase + match.GetOrdinal();
						column.BindColumn(ordinal, CloneColumnInfo(cloneColumns, match, table.GetAlias()));
					}
				}

				// A column that found no server column is accepted only when it is a
				// pseudo-column; any other unmatched column stops the query.
				if (!(resolved || column.IsPseudo())) {
					throw new Exception("Column or function '" + node.GetName2() + "' is not recognized");
				}
			}
			
			return expanded;                               
		}

		private EvdeFen.Sql.ColumnInfo CloneColumnInfo(bool cloneColumns, EvdeFen.Sql.ColumnInfo info, string tableAlias) {
			// Without cloning, the caller's ColumnInfo instance is bound as is, and the given
			// tableAlias is not applied.
			if (!cloneColumns) {
				return info;
			}

			//Save InternalTableName
			string internalTableName = info.GetExtraInfo("InternalTableName");
			ItemList<string> extraInfo = null;
			
			// Extra info is carried over only when InternalTableName is non-empty, as a flat name,
			// value, name, value list that ends with an InternalTableName entry set to an empty
			// string; otherwise the clone gets null extra info.
			if (internalTableName != null && internalTableName.Length > 0) {
				extraInfo = new ItemList<string>();
				//Copy the existing extra-info
				string[] names = info.ListExtraInfoNames();
				for (int index = 0; index < names.Length; index++) {				
					string name = names[index];
					
					extraInfo.Add(name);
					extraInfo.Add(info.GetExtraInfo(name));
				}

				//Add an empty InternalTableName
				extraInfo.Add("InternalTableName");
				extraInfo.Add("");
			}

			//Create a new ColumnInfo clone from existing info with new table alias
			return new MetaInfo(info.GetOrdinal(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), extraInfo);
		}
		
		//Unfold rhs parent table into a stub list and return the expression list including the lhs and rhs
		private ItemList<IColumnNode> GetProjectedColumns(EvdeFen.Sql.SqlTable table, ItemList<EvdeFen.Sql.SqlTable> tables, bool nestedJoin) {
			//No back references beyond local set
			if (!nestedJoin) {
				// With a single table, that table is the only entry added to tables, and the
				// projection is the deduplicated visible columns for its alias.
				tables.Add(table);
				return GetResultItemsFor(table.GetAlias());
			}

			// For a nested join, every visible column (alias null) is regrouped table by table in
			// the order FlattenTables gives, and a column that the StringSlicer.t test accepts for
			// none of those tables is not returned.
			ItemList<IColumnNode> allColumns = GetResultItemsFor(null);
			
			//Normalize list so nested join is the last table referenced
			ItemList<EvdeFen.Sql.SqlTable> joinTables = SelectTranslator.FlattenTables(table);
			
			ItemList<IColumnNode> ordered = new ItemList<IColumnNode>();
			foreach(EvdeFen.Sql.SqlTable joinTable in joinTables) {
				tables.Add(joinTable);

				string alias = joinTable.GetAlias();
				
				//Move columns referencing this table last
				for (int index = 0; index < allColumns.CountItems(); ) {
					IColumnNode column = allColumns.GetItem(index);

					if (StringSlicer.t(alias, column.GetTableAlias())) {
						allColumns.RemoveAt(index);
						ordered.Add(column);
					} else {
						++index;
					}
				}
			}
				
			return ordered;
		}			
		
		public void SetBatching(bool value) {
			batching = value;
		}
		
		public bool IsOpen() { 
			return batching;
		}

		/// <summary>
		/// Must run before GetFirstBatch, which reads columnSets; splitOuterJoins decides whether
		/// ordered, ungrouped roots go to the right outer-join list.
		/// </summary>
		public void Configure(ComparableSortedMap<string, IColumnSet> sets, bool splitOuterJoins) {
			columnSets = sets;
			this.splitOuterJoin = splitOuterJoins;
		}
		
		public void ResolveAllColumns(bool cloneColumns, bool qualified, ItemList<EvdeFen.Sql.SqlTable> tables, TypedHashtable<string, ItemList<EvdeFen.Sql.ColumnInfo>> joinColumns, EvdeFen.Sql.ColumnInfo[] columns, int ordinalBase) {			
			// roots is the cached terminals list itself, so the splicing below changes what
			// GetFirstBatch returns from then on.
			ItemList<ITreeNode> roots = GetFirstBatch();
			for (int index = 0; index < roots.CountItems(); ++index) {
				ITreeNode root = roots.GetItem(index);
				
				foreach(EvdeFen.Sql.SqlTable table in tables) {
					ItemList<IColumnNode> expanded = ExpandColumns(cloneColumns, qualified, joinColumns, columns, root, table, ordinalBase);
					if (expanded != null && expanded.CountItems() > 0) {
						// A root that expands is replaced in place by its expansions, and index
						// and localTreeCount grow by one less than their count. A '*' at index 1
						// that expands to three columns fills indexes 1 to 3, and the loop resumes
						// at 4.
						roots.RemoveAt(index);
		
						int position = index;
						foreach(IColumnNode column in expanded) {
							roots.InsertAt(position++, column);
						}
		
						int added = (expanded.CountItems() - 1);
						index += added;
						localTreeCount += added;
					}
				}
			}
			
			//Expand the columns of the outer join nodes
			foreach(EvdeFen.Sql.SqlTable table in tables) {
				// Outer-join nodes are only bound in place; a '*' expansion returned for one of
				// them is not spliced into any list.
				foreach(ITreeNode node in leftNodes) {
					ExpandColumns(cloneColumns, qualified, joinColumns, columns, node, table, ordinalBase);
				}

				foreach(ITreeNode node in rightNodes) {
					ExpandColumns(cloneColumns, qualified, joinColumns, columns, node, table, ordinalBase);
				}
			}

			// The visible set is rebuilt so it holds the newly bound and cloned column nodes.
			ComputeVisibleSet();
		}
		
		
		//Get query utilities
		public void SetContext(IQueryContext context, ValueCache cache) {
			queryContext = context;
			valueCache = cache;
		}
		
		public IQueryContext GetResolver() {
			// Forces the root list to be computed before the context is handed out.
			GetFirstBatch();
			
			return queryContext;
		}
		
		private ItemList<IColumnNode> CollectColumnNodes(ITreeNode node) {
			// Post-order collection of every IColumnNode in the subtree, with the node itself
			// last.
			ItemList<IColumnNode> result = new ItemList<IColumnNode>();

			ItemList<ISegment> children = node.GetChildren();
			if (children != null) {
				foreach(ISegment child in children) {
					result.AddRange(CollectColumnNodes(child));
				}
			}
			
			if (node is IColumnNode) {
				result.Add((IColumnNode)node);
			}
			
			return result;
		}

		private TextBuilder AppendTableReference(TextBuilder builder, EvdeFen.Sql.SqlTable table) {
			//Build catalog.schema.table optional alias crossapply
			bool qualified = false;
      String alias;
      
		  if (table.GetCatalog() != null) { 
				builder = ColumnNode.AppendBracketed(builder, table.GetCatalog());
				qualified = true;
			}	
						
      if (table.GetSchema() != null) { 
        // qualified records that an earlier part was written, so a dot goes only between parts; a
        // catalog and a name with no schema give catalog.name.
        if (qualified) {
          builder.uS(".");
        }
        
        builder = ColumnNode.AppendBracketed(builder, table.GetSchema());
        
        qualified = true;
      }

      if (table.GetName() != null) { 
        if (qualified) {
          builder.uS(".");
        }

        builder = ColumnNode.AppendBracketed(builder, table.GetName());
      }

      alias = table.GetAlias();
      // The alias is written only when it is non-empty, and any CROSS APPLY text from a fresh
      // SqlBuilder is appended directly after it.
      if (!StringHelper.IsNullOrEmpty(alias)) {
        builder.uS(" AS ");
        builder = ColumnNode.AppendBracketed(builder, alias);
		  }
		  
		  SqlCrossApply crossApply = table.GetCrossApply();
		  if (crossApply != null) { 
		    SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
		    builder.uS(sqlBuilder.BuildCrossApply(crossApply));
		  }

			return builder;
		}
    
    private String BuildWhere(ItemList<EvdeFen.Sql.SqlTable> tables) {
      // Requires InitJoinResolver to have run; the WHERE text is built from the root list and the
      // tables of this SELECT.
      return joinResolver.BuildWhereClause(GetFirstBatch(), tables);
    }

		public ItemList<ITreeNode> GetFirstBatch() {
			// Computed once; later calls return the cached list, including any edits
			// ResolveAllColumns made.
			if (terminals != null) {
				return terminals;
			}
			
			ITreeNode correlatedRoot = null;
			ITreeNode outerJoinRoot = null;
			
			Dictionary<ITreeNode, object> uniqueRoots = new Dictionary<ITreeNode, object>();
			
			foreach(IColumnSet columnSet in columnSets.Values) {
				foreach(ISegment segment in columnSet.Eq()) {
					ITreeNode root = (ITreeNode)segment;
          
          //Skip to the root
          while (root.GetParent() != null) {
            root = root.GetParent();
          }

          // Only the last correlated root and the last outer-join root seen are kept; each other
          // root enters uniqueRoots once, however many segments lead to it.
          if (root.IsCorrelated()) {
            //Set aside all constant expression generators
            correlatedRoot = root;
          } else if (splitOuterJoin && root.IsOrdered() && !root.IsGrouped()) {
            //Set aside the remote side of the outer join
            outerJoinRoot = root;
          } else {
            //Add the term to the unique set of subtrees
            if (uniqueRoots.ContainsKey(root)) {
             	continue; 
            }
            
            uniqueRoots.Add(root, Present);
          }
        }
      }

			if (correlatedRoot != null)  {
				// leftNodes becomes the correlated root followed by its descendants in post-order.
				leftNodes = FlattenRelations(correlatedRoot.GetChildren());
        
        //Lead with the join
        leftNodes.Insert(0, correlatedRoot);
      }

			if (outerJoinRoot != null)  {
				rightNodes = FlattenRelations(outerJoinRoot.GetChildren());

        //Lead with the join
        rightNodes.Insert(0, outerJoinRoot);
      }

			//Compute unique terminals
			ItemList<ITreeNode> result = new ItemList<ITreeNode>();
			
			foreach(ITreeNode root in uniqueRoots.Keys) {
				result.Add(root);
			}
		
			// Roots are ordered by DepthComparer rather than by dictionary order; Array.Sort is
			// unstable, so roots with equal output indexes have no fixed order.
			ITreeNode[] sorted = result.ToArrayOf(typeof(ITreeNode));
			
			//Sort terminals by output index
			Array.Sort(sorted, new DepthComparer());

			localTreeCount = 0;
			
			//For sort-mergejoin and other cost evaluated options we only examine locally executable subtrees
			foreach(ITreeNode root in sorted) {
				// localTreeCount counts only roots that are neither grouped, ordered nor
				// flattened, so flattened LogicalConditionNode roots are never counted.
				if (root.IsGrouped() || root.IsOrdered() || root.IsFlattened()) {
					continue;
				}

				localTreeCount++;
			}
			
			result.Clear();
			result.AddRange(sorted);
			
			terminals = result;
			
			// terminals is assigned before ComputeVisibleSet runs, because that method iterates
			// it.
			ComputeVisibleSet();

			return result;
		}

		/// <summary>
		/// Set by GetFirstBatch, then raised by ResolveAllColumns for each extra root that a '*'
		/// expansion adds.
		/// </summary>
		public int GetCount() {
			return localTreeCount;
		}

		public int GetOffset() { 
			return limit;
		}

		public void SetLimit(int value) {
			limit = value;
		}
		
		public int GetLimit() {
			return offset;
		}
		
		public void SetOffset(int value) {
			offset = value;
		}


		public ItemList<ITreeNode> GetLeftNodes() {
			return leftNodes;
		}
		
		public ItemList<ITreeNode> GetRightNodes() {
			return rightNodes;
		}
		
		public ItemList<EvdeFen.Sql.SqlTable> GetTables(int index) {
			// Set index 0 is the one InitJoinResolver hands to ApplyPushDown.
			return tablesBySet.GetItem(index);
		}

		public void SetTables(int index, ItemList<EvdeFen.Sql.SqlTable> tables) {
			if (tablesBySet == null)
			{
			  tablesBySet = new TypedHashtable<int, ItemList<EvdeFen.Sql.SqlTable>>();
			}

			tablesBySet.SetItem(index, tables);
		}

		public void InitJoinResolver(int first, int second) {
      if (joinResolver == null) {
        // Created only on the first call; later calls keep that resolver and ignore their
        // arguments. It needs SetContext for queryContext and SetTables(0, …) for the push-down
        // tables.
        joinResolver = new QueryPlanner2(first, second, queryContext.GetStatementContext());
        joinResolver.ApplyPushDown(GetFirstBatch(), tablesBySet.GetItem(0));
      }
		}

		public bool HasJoin(EvdeFen.Sql.SqlTable table) {
		  return joinResolver.HasTableFilter(table);
		}

	  public ValueCache GetValueCache() {
      return valueCache;
    }

		public EvdeFen.Sql.QueryParameterCollection GetParameters(EvdeFen.Sql.SqlTable table) {
			return joinResolver.GetParameters(table);
		}

		public ComparableSortedMap<IColumnNode, FlaggedList> ResolveJoinMap(EvdeFen.Sql.SqlTable table, int index) {
		  return joinResolver.GetJoinConditions(GetFirstBatch(), table, index);
		}

		public EvdeFen.Sql.SqlParser BuildSelect(bool distinct, EvdeFen.Sql.SqlTable table, bool nestedJoin, EvdeFen.Sql.IDataConnection connection) {
			ItemList<EvdeFen.Sql.SqlTable> tables = new ItemList<EvdeFen.Sql.SqlTable>();
			// GetProjectedColumns fills tables, and that same list later goes to BuildWhere, so
			// the WHERE clause covers exactly the tables projected here.
			ItemList<IColumnNode> columns = GetProjectedColumns(table, tables, nestedJoin);
			TextBuilder sql = new TextBuilder();

			sql.uS("SELECT ");
		  if (distinct) { 
				sql.uS("DISTINCT ");
			}

			//If we are doing '*' ...
			bool selectAll = (columns.CountItems() == 0);

			// selectAll holds when nothing is projected or any column displays as '*'. hasPseudo
			// records whether any column is pseudo or has a deferred value, since only those
			// columns are still listed after [*].
			bool hasPseudo = false;
			foreach(IColumnNode column in columns) {
			  selectAll = selectAll || StringHelper.EqualsIgnoreCase(column.GetDisplayName(), "*");
			  hasPseudo = hasPseudo || column.IsPseudo() || column.HasDeferredValue();
	    }
	    
			//Print select list
			bool listed = false;

			//Unqualified asterisk
			if (selectAll) {
				sql.uS("[*]");
				listed = true;
			}

			//Ignore other expressions if we do that
			if (!selectAll || hasPseudo) {
				foreach(IColumnNode column in columns) {            
					//Ignore plain expressions if select * is present
					if (selectAll && !(column.IsPseudo() || column.HasDeferredValue())) {
						continue;
					}

					//Skip generator pseudo table unless this is CROSS APPLY of a function
					if (column.GetTable().IsPseudoTable() && table.GetCrossApply() == null) {
						continue;
					}

					if (listed) {
						sql.uS(", ");
					}
					
					sql = column.AppendSql(sql);
					
					listed = true;
				}
			}

			sql.uS(" FROM ");

			//"JOIN" is the same as nested inner join with no criteria
			if (nestedJoin) {
				sql.uS(EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildTable(table.GetNestedJoin()));
			} else {
				sql = AppendTableReference(sql, table);
			}
			
			String where = BuildWhere(tables);
			sql.uS(" ").uS(where);

			// The text is parsed back into a SqlParser and is normalized against the connection
			// only when one is given.
			EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(sql.ToString());
			if (connection != null) {
				EvdeFen.Sql.SqlParser.Normalize(parser, connection);
			}
			
			return parser;
		}
		
		//For each mixed local+remote expression find all subexpressions that are local
		public ItemList<IColumnNode> GetResultItemsFor(string alias) {
		  // Forces terminals and visibleSet to exist before they are read.
		  GetFirstBatch();
		  	  
			//Find all local-only subtrees that have no additional requirements given the set of outside expressions
			//This set is a list of all local expressions across all local-only subtrees
			object marker = new Object();
			TypedHashtable<string, object> seen = new TypedHashtable<string, object>();

			ItemList<IColumnNode> result = new ItemList<IColumnNode>();
			
			foreach(IColumnNode column in visibleSet) {
				Assertions.Require(column.GetTable() != null);

				// Kept columns are those of a pseudo table, constants, and columns whose table
				// alias equals the requested alias ignoring case.
				if (!(column.GetTable().IsPseudoTable() || (column is ConstantNode) || StringHelper.EqualsIgnoreCase(column.GetTable().GetAlias(), alias))) {
					continue;
				}
				
				if (column.IsPseudo()) {
					// A flattened, uncorrelated pseudo-column empties the whole result at once;
					// any other pseudo-column that is derived, literal, ordered, grouped or
					// correlated stops the query.
					if (column.IsFlattened() && !column.IsCorrelated()) {
						return new ItemList<IColumnNode>();
					}
					
					if (column.IsDerived() || column.IsLiteral() || column.IsOrdered() || column.IsGrouped() || column.IsCorrelated()) {
				    throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + column.GetName2());
					}
				}

				//Turn into a set we can use to eliminate duplicates								
				String key = column.GetText();
				// The duplicate key is the column text plus '->' and the table alias when no alias
				// was requested, upper-cased; a deferred value appends '->' and its upper-cased
				// display name. With no alias requested, text price of table t with display name
				// Total gives PRICE->T->TOTAL, and only the first column per key is kept.
				if (key != null) {
          String tableAlias = column.GetTable().GetAlias();
          if (alias == null && tableAlias != null) {
            key = key + "->" + tableAlias;
          }
          
					key = key.ToUpper();
				}

				if (column.HasDeferredValue()) { 
					String displayName = column.GetDisplayName();
					if (displayName != null) { 
						displayName = displayName.ToUpper();
						
						if (key != null) {
							key = key + "->" + displayName;
						} else {
							key = displayName;
						}
					}
		    }

				if (!seen.ContainsKey(key)) {
					seen.SetItem(key, marker);
					result.Add(column);
				}
			}
			
			return result;
		}

		public sealed class DepthComparer : IComparer<ITreeNode> {
			public int Compare(ITreeNode first, ITreeNode second) {
				// Orders by ascending output index; the result is negative when first should come
				// earlier.
				return first.GetOutputIndex() - second.GetOutputIndex();
			}
		}
	}
}
